/*
 * Checks Processor's neighbourhood filters, mosaic, matrix, emboss, motion blur, noise, buttonize
 * and merge by running each one on tiny synthetic bitmaps and reading single pixels back. Run is
 * the single path through the SDK. It wraps the input bitmap, and an optional second source, in
 * ImageX objects under a fresh ImagXpress. It then hands a Processor bound to the input image to
 * the operation and returns that image as a new Bitmap. Most fixtures are gray, so the red channel
 * read by R stands for the whole pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Graphics.Clear fills every pixel, so the bitmap starts as one uniform 24-bit gray and
        /// only the pixels a fixture sets afterwards differ.
        /// </summary>
        private static Bitmap Filled(int width, int height, int gray)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(gray, gray, gray));
            return bitmap;
        }

        // White 7x7, black pixels at (3, 3) and in the corner (6, 6).
        private static Bitmap Speck()
        {
            // At 7 x 7, the dark pixel at (6, 6) sits in the image corner, so the filters must
            // also handle a pixel with only three neighbours inside the image.
            Bitmap bitmap = Filled(7, 7, 255);
            bitmap.SetPixel(3, 3, Color.Black);
            bitmap.SetPixel(6, 6, Color.Black);
            return bitmap;
        }

        // 8x4, gray 64 left half, gray 192 right half.
        private static Bitmap Edge()
        {
            // Clearing to 192 and then painting columns 0 to 3 at 64 puts the hard edge between x
            // = 3 and x = 4. Every filter test reads exactly those two columns.
            Bitmap bitmap = Filled(8, 4, 192);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(Color.FromArgb(64, 64, 64))) g.FillRectangle(brush, 0, 0, 4, 4);
            return bitmap;
        }

        /// <summary>
        /// The processed result is always read from the input's ImageX, not from the source. A null
        /// source gives a null other, which the using statement skips on disposal. Disposing the
        /// ImagXpress last keeps it alive while both images and the processor are released.
        /// </summary>
        private static Bitmap Run(Bitmap input, Bitmap source, Action<Processor, ImageX> op)
        {
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromBitmap(ix, input))
            using (ImageX other = source == null ? null : ImageX.FromBitmap(ix, source))
            using (Processor processor = new Processor(ix, image))
            {
                op(processor, other);
                // ToBitmap is called inside the using block because the ImageX and its ImagXpress
                // are disposed as soon as Run returns.
                return image.ToBitmap();
            }
        }

        private static Bitmap Process(Bitmap input, Action<Processor> op)
        {
            // Adapts a single-argument operation to Run by passing no source and ignoring the
            // second lambda parameter.
            return Run(input, null, (p, s) => op(p));
        }

        private static Bitmap Process(Bitmap input, string op)
        {
            return Process(input, p =>
            {
                // Any name not matched here falls through to Unsharpen, so a misspelt test case
                // would quietly run Unsharpen instead.
                if (op == "Dilate") p.Dilate();
                else if (op == "Erode") p.Erode();
                else if (op == "Median") p.Median();
                else if (op == "Despeckle") p.Despeckle();
                else if (op == "Blur") p.Blur();
                else if (op == "Soften") p.Soften(10, SoftenFilter.SoftenFilter1);
                else if (op == "Sharpen") p.Sharpen(5, SharpenFilter.SharpenFilter1);
                else p.Unsharpen(10, UnsharpenFilter.UnsharpenFilter1);
            });
        }

        /// <summary>
        /// Reads only the red channel. On the gray fixtures it equals the gray level, for example
        /// 64 or 192 on the Edge image.
        /// </summary>
        private static int R(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).R;
        }

        private static bool IsRed(Bitmap bitmap, int x, int y)
        {
            // Compares packed ARGB values, so a pixel counts as red only when it is exactly opaque
            // 255, 0, 0 and not merely reddish.
            return bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
        }

        /// <summary>
        /// Dilate spreads the dark speck, so its diagonal neighbour (2, 2) turns black as well. The
        /// other three operations remove an isolated dark pixel. In every case (1, 3), two pixels
        /// away from the speck, stays white.
        /// </summary>
        [Theory]
        [InlineData("Dilate", 0)]
        [InlineData("Erode", 255)]
        [InlineData("Median", 255)]
        [InlineData("Despeckle", 255)]
        public void SingleDarkPixelGrowsOrGoes(string op, int around)
        {
            using (Bitmap input = Speck())
            using (Bitmap output = Process(input, op))
            {
                Assert.Equal(around, R(output, 3, 3));
                Assert.Equal(around, R(output, 2, 2));
                Assert.Equal(255, R(output, 1, 3));
                // The corner speck at (6, 6) checks that the image border gets the same treatment
                // as the interior.
                Assert.Equal(around, R(output, 6, 6));
            }
        }

        /// <summary>
        /// The edge lies between x = 3 (64) and x = 4 (192). Smoothing filters pull both sides
        /// toward each other. Sharpening ones must not, so for them (3, 1) stays at or below 64 and
        /// (4, 1) at or above 192.
        /// </summary>
        [Theory]
        [InlineData("Blur", true)]
        [InlineData("Soften", true)]
        [InlineData("Sharpen", false)]
        [InlineData("Unsharpen", false)]
        public void HardEdgeSoftensOrSteepens(string op, bool softer)
        {
            using (Bitmap input = Edge())
            using (Bitmap output = Process(input, op))
            {
                Assert.Equal(softer, R(output, 3, 1) > 64);
                Assert.Equal(softer, R(output, 4, 1) < 192);
                // Column 0 and its neighbours are all 64, so every one of these filters must leave
                // that flat region untouched.
                Assert.Equal(64, R(output, 0, 1));
            }
        }

        /// <summary>
        /// Around the speck at (3, 3), the cases show which neighbours each filter variant reaches.
        /// SoftenFilter0 darkens the neighbours above and to the left but not the diagonal one,
        /// SoftenFilter1 reaches all three, and SoftenFilter2 reaches only the left one.
        /// </summary>
        [Theory]
        [InlineData(SoftenFilter.SoftenFilter0, true, false, true)]
        [InlineData(SoftenFilter.SoftenFilter1, true, true, true)]
        [InlineData(SoftenFilter.SoftenFilter2, false, false, true)]
        public void FilterEnumChoosesTheNeighbours(SoftenFilter filter, bool above, bool diagonal, bool left)
        {
            using (Bitmap input = Speck())
            using (Bitmap output = Process(input, p => p.Soften(10, filter)))
            {
                Assert.Equal(above, R(output, 3, 2) < 255);
                Assert.Equal(diagonal, R(output, 2, 2) < 255);
                Assert.Equal(left, R(output, 2, 3) < 255);
            }
        }

        [Fact]
        public void FilterStaysInsideTheArea()
        {
            using (Bitmap input = Edge())
            using (Bitmap output = Process(input, p => { p.SetArea(new RectangleF(0, 0, 8, 2)); p.Blur(); }))
            {
                Assert.True(R(output, 3, 0) > 64);
                Assert.Equal(64, R(output, 3, 3));
            }
        }

        [Fact]
        public void MosaicMakesBlocksOfOneColour()
        {
            using (Bitmap input = Filled(8, 8, 0))
            {
                for (int y = 0; y < 8; y++)
                    for (int x = 0; x < 8; x++) input.SetPixel(x, y, Color.FromArgb(x * 30, y * 30, 0));
                using (Bitmap output = Process(input, p => p.Mosaic(4)))
                {
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                            Assert.Equal(output.GetPixel(x / 4 * 4, y / 4 * 4), output.GetPixel(x, y));
                    // The red channel averages each block's columns. Columns 0 to 3 give (0 + 30 +
                    // 60 + 90) / 4 = 45 and columns 4 to 7 give (120 + 150 + 180 + 210) / 4 = 165.
                    Assert.Equal(45, R(output, 0, 0));
                    Assert.Equal(165, R(output, 4, 4));
                }
            }
        }

        /// <summary>
        /// The identity kernel leaves the edge at 64 and 192. The all-ones kernel with divisor 9
        /// averages three columns: at x = 3, (6 * 64 + 3 * 192) / 9 = 106.7, which rounds to 107,
        /// and at x = 4, (3 * 64 + 6 * 192) / 9 = 149.3, which rounds to 149. An intensity of 10 on
        /// the identity kernel brightens both sides, to 192 and to a clipped 255.
        /// </summary>
        [Theory]
        [InlineData(new short[] { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, 1, 0, 64, 192)]
        [InlineData(new short[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 9, 0, 107, 149)]
        [InlineData(new short[] { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, 1, 10, 192, 255)]
        public void MatrixConvolvesWithTheIntensityAsBias(short[] kernel, short divisor, short intensity, int left, int right)
        {
            using (Bitmap input = Edge())
            using (Bitmap output = Process(input, p => p.Matrix(kernel, divisor, intensity)))
            {
                Assert.Equal(left, R(output, 3, 1));
                Assert.Equal(right, R(output, 4, 1));
            }
        }

        [Fact]
        public void EmbossOutlineAndDiffuseWorkOnEdges()
        {
            using (Bitmap input = Edge())
            using (Bitmap emboss = Process(input, p => p.Emboss()))
            using (Bitmap outline = Process(input, p => p.Outline()))
            using (Bitmap diffuse = Process(input, p => p.Diffuse()))
            {
                // On a flat area, emboss yields the mid gray 128 and outline yields white. At the
                // rising edge, emboss goes above 128 and outline goes black.
                Assert.Equal(128, R(emboss, 0, 1));
                Assert.True(R(emboss, 4, 1) > 128);
                Assert.Equal(255, R(outline, 0, 1));
                Assert.Equal(0, R(outline, 4, 1));
                int moved = 0;
                // Diffuse moves pixels randomly, so the test only requires that at least one of
                // the columns 2 to 5 around the edge changes. Columns 0 and 7 lie in flat areas
                // where any moved pixel has the same value.
                for (int x = 2; x < 6; x++) moved += R(diffuse, x, 0) != R(input, x, 0) ? 1 : 0;
                Assert.True(moved > 0);
                Assert.Equal(64, R(diffuse, 0, 1));
                Assert.Equal(192, R(diffuse, 7, 1));
            }
        }

        [Theory]
        [InlineData(2, 0, 6, 4, 1, 4)]
        [InlineData(0, -3, 2, 0, 2, 5)]
        public void MotionBlurSmearsAlongTheVelocity(int vx, int vy, int x, int y, int behindX, int behindY)
        {
            using (Bitmap input = Filled(12, 9, 255))
            {
                // A single black pixel at (2, 4) on white is smeared with length 4. The pixel four
                // steps along the velocity's direction reads 204, four fifths of 255. The pixel
                // one step behind, (1, 4) or (2, 5), stays white, so the smear runs only forward.
                input.SetPixel(2, 4, Color.Black);
                using (Bitmap output = Process(input, p => p.MotionBlur(4, vx, vy)))
                {
                    Assert.Equal(204, R(output, x, y));
                    Assert.Equal(255, R(output, behindX, behindY));
                }
            }
        }

        [Fact]
        public void NoiseChangesSomePixelsRepeatably()
        {
            using (Bitmap input = Filled(16, 16, 128))
            using (Bitmap first = Process(input, p => p.Noise(10, 50)))
            using (Bitmap second = Process(input, p => p.Noise(10, 50)))
            {
                int changed = 0;
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                    {
                        changed += R(first, x, y) != 128 ? 1 : 0;
                        Assert.Equal(first.GetPixel(x, y), second.GetPixel(x, y));
                    }
                // At least one of the 256 pixels must change, and not all of them may.
                Assert.InRange(changed, 1, 255);
            }
        }

        /// <summary>
        /// With a border of 2 and intensity 50 on gray 128, the light side is 128 + (255 - 128) *
        /// 0.5 = 191.5, read as 191, and the dark side is 128 * 0.5 = 64. Raised lights the top and
        /// left borders and Recessed swaps the two.
        /// </summary>
        [Theory]
        [InlineData(ButtonStyle.Raised, 191, 64)]
        [InlineData(ButtonStyle.Recessed, 64, 191)]
        public void ButtonizeLightensOneBorderAndDarkensTheOther(ButtonStyle style, int topLeft, int bottomRight)
        {
            using (Bitmap input = Filled(10, 10, 128))
            using (Bitmap output = Process(input, p => p.Buttonize(style, 2, 50)))
            {
                // (1, 5) and (5, 0) lie in the 2-pixel left and top borders, (8, 5) and (5, 9) in
                // the right and bottom ones, and (5, 5) in the untouched centre.
                Assert.Equal(topLeft, R(output, 1, 5));
                Assert.Equal(topLeft, R(output, 5, 0));
                Assert.Equal(bottomRight, R(output, 8, 5));
                Assert.Equal(bottomRight, R(output, 5, 9));
                Assert.Equal(128, R(output, 5, 5));
            }
        }

        /// <summary>
        /// Merging a 200 source onto a 100 image with weights 80 and 20 gives Normal 0.8 * 200 +
        /// 0.2 * 100 = 180. Highlight gives the same 180 because the source is the lighter one,
        /// while Shadow gives 0.8 * 100 + 0.2 * 200 = 120.
        /// </summary>
        [Theory]
        [InlineData(MergeStyle.Normal, 180)]
        [InlineData(MergeStyle.Intensity, 167)]
        [InlineData(MergeStyle.Highlight, 180)]
        [InlineData(MergeStyle.Shadow, 120)]
        public void MergeStyleWeighsTheLighterSource(MergeStyle style, int expected)
        {
            using (Bitmap input = Filled(4, 4, 100))
            using (Bitmap source = Filled(4, 4, 200))
            using (Bitmap output = Run(input, source, (p, s) =>
                p.Merge(ref s, MergeSize.Crop, style, false, Color.Black, 80, 20)))
            {
                Assert.Equal(expected, R(output, 2, 2));
            }
        }

        [Theory]
        [InlineData(MergeSize.UseMergeArea, false, false, true)]
        [InlineData(MergeSize.Crop, false, true, false)]
        [InlineData(MergeSize.Resize, false, true, true)]
        [InlineData(MergeSize.Crop, true, false, false)]
        public void MergePutsTheRedSquareWhereTheSizeSays(MergeSize size, bool transparent, bool nearRed, bool farRed)
        {
            using (Bitmap input = Filled(6, 6, 255))
            using (Bitmap red = new Bitmap(2, 2, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                using (Bitmap output = Run(input, red, (p, s) => { p.SetArea(new RectangleF(3, 3, 2, 2));
                    p.Merge(ref s, size, MergeStyle.Normal, transparent, Color.Red, 100, 0); }))
                {
                    Assert.Equal(nearRed, IsRed(output, 1, 1));
                    Assert.Equal(farRed, IsRed(output, 4, 4));
                }
            }
        }

        /// <summary>
        /// Each case names a condition that only the processing step can reject. Crop-merging onto
        /// a 1-bit image is accepted, but Intensity style there is refused. UseMergeArea without a
        /// prior SetArea is refused, as are a disposed source, a zero-width bevel and an undefined
        /// filter value, each with its own Result.
        /// </summary>
        [Theory]
        [InlineData("OneBitNormal", Result.Ok)]
        [InlineData("OneBitIntensity", Result.ErrorInvalidOption)]
        [InlineData("MergeAreaOff", Result.ErrorInvalidOption)]
        [InlineData("DisposedSource", Result.ErrorInvalidHandle)]
        [InlineData("NoBevel", Result.ErrorInvalidOption)]
        [InlineData("UnknownFilter", Result.ErrorInvalidOption)]
        public void WorkerRefusesWhatOnlyItCanJudge(string fault, Result expected)
        {
            // The OneBit cases need an 8 x 8 1-bit indexed image. All other cases use a white 6 x
            // 6, which also serves as its own merge source.
            using (Bitmap input = fault.StartsWith("OneBit") ? new Bitmap(8, 8, PixelFormat.Format1bppIndexed) : Filled(6, 6, 255))
            {
                Action act = () => Run(input, input, (p, s) =>
                {
                    if (fault == "DisposedSource") s.Dispose();
                    if (fault == "NoBevel") p.Buttonize(ButtonStyle.Raised, 0, 50);
                    else if (fault == "UnknownFilter") p.Sharpen(5, (SharpenFilter)3);
                    else p.Merge(ref s, fault == "MergeAreaOff" ? MergeSize.UseMergeArea : MergeSize.Crop,
                        fault == "OneBitIntensity" ? MergeStyle.Intensity : MergeStyle.Normal, false, Color.Black, 100, 0);
                }).Dispose();
                if (expected == Result.Ok) act();
                else Assert.Equal(expected, Assert.Throws<ProcessorException>(act).Result);
            }
        }
    }
}
