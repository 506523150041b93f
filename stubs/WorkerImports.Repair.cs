// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: dust, scratch and red-eye repair, colour planes and the alpha channel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region Dust and scratches

        /// <summary>
        /// Repairs dust specks: a pixel whose luminance lies beyond the median of its
        /// neighbourhood by more than the threshold's contrast, on the side of the defect type,
        /// takes the median colour of the sound pixels around it.
        /// </summary>
        internal static Result IX_RemoveDust(IntPtr image, int processorId, int defectThreshold, int defectFilterAdjustment, int defectSmoothingAdjustment, DefectType defectType)
        {
            return Run(image, processorId, (img, proc) =>
            {
                RepairDefects(img, proc, null, DefectRadius(defectFilterAdjustment), defectThreshold,
                    defectSmoothingAdjustment, defectType);
                return Result.Ok;
            });
        }

        /// <summary>
        /// Repairs a scratch: the pixels within half the line width of the line between the two
        /// points are the band; those that lie beyond the median of the pixels around the band
        /// by more than the threshold's contrast (on the side of the defect type) take that
        /// median colour.
        /// </summary>
        internal static Result IX_RemoveScratches(IntPtr image, int processorId, Point scratchStartingPoint, Point scratchEndingPoint, int scratchLineWidth, int scratchThreshold, int scratchFilterAdjustment, int scratchSmoothingAdjustment, DefectType scratchType)
        {
            return Run(image, processorId, (img, proc) =>
            {
                bool[] band = new bool[img.Pixels.Length];
                double ax = scratchStartingPoint.X, ay = scratchStartingPoint.Y;
                double dx = scratchEndingPoint.X - ax, dy = scratchEndingPoint.Y - ay;
                double half = scratchLineWidth / 2.0;
                for (int y = 0; y < img.Height; y++)
                {
                    for (int x = 0; x < img.Width; x++)
                    {
                        double t = Math.Max(0, Math.Min(1, ((x - ax) * dx + (y - ay) * dy) / (dx * dx + dy * dy)));
                        double ex = x - ax - t * dx, ey = y - ay - t * dy;
                        band[y * img.Width + x] = ex * ex + ey * ey <= half * half;
                    }
                }
                RepairDefects(img, proc, band, (scratchLineWidth + 1) / 2 + DefectRadius(scratchFilterAdjustment),
                    scratchThreshold, scratchSmoothingAdjustment, scratchType);
                return Result.Ok;
            });
        }

        /// <summary>
        /// The neighbourhood radius of the defect filter: adjustment -6 to 2 gives 1 to 5 pixels.
        /// </summary>
        private static int DefectRadius(int filterAdjustment)
        {
            return Math.Max(1, (filterAdjustment + 8) / 2);
        }

        /// <summary>
        /// Finds and repairs defects among the candidate pixels (all when null). The background
        /// of a pixel is the median of its neighbourhood within radius, leaving out the
        /// candidates when they are given (a scratch's band). A defect differs from it by more
        /// than 32 + threshold levels of luminance, darker for DarkOnLight, lighter for
        /// LightOnDark. Smoothing above zero grows each repair by one pixel per 25 (its fringe).
        /// Repaired pixels take the per-channel median of the sound pixels around them; only the
        /// area or region changes.
        /// </summary>
        private static void RepairDefects(StubImage img, StubProcessor proc, bool[] candidates, int radius,
            int threshold, int smoothing, DefectType type)
        {
            int w = img.Width, h = img.Height;
            int contrast = Math.Max(1, Clamp(32 + threshold));
            bool[] repair = new bool[img.Pixels.Length];
            int[] gray = new int[img.Pixels.Length];
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = Gray(img.Pixels[i]);
            }
            for (int i = 0; i < gray.Length; i++)
            {
                if (candidates != null && !candidates[i])
                {
                    continue;
                }
                int median;
                if (Median(gray, w, h, i % w, i / w, radius, candidates, out median))
                {
                    int diff = type == DefectType.DarkOnLight ? median - gray[i] : gray[i] - median;
                    repair[i] = diff > contrast;
                }
            }
            for (int grow = (Math.Max(0, smoothing) + 24) / 25; grow > 0; grow--)
            {
                bool[] grown = (bool[])repair.Clone();
                for (int i = 0; i < repair.Length; i++)
                {
                    int x = i % w, y = i / w;
                    grown[i] |= (x > 0 && repair[i - 1]) || (x < w - 1 && repair[i + 1])
                        || (y > 0 && repair[i - w]) || (y < h - 1 && repair[i + w]);
                }
                repair = grown;
            }
            bool[] skip = (bool[])repair.Clone();
            if (candidates != null)
            {
                for (int i = 0; i < skip.Length; i++) skip[i] |= candidates[i];
            }
            int[] result = (int[])img.Pixels.Clone();
            int[][] channels = new int[3][];
            for (int c = 0; c < 3; c++)
            {
                channels[c] = new int[img.Pixels.Length];
                for (int i = 0; i < result.Length; i++) channels[c][i] = (img.Pixels[i] >> (16 - 8 * c)) & 0xFF;
            }
            for (int i = 0; i < result.Length; i++)
            {
                int r, g, b;
                if (repair[i] && Median(channels[0], w, h, i % w, i / w, radius, skip, out r)
                    && Median(channels[1], w, h, i % w, i / w, radius, skip, out g)
                    && Median(channels[2], w, h, i % w, i / w, radius, skip, out b))
                {
                    result[i] = Rgb(r, g, b);
                }
            }
            Commit(img, proc, result);
        }

        /// <summary>
        /// The median of the values within radius of (x, y), leaving out the flagged pixels;
        /// false when none is left.
        /// </summary>
        private static bool Median(int[] values, int w, int h, int x, int y, int radius, bool[] leaveOut, out int median)
        {
            List<int> window = new List<int>();
            for (int wy = Math.Max(0, y - radius); wy <= Math.Min(h - 1, y + radius); wy++)
            {
                for (int wx = Math.Max(0, x - radius); wx <= Math.Min(w - 1, x + radius); wx++)
                {
                    if (leaveOut == null || !leaveOut[wy * w + wx]) window.Add(values[wy * w + wx]);
                }
            }
            window.Sort();
            median = window.Count > 0 ? window[window.Count / 2] : 0;
            return window.Count > 0;
        }

        #endregion

        #region Red eye

        /// <summary>
        /// A strongly red pixel: red at least 50 levels and 1.8 times above green and blue.
        /// </summary>
        private static bool IsRedeyeRed(int argb)
        {
            int r = Red(argb), m = Math.Max(Green(argb), Blue(argb));
            return r - m >= 50 && r * 5 >= m * 9;
        }

        /// <summary>
        /// Finds red pupils within the domain (the whole image when null): 4-connected blobs of
        /// strongly red pixels at least 3 pixels across and at most a quarter of the image's
        /// smaller side, whose confidence (how disc-like the blob is: its box's squareness times
        /// how near its fill comes to a disc's) reaches minConfidence. Each one's repair goes
        /// into result: the blob turns a neutral dark (luminance times 60, 40 or 20 percent for
        /// a light, normal or dark shade); the rest of the pupil's ellipse is its glare, darkened
        /// alike for no glare, half way for slight glare and kept for full glare.
        /// </summary>
        private static List<RedeyeRectangle> FindRedeyes(StubImage img, bool[] domain, int minConfidence,
            RedeyeShade shade, RedeyeGlare glare, int[] result)
        {
            int w = img.Width, h = img.Height;
            int[] blob = new int[img.Pixels.Length];
            List<RedeyeRectangle> found = new List<RedeyeRectangle>();
            int factor = shade == RedeyeShade.Light ? 60 : shade == RedeyeShade.Dark ? 20 : 40;
            for (int start = 0; start < blob.Length; start++)
            {
                if (blob[start] != 0 || (domain != null && !domain[start]) || !IsRedeyeRed(img.Pixels[start]))
                {
                    continue;
                }
                // Flood the blob, labelled by its first pixel.
                int label = start + 1, area = 0;
                int left = w, top = h, right = -1, bottom = -1;
                Stack<int> stack = new Stack<int>();
                stack.Push(start);
                blob[start] = label;
                while (stack.Count > 0)
                {
                    int i = stack.Pop(), x = i % w, y = i / w;
                    area++;
                    left = Math.Min(left, x); right = Math.Max(right, x);
                    top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                    foreach (int n in new int[] { x > 0 ? i - 1 : -1, x < w - 1 ? i + 1 : -1, y > 0 ? i - w : -1, y < h - 1 ? i + w : -1 })
                    {
                        if (n >= 0 && blob[n] == 0 && (domain == null || domain[n]) && IsRedeyeRed(img.Pixels[n]))
                        {
                            blob[n] = label;
                            stack.Push(n);
                        }
                    }
                }
                int bw = right - left + 1, bh = bottom - top + 1;
                double disc = Math.PI / 4, fill = (double)area / (bw * bh);
                int confidence = (int)Math.Round(100.0 * Math.Min(bw, bh) / Math.Max(bw, bh)
                    * Math.Max(0, 1 - Math.Abs(fill - disc) / disc));
                if (Math.Min(bw, bh) < 3 || Math.Max(bw, bh) > Math.Min(w, h) / 4 || confidence < minConfidence)
                {
                    continue;
                }
                found.Add(new RedeyeRectangle { Xposition = left, Yposition = top, Width = bw, Height = bh, Confidence = confidence });
                double cx = left + bw / 2.0, cy = top + bh / 2.0;
                for (int y = top; y <= bottom; y++)
                {
                    for (int x = left; x <= right; x++)
                    {
                        int i = y * w + x;
                        double ex = (x + 0.5 - cx) / (bw / 2.0), ey = (y + 0.5 - cy) / (bh / 2.0);
                        bool pupil = blob[i] == label;
                        if (!pupil && (ex * ex + ey * ey > 1 || glare == RedeyeGlare.Full))
                        {
                            continue;
                        }
                        int p = img.Pixels[i], v = Gray(p) * factor / 100;
                        result[i] = pupil || glare == RedeyeGlare.None ? Rgb(v, v, v)
                            : Rgb((Red(p) + v) / 2, (Green(p) + v) / 2, (Blue(p) + v) / 2);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Repairs the red eyes found within the domain (inside the area or region) and leaves
        /// them in img.Redeyes. With required set, finding none is an error.
        /// </summary>
        private static Result FixRedeyes(StubImage img, StubProcessor proc, bool[] domain, int minConfidence,
            RedeyeShade shade, RedeyeGlare glare, bool required)
        {
            int[] result = (int[])img.Pixels.Clone();
            List<RedeyeRectangle> found = FindRedeyes(img, domain, minConfidence, shade, glare, result);
            if (required && found.Count == 0)
            {
                return Result.ErrorInvalidOption;
            }
            img.Redeyes = found;
            Commit(img, proc, result);
            return Result.Ok;
        }

        /// <summary>
        /// Finds and repairs the red eyes of the whole image; high precision accepts only blobs
        /// of confidence 60 or more, high performance 40 or more.
        /// </summary>
        internal static Result IX_RemoveRedeye(IntPtr image, int processorId, RedeyePrecision precision, RedeyeShade eyeShade, RedeyeGlare eyeGlare)
        {
            return Run(image, processorId, (img, proc) =>
                FixRedeyes(img, proc, null, precision == RedeyePrecision.HighPrecision ? 60 : 40, eyeShade, eyeGlare, false));
        }

        /// <summary>
        /// Adds a rectangle for AutoRemoveRedeye to search. The pixels stay, so it goes through
        /// Query and Blend's copy of the image is kept.
        /// </summary>
        internal static Result IX_AddRedeyeRectangle(IntPtr image, int processorId, out int index, int xPos, int yPos, int width, int height, int confidence)
        {
            int added = -1;
            Result result = Query(image, processorId, (img, proc) =>
            {
                img.Redeyes.Add(new RedeyeRectangle { Xposition = xPos, Yposition = yPos, Width = width, Height = height, Confidence = confidence });
                added = img.Redeyes.Count - 1;
                return Result.Ok;
            });
            index = added;
            return result;
        }

        /// <summary>
        /// Finds and repairs red eyes: over the whole image at high precision, or within the
        /// added rectangles at high performance, where finding none is an error. What was found
        /// replaces the rectangles in img.Redeyes.
        /// </summary>
        internal static Result IX_AutoRemoveRedeye(IntPtr image, int processorId, RedeyeShade eyeShade, RedeyeGlare eyeGlare, bool useRedeyeRectangles)
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (!useRedeyeRectangles)
                {
                    return FixRedeyes(img, proc, null, 60, eyeShade, eyeGlare, false);
                }
                bool[] domain = new bool[img.Pixels.Length];
                foreach (RedeyeRectangle r in img.Redeyes)
                {
                    Rectangle box = Rectangle.Intersect(new Rectangle(r.Xposition, r.Yposition, r.Width, r.Height),
                        new Rectangle(0, 0, img.Width, img.Height));
                    for (int y = box.Top; y < box.Bottom; y++)
                        for (int x = box.Left; x < box.Right; x++)
                            domain[y * img.Width + x] = true;
                }
                return FixRedeyes(img, proc, domain, 40, eyeShade, eyeGlare, true);
            });
        }

        internal static Result IX_GetRedeyeTotalCount(IntPtr image, int processorId, out int count)
        {
            int value = 0;
            Result result = Query(image, processorId, (img, proc) =>
            {
                value = img.Redeyes.Count;
                return Result.Ok;
            });
            count = value;
            return result;
        }

        internal static Result IX_GetRedeyeRectangle(IntPtr image, int processorId, int index, out int xPos, out int yPos, out int width, out int height, out int confidence)
        {
            RedeyeRectangle found = null;
            Result result = Query(image, processorId, (img, proc) =>
            {
                if (index < 0 || index >= img.Redeyes.Count)
                {
                    return Result.ErrorInvalidOption;
                }
                found = img.Redeyes[index];
                return Result.Ok;
            });
            found = found ?? new RedeyeRectangle();
            xPos = found.Xposition;
            yPos = found.Yposition;
            width = found.Width;
            height = found.Height;
            confidence = found.Confidence;
            return result;
        }

        internal static Result IX_DeleteAllRedeyeRectangles(IntPtr image, int processorId)
        {
            return Query(image, processorId, (img, proc) =>
            {
                img.Redeyes.Clear();
                return Result.Ok;
            });
        }

        #endregion

        #region Colour planes

        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// An 8-bit gray plane (index = value) as a GetHbitmap handle.
        /// </summary>
        private static IntPtr PlaneHandle(int width, int height, byte[] values)
        {
            using (Bitmap plane = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
            {
                ColorPalette palette = plane.Palette;
                for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                plane.Palette = palette;
                BitmapData bd = plane.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(values, y * width, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), width);
                }
                plane.UnlockBits(bd);
                return plane.GetHbitmap();
            }
        }

        /// <summary>
        /// The values (luminance) of a plane handed in as a bitmap handle, or null for none.
        /// </summary>
        private static byte[] ReadPlane(IntPtr handle, out Size size)
        {
            size = Size.Empty;
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            StubImage plane;
            using (Bitmap bitmap = Image.FromHbitmap(handle))
            {
                plane = FromBitmap(bitmap);
            }
            size = new Size(plane.Width, plane.Height);
            return Array.ConvertAll(plane.Pixels, p => (byte)Gray(p));
        }

        /// <summary>
        /// Splits the image into 8-bit planes, value 255 for the full component: red, green,
        /// blue (and alpha, which the image must have); or cyan, magenta, yellow and black, the
        /// black taken wholly out of the other three.
        /// </summary>
        internal static Result IX_ColorSeparation(IntPtr image, int processorId, SeparationType separationType, out IntPtr hPlane1, out IntPtr hPlane2, out IntPtr hPlane3, out IntPtr hPlane4)
        {
            IntPtr[] handles = new IntPtr[4];
            Result result = Query(image, processorId, (img, proc) =>
            {
                if (separationType == SeparationType.Rgba && !img.HasAlpha)
                {
                    return Result.ErrorInvalidFormat;
                }
                int count = separationType == SeparationType.Rgb ? 3 : 4;
                byte[][] planes = new byte[count][];
                for (int c = 0; c < count; c++) planes[c] = new byte[img.Pixels.Length];
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    int p = img.Pixels[i];
                    int[] v = { Red(p), Green(p), Blue(p), Alpha(p) };
                    if (separationType == SeparationType.Cmyk)
                    {
                        int k = 255 - Math.Max(v[0], Math.Max(v[1], v[2]));
                        v = new int[] { 255 - v[0] - k, 255 - v[1] - k, 255 - v[2] - k, k };
                    }
                    for (int c = 0; c < count; c++) planes[c][i] = (byte)v[c];
                }
                for (int c = 0; c < count; c++) handles[c] = PlaneHandle(img.Width, img.Height, planes[c]);
                return Result.Ok;
            });
            hPlane1 = handles[0];
            hPlane2 = handles[1];
            hPlane3 = handles[2];
            hPlane4 = handles[3];
            return result;
        }

        internal static Result IX_ColorJoinHandle(IntPtr image, int processorId, JoinType joinType, IntPtr hPlane1, IntPtr hPlane2, IntPtr hPlane3, IntPtr hPlane4)
        {
            return Run(image, processorId, (img, proc) =>
            {
                Size[] sizes = new Size[4];
                byte[][] planes = new byte[4][];
                IntPtr[] handles = { hPlane1, hPlane2, hPlane3, hPlane4 };
                for (int c = 0; c < 4; c++)
                {
                    planes[c] = ReadPlane(handles[c], out sizes[c]);
                    if ((c < 3 || joinType != JoinType.Rgb) && (planes[c] == null || sizes[c] != sizes[0]))
                    {
                        return Result.ErrorInvalidOption;
                    }
                }
                return JoinPlanes(img, proc, joinType, sizes[0].Width, sizes[0].Height, planes);
            });
        }

        /// <summary>
        /// Joins 8-bit plane buffers (one stride for all; the fourth only for Argb and Cmyk).
        /// </summary>
        internal static Result IX_ColorJoin(IntPtr image, int processorId, JoinType joinType, int width, int height, int stride, IntPtr plane1, IntPtr plane2, IntPtr plane3, IntPtr plane4)
        {
            return Run(image, processorId, (img, proc) =>
            {
                IntPtr[] pointers = { plane1, plane2, plane3, joinType == JoinType.Rgb ? IntPtr.Zero : plane4 };
                byte[][] planes = new byte[4][];
                for (int c = 0; c < 4; c++)
                {
                    if (pointers[c] == IntPtr.Zero)
                    {
                        if (c < 3 || joinType != JoinType.Rgb) return Result.ErrorInvalidOption;
                        continue;
                    }
                    planes[c] = ReadBuffer(width, height, stride, pointers[c]);
                }
                return JoinPlanes(img, proc, joinType, width, height, planes);
            });
        }

        /// <summary>
        /// The bytes of an 8-bit buffer, rows packed.
        /// </summary>
        private static byte[] ReadBuffer(int width, int height, int stride, IntPtr bits)
        {
            byte[] values = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(new IntPtr(bits.ToInt64() + (long)y * stride), values, y * width, width);
            }
            return values;
        }

        /// <summary>
        /// Makes the image of the planes' size from them (the inverse of IX_ColorSeparation):
        /// 24 bits, or 32 with the fourth plane as alpha for Argb.
        /// </summary>
        private static Result JoinPlanes(StubImage img, StubProcessor proc, JoinType joinType, int width, int height, byte[][] planes)
        {
            if (width <= 0 || height <= 0)
            {
                return Result.ErrorInvalidOption;
            }
            int[] pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int a = joinType == JoinType.Argb ? planes[3][i] : 255;
                int k = joinType == JoinType.Cmyk ? planes[3][i] : 0;
                pixels[i] = joinType == JoinType.Cmyk
                    ? Rgb(255 - planes[0][i] - k, 255 - planes[1][i] - k, 255 - planes[2][i] - k)
                    : Argb(a, planes[0][i], planes[1][i], planes[2][i]);
            }
            img.BitsPerPixel = joinType == JoinType.Argb ? 32 : 24;
            img.Palette = null;
            img.ColorSpace = ColorSpace.Rgb;
            Reshape(img, proc, width, height, pixels);
            return Result.Ok;
        }

        /// <summary>
        /// Frees a bitmap handle that this file handed out. Under Mono a GetHbitmap handle is a
        /// GDI+ image, which GdipDisposeImage frees. Zero is a no-op.
        /// </summary>
        internal static Result IX_DisposeGDIResource(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return Result.Ok;
            }
            return GdipDisposeImage(handle) == 0 ? Result.Ok : Result.ErrorInvalidHandle;
        }

        #endregion

        #region Alpha channel

        /// <summary>
        /// Gives the image the plane's values as its alpha channel (32 bits). The plane must be
        /// the image's size.
        /// </summary>
        private static Result AddAlpha(StubImage img, int width, int height, byte[] plane)
        {
            if (plane == null || width != img.Width || height != img.Height)
            {
                return Result.ErrorInvalidOption;
            }
            for (int i = 0; i < img.Pixels.Length; i++)
            {
                img.Pixels[i] = (img.Pixels[i] & 0x00FFFFFF) | (plane[i] << 24);
            }
            img.BitsPerPixel = 32;
            img.Palette = null;
            img.Raw = null;
            img.ColorSpace = ColorSpace.Rgb;
            return Result.Ok;
        }

        /// <summary>
        /// Runs an alpha operation on an image that must have an alpha channel.
        /// </summary>
        private static Result WithAlpha(StubImage img, Func<Result> body)
        {
            return img.HasAlpha ? body() : Result.ErrorInvalidFormat;
        }

        /// <summary>
        /// Sets the alpha byte of every pixel through map (the whole image: the alpha channel
        /// is not bound by the area or region).
        /// </summary>
        private static Result MapAlpha(IntPtr image, int processorId, Func<int, int> map)
        {
            return Run(image, processorId, (img, proc) => WithAlpha(img, () =>
            {
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    img.Pixels[i] = (img.Pixels[i] & 0x00FFFFFF) | (Clamp(map(Alpha(img.Pixels[i]))) << 24);
                }
                return Result.Ok;
            }));
        }

        internal static Result IX_AlphaAddHandle(IntPtr image, int processorId, IntPtr hPlane)
        {
            return Run(image, processorId, (img, proc) =>
            {
                Size size;
                byte[] plane = ReadPlane(hPlane, out size);
                return AddAlpha(img, size.Width, size.Height, plane);
            });
        }

        internal static Result IX_AlphaAdd(IntPtr image, int processorId, int width, int height, int stride, IntPtr bits)
        {
            return Run(image, processorId, (img, proc) =>
                AddAlpha(img, width, height, bits == IntPtr.Zero ? null : ReadBuffer(width, height, stride, bits)));
        }

        /// <summary>
        /// Hands out the alpha channel as an 8-bit gray bitmap handle; the palette is in the
        /// bitmap, so the palette handle is zero.
        /// </summary>
        internal static Result IX_AlphaBitmapReturn(IntPtr image, int processorId, out IntPtr hPlane, out IntPtr palette)
        {
            IntPtr handle = IntPtr.Zero;
            Result result = Query(image, processorId, (img, proc) => WithAlpha(img, () =>
            {
                handle = PlaneHandle(img.Width, img.Height, Array.ConvertAll(img.Pixels, p => (byte)Alpha(p)));
                return Result.Ok;
            }));
            hPlane = handle;
            palette = IntPtr.Zero;
            return result;
        }

        /// <summary>
        /// Drops the alpha channel, if there is one (24 bits, opaque).
        /// </summary>
        internal static Result IX_AlphaRemove(IntPtr image, int processorId)
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (img.HasAlpha)
                {
                    for (int i = 0; i < img.Pixels.Length; i++) img.Pixels[i] |= unchecked((int)0xFF000000);
                    img.BitsPerPixel = 24;
                }
                return Result.Ok;
            });
        }

        internal static Result IX_AlphaSet(IntPtr image, int processorId, int x, int y, byte alphaValue)
        {
            return Run(image, processorId, (img, proc) => WithAlpha(img, () =>
            {
                if (x < 0 || y < 0 || x >= img.Width || y >= img.Height)
                {
                    return Result.ErrorInvalidOption;
                }
                img[x, y] = (img[x, y] & 0x00FFFFFF) | (alphaValue << 24);
                return Result.Ok;
            }));
        }

        internal static Result IX_AlphaGet(IntPtr image, int processorId, int x, int y, out byte alphaValue)
        {
            byte value = 0;
            Result result = Query(image, processorId, (img, proc) => WithAlpha(img, () =>
            {
                if (x < 0 || y < 0 || x >= img.Width || y >= img.Height)
                {
                    return Result.ErrorInvalidOption;
                }
                value = (byte)Alpha(img[x, y]);
                return Result.Ok;
            }));
            alphaValue = value;
            return result;
        }

        internal static Result IX_AlphaInvert(IntPtr image, int processorId)
        {
            return MapAlpha(image, processorId, a => 255 - a);
        }

        internal static Result IX_AlphaFill(IntPtr image, int processorId, byte alphaValue)
        {
            return MapAlpha(image, processorId, a => alphaValue);
        }

        /// <summary>
        /// Blends every pixel onto the OLE colour by its alpha, then drops the channel (24 bits).
        /// </summary>
        internal static Result IX_AlphaFlatten(IntPtr image, int processorId, int oleColor)
        {
            Color back = ColorTranslator.FromOle(oleColor);
            return Run(image, processorId, (img, proc) => WithAlpha(img, () =>
            {
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    int p = img.Pixels[i], a = Alpha(p);
                    img.Pixels[i] = Rgb((Red(p) * a + back.R * (255 - a) + 127) / 255,
                        (Green(p) * a + back.G * (255 - a) + 127) / 255, (Blue(p) * a + back.B * (255 - a) + 127) / 255);
                }
                img.BitsPerPixel = 24;
                return Result.Ok;
            }));
        }

        #endregion
    }
}
