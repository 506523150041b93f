using System;
using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class FilterTests
    {
        private static readonly Color Dark = Color.FromArgb(64, 64, 64);
        private static readonly Color Light = Color.FromArgb(192, 192, 192);

        private static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }

        /// <summary>A white 7x7 bitmap with one black pixel at (3, 3).</summary>
        private static Bitmap Speck()
        {
            Bitmap bitmap = Filled(7, 7, Color.White);
            bitmap.SetPixel(3, 3, Color.Black);
            return bitmap;
        }

        /// <summary>8x4, dark left half, light right half.</summary>
        private static Bitmap Edge()
        {
            Bitmap bitmap = Filled(8, 4, Light);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(Dark)) g.FillRectangle(brush, 0, 0, 4, 4);
            return bitmap;
        }

        /// <summary>Runs op on an image made from input (and a source image when given).</summary>
        private static Bitmap Run(Bitmap input, Bitmap source, Action<Processor, ImageX> op)
        {
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromBitmap(ix, input))
            using (ImageX other = source == null ? null : ImageX.FromBitmap(ix, source))
            using (Processor processor = new Processor(ix, image))
            {
                op(processor, other);
                return image.ToBitmap();
            }
        }

        private static Bitmap Process(Bitmap input, Action<Processor> op)
        {
            return Run(input, null, (p, s) => op(p));
        }

        private static int R(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).R;
        }

        [Fact]
        public void DilateGrowsASingleDarkPixel()
        {
            using (Bitmap input = Speck())
            using (Bitmap output = Process(input, p => p.Dilate()))
            {
                Assert.Equal(0, R(output, 2, 2));
                Assert.Equal(0, R(output, 4, 3));
                Assert.Equal(255, R(output, 1, 3));
            }
        }

        [Theory]
        [InlineData("Erode")]
        [InlineData("Median")]
        [InlineData("Despeckle")]
        public void SingleDarkPixelGoes(string op)
        {
            using (Bitmap input = Speck())
            using (Bitmap output = Process(input, p =>
            {
                if (op == "Erode") p.Erode();
                else if (op == "Median") p.Median();
                else p.Despeckle();
            }))
            {
                Assert.Equal(255, R(output, 3, 3));
            }
        }

        [Theory]
        [InlineData("Blur", true)]
        [InlineData("Soften", true)]
        [InlineData("Sharpen", false)]
        [InlineData("Unsharpen", false)]
        public void HardEdgeSoftensOrSteepens(string op, bool softer)
        {
            using (Bitmap input = Edge())
            using (Bitmap output = Process(input, p =>
            {
                if (op == "Blur") p.Blur();
                else if (op == "Soften") p.Soften(10, SoftenFilter.SoftenFilter1);
                else if (op == "Sharpen") p.Sharpen(5, SharpenFilter.SharpenFilter1);
                else p.Unsharpen(10, UnsharpenFilter.UnsharpenFilter1);
            }))
            {
                Assert.Equal(softer, R(output, 3, 1) > 64);
                Assert.Equal(softer, R(output, 4, 1) < 192);
                Assert.Equal(64, R(output, 0, 1));
            }
        }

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
            using (Bitmap output = Process(input, p =>
            {
                p.SetArea(new RectangleF(0, 0, 8, 2));
                p.Blur();
            }))
            {
                Assert.True(R(output, 3, 0) > 64);
                Assert.Equal(64, R(output, 3, 3));
            }
        }

        [Fact]
        public void MosaicMakesBlocksOfOneColour()
        {
            using (Bitmap input = Filled(8, 8, Color.White))
            {
                for (int y = 0; y < 8; y++)
                    for (int x = 0; x < 8; x++) input.SetPixel(x, y, Color.FromArgb(x * 30, y * 30, 0));
                using (Bitmap output = Process(input, p => p.Mosaic(4)))
                {
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                            Assert.Equal(output.GetPixel(x / 4 * 4, y / 4 * 4), output.GetPixel(x, y));
                    Assert.Equal(Color.FromArgb(45, 45, 0).ToArgb(), output.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(165, 165, 0).ToArgb(), output.GetPixel(4, 4).ToArgb());
                }
            }
        }

        [Theory]
        [InlineData(new short[] { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, 1, 0, 64, 192)]
        [InlineData(new short[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 9, 0, 107, 149)]
        [InlineData(new short[] { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, 1, 10, 192, 255)]
        public void MatrixConvolvesOverTheDivisorWithTheIntensityAsBias(short[] kernel, short divisor, short intensity,
            int left, int right)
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
            {
                using (Bitmap output = Process(input, p => p.Emboss()))
                {
                    Assert.Equal(128, R(output, 0, 1));
                    Assert.True(R(output, 4, 1) > 128);
                }
                using (Bitmap output = Process(input, p => p.Outline()))
                {
                    Assert.Equal(255, R(output, 0, 1));
                    Assert.Equal(0, R(output, 4, 1));
                }
                using (Bitmap output = Process(input, p => p.Diffuse()))
                {
                    int moved = 0;
                    for (int x = 2; x < 6; x++) moved += R(output, x, 0) != R(input, x, 0) ? 1 : 0;
                    Assert.Equal(64, R(output, 0, 1));
                    Assert.Equal(192, R(output, 7, 1));
                    Assert.True(moved > 0);
                }
            }
        }

        [Theory]
        [InlineData(2, 0, 6, 4, 1, 4)]
        [InlineData(0, -3, 2, 0, 2, 5)]
        public void MotionBlurSmearsAlongTheVelocity(int vx, int vy, int x, int y, int behindX, int behindY)
        {
            using (Bitmap input = Filled(12, 9, Color.White))
            {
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
            using (Bitmap input = Filled(16, 16, Color.Gray))
            using (Bitmap first = Process(input, p => p.Noise(10, 50)))
            using (Bitmap second = Process(input, p => p.Noise(10, 50)))
            {
                int changed = 0;
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                    {
                        if (first.GetPixel(x, y) != input.GetPixel(x, y)) changed++;
                        Assert.Equal(first.GetPixel(x, y), second.GetPixel(x, y));
                    }
                Assert.InRange(changed, 1, 255);
            }
        }

        [Theory]
        [InlineData(ButtonStyle.Raised, 191, 64)]
        [InlineData(ButtonStyle.Recessed, 64, 191)]
        public void ButtonizeLightensOneBorderAndDarkensTheOther(ButtonStyle style, int topLeft, int bottomRight)
        {
            using (Bitmap input = Filled(10, 10, Color.FromArgb(128, 128, 128)))
            using (Bitmap output = Process(input, p => p.Buttonize(style, 2, 50)))
            {
                Assert.Equal(topLeft, R(output, 1, 5));
                Assert.Equal(topLeft, R(output, 5, 0));
                Assert.Equal(bottomRight, R(output, 8, 5));
                Assert.Equal(bottomRight, R(output, 5, 9));
                Assert.Equal(128, R(output, 5, 5));
            }
        }

        [Fact]
        public void MergePutsTheSourceAtTheArea()
        {
            using (Bitmap input = Filled(10, 10, Color.White))
            using (Bitmap red = Filled(3, 3, Color.Red))
            using (Bitmap output = Run(input, red, (p, s) =>
            {
                p.SetArea(new RectangleF(4, 4, 3, 3));
                p.Merge(ref s, MergeSize.UseMergeArea, MergeStyle.Normal, false, Color.Black, 100, 0);
            }))
            {
                Assert.Equal(Color.Red.ToArgb(), output.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), output.GetPixel(4, 6).ToArgb());
                Assert.Equal(Color.White.ToArgb(), output.GetPixel(3, 3).ToArgb());
                Assert.Equal(Color.White.ToArgb(), output.GetPixel(7, 7).ToArgb());
            }
        }

        [Theory]
        [InlineData(MergeStyle.Normal, 180)]
        [InlineData(MergeStyle.Intensity, 167)]
        [InlineData(MergeStyle.Highlight, 180)]
        [InlineData(MergeStyle.Shadow, 120)]
        public void MergeStyleWeighsTheLighterSource(MergeStyle style, int expected)
        {
            using (Bitmap input = Filled(4, 4, Color.FromArgb(100, 100, 100)))
            using (Bitmap source = Filled(4, 4, Color.FromArgb(200, 200, 200)))
            using (Bitmap output = Run(input, source, (p, s) =>
                p.Merge(ref s, MergeSize.Crop, style, false, Color.Black, 80, 20)))
            {
                Assert.Equal(expected, R(output, 2, 2));
            }
        }

        [Theory]
        [InlineData(MergeSize.Crop, false, true, false)]
        [InlineData(MergeSize.Resize, false, true, true)]
        [InlineData(MergeSize.Crop, true, false, false)]
        public void MergeSizeAndTransparentColourChooseThePixels(MergeSize size, bool transparent, bool nearRed, bool farRed)
        {
            using (Bitmap input = Filled(6, 6, Color.White))
            using (Bitmap red = Filled(2, 2, Color.Red))
            using (Bitmap output = Run(input, red, (p, s) =>
                p.Merge(ref s, size, MergeStyle.Normal, transparent, Color.Red, 100, 0)))
            {
                Assert.Equal(nearRed, output.GetPixel(1, 1).ToArgb() == Color.Red.ToArgb());
                Assert.Equal(farRed, output.GetPixel(4, 4).ToArgb() == Color.Red.ToArgb());
            }
        }

        [Theory]
        [InlineData(MergeStyle.Normal, true)]
        [InlineData(MergeStyle.Intensity, false)]
        [InlineData(MergeStyle.Highlight, false)]
        [InlineData(MergeStyle.Shadow, false)]
        public void TwoOneBitImagesMergeOnlyNormally(MergeStyle style, bool allowed)
        {
            using (Bitmap input = new Bitmap(8, 8, PixelFormat.Format1bppIndexed))
            using (Bitmap source = new Bitmap(8, 8, PixelFormat.Format1bppIndexed))
            {
                Action merge = () => Run(input, source, (p, s) =>
                    p.Merge(ref s, MergeSize.Crop, style, false, Color.Black, 100, 0)).Dispose();
                if (allowed) merge();
                else Assert.Equal(Result.ErrorInvalidOption, Assert.Throws<ProcessorException>(merge).Result);
            }
        }

        [Theory]
        [InlineData("MergeAreaOff", Result.ErrorInvalidOption)]
        [InlineData("DisposedSource", Result.ErrorInvalidHandle)]
        [InlineData("NoBevel", Result.ErrorInvalidOption)]
        [InlineData("UnknownFilter", Result.ErrorInvalidOption)]
        public void WorkerRefusesWhatOnlyItCanJudge(string fault, Result expected)
        {
            using (Bitmap input = Filled(6, 6, Color.White))
            {
                ProcessorException e = Assert.Throws<ProcessorException>(() => Run(input, input, (p, s) =>
                {
                    if (fault == "MergeAreaOff")
                        p.Merge(ref s, MergeSize.UseMergeArea, MergeStyle.Normal, false, Color.Black, 100, 0);
                    else if (fault == "DisposedSource")
                    {
                        s.Dispose();
                        p.Merge(ref s, MergeSize.Crop, MergeStyle.Normal, false, Color.Black, 100, 0);
                    }
                    else if (fault == "NoBevel") p.Buttonize(ButtonStyle.Raised, 0, 50);
                    else p.Sharpen(5, (SharpenFilter)3);
                }));
                Assert.Equal(expected, e.Result);
            }
        }
    }
}
