using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;

namespace ImagXpressExample
{
    /// <summary>
    /// Loads the image named by the first argument, brightens, turns and sharpens it, then shows
    /// it in an ImageXView (right-click for the view's menu), or saves it to the second argument.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ImagXpressExample.exe IMAGE [OUTPUT.png]");
                return 2;
            }
            using (ImagXpress imagXpress = new ImagXpress())
            {
                try
                {
                    ImageX image = ImageX.FromFile(imagXpress, args[0]);
                    using (Processor processor = new Processor(imagXpress, image))
                    {
                        processor.Brightness(20);
                        processor.BackgroundColor = Color.White;
                        processor.Rotate(15);
                        processor.Sharpen(3);
                    }
                    if (args.Length > 1)
                    {
                        using (Bitmap result = image.ToBitmap())
                        {
                            result.Save(args[1], ImageFormat.Png);
                        }
                        return 0;
                    }
                    using (Form form = new Form())
                    using (ImageXView view = new ImageXView())
                    {
                        form.Text = "ImagXpress example - " + args[0];
                        form.ClientSize = new Size(640, 480);
                        view.Dock = DockStyle.Fill;
                        view.AutoResize = AutoResizeType.BestFit;
                        view.Image = image;
                        form.Controls.Add(view);
                        Application.Run(form);
                    }
                    return 0;
                }
                catch (ImagXpressException e)
                {
                    Console.Error.WriteLine("{0}: {1} ({2})", e.GetType().Name, e.Message, e.Result);
                    return 1;
                }
            }
        }
    }
}
