using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// A control that shows an ImageX, zoomed or fitted, with the default context menu.
    /// </summary>
    [ToolboxBitmap(typeof(ImagXpress), "ImagXpress.ico")]
    public class ImageXView : UserControl
    {
        #region Fields

        private ImageX _image;
        private double _zoomFactor = 1.0;
        private AutoResizeType _autoResize = AutoResizeType.CropImage;
        private bool _antialias;
        private bool _smoothing;

        /// <summary>
        /// The worker's view: it keeps the medical display settings and renders the image.
        /// </summary>
        private IntPtr _view;
        private Medical _medical;

        #endregion

        #region Construction / Destruction

        public ImageXView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            AutoScroll = true;
            Result result = WorkerImports.IX_CreateView(out _view, new Action(Invalidate));
            if (result != Result.Ok)
            {
                ErrorHandler.HandleError(this, result);
            }
            _medical = new Medical(_view);
            ContextMenu = new ImagXpressDefaultContextMenu();
        }

        protected override void Dispose(bool disposing)
        {
            if (_view != IntPtr.Zero)
            {
                WorkerImports.IX_DeleteView(_view);
                _view = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// A delegate for the <see cref="PaintImage"/> event.
        /// </summary>
        public delegate void PaintImageEventHandler(object sender, PaintImageEventArgs e);

        /// <summary>
        /// Raised after the image is drawn, with the Graphics it was drawn on.
        /// </summary>
        public event PaintImageEventHandler PaintImage;

        #endregion

        #region Properties

        /// <summary>
        /// The image the view shows. Showing one fills the view's medical window from it, and
        /// Medical then holds the settings the view draws with.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageX Image
        {
            get { return _image; }
            set
            {
                Result result = WorkerImports.IX_SetViewImage(_view, value == null ? IntPtr.Zero : value._imagePointer);
                if (result != Result.Ok)
                {
                    ErrorHandler.HandleError(this, result);
                }
                _image = value;
                _medical.Refresh();
                UpdateZoom();
                Invalidate();
            }
        }

        /// <summary>
        /// The zoom; 1 is actual size. The fit modes of AutoResize set it from the control's size.
        /// </summary>
        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                if (value <= 0)
                {
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue,
                        String.Format(CultureInfo.CurrentUICulture, "ZoomFactor: {0}, must be above 0.", value));
                }
                _zoomFactor = value;
                UpdateZoom();
                Invalidate();
            }
        }

        /// <summary>
        /// How the image fits the control: BestFit, FitWidth and FitHeight set the zoom from the
        /// control's size, ResizeImage stretches the image over the control, and CropImage shows
        /// it at ZoomFactor, scrolling when it is larger than the control.
        /// </summary>
        public AutoResizeType AutoResize
        {
            get { return _autoResize; }
            set
            {
                _autoResize = value;
                UpdateZoom();
                Invalidate();
            }
        }

        /// <summary>
        /// Draws the zoomed image with high-quality bicubic interpolation; with Smoothing also
        /// off, the image is drawn nearest-neighbour.
        /// </summary>
        public bool Antialias
        {
            get { return _antialias; }
            set
            {
                _antialias = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draws the zoomed image with bilinear interpolation (Antialias wins when both are on).
        /// </summary>
        public bool Smoothing
        {
            get { return _smoothing; }
            set
            {
                _smoothing = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The view's medical display settings, through which a high-gray image is drawn.
        /// Assigning a Medical copies its values to the view and attaches it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Medical Medical
        {
            get { return _medical; }
            set
            {
                value.Flush(_view);
                _medical = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows a modal dialog with the image's description.
        /// </summary>
        public void ShowImageInfo()
        {
            if (_image == null)
            {
                ErrorHandler.HandleError(this, Result.ErrorNoCurrentBuffer);
            }
            ImageXData data = _image.ImageXData;
            string text = String.Format(CultureInfo.CurrentUICulture,
                "Width: {0}\nHeight: {1}\nBits per pixel: {2}\nFormat: {3}\nCompression: {4}\nColor space: {5}\nResolution: {6} x {7} per {8}",
                data.Width, data.Height, data.BitsPerPixel, data.Format, data.Compression, data.ColorSpace,
                data.Resolution.Dimensions.Width, data.Resolution.Dimensions.Height, data.Resolution.Units);
            using (Form dialog = new Form())
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                dialog.Text = "Image Info";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(280, 150);
                dialog.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(8) });
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.CancelButton = ok;
                dialog.ShowDialog(this);
            }
        }

        #endregion

        #region Drawing

        protected override void OnResize(EventArgs e)
        {
            UpdateZoom();
            base.OnResize(e);
        }

        /// <summary>
        /// The image's size, or empty when there is none.
        /// </summary>
        private Size ImageSize()
        {
            ImageXDataStructure data = new ImageXDataStructure();
            if (_image == null || WorkerImports.IX_GetImageDescription(_image._imagePointer, ref data) != Result.Ok)
            {
                return Size.Empty;
            }
            return new Size(data.width, data.height);
        }

        /// <summary>
        /// Sets the zoom of a fit mode from the control's whole client area, whatever scroll bars
        /// show (a scroll bar's room is given up only when the fitted image needs it), and the
        /// scrolled size.
        /// </summary>
        private void UpdateZoom()
        {
            Size size = ImageSize();
            if (size.IsEmpty || _autoResize == AutoResizeType.ResizeImage)
            {
                AutoScrollMinSize = Size.Empty;
                return;
            }
            Size border = BorderStyle == BorderStyle.Fixed3D ? SystemInformation.Border3DSize
                : BorderStyle == BorderStyle.FixedSingle ? SystemInformation.BorderSize : Size.Empty;
            int width = Width - 2 * border.Width;
            int height = Height - 2 * border.Height;
            switch (_autoResize)
            {
                case AutoResizeType.BestFit:
                    _zoomFactor = Math.Min((double)width / size.Width, (double)height / size.Height);
                    break;
                case AutoResizeType.FitWidth:
                    _zoomFactor = (double)width / size.Width;
                    if (size.Height * _zoomFactor > height)
                    {
                        _zoomFactor = (double)(width - SystemInformation.VerticalScrollBarWidth) / size.Width;
                    }
                    break;
                case AutoResizeType.FitHeight:
                    _zoomFactor = (double)height / size.Height;
                    if (size.Width * _zoomFactor > width)
                    {
                        _zoomFactor = (double)(height - SystemInformation.HorizontalScrollBarHeight) / size.Height;
                    }
                    break;
            }
            AutoScrollMinSize = new Size((int)Math.Round(size.Width * _zoomFactor), (int)Math.Round(size.Height * _zoomFactor));
        }

        /// <summary>
        /// The image's display bitmap from the worker: a high-gray image through the view's
        /// medical settings, any other image as ToBitmap gives it.
        /// </summary>
        private Bitmap Render(Size size)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            BitmapData bd = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Result result;
            try
            {
                result = WorkerImports.IX_RenderView(_view, bd.Stride, bd.Scan0);
            }
            finally
            {
                bitmap.UnlockBits(bd);
            }
            if (result != Result.Ok)
            {
                bitmap.Dispose();
                ErrorHandler.HandleError(this, result);
            }
            return bitmap;
        }

        /// <summary>
        /// Draws the image at its place (scrolled, or stretched over the control for
        /// ResizeImage) with the interpolation that Antialias and Smoothing choose, then raises
        /// PaintImage.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size size = ImageSize();
            if (size.IsEmpty)
            {
                return;
            }
            Rectangle target = _autoResize == AutoResizeType.ResizeImage ? ClientRectangle
                : new Rectangle(AutoScrollPosition, AutoScrollMinSize);
            if (target.Width <= 0 || target.Height <= 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            using (Bitmap bitmap = Render(size))
            {
                g.InterpolationMode = _antialias ? InterpolationMode.HighQualityBicubic
                    : _smoothing ? InterpolationMode.Bilinear : InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                // The whole-image overload: libgdiplus ignores the interpolation mode in the one
                // that takes a source rectangle.
                g.DrawImage(bitmap, target);
            }

            PaintImageEventHandler handler = PaintImage;
            if (handler != null)
            {
                // The visible part of the target, in image pixels.
                Rectangle visible = Rectangle.Intersect(target, ClientRectangle);
                double sx = (double)target.Width / size.Width, sy = (double)target.Height / size.Height;
                int left = (int)Math.Floor((visible.Left - target.Left) / sx);
                int top = (int)Math.Floor((visible.Top - target.Top) / sy);
                Rectangle logical = Rectangle.FromLTRB(left, top,
                    Math.Min(size.Width, (int)Math.Ceiling((visible.Right - target.Left) / sx)),
                    Math.Min(size.Height, (int)Math.Ceiling((visible.Bottom - target.Top) / sy)));
                handler(this, new PaintImageEventArgs(g, target, logical, e.ClipRectangle,
                    _autoResize == AutoResizeType.ResizeImage ? sx : _zoomFactor));
            }
        }

        #endregion
    }
}
