// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: CAD drawings: the format, layouts and layers read from a DXF file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region CAD table

        /// <summary>
        /// A drawing's description: read from a DXF file, or rebuilt by IX_NewCadObject. Its unit
        /// is the DXF $INSUNITS number, and every layout's size is in that unit.
        /// </summary>
        private sealed class StubCad
        {
            internal StubWorkspace Workspace;
            internal int FileType = (int)CadFileType.Dxf;
            internal int Version;
            internal int Unit;
            internal int CurrentLayout;
            internal int CurrentLayer;
            internal CadLayout[] Layouts;
            internal CadLayer[] Layers;
        }

        private static readonly Dictionary<IntPtr, StubCad> Cads = new Dictionary<IntPtr, StubCad>();

        /// <summary>$ACADVER values; CadVersion is the index plus one (R12 to R2018).</summary>
        private static readonly string[] AcadVersions =
            { "AC1009", "AC1012", "AC1014", "AC1015", "AC1018", "AC1021", "AC1024", "AC1027", "AC1032" };

        /// <summary>
        /// Millimetres in one drawing unit, indexed by $INSUNITS (0 to 20). A unitless drawing
        /// counts in millimetres.
        /// </summary>
        private static readonly double[] MillimetersPerUnit =
        {
            1, 25.4, 304.8, 1609344, 1, 10, 1000, 1e6, 25.4e-6, 0.0254, 914.4, 1e-7, 1e-6, 1e-3,
            100, 1e4, 1e5, 1e12, 1.495978707e14, 9.4607304725808e18, 3.0856775814913673e19,
        };

        /// <summary>The page of a drawing without a usable paper size: 297 by 210 mm.</summary>
        private const double DefaultPaperWidth = 297, DefaultPaperHeight = 210;

        /// <summary>The resolution of the blank page that stands for a loaded drawing.</summary>
        private const float CadDpi = 96f;

        private static StubCad FindCad(IntPtr cadHandle)
        {
            return Find(Cads, cadHandle);
        }

        private static IntPtr AddCad(StubCad cad)
        {
            return Add(Cads, cad);
        }

        private static double UnitInMillimeters(int unit)
        {
            return unit >= 0 && unit < MillimetersPerUnit.Length ? MillimetersPerUnit[unit] : 1;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads a text DXF file: the drawing's version, units, layers and layouts go into a new
        /// CAD handle, and the image is a blank white page of the first layout's size at 96 dpi
        /// (the drawing is not rendered). A file that is not a text DXF is refused.
        /// </summary>
        internal static Result IX_LoadCadFile(IntPtr worker, string fileName, ImageEventProc callback,
            out IntPtr image, out IntPtr cadHandle)
        {
            image = IntPtr.Zero;
            cadHandle = IntPtr.Zero;
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            StubCad cad = null;
            Result result = File.Exists(fileName) ? ReadDxf(File.ReadAllLines(fileName), out cad) : Result.ErrorFileNotFound;
            StubImage img = null;
            if (result == Result.Ok)
            {
                cad.Workspace = ws;
                double scale = UnitInMillimeters(cad.Unit) / 25.4 * CadDpi;
                double width = cad.Layouts.Length > 0 ? cad.Layouts[0].Width * scale : DefaultPaperWidth / 25.4 * CadDpi;
                double height = cad.Layouts.Length > 0 ? cad.Layouts[0].Height * scale : DefaultPaperHeight / 25.4 * CadDpi;
                img = new StubImage();
                img.Width = Math.Max(1, (int)Math.Round(width));
                img.Height = Math.Max(1, (int)Math.Round(height));
                img.BitsPerPixel = 24;
                img.Pixels = new int[img.Width * img.Height];
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    img.Pixels[i] = Rgb(255, 255, 255);
                }
                img.Format = ImageXFormat.Cad;
                img.Resolution = new SizeF(CadDpi, CadDpi);
            }
            result = EndLoad(ws, callback, img, result, out image);
            if (result == Result.Ok)
            {
                cadHandle = AddCad(cad);
            }
            return result;
        }

        /// <summary>
        /// Reads the group-code/value pairs of a text DXF up to its EOF. The header gives $ACADVER
        /// and $INSUNITS; the LAYER records of TABLES give the layers (flag 1 frozen, flag 4
        /// locked, a negative colour off, group 290 plottable, the AcAecLayerStandard XDATA's last
        /// string the description), which are in use when an entity of ENTITIES names them in
        /// group 8; the LAYOUT objects give the layouts.
        /// </summary>
        private static Result ReadDxf(string[] lines, out StubCad cad)
        {
            cad = null;
            string section = null, type = null;
            List<KeyValuePair<int, string>> record = null;
            List<List<KeyValuePair<int, string>>> layers = new List<List<KeyValuePair<int, string>>>();
            List<List<KeyValuePair<int, string>>> layouts = new List<List<KeyValuePair<int, string>>>();
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            StubCad read = new StubCad();
            bool eof = false;
            for (int i = 0; i + 1 < lines.Length && !eof; i += 2)
            {
                int code;
                if (!Int32.TryParse(lines[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                {
                    return Result.ErrorInvalidFile;
                }
                string value = lines[i + 1].Trim();
                if (code != 0)
                {
                    if (record == null && code != 999)
                    {
                        return Result.ErrorInvalidFile;
                    }
                    if (record != null)
                    {
                        record.Add(new KeyValuePair<int, string>(code, value));
                    }
                    continue;
                }
                // A group 0 ends the record before it.
                if (type == "SECTION")
                {
                    section = Text(record, 2);
                    if (section == "HEADER")
                    {
                        ReadHeader(record, read);
                    }
                }
                else if (type == "ENDSEC")
                {
                    section = null;
                }
                else if (section == "TABLES" && type == "LAYER")
                {
                    layers.Add(record);
                }
                else if (section == "OBJECTS" && type == "LAYOUT")
                {
                    layouts.Add(record);
                }
                else if (section == "ENTITIES" && Text(record, 8) != null)
                {
                    used.Add(Text(record, 8));
                }
                type = value;
                record = new List<KeyValuePair<int, string>>();
                eof = type == "EOF";
            }
            if (!eof)
            {
                return Result.ErrorInvalidFile;
            }

            read.Layers = new CadLayer[layers.Count];
            for (int i = 0; i < layers.Count; i++)
            {
                string name = Text(layers[i], 2) ?? String.Empty;
                int flags = (int)Number(layers[i], 70, 0);
                read.Layers[i] = new CadLayer(i, name, Description(layers[i]), (flags & 1) != 0, (flags & 4) != 0,
                    Number(layers[i], 290, 1) != 0, Number(layers[i], 62, 7) >= 0, used.Contains(name));
            }
            read.Layouts = new CadLayout[layouts.Count];
            double mm = UnitInMillimeters(read.Unit);
            for (int i = 0; i < layouts.Count; i++)
            {
                List<KeyValuePair<int, string>> r = layouts[i];
                // The paper size (44, 45) is in millimetres; the limits (10 to 21) are in drawing units.
                double width = Number(r, 44, 0) / mm, height = Number(r, 45, 0) / mm;
                if (!(width > 0 && height > 0))
                {
                    width = Number(r, 11, 0) - Number(r, 10, 0);
                    height = Number(r, 21, 0) - Number(r, 20, 0);
                }
                if (!(width > 0 && height > 0))
                {
                    width = DefaultPaperWidth / mm;
                    height = DefaultPaperHeight / mm;
                }
                // Group 1 names the page setup first and the layout last.
                read.Layouts[i] = new CadLayout(i, Text(r, 1) ?? String.Empty, width, height, (CadUnit)read.Unit);
            }
            cad = read;
            return Result.Ok;
        }

        private static void ReadHeader(List<KeyValuePair<int, string>> record, StubCad cad)
        {
            string variable = null;
            foreach (KeyValuePair<int, string> pair in record)
            {
                if (pair.Key == 9)
                {
                    variable = pair.Value;
                }
                else if (variable == "$ACADVER" && pair.Key == 1)
                {
                    cad.Version = Array.IndexOf(AcadVersions, pair.Value.ToUpperInvariant()) + 1;
                }
                else if (variable == "$INSUNITS" && pair.Key == 70)
                {
                    Int32.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out cad.Unit);
                }
            }
        }

        /// <summary>
        /// The last value of a group in a record, or null.
        /// </summary>
        private static string Text(List<KeyValuePair<int, string>> record, int code)
        {
            string text = null;
            foreach (KeyValuePair<int, string> pair in record)
            {
                if (pair.Key == code)
                {
                    text = pair.Value;
                }
            }
            return text;
        }

        private static double Number(List<KeyValuePair<int, string>> record, int code, double fallback)
        {
            double number;
            string text = Text(record, code);
            return text != null && Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                ? number : fallback;
        }

        /// <summary>
        /// A layer's description: the last string (1000) of its AcAecLayerStandard XDATA, else "".
        /// </summary>
        private static string Description(List<KeyValuePair<int, string>> record)
        {
            string application = null, description = String.Empty;
            foreach (KeyValuePair<int, string> pair in record)
            {
                if (pair.Key == 1001)
                {
                    application = pair.Value;
                }
                else if (pair.Key == 1000 && application == "AcAecLayerStandard")
                {
                    description = pair.Value;
                }
            }
            return description;
        }

        #endregion

        #region Queries

        internal static Result IX_QueryCadFormat(IntPtr cadHandle, out int fileType, out int version, out int layerCount, out int layoutCount, out int currentLayout)
        {
            fileType = version = layerCount = layoutCount = currentLayout = 0;
            StubCad cad = FindCad(cadHandle);
            if (cad == null)
            {
                return Result.ErrorInvalidHandle;
            }
            fileType = cad.FileType;
            version = cad.Version;
            layerCount = cad.Layers.Length;
            layoutCount = cad.Layouts.Length;
            currentLayout = cad.CurrentLayout;
            return Trace(cad.Workspace, Result.Ok);
        }

        internal static Result IX_QueryCadLayout(IntPtr cadHandle, int layoutIndex, out string name, out double width, out double height, out int unit)
        {
            name = String.Empty;
            width = height = 0;
            unit = 0;
            StubCad cad = FindCad(cadHandle);
            if (cad == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (layoutIndex < 0 || layoutIndex >= cad.Layouts.Length || cad.Layouts[layoutIndex] == null)
            {
                return Trace(cad.Workspace, Result.ErrorInvalidOption);
            }
            CadLayout layout = cad.Layouts[layoutIndex];
            name = layout.Name;
            width = layout.Width;
            height = layout.Height;
            unit = cad.Unit;
            return Trace(cad.Workspace, Result.Ok);
        }

        internal static Result IX_QueryCadLayer(IntPtr cadHandle, int layerIndex, out string layerName, out string layerDescription, out bool frozen, out bool locked, out bool plottable, out bool layerOn, out bool inUse)
        {
            layerName = layerDescription = String.Empty;
            frozen = locked = plottable = layerOn = inUse = false;
            StubCad cad = FindCad(cadHandle);
            if (cad == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (layerIndex < 0 || layerIndex >= cad.Layers.Length || cad.Layers[layerIndex] == null)
            {
                return Trace(cad.Workspace, Result.ErrorInvalidOption);
            }
            CadLayer layer = cad.Layers[layerIndex];
            layerName = layer.LayerName;
            layerDescription = layer.LayerDescription;
            frozen = layer.Frozen;
            locked = layer.Locked;
            plottable = layer.Plottable;
            layerOn = layer.LayerOn;
            inUse = layer.InUse;
            return Trace(cad.Workspace, Result.Ok);
        }

        /// <summary>
        /// Frees a drawing's entry; false for an unknown handle.
        /// </summary>
        internal static bool IX_CloseCadData(IntPtr cadHandle)
        {
            StubCad cad = Take(Cads, cadHandle);
            if (cad == null)
            {
                return false;
            }
            Trace(cad.Workspace, Result.Ok);
            return true;
        }

        #endregion

        #region Rebuilding

        /// <summary>
        /// Makes an empty drawing with room for the given layouts and layers, which
        /// IX_SetCadLayout and IX_SetCadLayer then fill, and hands out its handle.
        /// </summary>
        internal static Result IX_NewCadObject(int layerCount, int layoutCount, int currentLayout, int currentLayer, int version, int fileType, int unit, ref SafeCadHandle handle)
        {
            if (layerCount < 0 || layoutCount < 0)
            {
                return Result.ErrorInvalidOption;
            }
            StubCad cad = new StubCad();
            cad.FileType = fileType;
            cad.Version = version;
            cad.Unit = unit;
            cad.CurrentLayout = currentLayout;
            cad.CurrentLayer = currentLayer;
            cad.Layouts = new CadLayout[layoutCount];
            cad.Layers = new CadLayer[layerCount];
            handle = new SafeCadHandle(AddCad(cad));
            return Result.Ok;
        }

        internal static Result IX_SetCadLayout(IntPtr cadHandle, int layoutIndex, string name, double width, double height)
        {
            StubCad cad = FindCad(cadHandle);
            if (cad == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (layoutIndex < 0 || layoutIndex >= cad.Layouts.Length)
            {
                return Trace(cad.Workspace, Result.ErrorInvalidOption);
            }
            cad.Layouts[layoutIndex] = new CadLayout(layoutIndex, name, width, height, (CadUnit)cad.Unit);
            return Trace(cad.Workspace, Result.Ok);
        }

        internal static Result IX_SetCadLayer(IntPtr cadHandle, int layerIndex, string layerName, string layerDescription, bool frozen, bool inUse, bool locked, bool plottable, bool layerOn)
        {
            StubCad cad = FindCad(cadHandle);
            if (cad == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (layerIndex < 0 || layerIndex >= cad.Layers.Length)
            {
                return Trace(cad.Workspace, Result.ErrorInvalidOption);
            }
            cad.Layers[layerIndex] = new CadLayer(layerIndex, layerName, layerDescription, frozen, locked, plottable, layerOn, inUse);
            return Trace(cad.Workspace, Result.Ok);
        }

        #endregion
    }
}
