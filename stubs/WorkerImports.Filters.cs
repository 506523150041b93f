// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: filters and effects, Matrix, Buttonize and Merge.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        internal static Result IX_Blur(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Diffuse(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Dilate(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Erode(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Despeckle(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Emboss(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Median(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Outline(IntPtr image, int processorId)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_MotionBlur(IntPtr image, int processorId, int intensity, int velocityX, int velocityY)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Mosaic(IntPtr image, int processorId, int blockSize)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Noise(IntPtr image, int processorId, int frequency, int intensity)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Sharpen(IntPtr image, int processorId, int intensity, SharpenFilter filter)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Soften(IntPtr image, int processorId, int intensity, SoftenFilter filter)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Unsharpen(IntPtr image, int processorId, int intensity, UnsharpenFilter filter)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Matrix(IntPtr image, int processorId, short[] matrix, short divisor, short intensity)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Buttonize(IntPtr image, int processorId, ButtonStyle style, int bevelWidth, int bevelIntensity)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_Merge(IntPtr image, IntPtr sourceImage, int processorId, MergeSize mergeSize, MergeStyle mergeStyle, bool transparent, int transparentColor, int mergePercentHigh, int mergePercentLow)
        {
            throw new NotImplementedException();
        }
    }
}
