using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// The outcome of a worker call. Ok is zero; errors are positive, because the medical classes
    /// map a worker's negative codes onto this enumeration by absolute value.
    /// </summary>
    public enum Result
    {
        Ok = 0,
        ErrorInternalFailure = 1,
        ErrorInvalidHandle = 2,
        ErrorInvalidOption = 3,
        ErrorInvalidPropertyValue = 4,
        ErrorInvalidFormat = 5,
        ErrorNoCurrentBuffer = 6,
        ErrorNoResources = 7,
        ErrorBadAngle = 8,
        ErrorFileNotFound = 9,
        ErrorInvalidFile = 10,
    }

    /// <summary>
    /// How much the worker writes to the debug log.
    /// </summary>
    public enum DebugErrorLevel
    {
        Production = 0,
        Development = 1,
        Detailed = 2,
    }

    /// <summary>
    /// The kind of control that initializes the worker.
    /// </summary>
    public enum IxControlType
    {
        DotNet = 1,
    }

    /// <summary>
    /// Identifies an event that the worker sends back.
    /// </summary>
    public enum IxEventId
    {
        ProgressEvent = 1,
        ImageStatusEvent = 2,
    }

    /// <summary>
    /// The state of an image reported by the image status event.
    /// </summary>
    public enum ImageStatus
    {
        Completed = 1,
        Failed = 2,
    }

    /// <summary>
    /// The file format an image came from.
    /// </summary>
    public enum ImageXFormat
    {
        Unknown = 0,
        Bmp = 1,
        Gif = 2,
        Jpeg = 3,
        Png = 4,
        Tiff = 5,
        Raw = 6,
        Cad = 7,
    }

    /// <summary>
    /// The compression of the image's file.
    /// </summary>
    public enum Compression
    {
        Unknown = 0,
        NoCompression = 1,
        Rle = 2,
        Lzw = 3,
        Jpeg = 4,
        Deflate = 5,
        PackBits = 6,
        Group3 = 7,
        Group4 = 8,
    }

    /// <summary>
    /// The colour space of the image's pixels.
    /// </summary>
    public enum ColorSpace
    {
        Rgb = 0,
        Gray = 1,
        Palette = 2,
        Cmyk = 3,
    }

    /// <summary>
    /// How the bytes of a raw image are laid out. Exactly one colour format is combined with the
    /// layout flags.
    /// </summary>
    [Flags]
    public enum ImageXPixelFormat
    {
        Dib = 0x1,
        Raw = 0x2,
        BigEndian = 0x4,
        TopDown = 0x8,
        Signed = 0x10,
        Gray = 0x20,
        HighGray = 0x40,
        Alpha = 0x80,
        Rgb = 0x100,
        Rgb555 = 0x200,
        Rgb565 = 0x400,
        Argb = 0x800,
        ColorMapped = 0x1000,
        Cmyk = 0x2000,
        Compressed = 0x4000,
        NonInterleaved = 0x8000,
        NoDibPad = 0x10000,
    }

    /// <summary>
    /// TIFF field types, numbered as the TIFF format numbers them.
    /// </summary>
    public enum TagTypes
    {
        Byte = 1,
        Ascii = 2,
        Short = 3,
        Long = 4,
        Rational = 5,
        SByte = 6,
        Undefined = 7,
        SShort = 8,
        SLong = 9,
        SRational = 10,
        Float = 11,
        Double = 12,
    }

    /// <summary>
    /// The TIFF photometric interpretation (tag 262), with the values TIFF gives them. None means
    /// the image has no such tag.
    /// </summary>
    public enum PhotometricInterpretation
    {
        None = -1,
        WhiteIsZero = 0,
        BlackIsZero = 1,
        Rgb = 2,
        Palette = 3,
        TransparencyMask = 4,
        Cmyk = 5,
        YCbCr = 6,
        CieLab = 8,
    }

    /// <summary>
    /// How a medical image's values map to gray: Monochrome1 shows the lowest value as white.
    /// </summary>
    public enum MedicalPhotometricInterpretation
    {
        Monochrome1 = 1,
        Monochrome2 = 2,
    }

    /// <summary>
    /// The role of a lookup table in the medical display.
    /// </summary>
    public enum LookupTableType
    {
        ModalityType = 0,
        ValuesOfInterestType = 1,
    }

    /// <summary>
    /// How an ImageXView fits its image.
    /// </summary>
    public enum AutoResizeType
    {
        CropImage = 0,
        BestFit = 1,
        FitWidth = 2,
        FitHeight = 3,
        ResizeImage = 4,
    }

    /// <summary>
    /// The kind of print action of a PrintImageEventArgs.
    /// </summary>
    public enum PrintType
    {
        Print = 0,
        Preview = 1,
    }

    #region CAD

    /// <summary>
    /// The kind of CAD file.
    /// </summary>
    public enum CadFileType
    {
        Dxf = 1,
    }

    /// <summary>
    /// The AutoCAD release that wrote a CAD file ($ACADVER).
    /// </summary>
    public enum CadVersion
    {
        Unknown = 0,
        R12 = 1,
        R13 = 2,
        R14 = 3,
        R2000 = 4,
        R2004 = 5,
        R2007 = 6,
        R2010 = 7,
        R2013 = 8,
        R2018 = 9,
    }

    /// <summary>
    /// Drawing units, numbered as DXF's $INSUNITS numbers them.
    /// </summary>
    public enum CadUnit
    {
        Undefined = 0,
        Inches = 1,
        Feet = 2,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
    }

    #endregion

    #region Processor

    /// <summary>
    /// How Contrast stretches the pixel values: about mid gray, or about the image's own mean.
    /// </summary>
    public enum ContrastMethod
    {
        DefaultContrast = 0,
        MeanContrast = 1,
    }

    /// <summary>
    /// Whether an adjustment is absolute (percent of the range) or relative (added to each value).
    /// </summary>
    public enum AdjustType
    {
        AbsoluteAdjust = 0,
        RelativeAdjust = 1,
    }

    /// <summary>
    /// The palette that ColorDepth builds.
    /// </summary>
    public enum PaletteType
    {
        BlackAndWhite = 0,
        Gray = 1,
        ColorOptimized = 2,
        Logical = 3,
    }

    /// <summary>
    /// The dithering that ColorDepth applies.
    /// </summary>
    public enum DitherType
    {
        FloydSteinberg = 0,
        ForegroundUnweighted = 1,
        Ordered = 2,
    }

    /// <summary>
    /// The borders that CropBorder examines.
    /// </summary>
    [Flags]
    public enum CropType
    {
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        All = 15,
    }

    /// <summary>
    /// The resampling that Resize uses.
    /// </summary>
    public enum ResizeType
    {
        Fast = 0,
        Quality = 1,
    }

    /// <summary>
    /// The bevel of Buttonize.
    /// </summary>
    public enum ButtonStyle
    {
        Raised = 0,
        Recessed = 1,
    }

    /// <summary>
    /// The search that Deskew makes.
    /// </summary>
    public enum DeskewType
    {
        Normal = 0,
        Fine = 1,
        Degrees45 = 2,
        Disabled = 3,
    }

    /// <summary>
    /// Where Merge places the source image.
    /// </summary>
    public enum MergeSize
    {
        Crop = 0,
        Resize = 1,
        UseMergeArea = 2,
    }

    /// <summary>
    /// How Merge mixes the source into the image.
    /// </summary>
    public enum MergeStyle
    {
        Normal = 0,
        Intensity = 1,
        Highlight = 2,
        Shadow = 3,
    }

    public enum ParabolicType
    {
        Concave = 0,
        Convex = 1,
    }

    /// <summary>
    /// The side of the image that Perspective pushes back.
    /// </summary>
    public enum PerspectiveType
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }

    /// <summary>
    /// The kind of defect that RemoveDust and RemoveScratches remove.
    /// </summary>
    public enum DefectType
    {
        DarkOnLight = 0,
        LightOnDark = 1,
    }

    public enum RedeyePrecision
    {
        HighPerformance = 0,
        HighPrecision = 1,
    }

    public enum RedeyeShade
    {
        Normal = 0,
        Light = 1,
        Dark = 2,
    }

    public enum RedeyeGlare
    {
        None = 0,
        Slight = 1,
        Full = 2,
    }

    public enum RippleDirection
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum TwistRotation
    {
        Clockwise = 0,
        CounterClockwise = 1,
    }

    /// <summary>
    /// The neighbourhood of Sharpen: 0 the four direct neighbours, 1 all eight, 2 the horizontal
    /// pair only.
    /// </summary>
    public enum SharpenFilter
    {
        SharpenFilter0 = 0,
        SharpenFilter1 = 1,
        SharpenFilter2 = 2,
    }

    /// <summary>
    /// The neighbourhood of Soften, numbered as SharpenFilter.
    /// </summary>
    public enum SoftenFilter
    {
        SoftenFilter0 = 0,
        SoftenFilter1 = 1,
        SoftenFilter2 = 2,
    }

    /// <summary>
    /// The neighbourhood of Unsharpen's blur, numbered as SharpenFilter.
    /// </summary>
    public enum UnsharpenFilter
    {
        UnsharpenFilter0 = 0,
        UnsharpenFilter1 = 1,
        UnsharpenFilter2 = 2,
    }

    /// <summary>
    /// The shape that SetRegion(RectangleF, RegionType) builds in the rectangle.
    /// </summary>
    public enum RegionType
    {
        Rectangle = 0,
        Ellipse = 1,
    }

    public enum BinarizeMode
    {
        LowThreshold = 0,
        LowAndHighThreshold = 1,
        AdaptiveThreshold = 2,
    }

    /// <summary>
    /// The blur that Binarize applies before thresholding.
    /// </summary>
    public enum BinarizeBlur
    {
        NoBlur = 0,
        SmartBlur = 1,
        GaussianBlur = 2,
    }

    /// <summary>
    /// The planes that ColorSeparation makes, in order: red, green, blue (and alpha); or cyan,
    /// magenta, yellow and black.
    /// </summary>
    public enum SeparationType
    {
        Rgb = 0,
        Rgba = 1,
        Cmyk = 2,
    }

    /// <summary>
    /// The planes that ColorJoin takes, in the order of SeparationType (Argb: red, green, blue,
    /// alpha).
    /// </summary>
    public enum JoinType
    {
        Rgb = 0,
        Argb = 1,
        Cmyk = 2,
    }

    public enum ShearType
    {
        RealPerspectiveShear = 0,
        LinearPerspectiveShear = 1,
    }

    public enum EnhancementDirection
    {
        Horizontal = 1,
        Vertical = 2,
        All = 3,
    }

    #endregion
}
