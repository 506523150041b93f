/*
 * Checks how medical window settings, modality and values-of-interest lookup tables and the
 * photometric interpretation turn 12-bit gray samples into 8-bit grays. It checks this both as a
 * view draws them and as the processor writes them into pixels. HighGray builds a one-row test
 * image through a temporary raw file. Drawn samples a view screenshot, while Grays reads an
 * image's own pixels, so both paths can be held to the same expected values.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class MedicalTests
    {
        /// <summary>
        /// A 12-bit HighGray image, one row of raw values, loaded from a raw file.
        /// </summary>
        internal static ImageX HighGray(ImagXpress ix, params int[] raw)
        {
            string path = Path.GetTempFileName();
            // Each sample is written as a little-endian 16-bit word, low byte first. The raw
            // options read it back as 2 bytes a pixel with 12 significant bits (HighBitIndex 11).
            File.WriteAllBytes(path, raw.SelectMany(v => new[] { (byte)v, (byte)(v >> 8) }).ToArray());
            LoadOptionsRaw options = new LoadOptionsRaw { Width = raw.Length, Height = 1, Stride = raw.Length * 2,
                BitsPerPixel = 12, BytesPerPixel = 2, HighBitIndex = 11, PixelFormat = ImageXPixelFormat.Raw | ImageXPixelFormat.HighGray };
            try { return ImageX.FromFile(ix, path, options); }
            finally { File.Delete(path); }
        }

        /// <summary>The drawn grays of a one-row image shown at zoom 10 (one sample a pixel).</summary>
        private static int[] Drawn(ImageXView view, int count)
        {
            // At zoom 10 each sample fills a 10-pixel block, so x = i * 10 + 5, y = 5 is the
            // centre of sample i. Only the red channel is compared.
            using (Bitmap shot = ViewTests.Snap(view))
                return Enumerable.Range(0, count).Select(i => (int)shot.GetPixel(i * 10 + 5, 5).R).ToArray();
        }

        private static int[] Grays(ImageX image)
        {
            using (Bitmap bitmap = image.ToBitmap())
                return Enumerable.Range(0, bitmap.Width).Select(x => (int)bitmap.GetPixel(x, 0).R).ToArray();
        }

        [Fact]
        public void WindowChangesRedrawAHighGrayImage()
        {
            using (ImagXpress ix = new ImagXpress())
                ViewTests.Run(HighGray(ix, 1000, 1500, 2000, 3000), view =>
                {
                    view.ZoomFactor = 10;
                    // For samples 1000..3000 the default window is expected to span 1000 to 3000.
                    // That maps 1500 to 0.25 * 255 = 63.75, rounded to 64, and 2000 to 127.5,
                    // rounded to 128.
                    Assert.Equal(2000.0, view.Medical.WindowCenter);
                    Assert.Equal(2000.0, view.Medical.WindowWidth);
                    Assert.Equal(new[] { 0, 64, 128, 255 }, Drawn(view, 4));
                    // The view's Medical applied to the image gives what the view draws.
                    ImageX copy = HighGray(ix, 1000, 1500, 2000, 3000);
                    using (Processor processor = new Processor(ix, copy))
                        processor.ApplyGrayscaleTransform(view.Medical);
                    Assert.Equal(new[] { 0, 64, 128, 255 }, Grays(copy));

                    // Pending paints are flushed before the counting handler is attached, so the
                    // count reflects only repaints caused by the window change.
                    Application.DoEvents();
                    int paints = 0;
                    view.PaintImage += (s, e) => paints++;
                    view.Medical.WindowCenter = 1500;
                    view.Medical.WindowWidth = 1000;
                    Application.DoEvents();
                    Assert.True(paints > 0);
                    // The window is now 1000..2000: 1500 gives 128, while 2000 and 3000 clip to
                    // 255.
                    Assert.Equal(new[] { 0, 128, 255, 255 }, Drawn(view, 4));

                    Medical assigned = new Medical { WindowCenter = 2000, WindowWidth = 1000, PhotometricInterpretation = MedicalPhotometricInterpretation.Monochrome2 };
                    view.Medical = assigned;
                    // The assigned window spans 1500..2500, so 1000 and 1500 give 0, 2000 gives
                    // 128 and 3000 clips to 255. Replacing the whole Medical object is expected to
                    // redraw just as setting its properties does.
                    Assert.Equal(new[] { 0, 0, 128, 255 }, Drawn(view, 4));

                    ImagXpressException error = Assert.Throws<ImagXpressException>(() => view.Medical.WindowWidth = 0);
                    Assert.Equal(Result.ErrorInvalidPropertyValue, error.Result);
                    Assert.Equal(1000.0, view.Medical.WindowWidth);
                });
        }

        /// <summary>
        /// Raw 100..103 through a modality table (16-bit, first value 100: 0, 1000, 2000, 3000)
        /// and/or a values-of-interest table (8-bit, first value 0: a ramp), each when enabled.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, new[] { 0, 85, 170, 255 })]
        [InlineData(true, false, false, new[] { 0, 85, 170, 255 })]
        [InlineData(true, true, false, new[] { 0, 250, 250, 250 })]
        [InlineData(false, true, false, new[] { 100, 101, 102, 103 })]
        [InlineData(false, true, true, new[] { 155, 154, 153, 152 })]
        public void LookupTablesMapOnlyWhenEnabledAndMonochrome1Inverts(bool modality, bool valuesOfInterest, bool monochrome1, int[] expected)
        {
            using (ImagXpress ix = new ImagXpress())
                ViewTests.Run(HighGray(ix, 100, 101, 102, 103), view =>
                {
                    view.ZoomFactor = 10;
                    view.Medical.ModalityLookupTable.NumberOfBits = 16;
                    view.Medical.ModalityLookupTable.FirstValueMapped = 100;
                    view.Medical.ModalityLookupTable.Table = new byte[] { 0, 0, 0xE8, 0x03, 0xD0, 0x07, 0xB8, 0x0B };
                    view.Medical.ModalityLookupTable.Enabled = modality;
                    // The ramp has 251 entries, so its last value is 250. With the modality table
                    // on, inputs of 1000 and above lie past its end and are expected to give 250.
                    view.Medical.ValuesOfInterestLookupTable.Table = Enumerable.Range(0, 251).Select(i => (byte)i).ToArray();
                    view.Medical.ValuesOfInterestLookupTable.Enabled = valuesOfInterest;
                    // With only the modality table, values span 0..3000, and a window of centre
                    // 1500 and width 3000 spreads them as 1000 / 3000 * 255 = 85 and 170. Without
                    // either table, the raw 100..103 are expected to give the same grays from the
                    // default window.
                    if (modality && !valuesOfInterest)
                    {
                        view.Medical.WindowCenter = 1500;
                        view.Medical.WindowWidth = 3000;
                    }
                    if (monochrome1)
                        view.Medical.PhotometricInterpretation = MedicalPhotometricInterpretation.Monochrome1;
                    Assert.Equal(expected, Drawn(view, 4));
                });
        }

        [Fact]
        public void GrayscaleTransformsChangeThePixels()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Bitmap bitmap = new Bitmap(3, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                ImageX image = HighGray(ix, 500, 1000, 1500, 4000);
                Medical medical = new Medical { WindowCenter = 1000, WindowWidth = 1000, PhotometricInterpretation = MedicalPhotometricInterpretation.Monochrome2 };
                using (Processor processor = new Processor(ix, image))
                    processor.ApplyGrayscaleTransform(medical);
                // The window spans 500..1500: 500 gives 0, 1000 gives 128, and 1500 and 4000 clip
                // to 255. The transformed image is expected to become 8 bits a pixel.
                Assert.Equal(new[] { 0, 128, 255, 255 }, Grays(image));
                Assert.Equal(8, image.ImageXData.BitsPerPixel);

                // Through a modality table that starts at 8, then an identity window.
                image = HighGray(ix, 7, 8, 9, 10);
                // Sample 7 lies below the first mapped value 8 and is expected to take the first
                // entry, 10. Samples 8, 9 and 10 map to 10, 60 and 200, and the 0..255 window
                // passes them through unchanged.
                medical.ModalityLookupTable.FirstValueMapped = 8;
                medical.ModalityLookupTable.Table = new byte[] { 10, 60, 200 };
                medical.ModalityLookupTable.Enabled = true;
                medical.WindowCenter = 127.5;
                medical.WindowWidth = 255;
                using (Processor processor = new Processor(ix, image))
                    processor.ApplyGrayscaleTransform(medical);
                Assert.Equal(new[] { 10, 10, 60, 200 }, Grays(image));

                // Standard on 40, 120, 200: (v + 10 - 100 / 2) * 255 / (255 - 100).
                for (int i = 0; i < 3; i++)
                    bitmap.SetPixel(i, 0, Color.FromArgb(40 + 80 * i, 40 + 80 * i, 40 + 80 * i));
                image = ImageX.FromBitmap(ix, bitmap);
                using (Processor processor = new Processor(ix, image))
                    processor.ApplyGrayscaleTransform(10, 100);
                // Worked through the formula: 40 gives 0, 120 gives 80 * 255 / 155 ≈ 131.6,
                // rounded to 132, and 200 gives about 263, which clips to 255.
                Assert.Equal(new[] { 0, 132, 255 }, Grays(image));
                Assert.Equal(8, image.ImageXData.BitsPerPixel);

                // One red pixel makes the bitmap non-gray, and the two-value transform is then
                // expected to fail with ErrorInvalidFormat.
                bitmap.SetPixel(0, 0, Color.Red);
                using (Processor processor = new Processor(ix, ImageX.FromBitmap(ix, bitmap)))
                    Assert.Equal(Result.ErrorInvalidFormat, Assert.Throws<ProcessorException>(() => processor.ApplyGrayscaleTransform(0, 0)).Result);
            }
        }
    }
}
