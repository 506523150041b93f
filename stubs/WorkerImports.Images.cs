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
            return Find(Images, image);
        }

        internal static IntPtr AddImage(StubImage img)
        {
            return Add(Images, img);
        }

        internal static Result IX_FreeImage(IntPtr image)
        {
            StubImage img = Take(Images, image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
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
        /// BGR at 24 and BGRA at 32 bits; resolution is in dots per inch.
        /// </summary>
        internal static Result IX_CreateImage(IntPtr worker, int width, int height, int bitsPerPixel, int stride,
            IntPtr bits, int[] palette, SizeF resolution, out IntPtr image)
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
            img.Resolution = resolution;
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
        /// Ends a load: on success hands out the new image's handle, then sends the progress, so
        /// that a handler reads the loaded image; sends the image status while it is enabled and
        /// logs the call.
        /// </summary>
        internal static Result EndLoad(StubWorkspace ws, ImageEventProc callback, StubImage img, Result result,
            out IntPtr image, [CallerMemberName] string call = "")
        {
            image = IntPtr.Zero;
            if (result == Result.Ok)
            {
                img.Workspace = ws;
                image = AddImage(img);
                LoadProgress(ws, callback, img.Height);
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
        /// Loads a BMP, PNG, JPEG, GIF or TIFF file through System.Drawing; a TIFF loads its
        /// first page, turned by its orientation tag, with that directory's tags.
        /// </summary>
        internal static Result IX_LoadFile(IntPtr worker, string fileName, ImageEventProc callback, out IntPtr image)
        {
            bool bigEndian;
            return Load(worker, fileName, callback, out image, (byte[] bytes, out StubImage img) =>
                TiffDirectories(bytes, out bigEndian) != null ? ReadTiff(bytes, 0, true, out img) : ReadBitmap(bytes, 0, out img));
        }

        /// <summary>
        /// Loads the TIFF page whose image file directory starts at the options' IFD offset (0:
        /// the first page); an offset that no directory has is an error.
        /// </summary>
        internal static Result IX_LoadTiff(IntPtr worker, string fileName, ref LoadOptionsTiffData options,
            ImageEventProc callback, out IntPtr image)
        {
            LoadOptionsTiffData o = options;
            return Load(worker, fileName, callback, out image, (byte[] bytes, out StubImage img) =>
                ReadTiff(bytes, o.ifdOffset, o.honorOrientationTag, out img));
        }

        /// <summary>
        /// Loads a file of raw pixels laid out as the options say (see ReadRaw).
        /// </summary>
        internal static Result IX_LoadRaw(IntPtr worker, string fileName, ref LoadOptionsRawData options,
            ImageEventProc callback, out IntPtr image)
        {
            LoadOptionsRawData o = options;
            return Load(worker, fileName, callback, out image, (byte[] bytes, out StubImage img) => ReadRaw(bytes, o, out img));
        }

        private delegate Result FileReader(byte[] bytes, out StubImage img);

        /// <summary>
        /// Reads a file's bytes and makes an image of them with read; ends the load (EndLoad).
        /// </summary>
        private static Result Load(IntPtr worker, string fileName, ImageEventProc callback, out IntPtr image,
            FileReader read, [CallerMemberName] string call = "")
        {
            image = IntPtr.Zero;
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            StubImage img = null;
            Result result = File.Exists(fileName) ? read(File.ReadAllBytes(fileName), out img) : Result.ErrorFileNotFound;
            return EndLoad(ws, callback, img, result, out image, call);
        }

        /// <summary>
        /// Decodes a file's bytes through System.Drawing; page is the frame of a multi-page file.
        /// </summary>
        private static Result ReadBitmap(byte[] bytes, int page, out StubImage img)
        {
            img = null;
            try
            {
                using (Bitmap bitmap = new Bitmap(new MemoryStream(bytes)))
                {
                    if (page > 0)
                    {
                        bitmap.SelectActiveFrame(FrameDimension.Page, page);
                    }
                    img = FromBitmap(bitmap);
                    Guid format = bitmap.RawFormat.Guid;
                    img.Format = format == ImageFormat.Png.Guid ? ImageXFormat.Png
                        : format == ImageFormat.Jpeg.Guid ? ImageXFormat.Jpeg
                        : format == ImageFormat.Gif.Guid ? ImageXFormat.Gif
                        : format == ImageFormat.Tiff.Guid ? ImageXFormat.Tiff
                        : format == ImageFormat.Bmp.Guid ? ImageXFormat.Bmp
                        : ImageXFormat.Unknown;
                    img.Compression = img.Format == ImageXFormat.Png ? Compression.Deflate
                        : img.Format == ImageXFormat.Jpeg ? Compression.Jpeg
                        : img.Format == ImageXFormat.Gif ? Compression.Lzw
                        : img.Format == ImageXFormat.Bmp ? Compression.NoCompression
                        : Compression.Unknown;
                    img.Resolution = new SizeF(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                    if (img.Format == ImageXFormat.Bmp && bytes.Length >= 46 && ReadInt(bytes, 14, 4, false) >= 40)
                    {
                        // The info header's compression (1 and 2 run-length) and pixels per metre,
                        // which libgdiplus does not report.
                        long compression = ReadInt(bytes, 30, 4, false);
                        img.Compression = compression == 1 || compression == 2 ? Compression.Rle : Compression.NoCompression;
                        img.Resolution = new SizeF(ReadInt(bytes, 38, 4, false) * 0.0254f, ReadInt(bytes, 42, 4, false) * 0.0254f);
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is ExternalException)
            {
                img = null;
                return Result.ErrorInvalidFile;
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

        #region Raw

        /// <summary>
        /// Reads raw pixels: Stride bytes a row, bottom-up for Dib without TopDown; below 8 bits
        /// packed from the high bit, else max(BytesPerPixel, BitsPerPixel's bytes) bytes each.
        /// Dib colour is in Windows order (BGR, BGRA), Raw colour as named; 16-bit samples are
        /// little-endian unless BigEndian. Gray and ColorMapped get a gray palette, Alpha is the
        /// alpha of a black 32-bit image; HighGray keeps in Raw its BitsPerPixel bits whose top
        /// is HighBitIndex (0: the top bit). Signed gray values move up by half their range.
        /// </summary>
        private static Result ReadRaw(byte[] bytes, LoadOptionsRawData o, out StubImage img)
        {
            img = null;
            ImageXPixelFormat f = o.pixelFormat;
            bool dib = (f & ImageXPixelFormat.Dib) != 0;
            bool bigEndian = (f & ImageXPixelFormat.BigEndian) != 0;
            bool bottomUp = dib && (f & ImageXPixelFormat.TopDown) == 0;
            int bits = o.bitsPerPixel;
            int size = Math.Max(o.bytesPerPixel, (bits + 7) / 8);
            if (bits >= 8 && (long)size * o.width > o.stride)
            {
                return Result.ErrorInvalidOption;
            }
            if ((long)o.stride * o.height > bytes.Length)
            {
                return Result.ErrorInvalidFile;
            }

            img = new StubImage();
            img.Width = o.width;
            img.Height = o.height;
            img.Pixels = new int[o.width * o.height];
            img.Format = ImageXFormat.Raw;
            img.Compression = Compression.NoCompression;
            int highBit = o.highBitIndex > 0 ? o.highBitIndex : bits - 1;
            int significant = Math.Min(bits, highBit + 1);
            int signBit = (f & ImageXPixelFormat.Signed) == 0 ? 0
                : 1 << (((f & ImageXPixelFormat.HighGray) != 0 ? significant : bits) - 1);
            if ((f & ImageXPixelFormat.HighGray) != 0)
            {
                img.BitsPerPixel = 16;
                img.HighBits = significant;
                img.Raw = new int[img.Pixels.Length];
                img.ColorSpace = ColorSpace.Gray;
            }
            else if ((f & (ImageXPixelFormat.Gray | ImageXPixelFormat.ColorMapped)) != 0)
            {
                img.BitsPerPixel = bits;
                img.Palette = GrayPalette(bits);
                img.ColorSpace = (f & ImageXPixelFormat.Gray) != 0 ? ColorSpace.Gray : ColorSpace.Palette;
            }
            else
            {
                img.BitsPerPixel = (f & (ImageXPixelFormat.Argb | ImageXPixelFormat.Alpha)) != 0 ? 32 : 24;
            }

            for (int y = 0; y < img.Height; y++)
            {
                long row = (long)(bottomUp ? img.Height - 1 - y : y) * o.stride;
                for (int x = 0; x < img.Width; x++)
                {
                    long at = row + (long)x * size;
                    int i = y * img.Width + x;
                    if (img.Raw != null)
                    {
                        int mask = (1 << significant) - 1;
                        int v = ((int)ReadInt(bytes, at, size, bigEndian) >> (highBit + 1 - significant) & mask) ^ signBit;
                        img.Raw[i] = v;
                        img.Pixels[i] = GrayPalette8[v * 255 / mask];
                    }
                    else if (img.Palette != null)
                    {
                        int v = bits < 8 ? bytes[row + x * bits / 8] >> (8 - bits - x * bits % 8) & ((1 << bits) - 1) : bytes[at];
                        img.Pixels[i] = img.Palette[v ^ signBit];
                    }
                    else
                    {
                        img.Pixels[i] = RawColor(bytes, at, f, dib, bigEndian);
                    }
                }
            }
            return Result.Ok;
        }

        private static readonly int[] GrayPalette8 = GrayPalette(8);

        /// <summary>
        /// One colour pixel of a raw file (see ReadRaw).
        /// </summary>
        private static int RawColor(byte[] b, long at, ImageXPixelFormat f, bool dib, bool bigEndian)
        {
            if ((f & ImageXPixelFormat.Rgb) != 0)
            {
                return dib ? Rgb(b[at + 2], b[at + 1], b[at]) : Rgb(b[at], b[at + 1], b[at + 2]);
            }
            if ((f & ImageXPixelFormat.Argb) != 0)
            {
                return dib ? Argb(b[at + 3], b[at + 2], b[at + 1], b[at]) : Argb(b[at], b[at + 1], b[at + 2], b[at + 3]);
            }
            if ((f & ImageXPixelFormat.Cmyk) != 0)
            {
                int k = 255 - b[at + 3];
                return Rgb((255 - b[at]) * k / 255, (255 - b[at + 1]) * k / 255, (255 - b[at + 2]) * k / 255);
            }
            if ((f & ImageXPixelFormat.Alpha) != 0)
            {
                return Argb(b[at], 0, 0, 0);
            }
            int s = (int)ReadInt(b, at, 2, bigEndian);
            return (f & ImageXPixelFormat.Rgb555) != 0
                ? Rgb((s >> 10 & 31) * 255 / 31, (s >> 5 & 31) * 255 / 31, (s & 31) * 255 / 31)
                : Rgb((s >> 11 & 31) * 255 / 31, (s >> 5 & 63) * 255 / 63, (s & 31) * 255 / 31);
        }

        /// <summary>
        /// An unsigned integer of size bytes at an offset, in either byte order.
        /// </summary>
        private static long ReadInt(byte[] b, long at, int size, bool bigEndian)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (long)b[at + (bigEndian ? size - 1 - i : i)] << (8 * i);
            }
            return value;
        }

        #endregion

        #region TIFF files

        /// <summary>Bytes of one value of each TIFF field type (rationals: two longs).</summary>
        private static readonly int[] TiffTypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        /// <summary>
        /// The offsets of a TIFF file's image file directories in chain order, or null when the
        /// bytes are not a TIFF file.
        /// </summary>
        private static List<int> TiffDirectories(byte[] b, out bool bigEndian)
        {
            bigEndian = b.Length > 1 && b[0] == 'M' && b[1] == 'M';
            if (b.Length < 8 || !(bigEndian || (b[0] == 'I' && b[1] == 'I')) || ReadInt(b, 2, 2, bigEndian) != 42)
            {
                return null;
            }
            List<int> directories = new List<int>();
            long at = ReadInt(b, 4, 4, bigEndian);
            while (at > 0 && at + 2 <= b.Length && !directories.Contains((int)at))
            {
                directories.Add((int)at);
                long next = at + 2 + 12 * ReadInt(b, at, 2, bigEndian);
                at = next + 4 <= b.Length ? ReadInt(b, next, 4, bigEndian) : 0;
            }
            return directories;
        }

        /// <summary>
        /// The fields of the directory at an offset: number, type and values (an array of the
        /// type's element type, rationals as numerator, denominator pairs; ASCII as a string).
        /// Its orientation field is then set to 1 in b, so that decoding keeps the stored order.
        /// </summary>
        private static List<StubTag> TiffTags(byte[] b, int directory, bool bigEndian)
        {
            List<StubTag> tags = new List<StubTag>();
            long count = ReadInt(b, directory, 2, bigEndian);
            for (long entry = directory + 2; entry < directory + 2 + 12 * count && entry + 12 <= b.Length; entry += 12)
            {
                StubTag tag = new StubTag();
                tag.Number = (int)ReadInt(b, entry, 2, bigEndian);
                tag.Type = (TagTypes)ReadInt(b, entry + 2, 2, bigEndian);
                long n = ReadInt(b, entry + 4, 4, bigEndian);
                if (tag.Type < TagTypes.Byte || tag.Type > TagTypes.Double)
                {
                    continue;
                }
                int size = TiffTypeSizes[(int)tag.Type];
                long at = n * size <= 4 ? entry + 8 : ReadInt(b, entry + 8, 4, bigEndian);
                if (at + n * size > b.Length)
                {
                    continue;
                }
                if (tag.Type == TagTypes.Ascii)
                {
                    tag.Data = System.Text.Encoding.ASCII.GetString(b, (int)at, (int)n).TrimEnd('\0');
                }
                else
                {
                    if (size == 8 && tag.Type != TagTypes.Double)
                    {
                        size = 4;
                        n *= 2;
                    }
                    Array values = Array.CreateInstance(TiffValue(0, tag.Type).GetType(), n);
                    for (int i = 0; i < n; i++)
                    {
                        values.SetValue(TiffValue(ReadInt(b, at + i * size, size, bigEndian), tag.Type), i);
                    }
                    tag.Data = values;
                }
                if (tag.Number == 274 && tag.Type == TagTypes.Short)
                {
                    b[entry + (bigEndian ? 9 : 8)] = 1;
                    b[entry + (bigEndian ? 8 : 9)] = 0;
                }
                tags.Add(tag);
            }
            return tags;
        }

        /// <summary>
        /// A TIFF value as its field type's element type.
        /// </summary>
        private static object TiffValue(long v, TagTypes type)
        {
            switch (type)
            {
                case TagTypes.Byte: case TagTypes.Undefined: return (byte)v;
                case TagTypes.SByte: return (sbyte)v;
                case TagTypes.Short: return (ushort)v;
                case TagTypes.SShort: return (short)v;
                case TagTypes.Long: case TagTypes.Rational: return (uint)v;
                case TagTypes.SLong: case TagTypes.SRational: return (int)v;
                case TagTypes.Float: return BitConverter.ToSingle(BitConverter.GetBytes((int)v), 0);
                default: return BitConverter.Int64BitsToDouble(v);
            }
        }

        /// <summary>
        /// Decodes the TIFF page whose directory starts at ifdOffset (0: the first) with that
        /// directory's tags; a gray page keeps its depth (up to 8 bits), and the orientation tag
        /// turns it when honorOrientation is set (System.Drawing gets it cleared, see TiffTags).
        /// </summary>
        private static Result ReadTiff(byte[] bytes, int ifdOffset, bool honorOrientation, out StubImage img)
        {
            img = null;
            bool bigEndian;
            List<int> directories = TiffDirectories(bytes, out bigEndian);
            if (directories == null || directories.Count == 0)
            {
                return Result.ErrorInvalidFile;
            }
            int page = ifdOffset == 0 ? 0 : directories.IndexOf(ifdOffset);
            if (page < 0)
            {
                return Result.ErrorInvalidOption;
            }
            byte[] copy = (byte[])bytes.Clone();
            List<StubTag> tags = TiffTags(copy, directories[page], bigEndian);
            Result result = ReadBitmap(copy, page, out img);
            if (result != Result.Ok)
            {
                return result;
            }
            img.Tags = tags;
            img.Format = ImageXFormat.Tiff;
            int compression = TagValue(tags, 259, 1);
            img.Compression = compression == 1 ? Compression.NoCompression : compression == 3 ? Compression.Group3
                : compression == 4 ? Compression.Group4 : compression == 5 ? Compression.Lzw
                : compression == 7 ? Compression.Jpeg : compression == 8 ? Compression.Deflate
                : compression == 32773 ? Compression.PackBits : Compression.Unknown;
            // The resolution tags, per centimetre when the unit tag says 3, are described per inch.
            float perInch = TagValue(tags, 296, 2) == 3 ? 2.54f : 1f;
            img.Resolution = new SizeF(TagRational(tags, 282, img.Resolution.Width, perInch),
                TagRational(tags, 283, img.Resolution.Height, perInch));
            int bits = TagValue(tags, 258, 1);
            if (TagValue(tags, 262, 1) <= 1 && TagValue(tags, 277, 1) == 1 && bits <= 8 && img.BitsPerPixel > 8)
            {
                img.BitsPerPixel = bits == 1 ? 1 : bits <= 4 ? 4 : 8;
                img.Palette = GrayPalette(img.BitsPerPixel);
                img.ColorSpace = ColorSpace.Gray;
                int levels = img.Palette.Length - 1;
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    img.Pixels[i] = img.Palette[(Gray(img.Pixels[i]) * levels + 127) / 255];
                }
            }
            if (honorOrientation)
            {
                Orient(img, TagValue(tags, 274, 1));
            }
            return Result.Ok;
        }

        /// <summary>
        /// The first value of a numeric tag, or fallback when the image has no such tag.
        /// </summary>
        private static int TagValue(List<StubTag> tags, int number, int fallback)
        {
            StubTag tag = tags.Find(t => t.Number == number);
            Array values = tag == null ? null : tag.Data as Array;
            return values == null || values.Length == 0 ? fallback : Convert.ToInt32(values.GetValue(0));
        }

        /// <summary>
        /// The first value of a rational tag times scale, or fallback when the image has no such
        /// tag or its denominator is zero.
        /// </summary>
        private static float TagRational(List<StubTag> tags, int number, float fallback, float scale)
        {
            StubTag tag = tags.Find(t => t.Number == number);
            uint[] values = tag == null ? null : tag.Data as uint[];
            return values == null || values.Length < 2 || values[1] == 0 ? fallback : (float)values[0] / values[1] * scale;
        }

        /// <summary>
        /// Turns stored pixels upright by a TIFF orientation (274): 2 to 4 mirror, 5 to 8 also
        /// swap rows with columns (row 0 to the left or right side, column 0 to the top or bottom).
        /// </summary>
        private static void Orient(StubImage img, int orientation)
        {
            if (orientation < 2 || orientation > 8)
            {
                return;
            }
            bool swap = orientation >= 5;
            bool flipColumns = orientation == 2 || orientation == 3 || orientation == 7 || orientation == 8;
            bool flipRows = orientation == 3 || orientation == 4 || orientation == 6 || orientation == 7;
            int width = swap ? img.Height : img.Width, height = swap ? img.Width : img.Height;
            int[] pixels = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int column = swap ? y : x, row = swap ? x : y;
                    column = flipColumns ? img.Width - 1 - column : column;
                    row = flipRows ? img.Height - 1 - row : row;
                    pixels[y * width + x] = img.Pixels[row * img.Width + column];
                }
            }
            if (swap)
            {
                img.Resolution = new SizeF(img.Resolution.Height, img.Resolution.Width);
            }
            img.Width = width;
            img.Height = height;
            img.Pixels = pixels;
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
