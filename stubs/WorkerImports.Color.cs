// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: colour and tone: the adjustments, colour depth and palettes, colour counts and Blend.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region Tone helpers

        /// <summary>
        /// A 256-entry table of a channel map, rounded and clamped to 0..255.
        /// </summary>
        private static int[] Lut(Func<int, double> map)
        {
            int[] lut = new int[256];
            for (int v = 0; v < 256; v++)
            {
                lut[v] = Clamp((int)Math.Round(map(v)));
            }
            return lut;
        }

        /// <summary>
        /// Maps each channel through its table inside the area or region.
        /// </summary>
        private static void ApplyLuts(StubImage img, StubProcessor proc, int[] red, int[] green, int[] blue)
        {
            Apply(img, proc, p => Rgb(red[Red(p)], green[Green(p)], blue[Blue(p)]));
        }

        /// <summary>
        /// Runs an operation that maps all three channels through one table.
        /// </summary>
        private static Result Tone(IntPtr image, int processorId, Func<int, double> map, [CallerMemberName] string call = "")
        {
            return Run(image, processorId, (img, proc) =>
            {
                int[] lut = Lut(map);
                ApplyLuts(img, proc, lut, lut, lut);
                return Result.Ok;
            }, call);
        }

        /// <summary>
        /// The pixels an operation may change (inside the area or region): the automatic
        /// adjustments take their statistics from these.
        /// </summary>
        private static List<int> Selected(StubImage img, StubProcessor proc)
        {
            bool[] mask = proc.Mask(img.Width, img.Height);
            List<int> pixels = new List<int>(img.Pixels.Length);
            for (int i = 0; i < img.Pixels.Length; i++)
            {
                if (mask == null || mask[i]) pixels.Add(img.Pixels[i]);
            }
            return pixels;
        }

        /// <summary>
        /// Red, green and blue histograms (256 counts each) of the pixels.
        /// </summary>
        private static int[][] Histograms(IEnumerable<int> pixels)
        {
            int[][] counts = { new int[256], new int[256], new int[256] };
            foreach (int p in pixels)
            {
                counts[0][Red(p)]++;
                counts[1][Green(p)]++;
                counts[2][Blue(p)]++;
            }
            return counts;
        }

        /// <summary>
        /// The mean luminance of the pixels (128 for none).
        /// </summary>
        private static double MeanGray(List<int> pixels)
        {
            if (pixels.Count == 0) return 128;
            long sum = 0;
            foreach (int p in pixels) sum += Gray(p);
            return (double)sum / pixels.Count;
        }

        /// <summary>
        /// The table that stretches lo..hi to 0..255 (no change when the range is empty).
        /// </summary>
        private static int[] Stretch(int lo, int hi)
        {
            return Lut(v => hi <= lo ? v : (v - lo) * 255.0 / (hi - lo));
        }

        /// <summary>
        /// The lowest and highest used value of a histogram (0 and -1 when empty).
        /// </summary>
        private static void Range(int[] histogram, out int lo, out int hi)
        {
            lo = 0;
            hi = 255;
            while (lo < 256 && histogram[lo] == 0) lo++;
            while (hi >= 0 && histogram[hi] == 0) hi--;
        }

        #endregion

        #region HSL

        /// <summary>
        /// Hue in degrees, saturation and lightness 0..1.
        /// </summary>
        private static void ToHsl(int argb, out double h, out double s, out double l)
        {
            double r = Red(argb) / 255.0, g = Green(argb) / 255.0, b = Blue(argb) / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            l = (max + min) / 2;
            h = 0;
            s = 0;
            if (d == 0) return;
            s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
            h = max == r ? (g - b) / d + (g < b ? 6 : 0) : max == g ? (b - r) / d + 2 : (r - g) / d + 4;
            h *= 60;
        }

        private static int FromHsl(double h, double s, double l)
        {
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            return Rgb((int)Math.Round(255 * HueChannel(p, q, h / 360 + 1 / 3.0)),
                (int)Math.Round(255 * HueChannel(p, q, h / 360)),
                (int)Math.Round(255 * HueChannel(p, q, h / 360 - 1 / 3.0)));
        }

        private static double HueChannel(double p, double q, double t)
        {
            t -= Math.Floor(t);
            if (t < 1 / 6.0) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2 / 3.0) return p + (q - p) * (2 / 3.0 - t) * 6;
            return p;
        }

        private static double Clamp01(double value)
        {
            return value < 0 ? 0 : (value > 1 ? 1 : value);
        }

        #endregion

        #region Palettes and dithering

        private static readonly int[] Bayer = { 0, 8, 2, 10, 12, 4, 14, 6, 3, 11, 1, 9, 15, 7, 13, 5 };

        /// <summary>
        /// Median cut: splits the image's colours into at most count boxes, each time the box
        /// with the widest channel at that channel's pixel-weighted median; a box gives the
        /// weighted mean of its colours. An image with no more colours than count keeps them.
        /// </summary>
        private static int[] MedianCut(int[] pixels, int count)
        {
            Dictionary<int, int> weight = new Dictionary<int, int>();
            foreach (int p in pixels)
            {
                int c = p & 0xFFFFFF, n;
                weight.TryGetValue(c, out n);
                weight[c] = n + 1;
            }
            List<List<int>> boxes = new List<List<int>> { new List<int>(weight.Keys) };
            while (boxes.Count < count)
            {
                int best = -1, bestRange = 0, shift = 0;
                for (int i = 0; i < boxes.Count; i++)
                {
                    foreach (int s in new[] { 16, 8, 0 })
                    {
                        int lo = 255, hi = 0;
                        foreach (int c in boxes[i])
                        {
                            lo = Math.Min(lo, (c >> s) & 0xFF);
                            hi = Math.Max(hi, (c >> s) & 0xFF);
                        }
                        if (hi - lo > bestRange)
                        {
                            best = i;
                            bestRange = hi - lo;
                            shift = s;
                        }
                    }
                }
                if (best < 0) break;
                List<int> box = boxes[best];
                box.Sort((a, b) => ((a >> shift) & 0xFF).CompareTo((b >> shift) & 0xFF));
                long total = 0, sum = 0;
                foreach (int c in box) total += weight[c];
                int cut = 1;
                for (int k = 0; k < box.Count - 1; k++)
                {
                    sum += weight[box[k]];
                    cut = k + 1;
                    if (sum * 2 >= total) break;
                }
                boxes[best] = box.GetRange(0, cut);
                boxes.Add(box.GetRange(cut, box.Count - cut));
            }
            int[] palette = new int[boxes.Count];
            for (int i = 0; i < boxes.Count; i++)
            {
                double r = 0, g = 0, b = 0, n = 0;
                foreach (int c in boxes[i])
                {
                    int w = weight[c];
                    r += Red(c) * w;
                    g += Green(c) * w;
                    b += Blue(c) * w;
                    n += w;
                }
                palette[i] = Rgb((int)Math.Round(r / n), (int)Math.Round(g / n), (int)Math.Round(b / n));
            }
            return palette;
        }

        /// <summary>
        /// The colours of a Win32 LOGPALETTE (palVersion, palNumEntries, then PALETTEENTRY red,
        /// green, blue, flags), or null when there is none or it holds more than count entries.
        /// </summary>
        private static int[] LogicalPalette(IntPtr logPalette, int count)
        {
            if (logPalette == IntPtr.Zero) return null;
            int entries = (ushort)Marshal.ReadInt16(logPalette, 2);
            if (entries == 0 || entries > count) return null;
            int[] palette = new int[entries];
            for (int i = 0; i < entries; i++)
            {
                int e = Marshal.ReadInt32(logPalette, 4 + 4 * i);
                palette[i] = Rgb(e & 0xFF, (e >> 8) & 0xFF, (e >> 16) & 0xFF);
            }
            return palette;
        }

        private static int Nearest(int[] palette, double r, double g, double b)
        {
            int best = palette[0];
            double bestDistance = double.MaxValue;
            foreach (int c in palette)
            {
                double dr = r - Red(c), dg = g - Green(c), db = b - Blue(c), d = dr * dr + dg * dg + db * db;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = c;
                }
            }
            return best;
        }

        /// <summary>
        /// Sets every pixel to its nearest palette colour (by luminance when gray is set),
        /// dithered: FloydSteinberg spreads the error 7/16 right, 3/16, 5/16 and 1/16 below;
        /// ForegroundUnweighted gives equal halves to the right and lower neighbours; Ordered
        /// adds a 4x4 Bayer threshold of one palette step.
        /// </summary>
        private static void Quantize(StubImage img, StubProcessor proc, int[] palette, bool gray, DitherType dither)
        {
            int w = img.Width, h = img.Height;
            double[] error = new double[w * h * 3];
            int distinct = new HashSet<int>(palette).Count;
            double levels = gray ? distinct : Math.Round(Math.Pow(distinct, 1 / 3.0));
            double step = 255.0 / Math.Max(1, levels - 1);
            Progress progress = new Progress(proc);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x, p = img.Pixels[i];
                    double[] v = gray ? new double[] { Gray(p), Gray(p), Gray(p) } : new double[] { Red(p), Green(p), Blue(p) };
                    double t = dither == DitherType.Ordered ? ((Bayer[(y & 3) * 4 + (x & 3)] + 0.5) / 16 - 0.5) * step : 0;
                    for (int k = 0; k < 3; k++)
                    {
                        v[k] = Math.Max(0, Math.Min(255, v[k] + error[i * 3 + k] + t));
                    }
                    int c = Nearest(palette, v[0], v[1], v[2]);
                    img.Pixels[i] = c;
                    if (dither == DitherType.Ordered) continue;
                    double[] e = { v[0] - Red(c), v[1] - Green(c), v[2] - Blue(c) };
                    if (dither == DitherType.FloydSteinberg)
                    {
                        Diffuse(error, w, h, x + 1, y, e, 7 / 16.0);
                        Diffuse(error, w, h, x - 1, y + 1, e, 3 / 16.0);
                        Diffuse(error, w, h, x, y + 1, e, 5 / 16.0);
                        Diffuse(error, w, h, x + 1, y + 1, e, 1 / 16.0);
                    }
                    else
                    {
                        Diffuse(error, w, h, x + 1, y, e, 0.5);
                        Diffuse(error, w, h, x, y + 1, e, 0.5);
                    }
                }
                progress.Rows(y + 1, h);
            }
            progress.Complete();
        }

        private static void Diffuse(double[] error, int w, int h, int x, int y, double[] e, double share)
        {
            if (x < 0 || x >= w || y >= h) return;
            for (int k = 0; k < 3; k++)
            {
                error[(y * w + x) * 3 + k] += e[k] * share;
            }
        }

        #endregion

        #region Tone and colour

        /// <summary>
        /// Stretches the luminance range of the pixels to 0..255 (one table for all channels).
        /// </summary>
        internal static Result IX_AutoContrast(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                int[] histogram = new int[256];
                foreach (int p in Selected(img, proc)) histogram[Gray(p)]++;
                int lo, hi;
                Range(histogram, out lo, out hi);
                int[] lut = Stretch(lo, hi);
                ApplyLuts(img, proc, lut, lut, lut);
                return Result.Ok;
            });
        }

        /// <summary>
        /// Stretches each channel's own range to 0..255.
        /// </summary>
        internal static Result IX_AutoLevel(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                int[][] counts = Histograms(Selected(img, proc));
                int[][] luts = new int[3][];
                for (int k = 0; k < 3; k++)
                {
                    int lo, hi;
                    Range(counts[k], out lo, out hi);
                    luts[k] = Stretch(lo, hi);
                }
                ApplyLuts(img, proc, luts[0], luts[1], luts[2]);
                return Result.Ok;
            });
        }

        /// <summary>
        /// Adds intensity percent of the range (-100..100) to each channel.
        /// </summary>
        internal static Result IX_Brightness(IntPtr image, int processorId, short intensity)
        {
            return Tone(image, processorId, v => v + intensity * 255 / 100.0);
        }

        /// <summary>
        /// Scales each channel's distance from the pivot by (100 + intensity) / 100: the pivot is
        /// mid gray 128 for DefaultContrast, the mean luminance for MeanContrast.
        /// </summary>
        internal static Result IX_Contrast(IntPtr image, int processorId, short intensity)
        {
            return Run(image, processorId, (img, proc) =>
            {
                double pivot = proc.ContrastMethod == ContrastMethod.MeanContrast ? MeanGray(Selected(img, proc)) : 128;
                int[] lut = Lut(v => pivot + (v - pivot) * (100 + intensity) / 100.0);
                ApplyLuts(img, proc, lut, lut, lut);
                return Result.Ok;
            });
        }

        /// <summary>
        /// 255 * (v / 255) ^ (1 / gamma): above 1 lightens, below 1 darkens.
        /// </summary>
        internal static Result IX_Gamma(IntPtr image, int processorId, float gamma)
        {
            return Tone(image, processorId, v => 255 * Math.Pow(v / 255.0, 1 / (double)gamma));
        }

        /// <summary>
        /// Converts the whole image (a change of format, not limited to the area or region). 24
        /// bits drops the palette and alpha; 1, 4 and 8 bits build a palette of 2^bits entries by
        /// palette type (black and white, gray, median cut of the image's colours, or the
        /// processor's LogPalette) and set every pixel to a palette colour with the dither type.
        /// </summary>
        internal static Result IX_ColorDepth(IntPtr image, int processorId, int bitsPerPixel, PaletteType paletteType, DitherType ditherType)
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (bitsPerPixel == 24)
                {
                    img.Raw = null;
                    for (int i = 0; i < img.Pixels.Length; i++)
                    {
                        img.Pixels[i] |= unchecked((int)0xFF000000);
                    }
                    img.BitsPerPixel = 24;
                    img.Palette = null;
                    img.ColorSpace = ColorSpace.Rgb;
                    Progress progress = new Progress(proc);
                    progress.Complete();
                    return Result.Ok;
                }
                int count = 1 << bitsPerPixel;
                int[] colors;
                switch (paletteType)
                {
                    case PaletteType.BlackAndWhite:
                        colors = GrayPalette(1);
                        break;
                    case PaletteType.Gray:
                        colors = GrayPalette(bitsPerPixel);
                        break;
                    case PaletteType.ColorOptimized:
                        colors = MedianCut(img.Pixels, count);
                        break;
                    case PaletteType.Logical:
                        colors = LogicalPalette(proc.LogPalette, count);
                        if (colors == null) return Result.ErrorInvalidPropertyValue;
                        break;
                    default:
                        return Result.ErrorInvalidOption;
                }
                bool gray = paletteType == PaletteType.BlackAndWhite || paletteType == PaletteType.Gray;
                Quantize(img, proc, colors, gray, ditherType);
                img.Palette = new int[count];
                for (int i = 0; i < count; i++)
                {
                    img.Palette[i] = i < colors.Length ? colors[i] : Rgb(0, 0, 0);
                }
                img.Raw = null;
                img.BitsPerPixel = bitsPerPixel;
                img.ColorSpace = gray ? ColorSpace.Gray : ColorSpace.Palette;
                return Result.Ok;
            });
        }

        /// <summary>
        /// Shifts hue, saturation and lightness. Absolute: percents of each range (hue 100 = 360
        /// degrees); relative: hue in degrees, saturation and lightness in 0..255 steps.
        /// </summary>
        internal static Result IX_AdjustHSL(IntPtr image, int processorId, AdjustType adjustType, int hue, int saturation, int luminance)
        {
            bool absolute = adjustType == AdjustType.AbsoluteAdjust;
            double dh = absolute ? hue * 3.6 : hue;
            double ds = saturation / (absolute ? 100.0 : 255.0), dl = luminance / (absolute ? 100.0 : 255.0);
            return Run(image, processorId, (img, proc) =>
            {
                Apply(img, proc, p =>
                {
                    double h, s, l;
                    ToHsl(p, out h, out s, out l);
                    return FromHsl(h + dh, Clamp01(s + ds), Clamp01(l + dl));
                });
                return Result.Ok;
            });
        }

        /// <summary>
        /// Adds to each channel: absolute values are percents of the range, relative values are
        /// added as they are.
        /// </summary>
        internal static Result IX_AdjustRGB(IntPtr image, int processorId, AdjustType adjustType, int red, int green, int blue)
        {
            double scale = adjustType == AdjustType.AbsoluteAdjust ? 2.55 : 1;
            return Run(image, processorId, (img, proc) =>
            {
                ApplyLuts(img, proc, Lut(v => v + red * scale), Lut(v => v + green * scale), Lut(v => v + blue * scale));
                return Result.Ok;
            });
        }

        /// <summary>
        /// Moves each channel against its cyan, magenta or yellow plane: by the channel's percent
        /// of the range, weighted by color percent.
        /// </summary>
        internal static Result IX_AdjustColorBalance(IntPtr image, int processorId, short color, short red, short green, short blue)
        {
            double scale = 255 * color / 10000.0;
            return Run(image, processorId, (img, proc) =>
            {
                ApplyLuts(img, proc, Lut(v => v + red * scale), Lut(v => v + green * scale), Lut(v => v + blue * scale));
                return Result.Ok;
            });
        }

        /// <summary>
        /// Lifts the shadows (most at a third of the range) and lowers the highlights (most at two
        /// thirds) by up to a quarter of the range at 100 percent; black and white stay.
        /// </summary>
        internal static Result IX_AdjustLightness(IntPtr image, int processorId, short shadows, short highlights)
        {
            return Tone(image, processorId, v =>
            {
                double t = v / 255.0;
                return v + 64 * 6.75 * (shadows / 100.0 * t * (1 - t) * (1 - t) - highlights / 100.0 * t * t * (1 - t));
            });
        }

        /// <summary>
        /// Gray world: scales each channel so that its mean becomes the mean of the three.
        /// </summary>
        internal static Result IX_AutoColorBalance(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                List<int> pixels = Selected(img, proc);
                double[] mean = new double[3];
                foreach (int p in pixels)
                {
                    mean[0] += Red(p);
                    mean[1] += Green(p);
                    mean[2] += Blue(p);
                }
                double target = (mean[0] + mean[1] + mean[2]) / 3;
                int[][] luts = new int[3][];
                for (int k = 0; k < 3; k++)
                {
                    double factor = mean[k] == 0 ? 1 : target / mean[k];
                    luts[k] = Lut(v => v * factor);
                }
                ApplyLuts(img, proc, luts[0], luts[1], luts[2]);
                return Result.Ok;
            });
        }

        /// <summary>
        /// A gamma curve that brings the mean luminance to mid gray; black and white stay.
        /// </summary>
        internal static Result IX_AutoLightness(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                double mean = MeanGray(Selected(img, proc)) / 255.0;
                double exponent = mean <= 0 || mean >= 1 ? 1 : Math.Log(0.5) / Math.Log(mean);
                int[] lut = Lut(v => 255 * Math.Pow(v / 255.0, exponent));
                ApplyLuts(img, proc, lut, lut, lut);
                return Result.Ok;
            });
        }

        /// <summary>
        /// Histogram equalization of each channel.
        /// </summary>
        internal static Result IX_Equalize(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                int[][] counts = Histograms(Selected(img, proc));
                int[][] luts = new int[3][];
                for (int k = 0; k < 3; k++)
                {
                    int[] cdf = new int[256];
                    for (int v = 0, sum = 0; v < 256; v++) cdf[v] = sum += counts[k][v];
                    int lo, hi;
                    Range(counts[k], out lo, out hi);
                    double first = lo < 256 ? cdf[lo] : 0, total = cdf[255];
                    luts[k] = Lut(v => total <= first ? v : (cdf[v] - first) * 255 / (total - first));
                }
                ApplyLuts(img, proc, luts[0], luts[1], luts[2]);
                return Result.Ok;
            });
        }

        internal static Result IX_Negate(IntPtr image, int processorId)
        {
            return Tone(image, processorId, v => 255 - v);
        }

        /// <summary>
        /// Rounds each channel to the nearest of numberOfLevels evenly spaced values.
        /// </summary>
        internal static Result IX_Posterize(IntPtr image, int processorId, int numberOfLevels)
        {
            double step = 255.0 / (numberOfLevels - 1);
            return Tone(image, processorId, v => Math.Round(v / step) * step);
        }

        /// <summary>
        /// Negates each channel value above the threshold.
        /// </summary>
        internal static Result IX_Solarize(IntPtr image, int processorId, int threshold)
        {
            return Tone(image, processorId, v => v > threshold ? 255 - v : v);
        }

        /// <summary>
        /// Pixels whose every channel lies between those of fromColor and toColor (inclusive)
        /// become replacementColor. The colours are COLORREFs.
        /// </summary>
        internal static Result IX_ReplaceColors(IntPtr image, int processorId, int fromColor, int toColor, int replacementColor)
        {
            int from = ColorTranslator.FromWin32(fromColor).ToArgb(), to = ColorTranslator.FromWin32(toColor).ToArgb();
            int replacement = ColorTranslator.FromWin32(replacementColor).ToArgb();
            Func<int, int, int, bool> within = (v, a, b) => v >= Math.Min(a, b) && v <= Math.Max(a, b);
            return Run(image, processorId, (img, proc) =>
            {
                Apply(img, proc, p => within(Red(p), Red(from), Red(to)) && within(Green(p), Green(from), Green(to)) &&
                    within(Blue(p), Blue(from), Blue(to)) ? replacement : p);
                return Result.Ok;
            });
        }

        #endregion

        #region Colour counts

        /// <summary>
        /// The number of pixels of the image with the colour (a COLORREF; alpha is not compared).
        /// </summary>
        internal static Result IX_ColorCount(IntPtr image, int processorId, int color, ref uint total)
        {
            int rgb = ColorTranslator.FromWin32(color).ToArgb() & 0xFFFFFF;
            uint count = 0;
            Result result = Query(image, processorId, (img, proc) =>
            {
                foreach (int p in img.Pixels)
                {
                    if ((p & 0xFFFFFF) == rgb) count++;
                }
                return Result.Ok;
            });
            total = count;
            return result;
        }

        /// <summary>
        /// The number of distinct colours of the image (alpha is not compared).
        /// </summary>
        internal static Result IX_UniqueColors(IntPtr image, int processorId, ref uint total)
        {
            uint count = 0;
            Result result = Query(image, processorId, (img, proc) =>
            {
                HashSet<int> colors = new HashSet<int>();
                foreach (int p in img.Pixels) colors.Add(p & 0xFFFFFF);
                count = (uint)colors.Count;
                return Result.Ok;
            });
            total = count;
            return result;
        }

        /// <summary>
        /// Fills the three 256-entry arrays with the image's red, green and blue histograms.
        /// </summary>
        internal static Result IX_RGBColorCount(IntPtr image, int processorId, int[] redCounts, int[] greenCounts, int[] blueCounts)
        {
            return Query(image, processorId, (img, proc) =>
            {
                int[][] target = { redCounts, greenCounts, blueCounts };
                foreach (int[] counts in target)
                {
                    if (counts == null || counts.Length < 256) return Result.ErrorInvalidOption;
                }
                int[][] counted = Histograms(img.Pixels);
                for (int k = 0; k < 3; k++) Array.Copy(counted[k], target[k], 256);
                return Result.Ok;
            });
        }

        #endregion

        #region Blend

        /// <summary>
        /// Mixes the current pixels (blendPercent) with the image from before the last operation
        /// (the rest) inside the area or region. No earlier image, or one of another size, is an
        /// error.
        /// </summary>
        internal static Result IX_Blend(IntPtr image, int processorId, int blendPercent)
        {
            return Run(image, processorId, (img, proc) =>
            {
                StubImage before = img.Before;
                if (before == null || before.Width != img.Width || before.Height != img.Height)
                {
                    return Result.ErrorInvalidOption;
                }
                int[] result = new int[img.Pixels.Length];
                Func<int, int, int> mix = (now, then) => (now * blendPercent + then * (100 - blendPercent) + 50) / 100;
                for (int i = 0; i < result.Length; i++)
                {
                    int p = img.Pixels[i], q = before.Pixels[i];
                    result[i] = Rgb(mix(Red(p), Red(q)), mix(Green(p), Green(q)), mix(Blue(p), Blue(q)));
                }
                Commit(img, proc, result);
                return Result.Ok;
            });
        }

        #endregion
    }
}
