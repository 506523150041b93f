/*
 * Runs the processor's repair operations on small drawn bitmaps: red-eye removal, dust and scratch
 * removal, colour separation and joining, and alpha channel editing. Picture draws a flat
 * background with hard-edged shapes. Process wraps the bitmap in a fresh ImagXpress and Processor,
 * runs one operation and returns the result, while Fails checks the ProcessorException result
 * instead. Each test then samples pixels chosen inside or outside the drawn shapes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class RepairTests
    {
        private static readonly Color Skin = Color.FromArgb(230, 180, 150);
        private static readonly Color EyeRed = Color.FromArgb(200, 30, 30);

        /// <summary>One colour (32 bits if not opaque) with filled ellipses or rectangles.</summary>
        private static Bitmap Picture(int w, int h, Color back, Color fore, bool ellipses, params Rectangle[] shapes)
        {
            // A translucent background needs 32-bit ARGB to keep its alpha; opaque pictures use
            // 24-bit RGB.
            Bitmap bitmap = new Bitmap(w, h, back.A < 255 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (SolidBrush brush = new SolidBrush(fore))
            {
                // Turning smoothing off and using SourceCopy write colours, alpha included,
                // without blending, so sampled pixels equal the given colours exactly.
                g.SmoothingMode = SmoothingMode.None;
                g.CompositingMode = CompositingMode.SourceCopy;
                g.Clear(back);
                foreach (Rectangle r in shapes)
                    if (ellipses) g.FillEllipse(brush, r); else g.FillRectangle(brush, r);
            }
            return bitmap;
        }

        /// <summary>Runs op on an image of the bitmap and hands back its result.</summary>
        private static Bitmap Process(Bitmap source, Action<Processor> op)
        {
            // Both objects are disposed on return, so the result is read out with ToBitmap inside
            // the using blocks. The op callback may also assert on the processor's state.
            using (ImagXpress ix = new ImagXpress())
            using (Processor p = new Processor(ix, ImageX.FromBitmap(ix, source)))
            {
                op(p);
                return p.Image.ToBitmap();
            }
        }

        /// <summary>Row 0 read through f.</summary>
        private static int[] Row(Bitmap b, Func<Color, int> f) => Enumerable.Range(0, b.Width).Select(x => f(b.GetPixel(x, 0))).ToArray();

        private static void Fails(Result expected, Bitmap source, Action<Processor> op) =>
            Assert.Equal(expected, Assert.Throws<ProcessorException>(() => Process(source, op)).Result);

        /// <summary>Two pupils and a mouth (red, but long: no eye).</summary>
        private static Bitmap Face() =>
            Picture(120, 90, Skin, EyeRed, true, new Rectangle(30, 30, 12, 12), new Rectangle(78, 30, 12, 12), new Rectangle(40, 70, 40, 6));

        /// <summary>
        /// Equal channels below 60 count as a repaired pupil; the tests accept any such dark gray
        /// rather than one exact value.
        /// </summary>
        private static bool IsDarkGray(Color c) => c.R == c.G && c.G == c.B && c.R < 60;

        [Fact]
        public void AutoRemoveRedeyeDarkensBothPupilsAndReportsThem()
        {
            using (Bitmap face = Face())
            using (Bitmap result = Process(face, p =>
            {
                p.AutoRemoveRedeye(RedeyeShade.Normal, RedeyeGlare.None, false);
                // The two 12 x 12 discs are expected as eyes, but the 40 x 6 mouth is not. The
                // eyes are reported at x 30 and 78 (30 + 48), in that order.
                Assert.Equal(2, p.Redeyes.Count);
                for (int i = 0; i < 2; i++)
                {
                    RedeyeRectangle r = p.Redeyes[i];
                    Assert.Equal(new[] { 30 + 48 * i, 30, 12, 12 }, new[] { r.Xposition, r.Yposition, r.Width, r.Height });
                    Assert.InRange(r.Confidence, 60, 100);
                }
            }))
            {
                Assert.True(IsDarkGray(result.GetPixel(36, 36)) && IsDarkGray(result.GetPixel(84, 36)));
                // A mouth pixel keeps its exact red, so pixels outside the detected eyes stay
                // untouched.
                Assert.Equal(EyeRed, result.GetPixel(60, 73));
            }
        }

        [Fact]
        public void OwnRectangleRepairsOnlyItsPupilAndMustHoldOne()
        {
            // The 28 x 28 rectangle at y 22 covers x 70..97, which holds the right disc (78..89)
            // but not the left one (30..41). The left pupil is therefore expected to stay red. At
            // x 0 the rectangle covers no pupil, and the call fails with ErrorInvalidOption.
            Action<Processor, int> within = (p, x) =>
            {
                p.Redeyes = new RedeyeCollection();
                p.Redeyes.Add(new RedeyeRectangle { Xposition = x, Yposition = 22, Width = 28, Height = 28 });
                p.AutoRemoveRedeye(RedeyeShade.Normal, RedeyeGlare.None, true);
            };
            using (Bitmap face = Face())
            using (Bitmap result = Process(face, p => within(p, 70)))
            {
                Assert.Equal(EyeRed, result.GetPixel(36, 36));
                Assert.True(IsDarkGray(result.GetPixel(84, 36)));
            }
            using (Bitmap face = Face())
                Fails(Result.ErrorInvalidOption, face, p => within(p, 0));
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
                // The white glint sits at the pupil's centre. G at (33, 38) measures how dark the
                // pupil turns, and B at the glint measures how much highlight the glare setting
                // keeps.
                eye.SetPixel(36, 36, Color.White);
                using (Bitmap result = Process(eye, p => p.RemoveRedeye(RedeyePrecision.HighPerformance, shade, glare)))
                    Assert.Equal(new[] { pupil, highlight }, new int[] { result.GetPixel(33, 38).G, result.GetPixel(36, 36).B });
            }
        }

        [Theory]
        [InlineData(RedeyePrecision.HighPerformance, true)]
        [InlineData(RedeyePrecision.HighPrecision, false)]
        public void PrecisionDecidesOnLessRoundBlobs(RedeyePrecision precision, bool repaired)
        {
            // A 10 x 6 block: compact, not a disc.
            using (Bitmap block = Picture(80, 80, Skin, EyeRed, false, new Rectangle(30, 30, 10, 6)))
            using (Bitmap result = Process(block, p => p.RemoveRedeye(precision, RedeyeShade.Normal, RedeyeGlare.None)))
                Assert.Equal(repaired, IsDarkGray(result.GetPixel(34, 32)));
        }

        [Theory]
        [InlineData(200, 30, DefectType.DarkOnLight, 0, true)]
        [InlineData(200, 30, DefectType.LightOnDark, 0, false)]
        [InlineData(40, 220, DefectType.LightOnDark, 0, true)]
        [InlineData(200, 30, DefectType.DarkOnLight, 150, false)]
        public void RemoveDustClearsSpecksOfItsType(int back, int speck, DefectType type, int threshold, bool removed)
        {
            // Pixel (10, 11) lies in the 2 x 2 speck, and (30, 10) is background that must not
            // change. The speck is kept when its kind does not match the defect type, and it is
            // also kept at threshold 150.
            Color b = Color.FromArgb(back, back, back), s = Color.FromArgb(speck, speck, speck);
            using (Bitmap flat = Picture(40, 40, b, s, false, new Rectangle(10, 10, 2, 2)))
            using (Bitmap result = Process(flat, p => p.RemoveDust(threshold, 0, 0, type)))
            {
                Assert.Equal(removed ? b : s, result.GetPixel(10, 11));
                Assert.Equal(b, result.GetPixel(30, 10));
            }
        }

        [Theory]
        [InlineData(DefectType.DarkOnLight, true)]
        [InlineData(DefectType.LightOnDark, false)]
        public void RemoveScratchesClearsTheLineBetweenItsPoints(DefectType type, bool removed)
        {
            // A dark line, and a dark block off the line that must stay.
            Color paper = Color.FromArgb(210, 200, 190), ink = Color.FromArgb(0, 0, 0);
            using (Bitmap scratched = Picture(60, 40, paper, ink, false, new Rectangle(5, 20, 50, 1), new Rectangle(30, 5, 6, 6)))
            using (Bitmap result = Process(scratched, p => p.RemoveScratches(new Point(5, 20), new Point(54, 20), 3, 0, 0, 0, type)))
            {
                // Pixel (30, 20) lies on the one-pixel line that runs from x 5 to 54 on row 20,
                // matching the given end points. Pixel (33, 8) is inside the 6 x 6 block off the
                // line and must stay ink.
                Assert.Equal(removed ? paper : ink, result.GetPixel(30, 20));
                Assert.Equal(ink, result.GetPixel(33, 8));
            }
        }

        [Theory]
        [InlineData(SeparationType.Rgb, JoinType.Rgb, 255)]
        [InlineData(SeparationType.Rgba, JoinType.Argb, 51)]
        public void SeparatedPlanesJoinBackIntoTheImage(SeparationType separation, JoinType join, int alpha)
        {
            using (Bitmap colours = Picture(30, 20, Color.FromArgb(alpha, 10, 120, 250), Color.FromArgb(alpha, 240, 60, 5), false, new Rectangle(5, 0, 10, 8)))
            using (Bitmap result = Process(colours, p =>
            {
                Bitmap r, g, b, a;
                // Each plane holds its channel in R: 240 inside the red shape and 250 for the
                // background blue. The Rgb case gives no alpha plane, so a is null, and using on
                // null does nothing.
                p.ColorSeparation(separation, out r, out g, out b, out a);
                using (r) using (g) using (b) using (a)
                {
                    Assert.Equal(join == JoinType.Rgb, a == null);
                    Assert.Equal(new[] { 240, 250 }, new int[] { r.GetPixel(6, 6).R, b.GetPixel(0, 0).R });
                    p.ColorJoin(join, r, g, b, a);
                }
            }))
                Assert.Equal(Row(colours, c => c.ToArgb()), Row(result, c => c.ToArgb()));
        }

        [Fact]
        public void CmykPlanesTakeOutBlackAndJoinFromHandles()
        {
            Color cyan = Color.FromArgb(0, 255, 255), gray = Color.FromArgb(100, 100, 100);
            using (Bitmap picture = Picture(8, 8, cyan, gray, false, new Rectangle(0, 0, 4, 8)))
            using (Bitmap result = Process(picture, p =>
            {
                IntPtr c, m, y, k;
                p.ColorSeparation(SeparationType.Cmyk, out c, out m, out y, out k);
                foreach (int x in new[] { 6, 1 })
                {
                    // Each handle is read at x 6 (cyan background) and x 1 (gray rectangle, x
                    // 0..3). Cyan gives full C with no K. Gray 100 gives only K = 255 - 100 = 155,
                    // so all of the black is taken out into K.
                    int[] values = Array.ConvertAll(new[] { c, m, y, k }, h => { using (Bitmap b = Image.FromHbitmap(h)) return (int)b.GetPixel(x, 0).R; });
                    Assert.Equal(x == 6 ? new[] { 255, 0, 0, 0 } : new[] { 0, 0, 0, 155 }, values);
                }
                p.ColorJoin(JoinType.Cmyk, c, m, y, k);
            }))
            {
                Assert.Equal(cyan, result.GetPixel(6, 3));
                Assert.Equal(gray, result.GetPixel(1, 3));
            }
        }

        [Fact]
        public void AlphaPlaneIsAddedReadInvertedFilledAndFlattened()
        {
            IntPtr handle = IntPtr.Zero;
            using (Bitmap plane = new Bitmap(4, 1, PixelFormat.Format8bppIndexed))
            using (Bitmap red = Picture(4, 1, Color.Red, Color.Red, false))
            {
                BitmapData bd = plane.LockBits(new Rectangle(0, 0, 4, 1), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                // The values are written through LockBits because SetPixel cannot write indexed
                // formats, so the plane holds exactly 0, 51, 128 and 255.
                Marshal.Copy(new byte[] { 0, 51, 128, 255 }, 0, bd.Scan0, 4);
                plane.UnlockBits(bd);
                using (Bitmap filled = Process(red, p =>
                {
                    p.AlphaAdd(plane);
                    Assert.Equal(51, p.AlphaGet(1, 0));
                    p.AlphaInvert();
                    p.AlphaSet(0, 0, 9);
                    using (Bitmap a = p.GetAlphaChannelAsBitmap())
                        Assert.Equal(new[] { 9, 204, 127, 0 }, Row(a, c => c.R));
                    // The handle is taken before AlphaFill, so it keeps the 9, 204, 127, 0 plane
                    // that the palette image uses below.
                    handle = p.GetAlphaChannelAsHBitmap();
                    p.AlphaFill(77);
                }))
                    Assert.Equal(Color.FromArgb(77, 255, 0, 0), filled.GetPixel(2, 0));
                // A palette image takes a plane from a handle and turns 32-bit.
                using (Bitmap indexed = Process(plane, p => p.AlphaAdd(handle)))
                {
                    Assert.Equal(PixelFormat.Format32bppArgb, indexed.PixelFormat);
                    Assert.Equal(new[] { 9, 204, 127, 0 }, Row(indexed, c => c.A));
                }
                using (Bitmap flat = Process(red, p => { p.AlphaAdd(plane); p.AlphaFlatten(Color.White); }))
                {
                    Assert.Equal(PixelFormat.Format24bppRgb, flat.PixelFormat);
                    // Flattening red over white with alpha a gives G = 255 - a. For 0, 51, 128 and
                    // 255 that is 255, 204, 127 and 0, and the result drops to 24-bit.
                    Assert.Equal(new[] { 255, 204, 127, 0 }, Row(flat, c => c.G));
                }
            }
        }

        [Fact]
        public void ImageWithoutAlphaRefusesAlphaWorkButRemoveIsHarmless()
        {
            using (Bitmap red = Picture(4, 4, Color.Red, Color.Red, false))
            using (Bitmap plane = new Bitmap(3, 3, PixelFormat.Format8bppIndexed))
            {
                Fails(Result.ErrorInvalidFormat, red, p => p.AlphaGet(0, 0));
                Fails(Result.ErrorInvalidFormat, red, p => p.GetAlphaChannelAsBitmap());
                Bitmap a, b, c, d;
                Fails(Result.ErrorInvalidFormat, red, p => p.ColorSeparation(SeparationType.Rgba, out a, out b, out c, out d));
                // A 3 x 3 plane for a 4 x 4 image is refused with ErrorInvalidOption, not
                // ErrorInvalidFormat.
                Fails(Result.ErrorInvalidOption, red, p => p.AlphaAdd(plane));
                using (Bitmap same = Process(red, p => p.AlphaRemove()))
                    Assert.Equal(PixelFormat.Format24bppRgb, same.PixelFormat);
            }
        }
    }
}
