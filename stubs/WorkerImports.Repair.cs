// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: dust, scratch and red-eye repair, colour planes and the alpha channel.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        internal static Result IX_RemoveDust(IntPtr image, int processorId, int defectThreshold, int defectFilterAdjustment, int defectSmoothingAdjustment, DefectType defectType)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_RemoveScratches(IntPtr image, int processorId, Point scratchStartingPoint, Point scratchEndingPoint, int scratchLineWidth, int scratchThreshold, int scratchFilterAdjustment, int scratchSmoothingAdjustment, DefectType scratchType)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_RemoveRedeye(IntPtr image, int processorId, RedeyePrecision precision, RedeyeShade eyeShade, RedeyeGlare eyeGlare)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AddRedeyeRectangle(IntPtr image, int processorId, out int index, int xPos, int yPos, int width, int height, int confidence)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AutoRemoveRedeye(IntPtr image, int processorId, RedeyeShade eyeShade, RedeyeGlare eyeGlare, bool useRedeyeRectangles)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_GetRedeyeTotalCount(IntPtr image, int processorId, out int count)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_GetRedeyeRectangle(IntPtr image, int processorId, int index, out int xPos, out int yPos, out int width, out int height, out int confidence)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_DeleteAllRedeyeRectangles(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ColorSeparation(IntPtr image, int processorId, SeparationType separationType, out IntPtr hPlane1, out IntPtr hPlane2, out IntPtr hPlane3, out IntPtr hPlane4)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ColorJoinHandle(IntPtr image, int processorId, JoinType joinType, IntPtr hPlane1, IntPtr hPlane2, IntPtr hPlane3, IntPtr hPlane4)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ColorJoin(IntPtr image, int processorId, JoinType joinType, int width, int height, int stride, IntPtr plane1, IntPtr plane2, IntPtr plane3, IntPtr plane4)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_DisposeGDIResource(IntPtr handle)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaAddHandle(IntPtr image, int processorId, IntPtr hPlane)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaAdd(IntPtr image, int processorId, int width, int height, int stride, IntPtr bits)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaBitmapReturn(IntPtr image, int processorId, out IntPtr hPlane, out IntPtr palette)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaRemove(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaSet(IntPtr image, int processorId, int x, int y, byte alphaValue)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaGet(IntPtr image, int processorId, int x, int y, out byte alphaValue)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaInvert(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaFill(IntPtr image, int processorId, byte alphaValue)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AlphaFlatten(IntPtr image, int processorId, int oleColor)
        {
            throw new NotImplementedException();
        }
    }
}
