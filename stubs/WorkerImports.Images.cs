// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: the image table and
// its pixel store, loading files through System.Drawing, images made from and copied back into
// bitmap bits, and the image's description.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        /// <summary>
        /// Events of a load, sent to the ImageX being loaded.
        /// </summary>
        internal delegate void ImageEventProc(ref EventData eventData);

        private static readonly Dictionary<IntPtr, StubImage> Images = new Dictionary<IntPtr, StubImage>();

        /// <summary>
        /// A TIFF field of the loaded file: number, field type and its values (an array of the
        /// type's element type, a string for ASCII).
        /// </summary>
        internal sealed class StubTag
        {
            internal int Number;
            internal TagTypes Type;
            internal object Data;
        }

        /// <summary>
        /// An image: one ARGB value a pixel, rows top-down. The alpha byte is 0xFF unless the
        /// image has an alpha channel, which is what 32 bits per pixel means here. A 1, 4 or 8 bit
        /// image has a palette that holds every pixel's colour; a 16 bit image is high gray, with
        /// its raw values in Raw and their 8-bit gray display in Pixels.
        /// </summary>
        internal sealed class StubImage
        {
            internal StubWorkspace Workspace;
            internal int Width;
            internal int Height;
            internal int BitsPerPixel;
            internal int[] Pixels;
            internal int[] Palette;
            internal int[] Raw;
            internal int HighBits;
            internal ImageXFormat Format = ImageXFormat.Unknown;
            internal Compression Compression = Compression.Unknown;
            internal ColorSpace ColorSpace = ColorSpace.Rgb;
            internal bool Progressive;
            internal SizeF Resolution = new SizeF(96f, 96f);
            internal GraphicsUnit ResolutionUnits = GraphicsUnit.Inch;
            internal List<StubTag> Tags = new List<StubTag>();
            internal int TagIndex = -1;
            internal List<RedeyeRectangle> Redeyes = new List<RedeyeRectangle>();
            internal IntPtr CadHandle = IntPtr.Zero;

            // Results that the processor's read-only properties report.
            internal double RotationAngle;
            internal short Confidence;
            internal short Variation;
            internal bool ImageWasModified;
            internal int CountOfLinesFound;
            internal int CountOfObjectsFound;
            internal int CountOfSpecsFound;
            internal bool BlankPageDetected;

            /// <summary>The image as it was before the last operation, for Blend.</summary>
            internal StubImage Before;

            internal bool HasAlpha
            {
                get { return BitsPerPixel == 32; }
            }

            internal StubImage Clone()
            {
                StubImage copy = (StubImage)MemberwiseClone();
                copy.Pixels = (int[])Pixels.Clone();
                copy.Palette = Palette == null ? null : (int[])Palette.Clone();
                copy.Raw = Raw == null ? null : (int[])Raw.Clone();
                copy.Before = null;
                return copy;
            }

            internal int this[int x, int y]
            {
                get { return Pixels[y * Width + x]; }
                set { Pixels[y * Width + x] = value; }
            }

            /// <summary>
            /// After the pixels changed: a high-gray image becomes 8-bit gray, and a palette image
            /// whose colours left its palette becomes 24-bit.
            /// </summary>
            internal void Fit()
            {
                if (BitsPerPixel == 16)
                {
                    Raw = null;
                    BitsPerPixel = 8;
                    Palette = GrayPalette(8);
                    ColorSpace = ColorSpace.Gray;
                }
                if (BitsPerPixel <= 8)
                {
                    HashSet<int> colors = new HashSet<int>(Palette);
                    foreach (int pixel in Pixels)
                    {
                        if (!colors.Contains(pixel | unchecked((int)0xFF000000)))
                        {
                            BitsPerPixel = 24;
                            Palette = null;
                            ColorSpace = ColorSpace.Rgb;
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// The palette index of a pixel of a 1, 4 or 8 bit image.
            /// </summary>
            internal int IndexOf(int argb)
            {
                argb |= unchecked((int)0xFF000000);
                for (int i = 0; i < Palette.Length; i++)
                {
                    if (Palette[i] == argb) return i;
                }
                return 0;
            }
        }

        #region Pixel helpers

        internal static int Argb(int a, int r, int g, int b)
        {
            return (Clamp(a) << 24) | (Clamp(r) << 16) | (Clamp(g) << 8) | Clamp(b);
        }

        internal static int Rgb(int r, int g, int b)
        {
            return Argb(255, r, g, b);
        }

        internal static int Clamp(int value)
        {
            return value < 0 ? 0 : (value > 255 ? 255 : value);
        }

        internal static int Red(int argb) { return (argb >> 16) & 0xFF; }
        internal static int Green(int argb) { return (argb >> 8) & 0xFF; }
        internal static int Blue(int argb) { return argb & 0xFF; }
        internal static int Alpha(int argb) { return (argb >> 24) & 0xFF; }

        /// <summary>
        /// The luminance of a colour, 0 to 255.
        /// </summary>
        internal static int Gray(int argb)
        {
            return (Red(argb) * 299 + Green(argb) * 587 + Blue(argb) * 114 + 500) / 1000;
        }

        /// <summary>
        /// 2^bits grays from black to white.
        /// </summary>
        internal static int[] GrayPalette(int bits)
        {
            int count = 1 << bits;
            int[] palette = new int[count];
            for (int i = 0; i < count; i++)
            {
                int v = i * 255 / (count - 1);
                palette[i] = Rgb(v, v, v);
            }
            return palette;
        }

        #endregion

        #region Image table

        internal static StubImage FindImage(IntPtr image)
        {
            lock (Sync)
            {
                StubImage img;
                Images.TryGetValue(image, out img);
                return img;
            }
        }

        internal static IntPtr AddImage(StubImage img)
        {
            IntPtr handle = NewHandle();
            lock (Sync)
            {
                Images.Add(handle, img);
            }
            return handle;
        }

        internal static Result IX_FreeImage(IntPtr image)
        {
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (Sync)
            {
                Images.Remove(image);
            }
            return Trace(img.Workspace, Result.Ok);
        }

        internal static Result IX_GetImageDescription(IntPtr image, ref ImageXDataStructure data)
        {
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                data.width = img.Width;
                data.height = img.Height;
                data.bitsPerPixel = img.BitsPerPixel;
                data.stride = ((img.Width * img.BitsPerPixel + 31) / 32) * 4;
                data.size = data.stride * img.Height;
                data.format = img.Format;
                data.compression = img.Compression;
                data.colorSpace = img.ColorSpace;
                data.progressive = img.Progressive;
                data.resolution.dimensions = img.Resolution;
                data.resolution.units = img.ResolutionUnits;
            }
            return Trace(img.Workspace, Result.Ok);
        }

        #endregion

        #region Bits

        /// <summary>
        /// Makes an image from bitmap bits, rows top-down: palette indexes at 1, 4 or 8 bits,
        /// BGR at 24 and BGRA at 32 bits.
        /// </summary>
        internal static Result IX_CreateImage(IntPtr worker, int width, int height, int bitsPerPixel, int stride,
            IntPtr bits, int[] palette, out IntPtr image)
        {
            image = IntPtr.Zero;
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (width <= 0 || height <= 0 || (bitsPerPixel <= 8 && palette == null))
            {
                return Trace(ws, Result.ErrorInvalidOption);
            }
            StubImage img = new StubImage();
            img.Workspace = ws;
            img.Width = width;
            img.Height = height;
            img.BitsPerPixel = bitsPerPixel;
            img.Pixels = new int[width * height];
            byte[] row = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(new IntPtr(bits.ToInt64() + (long)y * stride), row, 0, stride);
                for (int x = 0; x < width; x++)
                {
                    img[x, y] = ReadPixel(row, x, bitsPerPixel, palette);
                }
            }
            if (bitsPerPixel <= 8)
            {
                img.Palette = new int[1 << bitsPerPixel];
                for (int i = 0; i < img.Palette.Length; i++)
                {
                    img.Palette[i] = i < palette.Length ? palette[i] | unchecked((int)0xFF000000) : Rgb(0, 0, 0);
                }
                img.ColorSpace = ColorSpace.Palette;
            }
            image = AddImage(img);
            return Trace(ws, Result.Ok);
        }

        private static int ReadPixel(byte[] row, int x, int bitsPerPixel, int[] palette)
        {
            switch (bitsPerPixel)
            {
                case 1:
                    return palette[(row[x >> 3] >> (7 - (x & 7))) & 1] | unchecked((int)0xFF000000);
                case 4:
                    return palette[(row[x >> 1] >> ((x & 1) == 0 ? 4 : 0)) & 0xF] | unchecked((int)0xFF000000);
                case 8:
                    return palette[row[x]] | unchecked((int)0xFF000000);
                case 24:
                    return Rgb(row[x * 3 + 2], row[x * 3 + 1], row[x * 3]);
                default:
                    return Argb(row[x * 4 + 3], row[x * 4 + 2], row[x * 4 + 1], row[x * 4]);
            }
        }

        /// <summary>
        /// Copies the image into bitmap bits at its own depth (a high-gray image as 8-bit gray),
        /// in the layout that IX_CreateImage reads.
        /// </summary>
        internal static Result IX_GetImageBits(IntPtr image, int stride, IntPtr bits)
        {
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                int bpp = img.BitsPerPixel == 16 ? 8 : img.BitsPerPixel;
                byte[] row = new byte[stride];
                for (int y = 0; y < img.Height; y++)
                {
                    Array.Clear(row, 0, stride);
                    for (int x = 0; x < img.Width; x++)
                    {
                        int p = img[x, y];
                        switch (bpp)
                        {
                            case 1:
                                row[x >> 3] |= (byte)(img.IndexOf(p) << (7 - (x & 7)));
                                break;
                            case 4:
                                row[x >> 1] |= (byte)(img.IndexOf(p) << ((x & 1) == 0 ? 4 : 0));
                                break;
                            case 8:
                                row[x] = (byte)(img.BitsPerPixel == 16 ? Gray(p) : img.IndexOf(p));
                                break;
                            case 24:
                                row[x * 3] = (byte)Blue(p);
                                row[x * 3 + 1] = (byte)Green(p);
                                row[x * 3 + 2] = (byte)Red(p);
                                break;
                            default:
                                row[x * 4] = (byte)Blue(p);
                                row[x * 4 + 1] = (byte)Green(p);
                                row[x * 4 + 2] = (byte)Red(p);
                                row[x * 4 + 3] = (byte)Alpha(p);
                                break;
                        }
                    }
                    Marshal.Copy(row, 0, new IntPtr(bits.ToInt64() + (long)y * stride), stride);
                }
            }
            return Trace(img.Workspace, Result.Ok);
        }

        /// <summary>
        /// Fills palette (256 entries) with the image's palette; a high-gray image gives the 8-bit
        /// gray palette, other images none.
        /// </summary>
        internal static Result IX_GetPalette(IntPtr image, int[] palette, out int count)
        {
            count = 0;
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                int[] source = img.BitsPerPixel == 16 ? GrayPalette(8) : img.Palette;
                if (source != null)
                {
                    Array.Copy(source, palette, source.Length);
                    count = source.Length;
                }
            }
            return Trace(img.Workspace, Result.Ok);
        }

        #endregion

        #region Loading

        /// <summary>
        /// Sends a load's progress (every ProgressPercent percent of the rows, ending complete at
        /// 100) while the workspace's progress is enabled.
        /// </summary>
        internal static void LoadProgress(StubWorkspace ws, ImageEventProc callback, int rows)
        {
            if (!ws.ProgressEnabled || callback == null)
            {
                return;
            }
            int step = Math.Max(1, ws.ProgressPercent);
            EventData data = new EventData();
            data.Id = IxEventId.ProgressEvent;
            for (int percent = step; percent < 100; percent += step)
            {
                if (rows > 0 && rows * percent / 100 == rows * (percent - step) / 100)
                {
                    continue;
                }
                data.progress.percentDone = percent;
                data.progress.isComplete = false;
                callback(ref data);
            }
            data.progress.percentDone = 100;
            data.progress.isComplete = true;
            callback(ref data);
        }

        /// <summary>
        /// Ends a load: sends the image status while it is enabled, logs the call, and on success
        /// hands out the new image's handle.
        /// </summary>
        internal static Result EndLoad(StubWorkspace ws, ImageEventProc callback, StubImage img, Result result,
            out IntPtr image, [CallerMemberName] string call = "")
        {
            image = IntPtr.Zero;
            if (result == Result.Ok)
            {
                img.Workspace = ws;
                LoadProgress(ws, callback, img.Height);
                image = AddImage(img);
            }
            if (ws.ImageStatusEnabled && callback != null)
            {
                EventData data = new EventData();
                data.Id = IxEventId.ImageStatusEvent;
                data.imageStatus.status = result == Result.Ok ? ImageStatus.Completed : ImageStatus.Failed;
                data.imageStatus.error = result;
                callback(ref data);
            }
            return Trace(ws, result, call);
        }

        /// <summary>
        /// Loads a BMP, PNG, JPEG, GIF or TIFF file (its first page) through System.Drawing.
        /// </summary>
        internal static Result IX_LoadFile(IntPtr worker, string fileName, ImageEventProc callback, out IntPtr image)
        {
            image = IntPtr.Zero;
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            StubImage img = null;
            Result result = ReadBitmapFile(fileName, out img);
            return EndLoad(ws, callback, img, result, out image);
        }

        private static Result ReadBitmapFile(string fileName, out StubImage img)
        {
            img = null;
            if (!File.Exists(fileName))
            {
                return Result.ErrorFileNotFound;
            }
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(fileName)));
            }
            catch (ArgumentException)
            {
                return Result.ErrorInvalidFile;
            }
            using (bitmap)
            {
                img = FromBitmap(bitmap);
                Guid format = bitmap.RawFormat.Guid;
                img.Format = format == ImageFormat.Png.Guid ? ImageXFormat.Png
                    : format == ImageFormat.Jpeg.Guid ? ImageXFormat.Jpeg
                    : format == ImageFormat.Gif.Guid ? ImageXFormat.Gif
                    : format == ImageFormat.Tiff.Guid ? ImageXFormat.Tiff
                    : format == ImageFormat.Bmp.Guid ? ImageXFormat.Bmp
                    : ImageXFormat.Unknown;
                img.Resolution = new SizeF(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }
            return Result.Ok;
        }

        /// <summary>
        /// Reads a bitmap's pixels: indexed bitmaps at their depth with their palette, bitmaps
        /// with alpha at 32 bits, all others at 24.
        /// </summary>
        internal static StubImage FromBitmap(Bitmap bitmap)
        {
            PixelFormat format = bitmap.PixelFormat;
            int bpp = format == PixelFormat.Format1bppIndexed ? 1
                : format == PixelFormat.Format4bppIndexed ? 4
                : format == PixelFormat.Format8bppIndexed ? 8
                : Image.IsAlphaPixelFormat(format) ? 32 : 24;
            PixelFormat lockFormat = bpp == 1 ? format : bpp == 4 ? format : bpp == 8 ? format
                : bpp == 32 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;

            StubImage img = new StubImage();
            img.Width = bitmap.Width;
            img.Height = bitmap.Height;
            img.BitsPerPixel = bpp;
            img.Pixels = new int[img.Width * img.Height];
            int[] palette = null;
            if (bpp <= 8)
            {
                Color[] entries = bitmap.Palette.Entries;
                palette = new int[1 << bpp];
                for (int i = 0; i < palette.Length; i++)
                {
                    palette[i] = i < entries.Length ? entries[i].ToArgb() | unchecked((int)0xFF000000) : Rgb(0, 0, 0);
                }
                img.Palette = palette;
                img.ColorSpace = ColorSpace.Palette;
            }
            BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadOnly, lockFormat);
            try
            {
                byte[] row = new byte[Math.Abs(bd.Stride)];
                for (int y = 0; y < img.Height; y++)
                {
                    Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row, 0, row.Length);
                    for (int x = 0; x < img.Width; x++)
                    {
                        img[x, y] = ReadPixel(row, x, bpp, palette);
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(bd);
            }
            return img;
        }

        #endregion

        #region Tags

        /// <summary>
        /// Starts the walk over the image's tags; fails when it has none.
        /// </summary>
        internal static Result IX_FirstTag(IntPtr image, int reserved)
        {
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            img.TagIndex = 0;
            return Trace(img.Workspace, img.Tags.Count > 0 ? Result.Ok : Result.ErrorInvalidOption);
        }

        /// <summary>
        /// Moves to the next tag; fails past the last one.
        /// </summary>
        internal static Result IX_NextTag(IntPtr image)
        {
            StubImage img = FindImage(image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            img.TagIndex++;
            return Trace(img.Workspace, img.TagIndex < img.Tags.Count ? Result.Ok : Result.ErrorInvalidOption);
        }

        private static StubTag CurrentTag(IntPtr image)
        {
            StubImage img = FindImage(image);
            return img != null && img.TagIndex >= 0 && img.TagIndex < img.Tags.Count ? img.Tags[img.TagIndex] : null;
        }

        internal static int IX_GetTagNumber(IntPtr image)
        {
            StubTag tag = CurrentTag(image);
            return tag == null ? 0 : tag.Number;
        }

        internal static int IX_GetTagType(IntPtr image)
        {
            StubTag tag = CurrentTag(image);
            return tag == null ? 0 : (int)tag.Type;
        }

        internal static Result IX_GetTagDataPtr(IntPtr image, out object data)
        {
            StubTag tag = CurrentTag(image);
            data = tag == null ? null : tag.Data;
            return tag == null ? Result.ErrorInvalidHandle : Result.Ok;
        }

        #endregion
    }
}
