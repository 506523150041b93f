using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// A control that shows an ImageX, zoomed or fitted, with the default context menu.
    /// </summary>
    [ToolboxBitmap(typeof(ImagXpress), "ImagXpress.ico")]
    public class ImageXView : UserControl
    {
        private ImageX _image;
        private double _zoomFactor = 1.0;
        private AutoResizeType _autoResize = AutoResizeType.CropImage;
        private bool _antialias;
        private bool _smoothing;

        public ImageXView()
        {
            ContextMenu = new ImagXpressDefaultContextMenu();
        }

        /// <summary>
        /// The image the view shows.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageX Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The zoom; 1 is actual size.
        /// </summary>
        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                _zoomFactor = value;
                Invalidate();
            }
        }

        public AutoResizeType AutoResize
        {
            get { return _autoResize; }
            set
            {
                _autoResize = value;
                Invalidate();
            }
        }

        public bool Antialias
        {
            get { return _antialias; }
            set
            {
                _antialias = value;
                Invalidate();
            }
        }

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
        /// Shows a dialog with the image's description.
        /// </summary>
        public void ShowImageInfo()
        {
            throw new NotImplementedException();
        }
    }
}
