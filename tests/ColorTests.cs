/*
 * Runs the Processor's colour and tone operations on small 24-bit images painted pixel by pixel,
 * then checks exact channel values, counts and histograms. With builds a fresh ImagXpress, bitmap,
 * ImageX and Processor for each case and disposes them all when the body returns. At reads one
 * pixel back through a new bitmap copy on each call. Further cases cover the area and region
 * limits, progress events, Blend's need for an earlier operation, palette reduction with
 * dithering, and refused arguments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class ColorTests
    {
        /// <summary>Runs body on a processor over a 24-bit image painted by color.</summary>
        private static void With(int width, int height, Func<int, int, Color> color, Action<Processor, ImageX> body)
        {
            // The nested usings dispose the processor and image first and the source bitmap last,
            // so the body runs while the bitmap is still alive.
            using (ImagXpress ix = new ImagXpress())
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bitmap.SetPixel(x, y, color(x, y));
                using (ImageX image = ImageX.FromBitmap(ix, bitmap))
                using (Processor processor = new Processor(ix, image))
                {
                    body(processor, image);
                }
            }
        }

        private static Color Gray(int v)
        {
            return Color.FromArgb(v, v, v);
        }

        /// <summary>
        /// Each call copies the whole image into a new bitmap, so a read after an operation sees
        /// that operation's result.
        /// </summary>
        private static Color At(ImageX image, int x, int y)
        {
            using (Bitmap bitmap = image.ToBitmap())
            {
                return bitmap.GetPixel(x, y);
            }
        }

        /// <summary>
        /// For x and y from 0 to 15, red runs from 0 to 240 in steps of 16 and green from 255 down
        /// to 15. Blue wraps modulo 256: for example x = 15, y = 15 gives 900 % 256 = 132.
        /// </summary>
        private static Color Ramp(int x, int y)
        {
            return Color.FromArgb(x * 16, 255 - y * 16, (x * y * 4) % 256);
        }

        [Fact]
        public void BrightnessRaisesMidGrayAndNegateTwiceGivesItBack()
        {
            // Brightness(50) is expected to take all 16 pixels from 100 to 228. Negate then gives
            // 255 − 228 = 27, and a second Negate brings back 228.
            With(4, 4, (x, y) => Gray(100), (processor, image) =>
            {
                processor.Brightness(50);
                Assert.Equal(16, processor.ColorCount(Gray(228)));
                processor.Negate();
                Assert.Equal(27, At(image, 2, 2).R);
                processor.Negate();
                Assert.Equal(228, At(image, 2, 2).R);
            });
        }

        [Theory]
        [InlineData("Gamma", 128, 221)]
        [InlineData("Posterize", 128, 255)]
        [InlineData("Solarize", 64, 63)]
        [InlineData("AutoContrast", 0, 255)]
        [InlineData("Equalize", 0, 255)]
        [InlineData("AdjustLightness", 125, 212)]
        [InlineData("ReplaceColors", 255, 192)]
        public void ToneOperationsMapKnownValues(string operation, int left, int right)
        {
            // The left four columns are 64 and the right four are 192; column 1 samples the left
            // half and column 6 the right. Solarize(100) leaves 64 alone and turns 192 into 255 −
            // 192 = 63. ReplaceColors turns 64, which lies in 60 to 70, into red, whose red
            // channel is 255, and leaves 192 as it is.
            With(8, 2, (x, y) => Gray(x < 4 ? 64 : 192), (processor, image) =>
            {
                switch (operation)
                {
                    case "Gamma": processor.Gamma(2f); break;
                    case "Posterize": processor.Posterize(3); break;
                    case "Solarize": processor.Solarize(100); break;
                    // AutoContrast and Equalize are both expected to push the two grays out to 0
                    // and 255.
                    case "AutoContrast": processor.AutoContrast(); break;
                    case "Equalize": processor.Equalize(); break;
                    case "AdjustLightness": processor.AdjustLightness(100, 0); break;
                    case "ReplaceColors": processor.ReplaceColors(Gray(60), Gray(70), Color.Red); break;
                }
                Assert.Equal(left, At(image, 1, 1).R);
                Assert.Equal(right, At(image, 6, 1).R);
            });
        }

        [Theory]
        [InlineData("AutoLevel", 0, 0, 0)]
        [InlineData("AutoColorBalance", 80, 80, 80)]
        [InlineData("AdjustColorBalance", 91, 80, 69)]
        [InlineData("AdjustRGBAbsolute", 66, 80, 120)]
        [InlineData("AdjustRGBRelative", 50, 80, 120)]
        public void ColourOperationsMoveEachChannel(string operation, int red, int green, int blue)
        {
            // Pixel (0, 0) lies in the darker half, 40, 80, 120, and the brighter half doubles
            // each channel. AutoLevel sends it to black and AutoColorBalance to the gray 80, 80,
            // 80. Both AdjustRGB modes change only the red channel, from 40 to 66 or to 50.
            With(4, 2, (x, y) => x < 2 ? Color.FromArgb(40, 80, 120) : Color.FromArgb(80, 160, 240), (processor, image) =>
            {
                if (operation == "AutoLevel") processor.AutoLevel();
                else if (operation == "AutoColorBalance") processor.AutoColorBalance();
                else if (operation == "AdjustColorBalance") processor.AdjustColorBalance(40, 50, 0, -50);
                else if (operation == "AdjustRGBAbsolute") processor.AdjustRGB(AdjustType.AbsoluteAdjust, 10, 0, 0);
                else processor.AdjustRGB(AdjustType.RelativeAdjust, 10, 0, 0);
                Assert.Equal(Color.FromArgb(red, green, blue).ToArgb(), At(image, 0, 0).ToArgb());
            });
        }

        [Fact]
        public void ColourCountsReadFourPatches()
        {
            Color[] patches = { Color.Red, Color.Lime, Color.Blue, Color.White };
            // The index (x / 3) + (y / 2) * 2 cuts the 6 x 4 image into four 3 x 2 patches of six
            // pixels each. In reading order they are red, lime, blue and white.
            With(6, 4, (x, y) => patches[(x / 3) + (y / 2) * 2], (processor, image) =>
            {
                Assert.Equal(4, processor.UniqueColors());
                Assert.Equal(6, processor.ColorCount(Color.Blue));
                int[] red, green, blue;
                // RGBColorCount fills one histogram per channel, indexed by level 0 to 255, so
                // each histogram sums to all 24 pixels. Red is 255 in the red and white patches,
                // 12 pixels. Blue is 0 in the red and lime patches, also 12.
                processor.RGBColorCount(out red, out green, out blue);
                int sum = 0;
                foreach (int count in red) sum += count;
                Assert.Equal(24, sum);
                Assert.Equal(12, red[255]);
                Assert.Equal(12, blue[0]);
            });
        }

        [Theory]
        [InlineData("area", 5, 10, 4, 10)]
        [InlineData("ellipse", 0, 10, 1, 1)]
        [InlineData("path", 1, 1, 15, 15)]
        public void AreaAndRegionLimitNegate(string kind, int inX, int inY, int outX, int outY)
        {
            With(20, 20, (x, y) => Color.Black, (processor, image) =>
            {
                // The inside points are (5, 10) in the area, (0, 10) on the ellipse's left edge
                // and (1, 1) in the triangle. The outside points are (4, 10), the corner (1, 1) of
                // the ellipse's box, and (15, 15), where 15 + 15 passes the edge x + y = 20. The
                // path is disposed before Negate runs, and the region is still expected to hold.
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddPolygon(new[] { new Point(0, 0), new Point(20, 0), new Point(0, 20) });
                    if (kind == "area") processor.SetArea(new RectangleF(5, 5, 10, 10));
                    else if (kind == "ellipse") processor.SetRegion(new RectangleF(0, 0, 20, 20), RegionType.Ellipse);
                    else processor.SetRegion(path);
                }
                processor.Negate();
                Assert.Equal(255, At(image, inX, inY).R);
                Assert.Equal(0, At(image, outX, outY).R);

                // Both the region and the area are switched off, so the second Negate covers the
                // whole image. Inside points go from 255 back to 0, and outside points go from 0
                // to 255.
                processor.DeleteRegion();
                processor.EnableArea = false;
                processor.Negate();
                Assert.Equal(0, At(image, inX, inY).R);
                Assert.Equal(255, At(image, outX, outY).R);
            });
        }

        [Fact]
        public void ProgressRisesTo100()
        {
            With(4, 50, (x, y) => Gray(y), (processor, image) =>
            {
                List<int> percents = new List<int>();
                bool complete = false;
                // With ProgressPercent at 20, at least 100 / 20 = 5 reports are expected. Each
                // must be higher than the last, and the final one must be 100 with IsComplete set.
                // The handler is attached before Equalize so it sees the whole run.
                processor.ProgressPercent = 20;
                processor.ProgressEvent += (s, e) => { percents.Add(e.PercentDone); complete = e.IsComplete; };
                processor.Equalize();
                Assert.True(percents.Count >= 5);
                for (int i = 1; i < percents.Count; i++) Assert.True(percents[i] > percents[i - 1]);
                Assert.Equal(100, percents[percents.Count - 1]);
                Assert.True(complete);
            });
        }

        [Fact]
        public void BlendMixesWithTheImageBeforeTheLastOperation()
        {
            With(4, 4, (x, y) => Gray(x < 2 ? 0 : 100), (processor, image) =>
            {
                // Blend with no earlier operation is refused. After Negate the halves are 255 and
                // 155. Blend(50) mixes them with the earlier 0 and 100, and both (0 + 255) / 2 and
                // (100 + 155) / 2 give 127.5, read back as 128.
                ProcessorException none = Assert.Throws<ProcessorException>(() => processor.Blend(50));
                Assert.Equal(Result.ErrorInvalidOption, none.Result);
                processor.Negate();
                processor.Blend(50);
                Assert.Equal(128, At(image, 0, 0).R);
                Assert.Equal(128, At(image, 3, 0).R);
            });
        }

        [Theory]
        [InlineData(1, PaletteType.BlackAndWhite, DitherType.FloydSteinberg)]
        [InlineData(4, PaletteType.Gray, DitherType.Ordered)]
        [InlineData(8, PaletteType.Gray, DitherType.ForegroundUnweighted)]
        [InlineData(4, PaletteType.ColorOptimized, DitherType.FloydSteinberg)]
        [InlineData(24, PaletteType.Gray, DitherType.Ordered)]
        public void ColorDepthLeavesOnlyPaletteColours(int bits, PaletteType paletteType, DitherType ditherType)
        {
            // Below 24 bits, every pixel must be one of the bitmap's palette entries, and with a
            // Gray palette each pixel must have equal channels. At 24 bits every pixel must keep
            // its exact Ramp colour.
            With(16, 16, Ramp, (processor, image) =>
            {
                processor.ColorDepth(bits, paletteType, ditherType);
                Assert.Equal(bits, image.ImageXData.BitsPerPixel);
                using (Bitmap bitmap = image.ToBitmap())
                {
                    HashSet<int> palette = new HashSet<int>();
                    if (bits < 24)
                        foreach (Color c in bitmap.Palette.Entries) palette.Add(c.ToArgb());
                    for (int y = 0; y < 16; y++)
                        for (int x = 0; x < 16; x++)
                        {
                            Color c = bitmap.GetPixel(x, y);
                            if (bits == 24) Assert.Equal(Ramp(x, y).ToArgb(), c.ToArgb());
                            else Assert.Contains(c.ToArgb(), palette);
                            if (paletteType == PaletteType.Gray && bits < 24) Assert.True(c.R == c.G && c.G == c.B);
                        }
                }
            });
        }

        [Theory]
        [InlineData(DitherType.FloydSteinberg)]
        [InlineData(DitherType.ForegroundUnweighted)]
        [InlineData(DitherType.Ordered)]
        public void DitherSpreadsMidGrayOverBlackAndWhite(DitherType ditherType)
        {
            // An 8 x 8 field of 128, near the middle of the range, should dither to about half
            // white: 24 to 40 of the 64 pixels, with all the rest black.
            With(8, 8, (x, y) => Gray(128), (processor, image) =>
            {
                processor.ColorDepth(1, PaletteType.BlackAndWhite, ditherType);
                long white = processor.ColorCount(Color.White);
                Assert.InRange(white, 24, 40);
                Assert.Equal(64 - white, processor.ColorCount(Color.Black));
            });
        }

        [Fact]
        public void LogicalPaletteComesFromLogPalette()
        {
            // The 12 bytes form a LOGPALETTE: a 16-bit version, a 16-bit entry count of 2, then
            // two 4-byte entries. ColorTranslator.ToWin32 puts red in the low byte, so the
            // little-endian bytes come out in the red, green, blue, flags order of a palette
            // entry.
            IntPtr logPalette = Marshal.AllocHGlobal(12);
            Marshal.WriteInt16(logPalette, 0, 0x300);
            Marshal.WriteInt16(logPalette, 2, 2);
            Marshal.WriteInt32(logPalette, 4, ColorTranslator.ToWin32(Color.Orange));
            Marshal.WriteInt32(logPalette, 8, ColorTranslator.ToWin32(Color.Navy));
            try
            {
                With(4, 4, (x, y) => x < 2 ? Color.Yellow : Color.Blue, (processor, image) =>
                {
                    // Asking for a Logical palette before LogPalette is set is refused with
                    // ErrorInvalidPropertyValue, and the image stays at 24 bits.
                    ProcessorException unset = Assert.Throws<ProcessorException>(
                        () => processor.ColorDepth(8, PaletteType.Logical, DitherType.Ordered));
                    Assert.Equal(Result.ErrorInvalidPropertyValue, unset.Result);
                    Assert.Equal(24, image.ImageXData.BitsPerPixel);

                    processor.LogPalette = logPalette;
                    // Reducing to 1 bit with this two-entry palette must leave eight orange and
                    // eight navy pixels, one colour for each yellow or blue half of the 4 x 4
                    // image.
                    processor.ColorDepth(1, PaletteType.Logical, DitherType.FloydSteinberg);
                    Assert.Equal(8, processor.ColorCount(Color.Orange));
                    Assert.Equal(8, processor.ColorCount(Color.Navy));
                });
            }
            finally
            {
                // The palette memory is freed only after With has returned and disposed the
                // processor that was given its address.
                Marshal.FreeHGlobal(logPalette);
            }
        }

        [Theory]
        [InlineData(AdjustType.AbsoluteAdjust, 50, 10, 204)]
        [InlineData(AdjustType.RelativeAdjust, 180, 25, 205)]
        public void AdjustHSLTurnsHueAndLightensByAdjustType(AdjustType adjustType, int hue, int luminance, int red)
        {
            // Both rows start from a pure red and must end at cyan, 0, 255, 255. AbsoluteAdjust
            // gets there with hue 50 from red 204, and RelativeAdjust with hue 180 from red 205.
            With(2, 2, (x, y) => Color.FromArgb(red, 0, 0), (processor, image) =>
            {
                processor.AdjustHSL(adjustType, hue, 0, luminance);
                Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), At(image, 0, 0).ToArgb());
            });
        }

        [Theory]
        [InlineData(ContrastMethod.DefaultContrast, 0, 26)]
        [InlineData(ContrastMethod.MeanContrast, 10, 70)]
        public void ContrastMethodChoosesThePivot(ContrastMethod method, int dark, int light)
        {
            // The image averages 40. MeanContrast moves 20 and 60 each ten levels further from
            // that mean, to 10 and 70, while DefaultContrast gives 0 and 26.
            With(4, 2, (x, y) => Gray(x < 2 ? 20 : 60), (processor, image) =>
            {
                processor.ContrastMethod = method;
                processor.Contrast(50);
                Assert.Equal(dark, At(image, 0, 0).R);
                Assert.Equal(light, At(image, 3, 0).R);
            });
        }

        [Fact]
        public void OutOfRangeArgumentIsRefusedAndLeavesThePixels()
        {
            With(2, 2, (x, y) => Gray(100), (processor, image) =>
            {
                // Brightness(101) is refused with ErrorInvalidOption, and the pixel read
                // afterwards is still 100, so the refused call changed nothing.
                ProcessorException e = Assert.Throws<ProcessorException>(() => processor.Brightness(101));
                Assert.Equal(Result.ErrorInvalidOption, e.Result);
                Assert.Equal(100, At(image, 0, 0).R);
            });
        }
    }
}
