/*
 * Exercises an image view's context menu, zoom, fit modes, interpolation, cropping and image-info
 * dialog by hosting the view in a real form. Every test builds a checkerboard image with Checks,
 * then hands a body to Run, which runs that body inside Application.Run and rethrows its failure
 * after the form closes. Inside a body, Pop opens the context menu so its Popup handlers run, Item
 * finds a menu entry by its text, Checked reports the Zoom submenu's ticked entry, and Snap
 * captures painted pixels for colour checks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class ViewTests
    {
        /// <summary>
        /// Reflection flags for reaching non-public instance methods, used for ContextMenu.Hide and
        /// MenuItem.OnPopup.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Runs body in Application.Run (Mono's menu and dialog loops fire timers only there) on a
        /// 200 x 100 form filled by a view showing image, then rethrows its failure.
        /// </summary>
        internal static void Run(ImageX image, Action<ImageXView> body)
        {
            // Holds the body's exception so it can be rethrown after Application.Run has returned.
            Exception failure = null;
            using (Form form = new Form { ClientSize = new Size(200, 100) })
            {
                ImageXView view = new ImageXView { Dock = DockStyle.Fill, BackColor = Color.Blue };
                form.Controls.Add(view);
                // The image and body run only once the form is shown, so the docked view already
                // has its 200 x 100 client size when zoom and fit are checked.
                form.Shown += (s, e) =>
                {
                    try { view.Image = image; body(view); }
                    catch (Exception ex) { failure = ex; }
                    // Closing after success or failure alike is what ends Application.Run; without
                    // it a failing body would leave the test hanging.
                    form.Close();
                };
                Application.Run(form);
            }
            // Capture and Throw keep the original stack trace of the assertion or error raised in
            // the body.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// Shows the view's menu (setting SourceControl, raising Popup); Mono's Show loops until
        /// the menu hides, so a timer hides it through Mono's internal ContextMenu.Hide.
        /// </summary>
        private static void Pop(ImageXView view)
        {
            using (Timer timer = new Timer { Interval = 50 })
            {
                // Stopping first keeps the tick from firing again after the menu is hidden; Hide
                // is reached by reflection because it is not public.
                timer.Tick += (s, e) => { timer.Stop(); typeof(ContextMenu).GetMethod("Hide", Hidden).Invoke(view.ContextMenu, null); };
                timer.Start();
                // Returns only after the timer has hidden the menu, which is why the timer is
                // disposed after this call and not before.
                view.ContextMenu.Show(view, new Point(5, 5));
            }
        }

        /// <summary>
        /// Searches top-level entries first, then the first submenu (Zoom), and throws if no entry
        /// has exactly this text; a name found on both levels resolves to the top-level entry.
        /// </summary>
        private static MenuItem Item(ImageXView view, string text)
        {
            Menu.MenuItemCollection top = view.ContextMenu.MenuItems;
            return top.Cast<MenuItem>().Concat(top[0].MenuItems.Cast<MenuItem>()).First(i => i.Text == text);
        }

        /// <summary>Raises the Zoom submenu's Popup and gives its checked item.</summary>
        private static string Checked(ImageXView view)
        {
            MenuItem zoom = view.ContextMenu.MenuItems[0];
            // OnPopup is raised directly so the submenu refreshes its check marks without being
            // opened; Single fails unless exactly one item is checked.
            typeof(MenuItem).GetMethod("OnPopup", Hidden).Invoke(zoom, new object[] { EventArgs.Empty });
            return zoom.MenuItems.Cast<MenuItem>().Single(i => i.Checked).Text;
        }

        internal static Bitmap Snap(Control view)
        {
            // The caller owns and disposes the returned bitmap.
            Bitmap bitmap = new Bitmap(view.Width, view.Height);
            view.DrawToBitmap(bitmap, new Rectangle(Point.Empty, view.Size));
            return bitmap;
        }

        /// <summary>A 24-bit image of black and white 1-pixel checks, its last column red.</summary>
        private static ImageX Checks(ImagXpress ix, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                // For width 40, column 39 is red; elsewhere (0,0) is black because x + y is even,
                // and (1,0) is white.
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bitmap.SetPixel(x, y, x == width - 1 ? Color.Red : (x + y) % 2 == 0 ? Color.Black : Color.White);
                return ImageX.FromBitmap(ix, bitmap);
            }
        }

        [Fact]
        public void MenuZoomsTogglesAndFollowsTheView()
        {
            using (ImagXpress ix = new ImagXpress())
                Run(Checks(ix, 40, 20), view =>
                {
                    Pop(view);
                    // SourceControl is set by Show, so this confirms Pop opened the menu on the
                    // view.
                    Assert.Same(view, view.ContextMenu.SourceControl);
                    Assert.False(Item(view, "Antialias").Checked);
                    Item(view, "200%").PerformClick();
                    Item(view, "Antialias").PerformClick();
                    Item(view, "Smooth").PerformClick();
                    Assert.True(view.ZoomFactor == 2 && view.Antialias && view.Smoothing);
                    Assert.Equal("200%", Checked(view));

                    // Reopening checks that the check marks reflect the view's current Antialias
                    // and Smoothing after the earlier clicks.
                    Pop(view);
                    Assert.True(Item(view, "Antialias").Checked && Item(view, "Smooth").Checked);
                    Item(view, "Antialias").PerformClick();
                    Assert.False(view.Antialias);
                });
        }

        /// <summary>
        /// 30 x 60 in 240 x 100, after Fit To Width has shown scroll bars, then in 200 x 100: fitted
        /// to the width it needs a scroll bar's room, whichever mode or size came before.
        /// </summary>
        [Theory]
        [InlineData("Best Fit", AutoResizeType.BestFit, false)]
        [InlineData("Fit To Width", AutoResizeType.FitWidth, true)]
        [InlineData("Fit To Height", AutoResizeType.FitHeight, false)]
        public void FitItemsSetZoomFromTheControlUntilAPercentIsChosen(string text, AutoResizeType mode, bool scrollBar)
        {
            using (ImagXpress ix = new ImagXpress())
                Run(Checks(ix, 30, 60), view =>
                {
                    Pop(view);
                    // Fit To Width at the original 200-wide size comes first, so each case starts
                    // from the state the summary describes.
                    Item(view, "Fit To Width").PerformClick();
                    view.FindForm().ClientSize = new Size(240, 100);
                    Item(view, text).PerformClick();
                    Assert.Equal(mode, view.AutoResize);
                    // For Fit To Width the zoom is (240 - bar width) / 30, e.g. with a 17-pixel
                    // bar 223 / 30 ≈ 7.43, so the 60 rows no longer fit in 100 and need the bar;
                    // Best Fit and Fit To Height both give 100 / 60 ≈ 1.667 because height limits
                    // a 30 x 60 image.
                    Assert.Equal(scrollBar ? (240.0 - SystemInformation.VerticalScrollBarWidth) / 30 : 100.0 / 60, view.ZoomFactor, 6);
                    // Shrinking the form must recompute the zoom, showing that fit modes follow
                    // the control's size.
                    view.FindForm().ClientSize = new Size(200, 100);
                    Assert.Equal(scrollBar ? (200.0 - SystemInformation.VerticalScrollBarWidth) / 30 : 100.0 / 60, view.ZoomFactor, 6);
                    Assert.Equal(text, Checked(view));
                    // Choosing a percentage leaves fit mode for CropImage at a fixed zoom.
                    Item(view, "50%").PerformClick();
                    Assert.True(view.AutoResize == AutoResizeType.CropImage && view.ZoomFactor == 0.5);
                    Assert.Equal("50%", Checked(view));
                });
        }

        [Fact]
        public void AntialiasAndSmoothingInterpolateWhileOffIsNearestNeighbour()
        {
            using (ImagXpress ix = new ImagXpress())
                Run(Checks(ix, 8, 4), view =>
                {
                    // At zoom 8 the 8 x 4 image covers 64 x 32, so row 16 falls in source row 2,
                    // and columns 0 to 55 stay clear of the red last column, which begins at 56.
                    view.ZoomFactor = 8;
                    // Counts pixels whose red channel is neither near black nor near white;
                    // nearest neighbour gives only black and white checks, while interpolation
                    // blends them into grays.
                    Func<int> grays = () =>
                    {
                        using (Bitmap shot = Snap(view))
                            return Enumerable.Range(0, 56).Count(x => shot.GetPixel(x, 16).R > 20 && shot.GetPixel(x, 16).R < 235);
                    };
                    Assert.Equal(0, grays());
                    view.Smoothing = true;
                    Assert.NotEqual(0, grays());
                    view.Smoothing = false;
                    view.Antialias = true;
                    Assert.NotEqual(0, grays());
                });
        }

        [Fact]
        public void CropScrollsResizeStretchesAndPaintImageTellsWhere()
        {
            using (ImagXpress ix = new ImagXpress())
                Run(Checks(ix, 100, 50), view =>
                {
                    // Keeps the arguments of the latest PaintImage so the rectangles of the last
                    // paint can be checked.
                    PaintImageEventArgs painted = null;
                    view.PaintImage += (s, e) => painted = e;
                    view.ZoomFactor = 4;
                    // Zoom 4 turns 100 x 50 into 400 x 200; scrolling 200 right puts source column
                    // 50 at the left edge, so pixel (1,1) maps to source (50,0), and 50 + 0 is
                    // even, giving black.
                    view.AutoScrollPosition = new Point(200, 0);
                    using (Bitmap shot = Snap(view))
                        Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(1, 1).ToArgb());
                    // ViewRectangle is the image's placement in client coordinates shifted by the
                    // scroll, while LogicalRectangle.X of 50 is the first visible source column.
                    Assert.Equal(new Rectangle(-200, 0, 400, 200), painted.ViewRectangle);
                    Assert.True(painted.LogicalRectangle.X == 50 && painted.ZoomFactor == 4);

                    // ResizeImage stretches the whole image over the client area, so the rightmost
                    // client pixel shows the red last column and the logical rectangle covers all
                    // 100 x 50.
                    view.AutoResize = AutoResizeType.ResizeImage;
                    using (Bitmap shot = Snap(view))
                        Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(view.ClientSize.Width - 1, 50).ToArgb());
                    Assert.Equal(new Rectangle(0, 0, 100, 50), painted.LogicalRectangle);
                });
        }

        [Fact]
        public void ImageInfoOpensAModalDialogWithTheDescription()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Timer timer = new Timer { Interval = 100 })
                Run(Checks(ix, 40, 20), view =>
                {
                    string text = null;
                    // The dialog is modal, so PerformClick below blocks until this tick finds the
                    // dialog by its title and closes it.
                    timer.Tick += (s, e) =>
                    {
                        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Image Info");
                        if (dialog != null)
                        {
                            timer.Stop();
                            // Records Modal as True together with the first control's text, which
                            // the assertion expects to hold the image description.
                            text = dialog.Modal + " " + dialog.Controls[0].Text;
                            dialog.Close();
                        }
                    };
                    timer.Start();
                    Pop(view);
                    Item(view, "Image Info").PerformClick();
                    Assert.Contains("True Width: 40\nHeight: 20\nBits per pixel: 24", text);

                    // With no image the menu entry is disabled and a direct call throws.
                    view.Image = null;
                    Pop(view);
                    Assert.False(Item(view, "Image Info").Enabled);
                    Assert.Throws<ImagXpressException>(() => view.ShowImageInfo());
                });
        }
    }
}
