using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// The resolution of an image: dots per unit in each direction.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ResolutionData
    {
        internal SizeF dimensions;
        internal GraphicsUnit units;
    }

    /// <summary>
    /// The worker's description of an image (IC_ImageDescription).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImageXDataStructure
    {
        internal int width;
        internal int height;
        internal int stride;
        internal int size;
        internal int bitsPerPixel;
        internal ImageXFormat format;
        internal Compression compression;
        internal ColorSpace colorSpace;
        internal bool progressive;
        internal ResolutionData resolution;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct LoadOptionsRawData
    {
        internal int width;
        internal int height;
        internal int stride;
        internal int bitsPerPixel;
        internal int bytesPerPixel;
        internal int highBitIndex;
        internal ImageXPixelFormat pixelFormat;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct LoadOptionsTiffData
    {
        internal int ifdOffset;
        internal bool specialHandling;
        internal bool honorOrientationTag;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct LookupTableData
    {
        internal bool enabled;
        internal int numberOfBits;
        internal int firstValueMapped;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MedicalData
    {
        internal MedicalPhotometricInterpretation photometricInterpretation;
        internal double rescaleIntercept;
        internal double rescaleSlope;
        internal double windowCenter;
        internal double windowWidth;
    }

    /// <summary>
    /// A rectangle as the worker takes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ProcessorRect
    {
        internal int x;
        internal int y;
        internal int width;
        internal int height;
    }

    /// <summary>
    /// Progress of an operation: the percent done and whether it has finished.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ProgressEventInfo
    {
        internal int percentDone;
        internal bool isComplete;
    }

    /// <summary>
    /// The state of an image after a load, with the error that ended it, if any.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImageStatusEventInfo
    {
        internal ImageStatus status;
        internal Result error;
    }

    /// <summary>
    /// An event sent by the worker; Id says which of the infos it carries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct EventData
    {
        internal IxEventId Id;
        internal ProgressEventInfo progress;
        internal ImageStatusEventInfo imageStatus;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TouchPanEventInfo
    {
        internal int totalDeltaX;
        internal int totalDeltaY;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TouchPressAndHoldEventInfo
    {
        internal int fingerX;
        internal int fingerY;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TouchPressAndTapEventInfo
    {
        internal int fingerX;
        internal int fingerY;
    }
}
