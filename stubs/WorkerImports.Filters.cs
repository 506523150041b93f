// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: filters and effects, Matrix, Buttonize and Merge.
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region Filter helpers

        /// <summary>
        /// The seed of the random effects (Diffuse, Noise), so that their results repeat.
        /// </summary>
        private const int FilterSeed = 1306;

        /// <summary>
        /// The 3x3 neighbourhoods of the Sharpen, Soften and Unsharpen filter enums: 0 the four
        /// direct neighbours, 1 all eight, 2 the horizontal pair only (centre excluded).
        /// </summary>
        private static readonly int[][] FilterNeighbours =
        {
            new[] { 0, 1, 0, 1, 0, 1, 0, 1, 0 },
            new[] { 1, 1, 1, 1, 0, 1, 1, 1, 1 },
            new[] { 0, 0, 0, 1, 0, 1, 0, 0, 0 },
        };

        /// <summary>
        /// A pixel of the image with its coordinates clamped to the edges.
        /// </summary>
        private static int At(StubImage img, int x, int y)
        {
            return img[Math.Max(0, Math.Min(img.Width - 1, x)), Math.Max(0, Math.Min(img.Height - 1, y))];
        }

        /// <summary>
        /// Each pixel's channels (red, green, blue in turn) reduced from its (2r+1)x(2r+1)
        /// neighbourhood, rows top-down with the centre in the middle, edges clamped (with inside,
        /// a neighbour off the image is -1 instead). The reduction's value is clamped to 0..255;
        /// the alpha byte is the pixel's own.
        /// </summary>
        private static int[] Neighbourhood(StubImage img, int radius, Func<int[], int> reduce, bool inside = false)
        {
            int side = 2 * radius + 1;
            int[] values = new int[side * side];
            int[] result = new int[img.Pixels.Length];
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    int pixel = img[x, y] & unchecked((int)0xFF000000);
                    for (int shift = 16; shift >= 0; shift -= 8)
                    {
                        for (int dy = -radius, k = 0; dy <= radius; dy++)
                            for (int dx = -radius; dx <= radius; dx++)
                                values[k++] = inside && (x + dx < 0 || y + dy < 0 || x + dx >= img.Width || y + dy >= img.Height)
                                    ? -1 : (At(img, x + dx, y + dy) >> shift) & 0xFF;
                        pixel |= Clamp(reduce(values)) << shift;
                    }
                    result[y * img.Width + x] = pixel;
                }
            }
            return result;
        }

        /// <summary>
        /// Correlates the image with a square kernel (rows top-down): each channel becomes the
        /// weighted sum over its neighbourhood divided by divisor, rounded, plus bias.
        /// </summary>
        private static int[] Convolve(StubImage img, int[] kernel, int divisor, int bias)
        {
            return Neighbourhood(img, (int)Math.Sqrt(kernel.Length) / 2, v =>
            {
                long sum = 0;
                for (int i = 0; i < kernel.Length; i++) sum += kernel[i] * v[i];
                return (int)Math.Floor((double)sum / divisor + 0.5) + bias;
            });
        }

        /// <summary>
        /// Runs a filter that is a convolution with a filter enum's neighbourhood: kernel gets
        /// the neighbourhood's 3x3 weights (1 on each neighbour) and their count, sets the
        /// weights and returns the divisor. An unknown filter is refused.
        /// </summary>
        private static Result FilterBy(IntPtr image, int processorId, int filter, Func<int, int[], int> kernel,
            [CallerMemberName] string call = "")
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (filter < 0 || filter >= FilterNeighbours.Length) return Result.ErrorInvalidOption;
                int[] k = (int[])FilterNeighbours[filter].Clone();
                int divisor = kernel(Array.FindAll(k, w => w != 0).Length, k);
                Commit(img, proc, Convolve(img, k, divisor, 0));
                return Result.Ok;
            }, call);
        }

        /// <summary>
        /// Runs a filter whose result is a function of the image alone.
        /// </summary>
        private static Result Filter(IntPtr image, int processorId, Func<StubImage, int[]> filter,
            [CallerMemberName] string call = "")
        {
            return Run(image, processorId, (img, proc) =>
            {
                Commit(img, proc, filter(img));
                return Result.Ok;
            }, call);
        }

        #endregion

        #region Filters

        /// <summary>
        /// Each pixel becomes the average of its 3x3 neighbourhood.
        /// </summary>
        internal static Result IX_Blur(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Convolve(img, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 9, 0));
        }

        /// <summary>
        /// Each pixel takes the colour of a random pixel up to two pixels away (seeded).
        /// </summary>
        internal static Result IX_Diffuse(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img =>
            {
                Random random = new Random(FilterSeed);
                int[] result = new int[img.Pixels.Length];
                for (int y = 0, i = 0; y < img.Height; y++)
                    for (int x = 0; x < img.Width; x++, i++)
                        result[i] = At(img, x + random.Next(-2, 3), y + random.Next(-2, 3));
                return result;
            });
        }

        /// <summary>
        /// Grows dark areas: each channel becomes the least of its 3x3 neighbourhood.
        /// </summary>
        internal static Result IX_Dilate(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Neighbourhood(img, 1, v =>
            {
                int min = 255;
                foreach (int value in v) min = Math.Min(min, value);
                return min;
            }));
        }

        /// <summary>
        /// Shrinks dark areas: each channel becomes the greatest of its 3x3 neighbourhood.
        /// </summary>
        internal static Result IX_Erode(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Neighbourhood(img, 1, v =>
            {
                int max = 0;
                foreach (int value in v) max = Math.Max(max, value);
                return max;
            }));
        }

        /// <summary>
        /// Removes isolated specks: a channel that differs by more than 48 from every one of its
        /// neighbours in the image (eight, fewer on the edges) takes their median.
        /// </summary>
        internal static Result IX_Despeckle(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Neighbourhood(img, 1, v =>
            {
                int[] others = new int[8];
                int n = 0;
                for (int i = 0; i < 9; i++)
                {
                    if (i == 4 || v[i] < 0) continue;
                    if (Math.Abs(v[i] - v[4]) <= 48) return v[4];
                    others[n++] = v[i];
                }
                if (n == 0) return v[4];
                Array.Sort(others, 0, n);
                return (others[(n - 1) / 2] + others[n / 2] + 1) / 2;
            }, true));
        }

        /// <summary>
        /// Relief in gray: the difference across the top-left to bottom-right diagonal over a
        /// mid-gray bias, each pixel then taken to its luminance.
        /// </summary>
        internal static Result IX_Emboss(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img =>
            {
                int[] result = Convolve(img, new[] { -1, -1, 0, -1, 0, 1, 0, 1, 1 }, 1, 128);
                for (int i = 0; i < result.Length; i++)
                {
                    int g = Gray(result[i]);
                    result[i] = Rgb(g, g, g);
                }
                return result;
            });
        }

        /// <summary>
        /// Each channel becomes the median of its 3x3 neighbourhood.
        /// </summary>
        internal static Result IX_Median(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Neighbourhood(img, 1, v =>
            {
                int[] sorted = (int[])v.Clone();
                Array.Sort(sorted);
                return sorted[4];
            }));
        }

        /// <summary>
        /// Edges drawn dark on white: each channel is 255 less its Laplacian (the pixel against
        /// its eight neighbours), so flat areas turn white.
        /// </summary>
        internal static Result IX_Outline(IntPtr image, int processorId)
        {
            return Filter(image, processorId, img => Neighbourhood(img, 1, v =>
            {
                int sum = 9 * v[4];
                foreach (int value in v) sum -= value;
                return 255 - Clamp(sum);
            }));
        }

        /// <summary>
        /// Smears the image in the direction of the velocity: each pixel is the average of
        /// itself and the intensity pixels behind it, one step along the velocity's major axis
        /// apart. A zero velocity leaves the image as it is.
        /// </summary>
        internal static Result IX_MotionBlur(IntPtr image, int processorId, int intensity, int velocityX, int velocityY)
        {
            return Filter(image, processorId, img =>
            {
                double steps = Math.Max(Math.Abs(velocityX), Math.Abs(velocityY));
                int samples = steps == 0 ? 1 : intensity + 1;
                int[] result = new int[img.Pixels.Length];
                for (int y = 0, i = 0; y < img.Height; y++)
                {
                    for (int x = 0; x < img.Width; x++, i++)
                    {
                        int r = 0, g = 0, b = 0;
                        for (int k = 0; k < samples; k++)
                        {
                            int p = steps == 0 ? img[x, y] : At(img, x - (int)Math.Round(k * velocityX / steps),
                                y - (int)Math.Round(k * velocityY / steps));
                            r += Red(p);
                            g += Green(p);
                            b += Blue(p);
                        }
                        result[i] = Rgb((r + samples / 2) / samples, (g + samples / 2) / samples, (b + samples / 2) / samples);
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Square blocks of blockSize, from the top-left corner, each filled with its average
        /// colour.
        /// </summary>
        internal static Result IX_Mosaic(IntPtr image, int processorId, int blockSize)
        {
            return Filter(image, processorId, img =>
            {
                int[] result = new int[img.Pixels.Length];
                for (int top = 0; top < img.Height; top += blockSize)
                {
                    for (int left = 0; left < img.Width; left += blockSize)
                    {
                        int right = Math.Min(img.Width, left + blockSize), bottom = Math.Min(img.Height, top + blockSize);
                        int n = (right - left) * (bottom - top), r = 0, g = 0, b = 0;
                        for (int y = top; y < bottom; y++)
                            for (int x = left; x < right; x++)
                            {
                                r += Red(img[x, y]);
                                g += Green(img[x, y]);
                                b += Blue(img[x, y]);
                            }
                        int average = Rgb((r + n / 2) / n, (g + n / 2) / n, (b + n / 2) / n);
                        for (int y = top; y < bottom; y++)
                            for (int x = left; x < right; x++)
                                result[y * img.Width + x] = average;
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Seeded noise: a share of frequency/40 of the pixels is lightened or darkened (by
        /// chance) by a random amount from 1 to intensity.
        /// </summary>
        internal static Result IX_Noise(IntPtr image, int processorId, int frequency, int intensity)
        {
            return Filter(image, processorId, img =>
            {
                Random random = new Random(FilterSeed);
                int[] result = (int[])img.Pixels.Clone();
                for (int i = 0; i < result.Length; i++)
                {
                    if (random.NextDouble() * 40 < frequency)
                    {
                        int delta = random.Next(1, intensity + 1) * (random.Next(2) == 0 ? -1 : 1);
                        int p = result[i];
                        result[i] = Rgb(Red(p) + delta, Green(p) + delta, Blue(p) + delta);
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Adds intensity/10 of the difference between the pixel and its filter neighbours
        /// (the Laplacian over the neighbourhood) to the pixel.
        /// </summary>
        internal static Result IX_Sharpen(IntPtr image, int processorId, int intensity, SharpenFilter filter)
        {
            return FilterBy(image, processorId, (int)filter, (count, k) =>
            {
                for (int i = 0; i < 9; i++) k[i] *= -intensity;
                k[4] = 10 + count * intensity;
                return 10;
            });
        }

        /// <summary>
        /// Averages the pixel with its filter neighbours, the pixel weighing 11 - intensity
        /// against 1 for each neighbour: intensity 10 is the plain average.
        /// </summary>
        internal static Result IX_Soften(IntPtr image, int processorId, int intensity, SoftenFilter filter)
        {
            return FilterBy(image, processorId, (int)filter, (count, k) =>
            {
                k[4] = 11 - intensity;
                return k[4] + count;
            });
        }

        /// <summary>
        /// Unsharp mask: adds intensity/5 of the difference between the pixel and the average of
        /// it and its filter neighbours to the pixel.
        /// </summary>
        internal static Result IX_Unsharpen(IntPtr image, int processorId, int intensity, UnsharpenFilter filter)
        {
            return FilterBy(image, processorId, (int)filter, (count, k) =>
            {
                for (int i = 0; i < 9; i++) k[i] *= -intensity;
                k[4] = 5 * (count + 1) + intensity * count;
                return 5 * (count + 1);
            });
        }

        /// <summary>
        /// Correlates the image with the 3x3 kernel (rows top-down) over the divisor; the
        /// intensity (0 to 10) adds a bias of intensity x 12.8, up to the mid-gray that
        /// zero-sum kernels need to show in gray. Intensity 0 adds nothing.
        /// </summary>
        internal static Result IX_Matrix(IntPtr image, int processorId, short[] matrix, short divisor, short intensity)
        {
            return Filter(image, processorId, img =>
                Convolve(img, Array.ConvertAll(matrix, v => (int)v), divisor, intensity * 128 / 10));
        }

        #endregion

        #region Buttonize and Merge

        /// <summary>
        /// A bevel along the image's borders: in the band of bevelWidth pixels, the part nearer
        /// the top or left edge is lightened and the part nearer the bottom or right edge is
        /// darkened by bevelIntensity percent (the other way round when recessed). A width
        /// below 1 or above half the smaller side is refused.
        /// </summary>
        internal static Result IX_Buttonize(IntPtr image, int processorId, ButtonStyle style, int bevelWidth, int bevelIntensity)
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (bevelWidth < 1 || bevelWidth > Math.Min(img.Width, img.Height) / 2)
                {
                    return Result.ErrorInvalidOption;
                }
                int[] result = (int[])img.Pixels.Clone();
                for (int y = 0, i = 0; y < img.Height; y++)
                {
                    for (int x = 0; x < img.Width; x++, i++)
                    {
                        int lead = Math.Min(x, y), trail = Math.Min(img.Width - 1 - x, img.Height - 1 - y);
                        if (Math.Min(lead, trail) >= bevelWidth) continue;
                        bool light = (lead <= trail) == (style == ButtonStyle.Raised);
                        int p = result[i];
                        result[i] = light
                            ? Rgb(Lighten(Red(p), bevelIntensity), Lighten(Green(p), bevelIntensity), Lighten(Blue(p), bevelIntensity))
                            : Rgb(Red(p) * (100 - bevelIntensity) / 100, Green(p) * (100 - bevelIntensity) / 100,
                                Blue(p) * (100 - bevelIntensity) / 100);
                    }
                }
                Commit(img, proc, result);
                return Result.Ok;
            });
        }

        private static int Lighten(int value, int percent)
        {
            return value + (255 - value) * percent / 100;
        }

        /// <summary>
        /// Merges the source image over this one. MergeSize: Crop puts it at the top-left corner,
        /// cut to the image; Resize stretches it over the whole image; UseMergeArea puts it at
        /// the processor's area (refused when no area is enabled), cut to the area. A source pixel
        /// of the transparent colour is skipped when transparent is set. The source's weight
        /// (percent): Normal mergePercentHigh everywhere; Intensity from mergePercentLow for a
        /// black source pixel to mergePercentHigh for a white one; Highlight mergePercentHigh where
        /// the source is lighter than the image, mergePercentLow elsewhere; Shadow the same where
        /// it is darker. Two 1-bit images take Normal only. The whole image is written; alpha stays.
        /// </summary>
        internal static Result IX_Merge(IntPtr image, IntPtr sourceImage, int processorId, MergeSize mergeSize, MergeStyle mergeStyle, bool transparent, int transparentColor, int mergePercentHigh, int mergePercentLow)
        {
            StubImage source = FindImage(sourceImage);
            if (source == null)
            {
                return Result.ErrorInvalidHandle;
            }
            StubImage src;
            lock (source)
            {
                src = source.Clone();
            }
            int key = ColorTranslator.FromOle(transparentColor).ToArgb() & 0xFFFFFF;
            return Run(image, processorId, (img, proc) =>
            {
                if (img.BitsPerPixel == 1 && src.BitsPerPixel == 1 && mergeStyle != MergeStyle.Normal)
                {
                    return Result.ErrorInvalidOption;
                }
                Point origin = Point.Empty;
                Rectangle target = new Rectangle(origin, new Size(src.Width, src.Height));
                if (mergeSize == MergeSize.Resize)
                {
                    target = new Rectangle(0, 0, img.Width, img.Height);
                }
                else if (mergeSize == MergeSize.UseMergeArea)
                {
                    if (!proc.AreaEnabled) return Result.ErrorInvalidOption;
                    origin = proc.Area.Location;
                    target = Rectangle.Intersect(proc.Area, new Rectangle(origin, target.Size));
                }
                target.Intersect(new Rectangle(0, 0, img.Width, img.Height));
                int[] result = (int[])img.Pixels.Clone();
                for (int y = target.Top; y < target.Bottom; y++)
                {
                    for (int x = target.Left; x < target.Right; x++)
                    {
                        int s = mergeSize == MergeSize.Resize
                            ? src[x * src.Width / img.Width, y * src.Height / img.Height]
                            : src[x - origin.X, y - origin.Y];
                        if (transparent && (s & 0xFFFFFF) == key) continue;
                        int d = img[x, y];
                        double weight = mergePercentHigh;
                        if (mergeStyle == MergeStyle.Intensity)
                            weight = mergePercentLow + (mergePercentHigh - mergePercentLow) * Gray(s) / 255.0;
                        else if (mergeStyle == MergeStyle.Highlight && Gray(s) <= Gray(d) ||
                            mergeStyle == MergeStyle.Shadow && Gray(s) >= Gray(d))
                            weight = mergePercentLow;
                        result[y * img.Width + x] = (d & unchecked((int)0xFF000000)) | (Rgb(Mix(Red(s), Red(d), weight),
                            Mix(Green(s), Green(d), weight), Mix(Blue(s), Blue(d), weight)) & 0xFFFFFF);
                    }
                }
                Reshape(img, proc, img.Width, img.Height, result);
                return Result.Ok;
            });
        }

        /// <summary>
        /// The source value weighted by percent over the destination value.
        /// </summary>
        private static int Mix(int source, int destination, double percent)
        {
            return (int)Math.Floor((source * percent + destination * (100 - percent)) / 100 + 0.5);
        }

        #endregion
    }
}
