// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: CAD drawings: the format, layouts and layers read from a DXF file.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        internal static Result IX_QueryCadFormat(IntPtr cadHandle, out int fileType, out int version, out int layerCount, out int layoutCount, out int currentLayout)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_QueryCadLayout(IntPtr cadHandle, int layoutIndex, out string name, out double width, out double height, out int unit)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_QueryCadLayer(IntPtr cadHandle, int layerIndex, out string layerName, out string layerDescription, out bool frozen, out bool locked, out bool plottable, out bool layerOn, out bool inUse)
        {
            throw new NotImplementedException();
        }

        internal static bool IX_CloseCadData(IntPtr cadHandle)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_NewCadObject(int layerCount, int layoutCount, int currentLayout, int currentLayer, int version, int fileType, int unit, ref SafeCadHandle handle)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_SetCadLayout(IntPtr cadHandle, int layoutIndex, string name, double width, double height)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_SetCadLayer(IntPtr cadHandle, int layerIndex, string layerName, string layerDescription, bool frozen, bool inUse, bool locked, bool plottable, bool layerOn)
        {
            throw new NotImplementedException();
        }
    }
}
