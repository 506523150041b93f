using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class RepairTests
    {
        private static readonly Color Skin = Color.FromArgb(230, 180, 150);
        private static readonly Color EyeRed = Color.FromArgb(200, 30, 30);

        /// <summary>A picture of one colour with filled shapes (ellipses or rectangles) on it.</summary>
        private static Bitmap Picture(int w, int h, Color back, Color fore, bool ellipses, params Rectangle[] shapes)
        {
            Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (SolidBrush brush = new SolidBrush(fore))
            {
                g.SmoothingMode = SmoothingMode.None;
                g.Clear(back);
                foreach (Rectangle r in shapes)
                {
                    if (ellipses) g.FillEllipse(brush, r); else g.FillRectangle(brush, r);
                }
            }
            return bitmap;
        }

        /// <summary>Runs op on an image of the bitmap and hands back its result as a bitmap.</summary>
        private static Bitmap Process(Bitmap source, Action<Processor> op)
        {
            using (ImagXpress ix = new ImagXpress())
            using (Processor p = new Processor(ix, ImageX.FromBitmap(ix, source)))
            {
                op(p);
                return p.Image.ToBitmap();
            }
        }

        /// <summary>A row of a bitmap, read through f.</summary>
        private static int[] Row(Bitmap b, Func<Color, int> f)
        {
            int[] row = new int[b.Width];
            for (int x = 0; x < b.Width; x++) row[x] = f(b.GetPixel(x, 0));
            return row;
        }

        private static void Fails(Result expected, Bitmap source, Action<Processor> op)
        {
            Assert.Equal(expected, Assert.Throws<ProcessorException>(() => Process(source, op)).Result);
        }

        /// <summary>Two pupils and a mouth (red, but long: no eye).</summary>
        private static Bitmap Face()
        {
            return Picture(120, 90, Skin, EyeRed, true, new Rectangle(30, 30, 12, 12), new Rectangle(78, 30, 12, 12),
                new Rectangle(40, 70, 40, 6));
        }

        private static bool IsDarkGray(Color c)
        {
            return c.R == c.G && c.G == c.B && c.R < 60;
        }

        [Fact]
        public void AutoRemoveRedeyeDarkensBothPupilsAndReportsThem()
        {
            using (Bitmap face = Face())
            using (Bitmap result = Process(face, p =>
            {
                p.AutoRemoveRedeye(RedeyeShade.Normal, RedeyeGlare.None, false);
                Assert.Equal(2, p.Redeyes.Count);
                for (int i = 0; i < 2; i++)
                {
                    RedeyeRectangle r = p.Redeyes[i];
                    Assert.Equal(new[] { 30 + 48 * i, 30, 12, 12 }, new[] { r.Xposition, r.Yposition, r.Width, r.Height });
                    Assert.InRange(r.Confidence, 60, 100);
                }
            }))
            {
                Assert.True(IsDarkGray(result.GetPixel(36, 36)));
                Assert.True(IsDarkGray(result.GetPixel(84, 36)));
                Assert.Equal(EyeRed.ToArgb(), result.GetPixel(60, 73).ToArgb());
                Assert.Equal(Skin.ToArgb(), result.GetPixel(10, 10).ToArgb());
            }
        }

        [Fact]
        public void OwnRectangleRepairsOnlyItsPupilAndMustHoldOne()
        {
            RedeyeCollection mine = new RedeyeCollection();
            mine.Add(new RedeyeRectangle { Xposition = 70, Yposition = 22, Width = 28, Height = 28, Confidence = 90 });
            using (Bitmap face = Face())
            using (Bitmap result = Process(face, p => { p.Redeyes = mine; p.AutoRemoveRedeye(RedeyeShade.Normal, RedeyeGlare.None, true); }))
            {
                Assert.Equal(EyeRed.ToArgb(), result.GetPixel(36, 36).ToArgb());
                Assert.True(IsDarkGray(result.GetPixel(84, 36)));
            }
            RedeyeCollection skin = new RedeyeCollection();
            skin.Add(new RedeyeRectangle { Xposition = 0, Yposition = 0, Width = 20, Height = 20, Confidence = 90 });
            using (Bitmap face = Face())
            {
                Fails(Result.ErrorInvalidOption, face, p => { p.Redeyes = skin; p.AutoRemoveRedeye(RedeyeShade.Normal, RedeyeGlare.None, true); });
            }
        }

        [Theory]
        [InlineData(RedeyeShade.Light, RedeyeGlare.None, 48, 153)]
        [InlineData(RedeyeShade.Normal, RedeyeGlare.Slight, 32, 178)]
        [InlineData(RedeyeShade.Dark, RedeyeGlare.Full, 16, 255)]
        public void ShadeSetsTheDarknessAndGlareTheHighlight(RedeyeShade shade, RedeyeGlare glare, int pupil, int highlight)
        {
            // A pupil with a white glint in its middle.
            using (Bitmap eye = Picture(80, 80, Skin, EyeRed, true, new Rectangle(30, 30, 14, 14)))
            {
                eye.SetPixel(36, 36, Color.White);
                eye.SetPixel(37, 37, Color.White);
                using (Bitmap result = Process(eye, p => p.RemoveRedeye(RedeyePrecision.HighPerformance, shade, glare)))
                {
                    Assert.Equal(Color.FromArgb(pupil, pupil, pupil).ToArgb(), result.GetPixel(33, 38).ToArgb());
                    Assert.Equal(Color.FromArgb(highlight, highlight, highlight).ToArgb(), result.GetPixel(36, 36).ToArgb());
                }
            }
        }

        [Theory]
        [InlineData(RedeyePrecision.HighPerformance, true)]
        [InlineData(RedeyePrecision.HighPrecision, false)]
        public void PrecisionDecidesOnLessRoundBlobs(RedeyePrecision precision, bool repaired)
        {
            // A 10 x 6 red block: compact, but far from a disc.
            using (Bitmap block = Picture(80, 80, Skin, EyeRed, false, new Rectangle(30, 30, 10, 6)))
            using (Bitmap result = Process(block, p => p.RemoveRedeye(precision, RedeyeShade.Normal, RedeyeGlare.None)))
            {
                Assert.Equal(repaired, IsDarkGray(result.GetPixel(34, 32)));
            }
        }

        [Theory]
        [InlineData(200, 30, DefectType.DarkOnLight, 0, true)]
        [InlineData(200, 30, DefectType.LightOnDark, 0, false)]
        [InlineData(40, 220, DefectType.LightOnDark, 0, true)]
        [InlineData(200, 30, DefectType.DarkOnLight, 150, false)]
        public void RemoveDustClearsSpecksOfItsType(int back, int speck, DefectType type, int threshold, bool removed)
        {
            Color b = Color.FromArgb(back, back, back), s = Color.FromArgb(speck, speck, speck);
            using (Bitmap flat = Picture(40, 40, b, s, false, new Rectangle(10, 10, 2, 2), new Rectangle(25, 28, 1, 2)))
            using (Bitmap result = Process(flat, p => p.RemoveDust(threshold, 0, 0, type)))
            {
                Color expected = removed ? b : s;
                Assert.Equal(expected.ToArgb(), result.GetPixel(10, 11).ToArgb());
                Assert.Equal(expected.ToArgb(), result.GetPixel(25, 29).ToArgb());
                Assert.Equal(b.ToArgb(), result.GetPixel(30, 10).ToArgb());
            }
        }

        [Theory]
        [InlineData(DefectType.DarkOnLight, true)]
        [InlineData(DefectType.LightOnDark, false)]
        public void RemoveScratchesClearsTheLineBetweenItsPoints(DefectType type, bool removed)
        {
            // A dark line, and a dark block off the line that must stay.
            using (Bitmap scratched = Picture(60, 40, Color.FromArgb(210, 200, 190), Color.Black, false,
                new Rectangle(5, 20, 50, 1), new Rectangle(30, 5, 6, 6)))
            using (Bitmap result = Process(scratched, p => p.RemoveScratches(new Point(5, 20), new Point(54, 20), 3, 0, 0, 0, type)))
            {
                Assert.Equal(removed ? Color.FromArgb(210, 200, 190).ToArgb() : Color.Black.ToArgb(), result.GetPixel(30, 20).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), result.GetPixel(33, 8).ToArgb());
            }
        }

        [Fact]
        public void SeparatedRgbPlanesJoinBackIntoTheImage()
        {
            using (Bitmap colours = Picture(30, 20, Color.FromArgb(10, 120, 250), Color.FromArgb(240, 60, 5), false, new Rectangle(5, 5, 10, 8)))
            using (Bitmap result = Process(colours, p =>
            {
                Bitmap r, g, b, a;
                p.ColorSeparation(SeparationType.Rgb, out r, out g, out b, out a);
                Assert.Null(a);
                Assert.Equal(PixelFormat.Format8bppIndexed, r.PixelFormat);
                Assert.Equal(240, r.GetPixel(6, 6).R);
                Assert.Equal(250, b.GetPixel(0, 0).R);
                p.ColorJoin(JoinType.Rgb, r, g, b, null);
            }))
            {
                for (int y = 0; y < 20; y++)
                    for (int x = 0; x < 30; x++)
                        Assert.Equal(colours.GetPixel(x, y).ToArgb(), result.GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void CmykPlanesTakeOutBlackAndJoinFromHandles()
        {
            using (Bitmap cyan = Picture(8, 8, Color.Cyan, Color.FromArgb(100, 100, 100), false, new Rectangle(0, 0, 4, 8)))
            using (Bitmap result = Process(cyan, p =>
            {
                IntPtr c, m, y, k;
                p.ColorSeparation(SeparationType.Cmyk, out c, out m, out y, out k);
                Bitmap[] planes = Array.ConvertAll(new[] { c, m, y, k }, h => Image.FromHbitmap(h));
                Assert.Equal(new[] { 255, 0, 0, 0 }, Array.ConvertAll(planes, b => (int)b.GetPixel(6, 0).R));
                Assert.Equal(new[] { 0, 0, 0, 155 }, Array.ConvertAll(planes, b => (int)b.GetPixel(1, 0).R));
                p.ColorJoin(JoinType.Cmyk, c, m, y, k);
            }))
            {
                Assert.Equal(Color.Cyan.ToArgb(), result.GetPixel(6, 3).ToArgb());
                Assert.Equal(Color.FromArgb(100, 100, 100).ToArgb(), result.GetPixel(1, 3).ToArgb());
            }
        }

        [Fact]
        public void AlphaPlaneIsAddedReadInvertedFilledAndFlattened()
        {
            using (Bitmap plane = new Bitmap(4, 1, PixelFormat.Format8bppIndexed))
            using (Bitmap red = Picture(4, 1, Color.Red, Color.Red, false))
            {
                ColorPalette pal = plane.Palette;
                for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
                plane.Palette = pal;
                BitmapData bd = plane.LockBits(new Rectangle(0, 0, 4, 1), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                System.Runtime.InteropServices.Marshal.Copy(new byte[] { 0, 51, 128, 255 }, 0, bd.Scan0, 4);
                plane.UnlockBits(bd);
                using (Bitmap withAlpha = Process(red, p =>
                {
                    p.AlphaAdd(plane);
                    Assert.Equal(51, p.AlphaGet(1, 0));
                    p.AlphaInvert();
                    Assert.Equal(204, p.AlphaGet(1, 0));
                    p.AlphaSet(0, 0, 9);
                    using (Bitmap a = p.GetAlphaChannelAsBitmap())
                        Assert.Equal(new[] { 9, 204, 127, 0 }, Row(a, c => c.R));
                }))
                {
                    Assert.Equal(PixelFormat.Format32bppArgb, withAlpha.PixelFormat);
                    Assert.Equal(Color.FromArgb(127, 255, 0, 0), withAlpha.GetPixel(2, 0));
                }
                using (Bitmap flat = Process(red, p => { p.AlphaAdd(plane); p.AlphaFlatten(Color.White); }))
                {
                    Assert.Equal(PixelFormat.Format24bppRgb, flat.PixelFormat);
                    Assert.Equal(new[] { 255, 204, 127, 0 }, Row(flat, c => c.G));
                    Assert.Equal(new[] { 255, 255, 255, 255 }, Row(flat, c => c.R));
                }
                using (Bitmap filled = Process(red, p => { p.AlphaAdd(plane); p.AlphaFill(77); }))
                    Assert.Equal(77, filled.GetPixel(3, 0).A);
            }
        }

        [Fact]
        public void ImageWithoutAlphaRefusesAlphaWorkButRemoveIsHarmless()
        {
            using (Bitmap red = Picture(4, 4, Color.Red, Color.Red, false))
            using (Bitmap plane = new Bitmap(3, 3, PixelFormat.Format8bppIndexed))
            {
                Fails(Result.ErrorInvalidFormat, red, p => p.AlphaGet(0, 0));
                Fails(Result.ErrorInvalidFormat, red, p => p.AlphaInvert());
                Fails(Result.ErrorInvalidFormat, red, p => p.AlphaFlatten(Color.White));
                Fails(Result.ErrorInvalidFormat, red, p => p.GetAlphaChannelAsBitmap());
                Bitmap a, b, c, d;
                Fails(Result.ErrorInvalidFormat, red, p => p.ColorSeparation(SeparationType.Rgba, out a, out b, out c, out d));
                Fails(Result.ErrorInvalidOption, red, p => p.AlphaAdd(plane));
                using (Bitmap same = Process(red, p => p.AlphaRemove()))
                    Assert.Equal(PixelFormat.Format24bppRgb, same.PixelFormat);
            }
        }
    }
}
