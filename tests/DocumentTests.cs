/*
 * Runs the Processor's document clean-up operations on pages drawn with GDI+, then checks the
 * resulting pixels and the values the processor reports. Page and Bars draw white 24-bit pages
 * with gray rectangles. Run wraps a page in an ImageX and a Processor, applies one operation and
 * returns a bitmap of the result, disposing the page it was handed. Black and Row read results:
 * Black counts a pixel under half brightness as black, and Row finds where the middle bar lies.
 * The cases cover binarizing, deskewing, despeckling, line removal, dilate and erode, blob removal
 * and blank-page detection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The caller owns the returned bitmap; in these tests it is passed on to Run, which
        /// disposes it.
        /// </summary>
        private static Bitmap Page(int w, int h, Action<Graphics> draw)
        {
            Bitmap page = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                draw(g);
            }
            return page;
        }

        private static void Fill(Graphics g, int gray, int x, int y, int w, int h)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(gray, gray, gray))) g.FillRectangle(brush, x, y, w, h);
        }

        /// <summary>Five 240 x 6 bars turned counter-clockwise by degrees about the centre.</summary>
        private static Bitmap Bars(float degrees)
        {
            // With the origin moved to the centre, the bars span x −120 to 120 and rows i * 30 − 3
            // to i * 30 + 3. That centres them on −60, −30, 0, 30 and 60, so the middle bar sits
            // on page row 120 around which the turn happens.
            return Page(320, 240, g =>
            {
                g.TranslateTransform(160, 120);
                g.RotateTransform(-degrees);
                for (int i = -2; i <= 2; i++) Fill(g, 0, -120, i * 30 - 3, 240, 6);
            });
        }

        private static Bitmap Run(Bitmap page, Action<Processor> op)
        {
            // The using on page disposes the caller's bitmap. The result is converted from
            // processor.Image before the usings dispose the processor, and the caller disposes the
            // bitmap it gets back.
            using (page)
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromBitmap(ix, page))
            using (Processor processor = new Processor(ix, image))
            {
                op(processor);
                return processor.Image.ToBitmap();
            }
        }

        private static bool Black(Bitmap b, int x, int y)
        {
            // GetBrightness is the HSL lightness from 0 to 1. A cut at 0.5 reads 1-bit results
            // plainly and splits grays near 128.
            return b.GetPixel(x, y).GetBrightness() < 0.5f;
        }

        /// <summary>The middle bar's mean row at column x.</summary>
        private static double Row(Bitmap b, int x)
        {
            // Rows 105 to 135 hold the middle bar, centred on 120, at the columns used, while its
            // neighbours, centred near 90 and 150, stay outside. If no pixel in the window is
            // black, 0 / 0 gives NaN.
            double sum = 0, n = 0;
            for (int y = 105; y <= 135; y++) if (Black(b, x, y)) { sum += y; n++; }
            return sum / n;
        }

        [Theory]
        [InlineData(BinarizeMode.LowThreshold, 128, 255)]
        [InlineData(BinarizeMode.LowAndHighThreshold, 50, 200)]
        public void BinarizeSplitsAGrayRampAtTheThresholds(BinarizeMode mode, int low, int high)
        {
            // Each gray level from 0 to 255 appears once along the row. LowThreshold with 128 and
            // 255 must blacken 0 to 127, and LowAndHighThreshold with 50 and 200 must blacken 0 to
            // 49 and 201 to 255. Run takes over the ramp and disposes it.
            Bitmap ramp = new Bitmap(256, 1, PixelFormat.Format24bppRgb);
            for (int x = 0; x < 256; x++) ramp.SetPixel(x, 0, Color.FromArgb(x, x, x));
            using (Bitmap result = Run(ramp, p =>
            {
                p.Binarize(mode, low, high, 0, 1, 0, 0, BinarizeBlur.NoBlur);
                Assert.True(p.ImageWasModified);
            }))
            {
                Assert.Equal(PixelFormat.Format1bppIndexed, result.PixelFormat);
                for (int x = 0; x < 256; x++) Assert.Equal(x < low || x > high, Black(result, x, 0));
            }
        }

        [Fact]
        public void AdaptiveThresholdFollowsTheLocalBrightness()
        {
            // The left half is light, 220, with a 160 patch; the right half is dark, 90, with a 30
            // patch. The 160 patch must turn black while the darker 90 background stays white,
            // which no single global cut can give.
            Bitmap page = Page(160, 60, g =>
            {
                Fill(g, 220, 0, 0, 80, 60);
                Fill(g, 90, 80, 0, 80, 60);
                Fill(g, 160, 30, 25, 10, 10);
                Fill(g, 30, 115, 25, 10, 10);
            });
            using (Bitmap result = Run(page, p => p.Binarize(BinarizeMode.AdaptiveThreshold, 255, 255, 0, 8, 10, 0, BinarizeBlur.NoBlur)))
            {
                Assert.True(Black(result, 35, 30) && Black(result, 120, 30));
                Assert.False(Black(result, 10, 5) || Black(result, 140, 5));
            }
        }

        [Theory]
        [InlineData(0, BinarizeBlur.NoBlur, false, true)]
        [InlineData(64, BinarizeBlur.NoBlur, true, true)]
        [InlineData(0, BinarizeBlur.SmartBlur, false, true)]
        [InlineData(0, BinarizeBlur.GaussianBlur, false, false)]
        public void LceAndBlurDecideFaintMarksAndSpecks(int lce, BinarizeBlur blur, bool blockBlack, bool speckBlack)
        {
            // The 12 x 12 block of 160 is lighter than the 128 threshold and stays white unless
            // lce is 64. The single black pixel at (45, 20) survives NoBlur and SmartBlur but not
            // GaussianBlur.
            Bitmap page = Page(60, 40, g => Fill(g, 160, 10, 10, 12, 12));
            page.SetPixel(45, 20, Color.Black);
            using (Bitmap result = Run(page, p => p.Binarize(BinarizeMode.LowThreshold, 128, 255, 0, 4, 0, lce, blur)))
            {
                Assert.Equal(blockBlack, Black(result, 16, 16));
                Assert.Equal(speckBlack, Black(result, 45, 20));
            }
        }

        [Fact]
        public void GridAngleTurnsTheResultAndBadArgumentsAreRefused()
        {
            // The 4 x 4 block sits at the top-left of a 40 x 20 page. The 90 passed to Binarize
            // turns the result into 20 x 40, with the block at the bottom-left and (1, 1) white.
            // Three bad calls pass enums cast from plain numbers, and one passes a blob area
            // starting at (50, 50), past both sides of the 20 x 40 image; each must throw
            // ErrorInvalidOption.
            using (Bitmap result = Run(Page(40, 20, g => Fill(g, 0, 0, 0, 4, 4)), p =>
            {
                p.Binarize(BinarizeMode.LowThreshold, 128, 255, 90, 1, 0, 0, BinarizeBlur.NoBlur);
                foreach (Action bad in new Action[] { () => p.Binarize((BinarizeMode)9, 128, 255, 0, 1, 0, 0, BinarizeBlur.NoBlur),
                    () => p.Deskew((DeskewType)7), () => p.DocumentDilate(1, (EnhancementDirection)4),
                    () => p.DocumentBlobRemoval(new Rectangle(50, 50, 10, 10)) })
                {
                    Assert.Equal(Result.ErrorInvalidOption, Assert.Throws<ProcessorException>(bad).Result);
                }
            }))
            {
                Assert.Equal(new Size(20, 40), result.Size);
                Assert.True(Black(result, 1, 38) && !Black(result, 1, 1));
            }
        }

        [Fact]
        public void AutoBinarizeReportsTheThresholdItChose()
        {
            Bitmap page = Page(120, 60, g =>
            {
                Fill(g, 220, 0, 0, 120, 60);
                for (int i = 0; i < 3; i++) Fill(g, 40, 10 + i * 35, 20, 20, 12);
                // More specks than objects: AutoBinarize blurs.
                for (int i = 0; i < 4; i++) Fill(g, 40, 5 + i * 35, 50, 1, 1);
            });
            using (Bitmap result = Run(page, p =>
            {
                // The page holds only the grays 220 and 40, so every low threshold from 41 to 220
                // splits it the same way. (41 + 220) / 2 = 130.5, truncated in integer division to
                // the expected 130.
                p.AutoBinarize();
                Assert.Equal(BinarizeMode.LowThreshold, p.BinarizeMode);
                // The middle of the tied thresholds 41 to 220.
                Assert.Equal(130, p.BinarizeLowThreshold);
                Assert.Equal(BinarizeBlur.GaussianBlur, p.BinarizeBlur);
                Assert.Equal(3, p.CountOfObjectsFound);
                Assert.True(p.ImageWasModified);
                // Binarize sets the low threshold to 30 on the page that is now 1 bit deep, and
                // after AutoBinarize2 the property still reads 30.
                p.Binarize(BinarizeMode.LowThreshold, 30, 255, 0, 1, 0, 0, BinarizeBlur.NoBlur);
                p.AutoBinarize2();
                Assert.Equal(30, p.BinarizeLowThreshold);
            }))
            {
                // The blocks cover x 10 to 29 and y 20 to 31, so (10, 20) and (29, 31) are corner
                // pixels that must survive the blur. (5, 50) is the first speck, and (5, 5) is
                // plain background.
                Assert.Equal(PixelFormat.Format1bppIndexed, result.PixelFormat);
                Assert.True(Black(result, 20, 25) && !Black(result, 5, 5) && !Black(result, 5, 50));
                Assert.True(Black(result, 10, 20) && Black(result, 29, 31));
            }
        }

        [Fact]
        public void DeskewLevelsBarsDrawnAtThreeDegrees()
        {
            // Columns 70 and 250 lie 90 pixels either side of the centre. At 3 degrees the middle
            // bar's rows there differ by about 2 × 90 × tan 3° ≈ 9.4, and after Deskew they must
            // agree within one row. The line count is expected to equal the five bars.
            using (Bitmap result = Run(Bars(3), p =>
            {
                p.BackgroundColor = Color.White;
                p.Deskew();
                Assert.InRange(p.RotationAngle, 2.7, 3.3);
                Assert.InRange(p.Confidence, 50, 100);
                Assert.Equal(5, p.CountOfLinesFound);
            }))
            {
                Assert.InRange(Row(result, 70) - Row(result, 250), -1.0, 1.0);
            }
        }

        [Theory]
        [InlineData(3f, DeskewType.Fine, true)]
        [InlineData(30f, DeskewType.Degrees45, true)]
        [InlineData(3f, DeskewType.Disabled, false)]
        public void DeskewTypesSetTheSearchAndWhetherToTurn(float degrees, DeskewType type, bool turned)
        {
            // Columns 130 and 190 lie 30 pixels either side of the centre. A bar still at 3
            // degrees differs there by about 2 × 30 × tan 3° ≈ 3.1 rows, past the one-row limit.
            // So Disabled must report the angle but leave the page unturned.
            using (Bitmap result = Run(Bars(degrees), p =>
            {
                p.Deskew(type);
                Assert.InRange(p.RotationAngle, degrees - 0.3, degrees + 0.3);
            }))
            {
                Assert.Equal(turned, Math.Abs(Row(result, 130) - Row(result, 190)) < 1);
            }
        }

        [Theory]
        [InlineData(0.3, 50, true, true)]
        [InlineData(0.3, 50, false, true)]
        [InlineData(5.0, 0, false, false)]
        [InlineData(0.3, 100, false, false)]
        public void DocumentDeskewTurnsOnlyPastItsMinimums(double minAngle, short minConfidence, bool keepSize, bool turned)
        {
            // Only the first two rows pass both minimums: 3 degrees against 0.3 and the found
            // confidence against 50. A minimum angle of 5 or a confidence of 100 leaves the page
            // as it is, yet RotationAngle is still reported. A turned page gets black fill in its
            // uncovered corners, so (0, 0) is black, and without keepSize the page grows wider
            // than 320.
            using (Bitmap result = Run(Bars(3), p =>
            {
                p.DocumentDeskew(minAngle, minConfidence, Color.Black, keepSize, 50);
                Assert.InRange(p.RotationAngle, 2.7, 3.3);
            }))
            {
                Assert.Equal(turned && !keepSize, result.Width > 320);
                Assert.Equal(turned, Black(result, 0, 0));
            }
        }

        [Fact]
        public void DespeckleRemovesSpecksInTheAreaAndKeepsALetter()
        {
            // The 12 x 16 letter covers x 20 to 31 and y 20 to 35, with a one-pixel white hole at
            // (25, 28). The black speck at (5, 5) lies inside the 50-wide area and the one at (80,
            // 40) outside it. Despeckle must clear the first speck, fill the hole, keep the
            // letter's corners and leave the speck outside the area.
            Bitmap page = Page(100, 60, g => Fill(g, 0, 20, 20, 12, 16));
            page.SetPixel(5, 5, Color.Black);
            page.SetPixel(25, 28, Color.White);
            page.SetPixel(80, 40, Color.Black);
            using (Bitmap result = Run(page, p =>
            {
                p.SetArea(new RectangleF(0, 0, 50, 60));
                p.EnableArea = true;
                p.DocumentDespeckle(2, 2);
            }))
            {
                Assert.False(Black(result, 5, 5));
                Assert.True(Black(result, 25, 28) && Black(result, 20, 20) && Black(result, 31, 35) && Black(result, 80, 40));
            }
        }

        [Theory]
        [InlineData(20, true)]
        [InlineData(0, false)]
        public void LineRemovalRemovesLinesAndRepairsCrossedCharacters(short repair, bool strokeKept)
        {
            // The 160 x 2 line at row 20, the 2 x 90 line at column 185 and the crossing line at
            // column 140 must all go, along with the short run of the row-20 line past column 141.
            // The 20 x 20 square must stay. The 3 x 12 stroke at columns 60 to 62 crosses row 20,
            // and (61, 21) in the crossing survives only when repair is 20.
            Bitmap page = Page(200, 100, g =>
            {
                Fill(g, 0, 10, 20, 160, 2);
                Fill(g, 0, 185, 5, 2, 90);
                Fill(g, 0, 150, 50, 20, 20);
                Fill(g, 0, 60, 15, 3, 12);
                // A thick crossing line, past which the line runs on for less than MinLength.
                Fill(g, 0, 140, 5, 2, 80);
            });
            using (Bitmap result = Run(page, p =>
            {
                p.DocumentLineRemoval(50, 20, 10.0, 1, repair);
            }))
            {
                Assert.False(Black(result, 30, 20) || Black(result, 185, 50));
                Assert.False(Black(result, 165, 20) || Black(result, 140, 20) || Black(result, 140, 35));
                Assert.True(Black(result, 160, 60) && Black(result, 61, 16) && Black(result, 61, 25));
                Assert.Equal(strokeKept, Black(result, 61, 21));
            }
        }

        [Theory]
        [InlineData(false, EnhancementDirection.Horizontal, true, false)]
        [InlineData(false, EnhancementDirection.Vertical, false, true)]
        [InlineData(false, EnhancementDirection.All, true, true)]
        [InlineData(true, EnhancementDirection.Horizontal, true, false)]
        [InlineData(true, EnhancementDirection.Vertical, false, true)]
        public void DilateAndErodeWorkInTheirDirection(bool erode, EnhancementDirection direction, bool sides, bool ends)
        {
            // The 10 x 10 block fills 20 to 29. Dilate is checked two pixels outside it, at 18,
            // and erode one pixel inside, at 21; (edge, 25) tests the left side and (25, edge) the
            // top. Comparing with erode turns each check into "changed": black outside for dilate,
            // white inside for erode. Horizontal changes only the sides, Vertical only the top and
            // bottom, All both, and the centre stays black.
            int edge = erode ? 21 : 18;
            using (Bitmap result = Run(Page(60, 60, g => Fill(g, 0, 20, 20, 10, 10)), p =>
            {
                if (erode) p.DocumentErode(20, direction);
                else p.DocumentDilate(20, direction);
            }))
            {
                Assert.Equal(sides, Black(result, edge, 25) != erode);
                Assert.Equal(ends, Black(result, 25, edge) != erode);
                Assert.True(Black(result, 25, 25));
            }
        }

        [Theory]
        [InlineData(0, 0, true)]
        [InlineData(40, 60, false)]
        public void BlobRemovalTakesObjectsWithinTheCountsInTheArea(int x, int w, bool smallGone)
        {
            // The 10 x 10 square holds 100 pixels and the 30 x 30 square holds 900, and the 17 x
            // 17 outline is one pixel wide. Only the small square is expected to go, and only with
            // the area (0, 0, 0, 0); the area starting at x 40 and 60 wide misses it. The large
            // square and the outline stay in both rows.
            Bitmap page = Page(100, 60, g =>
            {
                Fill(g, 0, 5, 5, 10, 10);
                Fill(g, 0, 50, 20, 30, 30);
                g.DrawRectangle(Pens.Black, 5, 30, 16, 16);
            });
            using (Bitmap result = Run(page, p =>
            {
                p.DocumentBlobRemoval(new Rectangle(x, 0, w, w), 50, 300, 50);
            }))
            {
                Assert.Equal(smallGone, !Black(result, 10, 10));
                Assert.True(Black(result, 60, 30) && Black(result, 5, 38));
            }
        }

        [Theory]
        [InlineData("specks", 0, 5, false, true)]
        [InlineData("text", 0, 5, false, false)]
        [InlineData("text", 40, 5, false, true)]
        [InlineData("dots", 0, 0, false, true)]
        [InlineData("dots", 0, 5, false, false)]
        [InlineData("frame", 0, 5, false, false)]
        [InlineData("frame", 0, 5, true, true)]
        public void BlankPageDetectJudgesWhatIsLeft(string kind, int margin, int gapFill, bool ignoreBorder, bool blank)
        {
            // The specks are three 2 x 2 marks. The text is four 6 x 12 blocks within x 5 to 34
            // and y 10 to 21, so a 40-pixel margin leaves it out. The dots are twelve 3 x 3
            // squares with 3-pixel gaps, judged blank with gapFill 0 but not with 5. The frame is
            // a 4-pixel border that counts as content unless ignoreBorder is set.
            Bitmap page = Page(200, 150, g =>
            {
                if (kind == "specks") foreach (int x in new[] { 20, 90, 170 }) Fill(g, 0, x, x / 2, 2, 2);
                if (kind == "text") for (int i = 0; i < 4; i++) Fill(g, 0, 5 + i * 8, 10, 6, 12);
                if (kind == "dots") for (int i = 0; i < 12; i++) Fill(g, 0, 60 + i * 6, 70, 3, 3);
                if (kind == "frame") using (Pen pen = new Pen(Color.Black, 4)) g.DrawRectangle(pen, 0, 0, 199, 149);
            });
            // Only the property checked inside the callback matters here, so the returned bitmap
            // is disposed at once.
            Run(page, p =>
            {
                p.DocumentBlankPageDetect(margin, 10, gapFill, ignoreBorder);
                Assert.Equal(blank, p.BlankPageDetected);
            }).Dispose();
        }
    }
}
