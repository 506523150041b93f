/*
 * Gives an ImageXView a right-click menu with zoom presets, fit-to-window modes, Antialias and
 * Smooth toggles, and an Image Info command. The constructor builds the item tree and attaches the
 * handlers. The two Popup handlers copy the view's current state into the check marks each time a
 * menu opens. The click handlers find the view through GetContextMenu().SourceControl and write
 * its properties, so one menu instance can serve whatever ImageXView opened it. Dispose takes a
 * lock, unhooks and disposes the named items once, and then lets the base class finish.
 */
using System;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using System.ComponentModel;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// ImagXpressDefaultContextMenu supplies a built in context menu for 
    /// the ImageXView object through the ImageXView ContextMenu property.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class ImagXpressDefaultContextMenu : ContextMenu
    {
        #region Fields

        /// <summary>
        /// These items are kept in fields so the popup handlers can set Checked on them and
        /// ReleaseManagedResources can unhook them. The two "-" separators are created inline and
        /// are not stored.
        /// </summary>
        private MenuItem menuItemZoomMain;
        private MenuItem menuItemZoom25;
        private MenuItem menuItemZoom50;
        private MenuItem menuItemZoom100;
        private MenuItem menuItemZoom200;
        private MenuItem menuItemZoom300;
        private MenuItem menuItemZoom400;
        private MenuItem menuItemZoom500;
        private MenuItem menuItemZoomBestFit;
        private MenuItem menuItemZoomFitToWidth;
        private MenuItem menuItemZoomFitToHeight;
        private MenuItem menuItemAntialias;
        private MenuItem menuItemSmooth;
        private MenuItem menuItemImageInfo;

        /// <summary>
        /// Set in the finally block of Dispose, so any later call, including the one from the
        /// finalizer, does nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Using within a lock(thisLock) block keeps the critical zone thread safe.
        /// </summary>
        private object thisLock = new object();

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagXpressDefaultContextMenu"/> class
        /// </summary>        
        public ImagXpressDefaultContextMenu()
        {
            // The whole menu tree is built here, so the menu is complete as soon as it is
            // constructed.
            LoadContextMenu();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ImagXpressDefaultContextMenu()
        {
            // Passes false so that only base.Dispose runs; the menu items are not touched from the
            // finalizer thread.
            Dispose(false);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases the resources used by the <see cref="ImagXpressDefaultContextMenu"/> class
        /// including managed and/or native.
        /// </summary>        
        protected override void Dispose(bool disposing)
        {
            // Only allow one thread in at a time.
            lock (thisLock)
            {
                // Dispose can run from user code and again from the finalizer, so this guard makes
                // only the first call do work.
                if (!disposed)
                {
                    // The finally block still runs base.Dispose and marks the menu disposed if
                    // releasing an item throws, so a failed release is never retried.
                    try
                    {
                        // release managed resources
                        // - call Dispose on any contained "child" objects here
                        if (disposing)
                        {
                            ReleaseManagedResources();
                        }
                    }
                    finally
                    {
                        base.Dispose(disposing);
                        disposed = true;
                    }
                }
            }

        }

        /// <summary>
        /// Each removal builds a new delegate, which is equal to the one added in LoadContextMenu
        /// because it has the same target and method, so the -= really detaches it. Each field is
        /// set to null after Dispose so this method skips an item it has already released.
        /// </summary>
        private void ReleaseManagedResources()
        {
            //event handlers                
            Popup -= new EventHandler(this.default_Popup);

            if (menuItemZoom25 != null)
            {
                menuItemZoom25.Click -= new EventHandler(this.menuItemZoom25_Click);
                menuItemZoom25.Dispose();
                menuItemZoom25 = null;
            }

            if (menuItemZoom50 != null)
            {
                menuItemZoom50.Click -= new EventHandler(this.menuItemZoom50_Click);
                menuItemZoom50.Dispose();
                menuItemZoom50 = null;
            }

            if (menuItemZoom100 != null)
            {
                menuItemZoom100.Click -= new EventHandler(this.menuItemZoom100_Click);
                menuItemZoom100.Dispose();
                menuItemZoom100 = null;
            }

            if (menuItemZoom200 != null)
            {
                menuItemZoom200.Click -= new EventHandler(this.menuItemZoom200_Click);
                menuItemZoom200.Dispose();
                menuItemZoom200 = null;
            }

            if (menuItemZoom300 != null)
            {
                menuItemZoom300.Click -= new EventHandler(this.menuItemZoom300_Click);
                menuItemZoom300.Dispose();
                menuItemZoom300 = null;
            }

            if (menuItemZoom400 != null)
            {
                menuItemZoom400.Click -= new EventHandler(this.menuItemZoom400_Click);
                menuItemZoom400.Dispose();
                menuItemZoom400 = null;
            }

            if (menuItemZoom500 != null)
            {
                menuItemZoom500.Click -= new EventHandler(this.menuItemZoom500_Click);
                menuItemZoom500.Dispose();
                menuItemZoom500 = null;
            }

            if (menuItemZoomBestFit != null)
            {
                menuItemZoomBestFit.Click -= new EventHandler(this.menuItemZoomBestFit_Click);
                menuItemZoomBestFit.Dispose();
                menuItemZoomBestFit = null;
            }

            if (menuItemZoomFitToWidth != null)
            {
                menuItemZoomFitToWidth.Click -= new EventHandler(this.menuItemZoomFitToWidth_Click);
                menuItemZoomFitToWidth.Dispose();
                menuItemZoomFitToWidth = null;
            }

            if (menuItemZoomFitToHeight != null)
            {
                menuItemZoomFitToHeight.Click -= new EventHandler(this.menuItemZoomFitToHeight_Click);
                menuItemZoomFitToHeight.Dispose();
                menuItemZoomFitToHeight = null;
            }

            // The Zoom parent is released after its children, and for it the Popup subscription is
            // removed rather than a Click one.
            if (menuItemZoomMain != null)
            {
                menuItemZoomMain.Popup -= new EventHandler(this.menuItemZoomMain_Popup);
                menuItemZoomMain.Dispose();
                menuItemZoomMain = null;
            }

            if (menuItemAntialias != null)
            {
                menuItemAntialias.Click -= new EventHandler(this.menuItemAntialias_Click);
                menuItemAntialias.Dispose();
                menuItemAntialias = null;
            }

            if (menuItemSmooth != null)
            {
                menuItemSmooth.Click -= new EventHandler(this.menuItemSmooth_Click);
                menuItemSmooth.Dispose();
                menuItemSmooth = null;
            }
            if (menuItemImageInfo != null)
            {
                menuItemImageInfo.Click -= new EventHandler(this.menuItemImageInfo_Click);
                menuItemImageInfo.Dispose();
                menuItemImageInfo = null;
            }

            // Clears any subscribers on this menu that were not removed explicitly above.
            EventHelper.RemoveAllEventHandlers(this);
        }

        #endregion

        #region ContextMenu

        private void LoadContextMenu()
        {

            // Has no click handler because it only opens the zoom submenu. Its Popup handler is
            // added further down.
            menuItemZoomMain = new MenuItem("Zoom");

            //25%
            menuItemZoom25 = new MenuItem("25%", new EventHandler(this.menuItemZoom25_Click));

            //50%
            menuItemZoom50 = new MenuItem("50%", new EventHandler(this.menuItemZoom50_Click));

            //100%
            menuItemZoom100 = new MenuItem("100%", new EventHandler(this.menuItemZoom100_Click));

            //200%
            menuItemZoom200 = new MenuItem("200%", new EventHandler(this.menuItemZoom200_Click));

            //300%
            menuItemZoom300 = new MenuItem("300%", new EventHandler(this.menuItemZoom300_Click));

            //400%
            menuItemZoom400 = new MenuItem("400%", new EventHandler(this.menuItemZoom400_Click));

            //500%
            menuItemZoom500 = new MenuItem("500%", new EventHandler(this.menuItemZoom500_Click));

            //Best Fit
            menuItemZoomBestFit = new MenuItem("Best Fit", new EventHandler(this.menuItemZoomBestFit_Click));

            //Fit To Width
            menuItemZoomFitToWidth = new MenuItem("Fit To Width", new EventHandler(this.menuItemZoomFitToWidth_Click));

            //Fit To Height
            menuItemZoomFitToHeight = new MenuItem("Fit To Height", new EventHandler(this.menuItemZoomFitToHeight_Click));

            //Antialias
            menuItemAntialias = new MenuItem("Antialias", new EventHandler(this.menuItemAntialias_Click));

            //Smooth
            menuItemSmooth = new MenuItem("Smooth", new EventHandler(this.menuItemSmooth_Click));

            //Get Image Info
            menuItemImageInfo = new MenuItem("Image Info", new EventHandler(this.menuItemImageInfo_Click));

            // Runs every time the top-level menu opens, so the Antialias, Smooth and Image Info
            // states are never stale.
            Popup += new EventHandler(this.default_Popup);

            menuItemZoomMain.Popup += new EventHandler(this.menuItemZoomMain_Popup);
            menuItemZoomMain.MenuItems.Add(menuItemZoom25);
            menuItemZoomMain.MenuItems.Add(menuItemZoom50);
            menuItemZoomMain.MenuItems.Add(menuItemZoom100);
            menuItemZoomMain.MenuItems.Add(menuItemZoom200);
            menuItemZoomMain.MenuItems.Add(menuItemZoom300);
            menuItemZoomMain.MenuItems.Add(menuItemZoom400);
            menuItemZoomMain.MenuItems.Add(menuItemZoom500);
            // In WinForms a "-" caption is drawn as a separator line. This one splits the fixed
            // percentages from the fit modes.
            menuItemZoomMain.MenuItems.Add(new MenuItem("-"));
            menuItemZoomMain.MenuItems.Add(menuItemZoomBestFit);
            menuItemZoomMain.MenuItems.Add(menuItemZoomFitToWidth);
            menuItemZoomMain.MenuItems.Add(menuItemZoomFitToHeight);
            // Top-level order: Zoom submenu, Antialias, Smooth, separator, Image Info.
            MenuItems.Add(menuItemZoomMain);
            MenuItems.Add(menuItemAntialias);
            MenuItems.Add(menuItemSmooth);
            MenuItems.Add(new MenuItem("-"));
            MenuItems.Add(menuItemImageInfo);  
        }

        #endregion
        #region Context menu event handlers

        private void default_Popup(object sender, EventArgs e)
        {
            // sender is this menu and SourceControl is the control it was opened on. If that
            // control is not an ImageXView, nothing is updated and the items keep their previous
            // state.
            ImageXView imgView = ((ContextMenu)sender).SourceControl as ImageXView;
            if (imgView != null)
            {
                menuItemAntialias.Checked = imgView.Antialias;
                menuItemSmooth.Checked = imgView.Smoothing;
                // Image Info is greyed out while the view has no image loaded.
                menuItemImageInfo.Enabled = (imgView.Image != null);
            }
        }

        private void menuItemAntialias_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // GetContextMenu walks up to the owning ContextMenu, which lets the same lookup work
            // for submenu items.
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {
                // Checked still holds the value set by default_Popup when the menu opened, so
                // negating it toggles the setting. For example, antialias on gives Checked true,
                // and clicking sets Antialias to false.
                imgView.Antialias = !menuItem.Checked;
            }
        }

        private void menuItemSmooth_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {                
                // Same toggle pattern as Antialias: the inverse of the check mark shown at popup
                // time is written back.
                imgView.Smoothing = !menuItem.Checked;
            }
        }

        private void menuItemImageInfo_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {
                // The view handles displaying the image details. Reaching this needs an image,
                // because default_Popup disables the item otherwise.
                imgView.ShowImageInfo();
            }
        }

        private void menuItemZoomMain_Popup(object sender, EventArgs e)
        {
            // sender is the Zoom parent item, whose submenu is about to open.
            MenuItem menuItem = (MenuItem)sender;
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {                
                AutoResizeType autoResize = imgView.AutoResize;
                // The cast truncates. A ZoomFactor of 0.5 gives 50 and matches a preset, while 1.5
                // gives 150, which matches none, so no percentage is checked.
                int zoomFactor = (int)(imgView.ZoomFactor * 100);
                
                // Every mark is cleared first so that at most one item in the submenu ends up
                // checked.
                menuItemZoom25.Checked = false;
                menuItemZoom50.Checked = false;
                menuItemZoom100.Checked = false;
                menuItemZoom200.Checked = false;
                menuItemZoom300.Checked = false;
                menuItemZoom400.Checked = false;
                menuItemZoom500.Checked = false;

                menuItemZoomBestFit.Checked = false;
                menuItemZoomFitToWidth.Checked = false;
                menuItemZoomFitToHeight.Checked = false;

                // A fit mode takes priority over the zoom factor. Any other AutoResize value, such
                // as CropImage, falls through to the percentage check.
                switch (autoResize)
                {
                    case AutoResizeType.BestFit:
                        menuItemZoomBestFit.Checked = true;
                        break;
                    case AutoResizeType.FitWidth:
                        menuItemZoomFitToWidth.Checked = true;
                        break;
                    case 
                        AutoResizeType.FitHeight:
                        menuItemZoomFitToHeight.Checked = true;
                        break;
                    default:
                        // There is no default case, so a factor between presets leaves all zoom
                        // items unchecked.
                        switch (zoomFactor)
                        {
                            case 25:
                                menuItemZoom25.Checked = true;
                                break;
                            case 50:
                                menuItemZoom50.Checked = true;
                                break;
                            case 100:
                                menuItemZoom100.Checked = true;
                                break;
                            case 200:
                                menuItemZoom200.Checked = true;
                                break;
                            case 300:
                                menuItemZoom300.Checked = true;
                                break;
                            case 400:
                                menuItemZoom400.Checked = true;
                                break;
                            case 500:
                                menuItemZoom500.Checked = true;
                                break;
                        }
                        break;
                }
            }
        }

        private void menuItemZoom25_Click(object sender, EventArgs e)
        {
            // Each preset handler only passes its fixed percentage. Zoom does the work.
            Zoom(sender, e, 25);
        }

        private void menuItemZoom50_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 50);
        }

        private void menuItemZoom100_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 100);
        }

        private void menuItemZoom200_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 200);
        }

        private void menuItemZoom300_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 300);
        }

        private void menuItemZoom400_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 400);
        }

        private void menuItemZoom500_Click(object sender, EventArgs e)
        {
            Zoom(sender, e, 500);
        }

        /// <summary>
        /// Sets a fixed zoom on the view that opened the menu, first moving it out of any fit mode.
        /// </summary>
        private void Zoom(object sender, EventArgs e, int percent)
        {
            MenuItem menuItem = (MenuItem)sender;
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {
                // Zoom doesn't work with AutoResize so set AutoResize to CropImage.                
                switch (imgView.AutoResize)
                {
                    case AutoResizeType.BestFit:
                    case AutoResizeType.FitWidth:
                    case AutoResizeType.FitHeight:
                    case AutoResizeType.ResizeImage:
                        // The three fit modes and ResizeImage become CropImage before ZoomFactor
                        // is set. Because of this, the next opening of the Zoom submenu reaches
                        // the percentage check instead of a fit-mode mark.
                        imgView.AutoResize = AutoResizeType.CropImage;
                        break;
                    default:
                        break;
                }

                // The known presets assign exact literals. Any other value is converted by
                // division.
                switch (percent)
                {
                    case 25:
                        imgView.ZoomFactor = .25;
                        break;
                    case 50:
                        imgView.ZoomFactor = .50;
                        break;
                    case 100:
                        imgView.ZoomFactor = 1;
                        break;
                    case 200:
                        imgView.ZoomFactor = 2;
                        break;
                    case 300:
                        imgView.ZoomFactor = 3;
                        break;
                    case 400:
                        imgView.ZoomFactor = 4;
                        break;
                    case 500:
                        imgView.ZoomFactor = 5;
                        break;
                    default:
                        // Dividing by 100.0 forces floating-point division: 150 becomes 1.5, where
                        // integer division would give 1. Every current caller passes a listed
                        // preset, so this branch is not reached today.
                        imgView.ZoomFactor = percent / 100.0;
                        break;
                }
            }
        }

        private void menuItemZoomBestFit_Click(object sender, EventArgs e)
        {
            // The fit handlers change only AutoResize and leave ZoomFactor to the view.
            AutoSize(sender, e, AutoResizeType.BestFit);
        }

        private void menuItemZoomFitToWidth_Click(object sender, EventArgs e)
        {
            AutoSize(sender, e, AutoResizeType.FitWidth);
        }

        private void menuItemZoomFitToHeight_Click(object sender, EventArgs e)
        {
            AutoSize(sender, e, AutoResizeType.FitHeight);
        }

        private void AutoSize(object sender, EventArgs e, AutoResizeType autoSize)
        {
            MenuItem menuItem = (MenuItem)sender;
            ImageXView imgView = menuItem.GetContextMenu().SourceControl as ImageXView;
            if (imgView != null)
            {
                // Sets only the resize mode. On the next opening, menuItemZoomMain_Popup shows
                // this choice checked instead of a percentage.
                imgView.AutoResize = autoSize;
            }
        }
        #endregion        
    }
}
