/*
 * Checks how ImageX loads images and describes them in ImageXData: PNG, JPEG, BMP, GIF, hand-built
 * TIFFs and raw pixel files, plus bitmap round trips, progress and status events, and the Result
 * codes of failing loads. Every test instance gets its own temporary directory, created in the
 * constructor and deleted in Dispose. The Tiff helper writes small little-endian files byte by
 * byte, so orientation, resolution units and IFD offsets are exactly known. Pixels and Grays turn
 * results and expectations into comparable ARGB arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Drarivan.ImagXpressSdk;
using Xunit;
using static Drarivan.ImagXpressSdk.ImageXPixelFormat;

namespace Drarivan.ImagXpressSdk.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose afterwards, so files written by
    /// one test never reach another.
    /// </summary>
    public class ImageXTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps directories distinct even when test classes run in
        /// parallel.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ixt-" + Guid.NewGuid().ToString("N"));

        public ImageXTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote, including the TIFFs with
            // random names.
            Directory.Delete(_dir, true);
        }

        private string Write(string name, byte[] bytes)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>An uncompressed 8-bit gray (BlackIsZero) TIFF at 150 x 300 per unit (296); offsets: each page's IFD.</summary>
        private string Tiff(int width, int orientation, int unit, out int[] offsets, params byte[][] pages)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // The header holds the little-endian byte order "II", the magic number 42 and a
            // four-byte first-IFD offset that starts as 0 and is patched once the first IFD's
            // position is known.
            w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0, 0, 0, 0, 0 });
            // Position of the pointer to patch for the next page: first the header's offset at
            // byte 4, then the next-IFD field at the end of each previous IFD.
            long link = 4;
            offsets = new int[pages.Length];
            for (int p = 0; p < pages.Length; p++)
            {
                int data = (int)ms.Position;
                w.Write(pages[p]);
                // TIFF offsets must be even, so an odd-length page gets one pad byte before the
                // resolution values.
                if (ms.Position % 2 == 1) w.Write((byte)0);
                int resolution = (int)ms.Position;
                // Two rationals, 150/1 for the X resolution and 300/1 for the Y, which tags 282
                // and 283 point at.
                w.Write(150); w.Write(1); w.Write(300); w.Write(1);
                offsets[p] = (int)ms.Position;
                // Jumps back to patch the previous link with this IFD's offset, then returns to
                // write the IFD there.
                ms.Position = link;
                w.Write(offsets[p]);
                ms.Position = offsets[p];
                // Each page is 8-bit, one byte per pixel, so its height is its byte count divided
                // by the width, for example 6 / 3 = 2 rows.
                int height = pages[p].Length / width;
                // Triples of tag, type and value. Type 3 is SHORT, 4 is LONG and 5 is RATIONAL.
                // The image is a single strip with no compression and photometric BlackIsZero, and
                // unit 2 means inch while 3 means centimetre. Pages are written first and their
                // IFDs after them.
                int[] e = { 256, 3, width, 257, 3, height, 258, 3, 8, 259, 3, 1, 262, 3, 1, 273, 4, data,
                    274, 3, orientation, 277, 3, 1, 278, 3, height, 279, 4, pages[p].Length,
                    282, 5, resolution, 283, 5, resolution + 8, 296, 3, unit };
                // The entry count comes before the entries. Thirteen triples give 13 entries of 12
                // bytes each.
                w.Write((short)(e.Length / 3));
                for (int i = 0; i < e.Length; i += 3)
                {
                    // Each entry is tag, type, a count of 1 and a four-byte value. A SHORT value
                    // written as an int still works because in little-endian order its two low
                    // bytes come first.
                    w.Write((short)e[i]); w.Write((short)e[i + 1]); w.Write(1); w.Write(e[i + 2]);
                }
                // Remembers where this IFD's next-IFD field is, so the next page can patch it. For
                // the last page it stays 0, which ends the chain.
                link = ms.Position;
                w.Write(0);
            }
            return Write("t" + Guid.NewGuid().ToString("N") + ".tif", ms.ToArray());
        }

        private static int[] Pixels(ImageX image)
        {
            using (Bitmap b = image.ToBitmap())
            {
                // Flattens the bitmap row by row, so index i maps to x = i % width and y = i /
                // width.
                return Enumerable.Range(0, b.Width * b.Height).Select(i => b.GetPixel(i % b.Width, i / b.Width).ToArgb()).ToArray();
            }
        }

        private static byte[] Hex(string hex)
        {
            // Expects single spaces between two-digit hex bytes. Any other separator would fail to
            // parse.
            return hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        }

        private static int[] Grays(params int[] values)
        {
            // Opaque gray ARGB values, matching what Pixels returns for 8-bit gray images.
            return values.Select(v => Color.FromArgb(v, v, v).ToArgb()).ToArray();
        }

        private static string Describe(ImageX i)
        {
            // Produces width, height, bits per pixel, format and compression as one string, for
            // example "5 3 24 Png Deflate".
            return String.Join(" ", i.ImageXData.Width, i.ImageXData.Height, i.ImageXData.BitsPerPixel, i.ImageXData.Format,
                i.ImageXData.Compression);
        }

        [Fact]
        public void LoadsAndDescribesPngJpegAndTiff()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Bitmap source = new Bitmap(5, 3, PixelFormat.Format24bppRgb))
            {
                source.SetPixel(1, 2, Color.FromArgb(200, 10, 60));
                string png = Path.Combine(_dir, "a.png"), jpg = Path.Combine(_dir, "a.jpg");
                string bmp = Path.Combine(_dir, "a.bmp"), gif = Path.Combine(_dir, "a.gif");
                source.Save(png, ImageFormat.Png);
                source.Save(jpg, ImageFormat.Jpeg);
                source.Save(bmp, ImageFormat.Bmp);
                source.Save(gif, ImageFormat.Gif);
                int[] offsets;
                // A two-page file: 2 x 2 grays, then a 2 x 1 page of 9s. The default load must
                // return only the first page. Its out offsets are not needed and are overwritten
                // by the next call.
                string tif = Tiff(2, 1, 2, out offsets, new byte[] { 0, 64, 128, 255 }, new byte[] { 9, 9 });
                // The same page with resolution unit 3, which stands for centimetres.
                string cm = Tiff(2, 1, 3, out offsets, new byte[] { 0, 64, 128, 255 });

                ImageX p = ImageX.FromFile(ix, png), j = ImageX.FromFile(ix, jpg), t = ImageX.FromFile(ix, tif);
                Assert.Equal("5 3 24 Png Deflate", Describe(p));
                // Pixel (1, 2) of the 5-wide source sits at flat index 2 * 5 + 1 = 11.
                Assert.Equal(Color.FromArgb(200, 10, 60).ToArgb(), Pixels(p)[11]);
                Assert.Equal(PhotometricInterpretation.None, p.ImageXData.PhotometricInterpretation);
                Assert.Equal("5 3 24 Jpeg Jpeg", Describe(j));
                ImageXData bmpData = ImageX.FromFile(ix, bmp).ImageXData;
                Assert.Equal(Compression.NoCompression, bmpData.Compression);
                Assert.Equal(96f, bmpData.Resolution.Dimensions.Width, 0);
                Assert.Equal(Compression.Lzw, ImageX.FromFile(ix, gif).ImageXData.Compression);
                Assert.Equal("2 2 8 Tiff NoCompression", Describe(t));
                Assert.Equal(PhotometricInterpretation.BlackIsZero, t.ImageXData.PhotometricInterpretation);
                Assert.Equal(Grays(0, 64, 128, 255), Pixels(t));
                Assert.Equal(new SizeF(150, 300), t.ImageXData.Resolution.Dimensions);
                using (Bitmap b = t.ToBitmap())
                {
                    Assert.Equal(new SizeF(150, 300), new SizeF(b.HorizontalResolution, b.VerticalResolution));
                }
                Resolution perCentimetre = ImageX.FromFile(ix, cm).ImageXData.Resolution;
                Assert.Equal(GraphicsUnit.Inch, perCentimetre.Units);
                // Per-centimetre values come back per inch: 150 * 2.54 = 381 and 300 * 2.54 = 762.
                Assert.Equal(381f, perCentimetre.Dimensions.Width, 2);
                Assert.Equal(762f, perCentimetre.Dimensions.Height, 2);

                // Disposing the ImagXpress ahead of its using block makes images loaded under it
                // unusable. The second Dispose happens when the using block ends.
                ix.Dispose();
                Assert.Throws<ImageXException>(() => t.ToBitmap());
            }
        }

        [Fact]
        public void FromBitmapThenToBitmapGivesThePixelsBack()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Bitmap source = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
            {
                source.SetPixel(0, 0, Color.FromArgb(128, 10, 20, 30));
                source.SetPixel(2, 1, Color.FromArgb(255, 250, 0, 5));
                // The 200 x 100 resolution and the alpha 128 pixel must both survive FromBitmap,
                // with 32 bits per pixel kept.
                source.SetResolution(200, 100);
                using (ImageX image = ImageX.FromBitmap(ix, source))
                {
                    Assert.Equal(32, image.ImageXData.BitsPerPixel);
                    Assert.Equal(new SizeF(200, 100), image.ImageXData.Resolution.Dimensions);
                    Assert.Equal(Enumerable.Range(0, 6).Select(i => source.GetPixel(i % 3, i / 3).ToArgb()), Pixels(image));
                }
            }
        }

        [Theory]
        [InlineData(1, false, true, 3, new[] { 9, 9, 9 })]
        [InlineData(3, true, false, 3, new[] { 1, 2, 3, 4, 5, 6 })]
        [InlineData(3, true, true, 3, new[] { 6, 5, 4, 3, 2, 1 })]
        [InlineData(4, true, true, 3, new[] { 4, 5, 6, 1, 2, 3 })]
        [InlineData(6, true, true, 2, new[] { 4, 1, 5, 2, 6, 3 })]
        [InlineData(8, true, true, 2, new[] { 3, 6, 2, 5, 1, 4 })]
        public void TiffOptionsPickThePageByItsOffsetAndTurnIt(int orientation, bool second, bool honor, int width, int[] expected)
        {
            int[] offsets;
            string tif = Tiff(3, orientation, 2, out offsets, new byte[] { 9, 9, 9 }, new byte[] { 1, 2, 3, 4, 5, 6 });
            // An IFD offset of 0 selects the first page. Any other value must be the exact offset
            // of a page's IFD.
            LoadOptionsTiff options = new LoadOptionsTiff { IFDOffset = second ? offsets[1] : 0, HonorOrientationTag = honor };
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromFile(ix, tif, options))
            {
                Assert.Equal(width, image.ImageXData.Width);
                Assert.Equal(Grays(expected), Pixels(image));
            }
        }

        /// <summary>
        /// Every raw case is 3 x 2. DIB data is stored bottom-up with rows padded to four bytes, so
        /// the second stored row appears first. In the signed 4-bit case, each nibble is shifted by
        /// 8 onto a 16-step gray scale: 0 gives 88, 8 (minus 8) gives 00 and F (minus 1) gives 77.
        /// </summary>
        [Theory]
        [InlineData(Raw | Gray, 8, 1, 3, "00 80 FF 11 22 33", "000000 808080 FFFFFF 111111 222222 333333")]
        [InlineData(Dib | Gray, 8, 1, 4, "00 80 FF 00 11 22 33 00", "111111 222222 333333 000000 808080 FFFFFF")]
        [InlineData(Dib | TopDown | ColorMapped | Signed, 4, 1, 2, "08 F0 7F 00", "888888 000000 777777 FFFFFF 777777 888888")]
        [InlineData(Raw | Rgb, 24, 3, 9, "FF 00 00 00 FF 00 00 00 FF 01 02 03 04 05 06 07 08 09", "FF0000 00FF00 0000FF 010203 040506 070809")]
        [InlineData(Dib | Rgb, 24, 3, 9, "FF 00 00 00 FF 00 00 00 FF 01 02 03 04 05 06 07 08 09", "030201 060504 090807 0000FF 00FF00 FF0000")]
        [InlineData(Raw | Rgb565 | BigEndian, 16, 2, 6, "F8 00 07 E0 00 1F FF FF 00 00 08 41", "FF0000 00FF00 0000FF FFFFFF 000000 080808")]
        [InlineData(Raw | Cmyk, 32, 4, 12, "00 00 00 00 FF 00 00 00 00 00 00 FF 00 FF FF 00 00 00 FF 80 00 00 00 00", "FFFFFF 00FFFF 000000 FF0000 7F7F00 FFFFFF")]
        [InlineData(Raw | Argb, 32, 4, 12, "FF 01 02 03 FF 04 05 06 FF 07 08 09 FF 0A 0B 0C FF 0D 0E 0F FF 10 11 12", "010203 040506 070809 0A0B0C 0D0E0F 101112")]
        public void RawOptionsReadTheBytesAsTheyDescribeThem(ImageXPixelFormat format, int bits, int bytes, int stride, string data, string rgb)
        {
            // Each pixel format decodes the same kind of bytes differently. DIB RGB is read as
            // BGR. Big-endian 565 maps 0841 to 08 08 08, since 1, 2 and 1 scale to 8 each. In
            // CMYK, full cyan gives 00FFFF and a black of 80 with full yellow gives 7F7F00.
            string file = Write("a.raw", Hex(data));
            LoadOptionsRaw options = new LoadOptionsRaw { Width = 3, Height = 2, Stride = stride, BitsPerPixel = bits, BytesPerPixel = bytes, PixelFormat = format };
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromFile(ix, file, options))
            {
                Assert.Equal(ImageXFormat.Raw, image.ImageXData.Format);
                // The expectations are written as RGB hex, so the opaque alpha byte is ORed in to
                // compare with ToArgb.
                Assert.Equal(rgb.Split(' ').Select(h => Convert.ToInt32(h, 16) | unchecked((int)0xFF000000)), Pixels(image));
            }
        }

        /// <summary>
        /// The three layouts hold the same four levels. The 12-bit values 0, FFF, 800 and 555
        /// become 0, 255, 127 and 85. Signed 16-bit values from minus 32768 to 32767 are shifted up
        /// by 32768 first. With the high bit at 15, 12-bit data sits in the top bits, so F0FF reads
        /// as FFF.
        /// </summary>
        [Theory]
        [InlineData(Raw | HighGray, 12, 0, "00 00 FF 0F 00 08 55 05")]
        [InlineData(Raw | HighGray | BigEndian | Signed, 16, 15, "80 00 7F FF 00 00 D5 55")]
        [InlineData(Raw | HighGray, 12, 15, "00 00 F0 FF 00 80 50 55")]
        public void HighGrayRawLoadsAtSixteenBitsShownAsEightBitGray(ImageXPixelFormat format, int bits, int highBit, string data)
        {
            string file = Write("h.raw", Hex(data));
            LoadOptionsRaw options = new LoadOptionsRaw { Width = 2, Height = 2, Stride = 4, BitsPerPixel = bits, BytesPerPixel = 2, HighBitIndex = highBit, PixelFormat = format };
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = ImageX.FromFile(ix, file, options))
            {
                // The image keeps 16 bits per pixel. Only its bitmap view is reduced to 8-bit
                // gray.
                Assert.Equal(16, image.ImageXData.BitsPerPixel);
                Assert.Equal(Grays(0, 255, 127, 85), Pixels(image));
            }
        }

        [Fact]
        public void LoadsReportProgressToOneHundredAndStatusOnce()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Bitmap source = new Bitmap(4, 40))
            {
                string png = Path.Combine(_dir, "e.png");
                source.Save(png, ImageFormat.Png);
                List<int> percents = new List<int>();
                List<ImageStatusEventArgs> statuses = new List<ImageStatusEventArgs>();
                // Steps of 25 percent give intermediate events at 25, 50 and 75, then a final
                // completion event.
                ix.ProgressPercent = 25;
                List<int> widths = new List<int>();
                // Negating completed events lets one list record both the percentage and the
                // completion flag, so the expected -100 marks the last event.
                ix.ProgressEvent += (s, e) => percents.Add(e.IsComplete ? -e.PercentDone : e.PercentDone);
                // Every progress event already carries an image whose width is known, 4 here.
                ix.ProgressEvent += (s, e) => widths.Add(e.Image.ImageXData.Width);
                ix.ImageStatusEvent += (s, e) => statuses.Add(e);

                ImageX image = ImageX.FromFile(ix, png);
                Assert.Equal(new[] { 25, 50, 75, -100 }, percents);
                Assert.Equal(new[] { 4, 4, 4, 4 }, widths);
                Assert.Equal(4, image.ImageXData.Width);
                Assert.Same(image, statuses.Single().Image);
                Assert.Equal(ImageStatus.Completed, statuses[0].Status);

                // A failed load raises ImageXException and still fires one status event, with
                // Failed, making two events in all.
                Assert.Throws<ImageXException>(() => ImageX.FromFile(ix, Path.Combine(_dir, "none.png")));
                Assert.Equal(ImageStatus.Failed, statuses[1].Status);
                Assert.Equal(2, statuses.Count);
            }
        }

        [Fact]
        public void RawOptionsWithoutPixelFormatAreRefusedBeforeReading()
        {
            LoadOptionsRaw options = new LoadOptionsRaw { Width = 2, Height = 2, Stride = 2, BitsPerPixel = 8, BytesPerPixel = 1 };
            using (ImagXpress ix = new ImagXpress())
            {
                // The file does not exist, yet the error is an invalid property value from
                // ImagXpressException rather than file-not-found, so the options are checked
                // before the file is opened.
                ImagXpressException e = Assert.Throws<ImagXpressException>(() => ImageX.FromFile(ix, Path.Combine(_dir, "none.raw"), options));
                Assert.Equal(Result.ErrorInvalidPropertyValue, e.Result);
            }
        }

        [Theory]
        [InlineData("none.png", 0, Result.ErrorFileNotFound)]
        [InlineData("junk.png", 0, Result.ErrorInvalidFile)]
        [InlineData("short.raw", 1, Result.ErrorInvalidFile)]
        [InlineData("junk.tif", 2, Result.ErrorInvalidFile)]
        [InlineData("two.tif", 2, Result.ErrorInvalidOption)]
        public void LoadErrorsComeBackAsResults(string name, int options, Result expected)
        {
            int[] offsets;
            string file = Path.Combine(_dir, name);
            // Every file except none.png gets the same nine junk bytes. For short.raw that is less
            // than the 3 * 4 = 12 bytes the raw options ask for.
            if (name != "none.png") Write(name, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            // A valid two-page TIFF whose first IFD is at 26 (1 data byte, 1 pad byte, 16
            // resolution bytes after the header), so offset 12 points into the data and not at an
            // IFD.
            if (name == "two.tif") file = Tiff(1, 1, 2, out offsets, new byte[] { 1 }, new byte[] { 2 });
            LoadOptionsRaw raw = new LoadOptionsRaw { Width = 3, Height = 4, Stride = 3, BitsPerPixel = 8, BytesPerPixel = 1, PixelFormat = Raw | Gray };
            using (ImagXpress ix = new ImagXpress())
            {
                ImageXException e = Assert.Throws<ImageXException>(() => options == 0 ? ImageX.FromFile(ix, file)
                    : options == 1 ? ImageX.FromFile(ix, file, raw) : ImageX.FromFile(ix, file, new LoadOptionsTiff { IFDOffset = 12 }));
                Assert.Equal(expected, e.Result);
            }
        }
    }
}
