/*
 * Loads drawing files written as text pairs into an ImageX and checks the results: page size, the
 * format query's counts, layout names and sizes, layer flags, and the errors for bad indexes and
 * for files that are not drawings. Each test builds the file text with "|" between lines. Write
 * saves it to a uniquely named temp file, and Load reads it with ImageX.FromFile and deletes the
 * file again. Every ImagXpress and image is disposed by its using block.
 */
using System;
using System.Drawing;
using System.IO;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class CadTests
    {
        // A drawing in millimetres: four layers (frozen; off and not plottable; locked; one with a
        // line and a description) and two layouts (paper 297 x 210 mm; limits 420 x 297).
        private const string Drawing =
            "999|hand written|0|SECTION|2|HEADER|9|$ACADVER|1|AC1015|9|$INSUNITS|70|4|0|ENDSEC|" +
            "0|SECTION|2|TABLES|0|TABLE|2|LAYER|70|4|" +
            "0|LAYER|2|Frozen|70|1|62|1|0|LAYER|2|Off|70|0|62|-2|290|0|0|LAYER|2|Locked|70|4|62|3|" +
            "0|LAYER|2|Walls|70|0|62|5|1001|AcAecLayerStandard|1000||1000|Outer walls|0|ENDTAB|0|ENDSEC|" +
            "0|SECTION|2|ENTITIES|0|LINE|8|Walls|10|0|20|0|11|100|21|100|0|ENDSEC|" +
            "0|SECTION|2|OBJECTS|" +
            "0|LAYOUT|100|AcDbPlotSettings|1||44|297|45|210|100|AcDbLayout|1|Model|10|0|20|0|11|0|21|0|" +
            "0|LAYOUT|100|AcDbPlotSettings|1|Setup|100|AcDbLayout|1|Sheet|10|0|20|0|11|420|21|297|0|ENDSEC|0|EOF";

        /// <summary>
        /// Every "|" becomes a CRLF line break and one more CRLF ends the text, so "0|EOF" ends up
        /// as two full lines. The GUID in "N" format is 32 hex digits with no hyphens, which keeps
        /// repeated runs from reusing a name.
        /// </summary>
        private static string Write(string pairs, string extension = ".dxf")
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, pairs.Replace("|", "\r\n") + "\r\n");
            return path;
        }

        /// <summary>
        /// The finally block deletes the temp file whether FromFile returns or throws, so the
        /// refused-file test leaves nothing behind. The tests then go on reading the returned image
        /// after its file is gone.
        /// </summary>
        private static ImageX Load(ImagXpress ix, string pairs)
        {
            string path = Write(pairs);
            try
            {
                return ImageX.FromFile(ix, path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DxfLoadsAsBlankPageWithItsLayoutsAndLayers()
        {
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = Load(ix, Drawing))
            using (Bitmap page = image.ToBitmap())
            {
                ImageXData data = image.ImageXData;
                Assert.Equal(ImageXFormat.Cad, data.Format);
                // 297 x 210 mm at 96 dpi, all white.
                Assert.Equal(new Size(1123, 794), page.Size);
                // These are the top-left pixel, the middle pixel and the bottom-right pixel of the
                // page. 297 / 25.4 × 96 = 1122.5 and 210 / 25.4 × 96 = 793.7, which the expected
                // size takes as 1123 and 794.
                foreach (Point p in new[] { new Point(0, 0), new Point(561, 397), new Point(1122, 793) })
                {
                    Assert.Equal(Color.White.ToArgb(), page.GetPixel(p.X, p.Y).ToArgb());
                }

                CadFileType type;
                CadVersion version;
                int layers, layouts;
                // QueryCadFormat returns all four values through out parameters. The counts match
                // the LAYER and LAYOUT entries in the text, 4 and 2, and AC1015 in the header is
                // expected to read back as R2000.
                data.QueryCadFormat(out type, out version, out layers, out layouts);
                Assert.Equal(CadFileType.Dxf, type);
                Assert.Equal(CadVersion.R2000, version);
                Assert.Equal(4, layers);
                Assert.Equal(2, layouts);

                // Layout indexes follow the order of the LAYOUT entries. Model carries the 297 x
                // 210 paper. Sheet has no paper values, and its expected size equals the 420 x 297
                // corner it gives.
                CadLayout model = data.Layout(0), sheet = data.Layout(1);
                Assert.Equal("Model", model.Name);
                // For doubles, the last argument of Assert.Equal is the number of decimal places
                // compared.
                Assert.Equal(297, model.Width, 6);
                Assert.Equal(210, model.Height, 6);
                Assert.Equal(CadUnit.Millimeters, model.Unit);
                Assert.Equal("Sheet", sheet.Name);
                Assert.Equal(420, sheet.Width, 6);
                Assert.Equal(297, sheet.Height, 6);

                // The parallel arrays hold the expected state of layers 0 to 3 in file order. Only
                // Walls, the layer named by the single LINE entity, is expected to be in use. It
                // alone has a description, taken from the strings after its AcAecLayerStandard
                // entry.
                string[] names = { "Frozen", "Off", "Locked", "Walls" };
                bool[] frozen = { true, false, false, false };
                bool[] on = { true, false, true, true };
                bool[] locked = { false, false, true, false };
                bool[] plottable = { true, false, true, true };
                bool[] inUse = { false, false, false, true };
                for (int i = 0; i < 4; i++)
                {
                    CadLayer layer = data.Layer(i);
                    Assert.Equal(names[i], layer.LayerName);
                    Assert.Equal(frozen[i], layer.Frozen);
                    Assert.Equal(on[i], layer.LayerOn);
                    Assert.Equal(locked[i], layer.Locked);
                    Assert.Equal(plottable[i], layer.Plottable);
                    Assert.Equal(inUse[i], layer.InUse);
                    Assert.Equal(i == 3 ? "Outer walls" : "", layer.LayerDescription);
                }
            }
        }

        /// <summary>
        /// The file stores the paper as 279.4 x 215.9. With a header unit of 1 the layout reports
        /// 11 x 8.5, the same lengths divided by 25.4; with unit 0 it reports them unchanged.
        /// AC9999 reads back as Unknown and does not stop the load.
        /// </summary>
        [Theory]
        [InlineData("AC1032", 1, CadVersion.R2018, 11, 8.5)]
        [InlineData("AC9999", 0, CadVersion.Unknown, 279.4, 215.9)]
        public void PaperIsGivenInTheDrawingsUnits(string acadver, int insunits, CadVersion version, double width, double height)
        {
            string pairs = "0|SECTION|2|HEADER|9|$ACADVER|1|" + acadver + "|9|$INSUNITS|70|" + insunits + "|0|ENDSEC|" +
                "0|SECTION|2|OBJECTS|0|LAYOUT|44|279.4|45|215.9|1|Letter|0|ENDSEC|0|EOF";
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = Load(ix, pairs))
            {
                CadFileType type;
                CadVersion read;
                int layers, layouts;
                image.ImageXData.QueryCadFormat(out type, out read, out layers, out layouts);
                Assert.Equal(version, read);
                // The text has no TABLES section, so no layers are counted.
                Assert.Equal(0, layers);
                CadLayout layout = image.ImageXData.Layout(0);
                Assert.Equal(width, layout.Width, 6);
                Assert.Equal(height, layout.Height, 6);
                // The header value is cast straight to CadUnit, so the enum's numbers are expected
                // to equal the file's unit codes.
                Assert.Equal((CadUnit)insunits, layout.Unit);
                // 11 x 8.5 inches at 96 dpi, whatever the unit.
                Assert.Equal(1056, image.ImageXData.Width);
                Assert.Equal(816, image.ImageXData.Height);
            }
        }

        [Fact]
        public void LayoutAndLayerPastTheEndAreRefused()
        {
            using (ImagXpress ix = new ImagXpress())
            using (ImageX image = Load(ix, Drawing))
            using (ImageX bare = Load(ix, "0|SECTION|2|HEADER|9|$ACADVER|1|AC1009|0|ENDSEC|0|EOF"))
            {
                ImageXException layout = Assert.Throws<ImageXException>(() => image.ImageXData.Layout(2));
                Assert.Equal(Result.ErrorInvalidOption, layout.Result);
                // The message gives the bad index and the valid range 0 to count − 1: two layouts
                // give 0 to 1, and four layers give 0 to 3.
                Assert.Equal("Bad index: 2 out of range of 0 to 1", layout.Message);
                ImageXException layer = Assert.Throws<ImageXException>(() => image.ImageXData.Layer(4));
                Assert.Equal("Bad index: 4 out of range of 0 to 3", layer.Message);

                // The bare file has only a header, so it has no layouts, and index 0 gets a
                // message with no range.
                ImageXException none = Assert.Throws<ImageXException>(() => bare.ImageXData.Layout(0));
                Assert.Equal("There are no layouts available", none.Message);
                // Without a layout the page is 297 x 210 mm.
                Assert.Equal(1123, bare.ImageXData.Width);
                Assert.Equal(794, bare.ImageXData.Height);
            }
        }

        /// <summary>
        /// The three texts are plain prose, a header section with no closing EOF pair, and a pair
        /// list that ends in EOF but has no section. Each must fail in FromFile with
        /// ErrorInvalidFile.
        /// </summary>
        [Theory]
        [InlineData("This is not a drawing.|Just text.")]
        [InlineData("0|SECTION|2|HEADER|9|$ACADVER|1|AC1015|0|ENDSEC")]
        [InlineData("1|hello|0|EOF")]
        public void FileThatIsNotDxfIsRefused(string text)
        {
            using (ImagXpress ix = new ImagXpress())
            {
                ImageXException e = Assert.Throws<ImageXException>(() => Load(ix, text));
                Assert.Equal(Result.ErrorInvalidFile, e.Result);
            }
        }
    }
}
