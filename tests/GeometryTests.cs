/*
 * Checks Processor's geometric operations: flips, rotations, tiling, crops, resizes, warps,
 * shears, document zoom and border cropping. Each one runs on small painted bitmaps, and the tests
 * check the output size and where marker colours end up. Do wraps a bitmap in an ImageX, sets a
 * magenta background so that newly exposed areas are recognisable, runs the operation and returns
 * the result. Do also disposes the bitmap it is given, so callers pass freshly built pictures.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class GeometryTests
    {
        #region Helpers

        private static Bitmap Paint(int width, int height, Func<int, int, Color> colour)
        {
            // Each pixel is set individually from the colour function, which is slow but exact for
            // images of a few hundred pixels.
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, colour(x, y));
            return bitmap;
        }

        /// <summary>40 x 30 white: a red corner block, a green middle block, a blue line at y 24.</summary>
        private static Bitmap Picture()
        {
            // The markers are asymmetric: red at the top-left, lime in the middle and a full-width
            // blue line near the bottom. Any flip or turn therefore moves them to a distinct,
            // predictable place.
            return Paint(40, 30, (x, y) => x < 8 && y < 6 ? Color.Red : x >= 18 && x < 22 && y >= 13 && y < 17
                ? Color.Lime : y == 24 ? Color.Blue : Color.White);
        }

        /// <summary>Runs op on the bitmap through a processor whose background is magenta.</summary>
        private static Bitmap Do(Bitmap source, Action<Processor> op)
        {
            // Taking the source into a using block means Do owns and disposes the bitmap. Tests
            // must not use the bitmap after passing it in.
            using (source)
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromBitmap(ix, source))
            using (Processor processor = new Processor(ix, image))
            {
                // Magenta does not occur in any fixture, so a magenta pixel in a result can only
                // come from area the operation had to fill.
                processor.BackgroundColor = Color.Magenta;
                op(processor);
                return image.ToBitmap();
            }
        }

        private static void AssertPixel(Color expected, Bitmap bitmap, int x, int y)
        {
            Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
        }

        #endregion

        /// <summary>
        /// Rotate(90) turns counter-clockwise: a point (x, y) moves to (y, 39 - x), so red at (0,
        /// 0) lands at (0, 39). Blue at (19, 24) lands at (24, 20). Rotate(-90) sends (x, y) to (29
        /// - y, x), so blue at (20, 24) goes to (5, 20). Tiling to 80 x 60 repeats the picture,
        /// putting the second red at (40, 30) and a blue line at 30 + 24 = 54.
        /// </summary>
        [Theory]
        [InlineData("flip", 40, 30, 0, 29, 20, 5)]
        [InlineData("mirror", 40, 30, 39, 0, 0, 24)]
        [InlineData("rotate90", 30, 40, 0, 39, 24, 20)]
        [InlineData("rotate-90", 30, 40, 29, 0, 5, 20)]
        [InlineData("tile", 80, 60, 40, 30, 45, 54)]
        public void FlipMirrorTurnAndTileMoveTheMarkers(string op, int width, int height, int redX, int redY, int blueX, int blueY)
        {
            using (Bitmap result = Do(Picture(), p =>
            {
                if (op == "flip") p.Flip();
                else if (op == "mirror") p.Mirror();
                else if (op == "tile") p.Tile(new Size(80, 60));
                else p.Rotate(op == "rotate90" ? 90 : -90);
            }))
            {
                Assert.Equal(new Size(width, height), result.Size);
                AssertPixel(Color.Red, result, redX, redY);
                AssertPixel(Color.Blue, result, blueX, blueY);
                // The point mirrored through the centre from the red marker must be white, which
                // rules out a result that merely copies red to both ends.
                AssertPixel(Color.White, result, width - 1 - redX, height - 1 - redY);
            }
        }

        [Fact]
        public void Rotate30GrowsAndFillsTheCornersWithTheBackground()
        {
            using (Bitmap result = Do(Picture(), p => p.Rotate(30)))
            {
                // The bounding box of a 40 x 30 picture turned by 30 degrees is 40 cos 30 + 30 sin
                // 30 = 49.6, giving 50, by 40 sin 30 + 30 cos 30 = 46.0, giving 46. The uncovered
                // corners take the magenta background.
                Assert.Equal(new Size(50, 46), result.Size);
                AssertPixel(Color.Magenta, result, 0, 0);
                AssertPixel(Color.Magenta, result, 49, 45);
                AssertPixel(Color.Red, result, 5, 20);
                AssertPixel(Color.Lime, result, 25, 23);
            }
        }

        [Fact]
        public void CropCutsTheRectangle()
        {
            using (Bitmap result = Do(Picture(), p => p.Crop(new Rectangle(2, 3, 10, 5))))
            {
                Assert.Equal(new Size(10, 5), result.Size);
                // Result (5, 2) is source (7, 5), the last red column and row. Result (6, 0) is
                // source (8, 3), just right of the red block.
                AssertPixel(Color.Red, result, 5, 2);
                AssertPixel(Color.White, result, 6, 0);
            }
        }

        [Fact]
        public void WhatOnlyTheImageCanJudgeIsRefused()
        {
            // Each operation is invalid for this 40 x 30 picture. The two crops run past the right
            // edge (35 + 10 > 40) and the bottom edge (28 + 5 > 30). The resize asks for width 0,
            // and the warp repeats the point (3, 3).
            Action<Processor>[] refused =
            {
                p => p.Crop(new Rectangle(35, 0, 10, 5)),
                p => p.Crop(new Rectangle(0, 28, 5, 5)),
                p => p.Resize(new Size(0, 5), ResizeType.Fast),
                p => p.PolynomialWarp(new Point(3, 3), new Point(3, 3), new Point(9, 9), new Point(0, 9)),
            };
            foreach (Action<Processor> op in refused)
            {
                using (Bitmap result = Do(Picture(), p =>
                    Assert.Equal(Result.ErrorInvalidOption, Assert.Throws<ProcessorException>(() => op(p)).Result)))
                {
                    // After each refusal the image must still be 40 x 30, so a refused operation
                    // leaves the image as it was.
                    Assert.Equal(new Size(40, 30), result.Size);
                }
            }
        }

        /// <summary>
        /// The source has a black first column on white. Shrinking 4 to 2, Fast gives white at both
        /// pixels, Quality blends to 128, and preserving black keeps 0. Growing 2 to 4, Fast
        /// repeats black into the second pixel while Quality gives 64 there. Converting to gray
        /// drops the result to 8 bits per pixel.
        /// </summary>
        [Theory]
        [InlineData(4, 2, ResizeType.Fast, false, false, 255, 255, 24)]
        [InlineData(4, 2, ResizeType.Quality, false, false, 128, 255, 24)]
        [InlineData(4, 2, ResizeType.Quality, true, false, 128, 255, 8)]
        [InlineData(4, 2, ResizeType.Fast, true, true, 0, 255, 8)]
        [InlineData(2, 4, ResizeType.Fast, false, false, 0, 0, 24)]
        [InlineData(2, 4, ResizeType.Quality, false, false, 0, 64, 24)]
        public void ResizeSamplesByType(int width, int newWidth, ResizeType type, bool toGray, bool preserveBlack, int gray0, int gray1, int bits)
        {
            using (Bitmap result = Do(Paint(width, 2, (x, y) => x == 0 ? Color.Black : Color.White),
                p => p.Resize(new Size(newWidth, 3), type, toGray, preserveBlack)))
            {
                Assert.Equal(new Size(newWidth, 3), result.Size);
                Assert.Equal(gray0, result.GetPixel(0, 1).R);
                Assert.Equal(gray1, result.GetPixel(1, 1).R);
                Assert.Equal(bits, Image.GetPixelFormatSize(result.PixelFormat));
            }
        }

        /// <summary>30 x 20 white with a black 10 x 10 block at (10, 5) and a black dot at (0, 0).</summary>
        private static Bitmap Page()
        {
            // The lone dot at (0, 0) is a single dark pixel in a 20-pixel column, that is 5
            // percent, so a 10 percent threshold treats that column as light border.
            return Paint(30, 20, (x, y) => (x >= 10 && x < 20 && y >= 5 && y < 15) || (x == 0 && y == 0) ? Color.Black : Color.White);
        }

        /// <summary>
        /// With 0.1, the left crop stops at the block's column 10, giving width 20, and Top |
        /// Bottom keeps rows 5 to 14. With 0, the dot's column already counts as content and
        /// nothing is removed.
        /// </summary>
        [Theory]
        [InlineData(0.1f, CropType.Left, 20, 20)]
        [InlineData(0f, CropType.Left, 30, 20)]
        [InlineData(0.1f, CropType.Top | CropType.Bottom, 30, 10)]
        [InlineData(0.1f, CropType.All, 10, 10)]
        public void CropBorderTakesOffTheLightSidesItNames(float percent, CropType type, int width, int height)
        {
            using (Bitmap result = Do(Page(), p => p.CropBorder(percent, type)))
            {
                Assert.Equal(new Size(width, height), result.Size);
            }
        }

        [Fact]
        public void AutoCropKeepsTheBorderAroundThePicture()
        {
            using (Bitmap result = Do(Page(), p => p.AutoCrop(0.1f, new Point(2, 1))))
            {
                // The 10 x 10 block plus a margin of 2 on the left and right and 1 on the top and
                // bottom gives 14 x 12. The block's corner then sits at (2, 1), with white just
                // left of it.
                Assert.Equal(new Size(14, 12), result.Size);
                AssertPixel(Color.Black, result, 2, 1);
                AssertPixel(Color.White, result, 1, 1);
            }
        }

        /// <summary>
        /// Every warp keeps the 40 x 30 size, and each case checks one pixel. The perspective and
        /// ripple cases expose magenta at an edge. The polynomial warp squeezes the picture into
        /// columns 0 to 19, leaving (30, 10) magenta while red stays at (3, 5). Swirl keeps the red
        /// corner but moves blue to (31, 21).
        /// </summary>
        [Theory]
        [InlineData("perspective-left", 10, 3, "Magenta")]
        [InlineData("perspective-right", 29, 3, "Magenta")]
        [InlineData("perspective-top", 4, 10, "Magenta")]
        [InlineData("perspective-bottom", 4, 19, "Magenta")]
        [InlineData("warp", 30, 10, "Magenta")]
        [InlineData("warp", 3, 5, "Red")]
        [InlineData("convex", 23, 15, "Lime")]
        [InlineData("concave", 21, 16, "White")]
        [InlineData("pinch", 20, 15, "Lime")]
        [InlineData("pinch", 21, 16, "White")]
        [InlineData("bulge", 23, 15, "Lime")]
        [InlineData("swirl", 31, 21, "Blue")]
        [InlineData("swirl", 0, 0, "Red")]
        [InlineData("ripple-horizontal", 0, 3, "Magenta")]
        [InlineData("ripple-vertical", 10, 0, "Magenta")]
        [InlineData("twist-cw", 0, 24, "White")]
        [InlineData("twist-ccw", 1, 24, "White")]
        public void WarpsKeepTheSizeAndMovePixels(string warp, int x, int y, string colour)
        {
            using (Bitmap result = Do(Picture(), p =>
            {
                switch (warp)
                {
                    case "perspective-left": p.Perspective(PerspectiveType.Left, 50); break;
                    case "perspective-right": p.Perspective(PerspectiveType.Right, 50); break;
                    case "perspective-top": p.Perspective(PerspectiveType.Top, 50); break;
                    case "perspective-bottom": p.Perspective(PerspectiveType.Bottom, 50); break;
                    case "warp": p.PolynomialWarp(new Point(0, 0), new Point(19, 0), new Point(19, 29), new Point(0, 29)); break;
                    case "convex": p.Parabolic(ParabolicType.Convex); break;
                    case "concave": p.Parabolic(ParabolicType.Concave); break;
                    case "pinch": p.Pinch(100); break;
                    case "bulge": p.Pinch(-100); break;
                    case "swirl": p.Swirl(90); break;
                    case "ripple-horizontal": p.Ripple(1, 100, RippleDirection.Horizontal); break;
                    case "ripple-vertical": p.Ripple(1, 100, RippleDirection.Vertical); break;
                    case "twist-cw": p.Twist(2, TwistRotation.Clockwise); break;
                    default: p.Twist(2, TwistRotation.CounterClockwise); break;
                }
            }))
            {
                Assert.Equal(new Size(40, 30), result.Size);
                // Color.FromName turns the case's colour name into the same ARGB value that the
                // Color properties have.
                AssertPixel(Color.FromName(colour), result, x, y);
            }
        }

        [Theory]
        [InlineData(ShearType.LinearPerspectiveShear, 45, 3, 24, "Yellow")]
        [InlineData(ShearType.RealPerspectiveShear, 45, 3, 24, "Blue")]
        [InlineData(ShearType.LinearPerspectiveShear, 45, 30, 0, "Red")]
        [InlineData(ShearType.LinearPerspectiveShear, -45, 1, 0, "Red")]
        [InlineData(ShearType.LinearPerspectiveShear, -45, 2, 29, "Yellow")]
        public void DocumentShearLeansAndPads(ShearType type, double angle, int x, int y, string colour)
        {
            using (Bitmap result = Do(Picture(), p => p.DocumentShear(angle, Color.Yellow, type)))
            {
                // At 45 degrees, a 30-pixel-high picture leans by 30 pixels, so the width grows
                // from 40 to 70. The uncovered triangles take the given yellow, not the magenta
                // background.
                Assert.Equal(new Size(70, 30), result.Size);
                // The two shear types differ at (3, 24): the linear shear leaves yellow padding
                // there and the real perspective shear keeps the blue line. A positive angle
                // shifts the top row right, so red starts at x = 30, and a negative one shifts the
                // bottom right, so (2, 29) is padding.
                AssertPixel(Color.FromName(colour), result, x, y);
            }
        }

        [Fact]
        public void DocumentZoomSmoothDoublesABitonalDiagonalSmoothly()
        {
            Color dark = Color.FromArgb(60, 60, 60), light = Color.FromArgb(200, 200, 200);
            // The 60 and 200 grays become black and white, so the 4 x 4 input counts as bitonal
            // with a black diagonal.
            using (Bitmap result = Do(Paint(4, 4, (x, y) => x == y ? dark : light), p => p.DocumentZoomSmooth()))
            {
                Assert.Equal(new Size(8, 8), result.Size);
                Assert.Equal(PixelFormat.Format1bppIndexed, result.PixelFormat);
                AssertPixel(Color.Black, result, 0, 0);
                // (2, 1) lies between the doubled diagonal pixels (0, 0) to (1, 1) and (2, 2) to
                // (3, 3). Black there shows the staircase is smoothed rather than just
                // pixel-doubled.
                AssertPixel(Color.Black, result, 2, 1);
                AssertPixel(Color.White, result, 3, 0);
            }
        }

        [Theory]
        [InlineData(0, false, 100, 100)]
        [InlineData(0, true, 100, 100)]
        [InlineData(10, true, 90, 170)]
        [InlineData(10, false, 230, 400)]
        public void DocumentBorderCropLeavesThePage(float skew, bool deskew, int minDark, int maxDark)
        {
            // The scan is not disposed here because Do takes ownership of it.
            Bitmap scan = new Bitmap(100, 80, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(scan))
            {
                g.Clear(Color.Black);
                g.SmoothingMode = SmoothingMode.None;
                g.TranslateTransform(50, 40);
                // The page is a 60 x 40 white rectangle centred at (50, 40) on black, turned by
                // the skew angle, with a black 10 x 10 square inside. Antialiasing is off, so the
                // pixels stay pure black or white.
                g.RotateTransform(-skew);
                g.FillRectangle(Brushes.White, -30, -20, 60, 40);
                g.FillRectangle(Brushes.Black, -20, -10, 10, 10);
            }
            using (Bitmap result = Do(scan, p => p.DocumentBorderCrop(deskew)))
            {
                Assert.InRange(result.Width, 58, 61);
                Assert.InRange(result.Height, 38, 41);
                int dark = 0;
                for (int y = 0; y < result.Height; y++)
                    for (int x = 0; x < result.Width; x++)
                        if (result.GetPixel(x, y).R < 128) dark++;
                // Without skew, the square's 100 pixels are the only dark ones. With a 10 degree
                // skew, deskewing keeps the count near the square's, while cropping without deskew
                // keeps black wedges from the scan's background, hence 230 to 400.
                Assert.InRange(dark, minDark, maxDark);
            }
        }
    }
}
