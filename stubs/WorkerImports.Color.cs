// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: colour and tone: the adjustments, colour depth and palettes, colour counts and Blend.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        internal static Result IX_AutoContrast(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AutoLevel(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Brightness(IntPtr image, int processorId, short intensity)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Contrast(IntPtr image, int processorId, short intensity)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Gamma(IntPtr image, int processorId, float gamma)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ColorDepth(IntPtr image, int processorId, int bitsPerPixel, PaletteType paletteType, DitherType ditherType)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AdjustHSL(IntPtr image, int processorId, AdjustType adjustType, int hue, int saturation, int luminance)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AdjustRGB(IntPtr image, int processorId, AdjustType adjustType, int red, int green, int blue)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AdjustColorBalance(IntPtr image, int processorId, short color, short red, short green, short blue)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AdjustLightness(IntPtr image, int processorId, short shadows, short highlights)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AutoColorBalance(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_AutoLightness(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Equalize(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Negate(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Posterize(IntPtr image, int processorId, int numberOfLevels)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Solarize(IntPtr image, int processorId, int threshold)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ReplaceColors(IntPtr image, int processorId, int fromColor, int toColor, int replacementColor)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ColorCount(IntPtr image, int processorId, int color, ref uint total)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_UniqueColors(IntPtr image, int processorId, ref uint total)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_RGBColorCount(IntPtr image, int processorId, int[] redCounts, int[] greenCounts, int[] blueCounts)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Blend(IntPtr image, int processorId, int blendPercent)
        {
            throw new NotImplementedException();
        }
    }
}
