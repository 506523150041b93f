/*
 * Holds and checks the settings that describe how a raw image's bytes are laid out: size, row
 * stride, pixel depth, high bit index and a flag set for pixel format. Each public setter checks
 * its own value alone. A value that passes is stored in `_data`; a failure passes a message and
 * exception to `ErrorHandler.HandleError` with `ErrorInvalidPropertyValue`. The PixelFormat setter
 * also keeps the color part of the format in `_colorFormat`. Validate then checks every setting
 * together, including the rules that link depth to color format and stride to width. Internal
 * callers read the stored settings through Data.
 */
using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Globalization;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    ///  LoadOptionsRaw is a class that controls the properties of a raw image to be loaded by ImagXpress.LoadOptionsRaw is passed to ImagXpress.Load when the topmost parameter has a value 
    ///  of ImageXFormat.Raw.
    /// </summary>
    public class LoadOptionsRaw
    {

        #region Object model
        /// <summary>
        /// Mask of the nine color-format flags. ANDing a pixel format with it removes layout bits
        /// such as Dib, Raw, BigEndian or TopDown, so what remains can be compared against single
        /// color flags.
        /// </summary>
        private const ImageXPixelFormat ValidColorFormats =
            ImageXPixelFormat.Gray |
            ImageXPixelFormat.HighGray |
            ImageXPixelFormat.Alpha |
            ImageXPixelFormat.Rgb |
            ImageXPixelFormat.Rgb555 |
            ImageXPixelFormat.Rgb565 |
            ImageXPixelFormat.Argb |
            ImageXPixelFormat.ColorMapped |
            ImageXPixelFormat.Cmyk;

        /// <summary>
        /// OR of every flag the class knows. The PixelFormat setter and Validate use its numeric
        /// value as the upper bound of an acceptable pixel format.
        /// </summary>
        private const ImageXPixelFormat AllPixelFormatValues =
            ImageXPixelFormat.Dib |
            ImageXPixelFormat.Raw |
            ImageXPixelFormat.BigEndian |
            ImageXPixelFormat.TopDown |
            ImageXPixelFormat.Signed |
            ImageXPixelFormat.Gray |
            ImageXPixelFormat.HighGray |
            ImageXPixelFormat.Alpha |
            ImageXPixelFormat.Rgb |
            ImageXPixelFormat.Rgb555 |
            ImageXPixelFormat.Rgb565 |
            ImageXPixelFormat.Argb |
            ImageXPixelFormat.ColorMapped |
            ImageXPixelFormat.Cmyk |
            ImageXPixelFormat.Compressed |
            ImageXPixelFormat.NonInterleaved |
            ImageXPixelFormat.NoDibPad;

        /// <summary>
        /// Color part of the last value passed to the PixelFormat setter, and only that setter
        /// writes it. Validate branches on it, so it stays zero until PixelFormat is set, and
        /// Validate then lands in its default branch.
        /// </summary>
        private ImageXPixelFormat _colorFormat;

        /// <summary>
        /// Backing store for every public property and the object returned by Data. The
        /// range-checked setters write here only after their check passes.
        /// </summary>
        internal LoadOptionsRawData _data;

        /// <summary>
        ///  Creates a new LoadOptionRaw.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public LoadOptionsRaw()
        {
            InitializeData();
        }

        private void InitializeData()
        {
            // Every field starts at zero. Zero width, height, stride, bits per pixel, bytes per
            // pixel and pixel format all fail Validate, so a caller must set each of these first.
            // A HighBitIndex of zero is already in range.
            _data.width = 0;
            _data.height = 0;
            _data.stride = 0;
            _data.bitsPerPixel = 0;
            _data.bytesPerPixel = 0;
            _data.highBitIndex = 0;
            // Zero names no flag and sits at the lower bound that PixelFormat and Validate reject.
            _data.pixelFormat = (ImageXPixelFormat)0;
        }
        #endregion

        #region Internal
        /// <summary>
        /// Gives internal code the stored settings without the public setters' checks.
        /// </summary>
        internal LoadOptionsRawData Data
        {
            get
            {
                return _data;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and sets the width, in pixels, of the raw image. The value must be greater than 0.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int Width
        {
            get
            {
                return _data.width;
            }

            set
            {
                // Only strictly positive widths are stored. On failure the previous width, zero on
                // a new object, stays in place.
                if (value > 0)
                {
                    _data.width = value;
                }
                else
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "Width: {0}, must be greater than 0.", value);
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }
            }
        }

        /// <summary>
        /// Gets and sets the height, in pixels, of the raw image. The value must be greater than 0.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int Height
        {
            get
            {
                return _data.height;
            }

            set
            {
                // Same rule as Width: zero or a negative height leaves the stored height unchanged
                // and is reported.
                if (value > 0)
                {
                    _data.height = value;
                }
                else
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "Height: {0}, must be greater than 0.", value);
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }
            }
        }

        /// <summary>
        /// Gets and sets the stride in bytes of each row of the raw image. The value must be greater than or equal to the minimum stride required for the image.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int Stride
        {
            get
            {
                return _data.stride;
            }

            set
            {
                // The setter only requires a positive value. The lower bound that depends on Width
                // and BitsPerPixel is checked in Validate, because those two may be set after
                // Stride.
                if (value > 0)
                {
                    _data.stride = value;
                }
                else
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "Stride: {0}, must be greater than 0.", value);
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }
            }
        }

        /// <summary>
        /// Gets and sets the number of bits per pixel. The value should be 1, 4, 8, 16, 24 or 32. 
        /// If the ImageXPixelFormat is HighGray, the value must be greater than or equal to 8
        /// and less than or equal to 16. 
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int BitsPerPixel
        {
            get
            {
                return _data.bitsPerPixel;
            }

            set
            {
                // The six common depths are accepted at once and the setter returns.
                switch (value)
                {
                    case 1:
                    case 4:
                    case 8:
                    case 16:
                    case 24:
                    case 32:
                        _data.bitsPerPixel = value;
                        return;
                }

                // Any depth from 8 to 16 is accepted here, whatever the pixel format. For example,
                // 12 is stored now, and Validate later rejects it unless the color format is
                // HighGray. The values 8 and 16 were already taken by the switch above.
                if (value >= 8 && value <= 16)
                {
                    _data.bitsPerPixel = value;
                    return;
                }

                // Reached for zero, negatives and depths such as 2, 3, 5 to 7 or 17 to 23. The
                // stored depth is left as it was.
                String message = String.Format(CultureInfo.CurrentUICulture,
                    "BitsPerPixel: {0}, can be 1,4,8,16,24,32 or from 8-16 when PixelFormat is HighGray.", value);
                ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }
        }
        /// <summary>
        /// Gets and sets the number of bytes per pixel. The value should be greater than or equal to 1 and less than or equal to 4.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int BytesPerPixel
        {
            get
            {
                return _data.bytesPerPixel;
            }

            set
            {
                // Accepts 1 to 4 inclusive. Neither this setter nor Validate compares it with
                // BitsPerPixel.
                if (value >= 1 && value <= 4)
                {
                    _data.bytesPerPixel = value;
                }
                else
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "BytesPerPixel: {0}, range is 1 to 4.", value);
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }
            }
        }

        /// <summary>
        /// Gets and sets the high bit index, used in memory allocations. The high bit index indicates how close the bits should be bumped up for the stride allowance. The value should be between 0 and 15, inclusive.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public int HighBitIndex
        {
            get
            {
                return _data.highBitIndex;
            }

            set
            {
                // Accepts 0 to 15 inclusive. Validate does not check this value again.
                if (value >= 0 && value <= 15)
                {
                    _data.highBitIndex = value;
                }
                else
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "HighBitIndex: {0}, range is 0 to 15", value);
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }
            }
        }

        /// <summary>
        /// Gets/sets the pixel format of the raw image. The value must be one of the ImageXPixelFormat Enumeration(s), which controls how the raw image should be interpreted. 
        /// Exactly one of the color formats (Gray, HighGray, Rgb, etc.) must be specified.
        /// You can combine multiple flags by using 'or', for example (ImageXPixelFormat.Raw | ImageXPixelFormat.BigEndian), but you must not specify both ImageXPixelFormat.Dib 
        /// and ImageXPixelFormat.Raw for a given LoadOptionsRaw object.
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <seealso cref="ImageXPixelFormat"/>
        /// 
        public ImageXPixelFormat PixelFormat
        {
            get
            {
                return _data.pixelFormat;
            }

            set
            {
                // Compares the numeric enum value with zero and with the OR of all known flags.
                if (value <= 0 || value > AllPixelFormatValues)
                {
                    string message = String.Format(CultureInfo.CurrentUICulture,
                        "PixelFormat: {0} value is out of the range of possible values.", value);
                    ArgumentException exception = new ArgumentException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }

                // Each bit is tested by masking and comparing to the flag itself, so the check
                // fires only when both the Dib bit and the Raw bit are set.
                if ((value & ImageXPixelFormat.Dib) == ImageXPixelFormat.Dib &&
                    (value & ImageXPixelFormat.Raw) == ImageXPixelFormat.Raw)
                {
                    String message = String.Format(CultureInfo.CurrentUICulture,
                        "PixelFormat: {0} can not be both of value Dib and Raw at the same time.", value);
                    ArgumentException exception = new ArgumentException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);

                }
                // Keeps only the color bits. For example, Raw | BigEndian | Gray leaves Gray.
                _colorFormat = value & ValidColorFormats;

                // The masked value must equal exactly one of the nine color formats. A format with
                // no color bit, whose masked value is zero, fails here, and so does a masked value
                // that combines color flags into something other than one listed format.
                if (!
                	(_colorFormat == ImageXPixelFormat.Alpha ||
                    _colorFormat == ImageXPixelFormat.Argb ||
                    _colorFormat == ImageXPixelFormat.Cmyk ||
                    _colorFormat == ImageXPixelFormat.ColorMapped ||
                    _colorFormat == ImageXPixelFormat.Gray ||
                    _colorFormat == ImageXPixelFormat.HighGray ||
                    _colorFormat == ImageXPixelFormat.Rgb ||
                    _colorFormat == ImageXPixelFormat.Rgb555 ||
                    _colorFormat == ImageXPixelFormat.Rgb565))
                {
                    String message = String.Format(CultureInfo.CurrentUICulture,
                         "PixelFormat: {0} must be one of and only one of the following types: Alpha, Argb, Cmyk, ColorMapped, Gray, HighGray, Rgb, Rgb555 or Rgb565", value);
                    ArgumentException exception = new ArgumentException(message);
                    ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                }

                // Finally save it all
                _data.pixelFormat = value;

            } // value
        } // PixelFormat
        #endregion

        #region Validate
        /// <summary>
        /// internal Validate method on the object. Checks ranges and verifies that you didn't try to specify an invalid combination of pixelformat values
        /// </summary>
        internal void Validate()
        {
            // Checks everything again as a whole, in this order: depth, bytes per pixel, height,
            // width, stride, format range, then the match between color format and depth. Each
            // failure goes to `ErrorHandler.HandleError`. The last switch relies on
            // `_colorFormat`, so the PixelFormat setter must have run before this method.
            int minStride;

            // Validate BitsPerPixel
            if ((_colorFormat == ImageXPixelFormat.HighGray && (BitsPerPixel < 8 || BitsPerPixel > 16)) ||
                (_colorFormat != ImageXPixelFormat.HighGray && BitsPerPixel != 1 && BitsPerPixel != 4 && BitsPerPixel != 8 && BitsPerPixel != 16 && BitsPerPixel != 24 && BitsPerPixel != 32))
            {
                // HighGray accepts any depth from 8 to 16. Every other color format, including an
                // unset one, needs one of 1, 4, 8, 16, 24 or 32. A depth of 12 therefore passes
                // only with HighGray.
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "BitsPerPixel: {0}, can be 1,4,8,16,24,32 or from 8-16 when PixelFormat is HighGray.", BitsPerPixel);
                ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }
            // Validate BytesPerPixel
            if (BytesPerPixel < 1 || BytesPerPixel > 4)
            {
                // Catches the zero that InitializeData leaves when BytesPerPixel was never set.
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "BytesPerPixel: {0}, range is 1 to 4.", BytesPerPixel);
                ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }

            // Validate Height
            if (Height <= 0)
            {
                // Catches the zero that InitializeData leaves when Height was never set.
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "Height: {0}, must be greater than 0.", Height);
				ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }
            // Validate Width
            if (Width <= 0)
            {
                // Catches the zero that InitializeData leaves when Width was never set.
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "Width: {0}, must be greater than 0.", Width);
				ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }

            // Validate Stride
            minStride = (Width * BitsPerPixel + 7) / 8;
            // The minimum stride is the bytes needed for one row, rounded up to a whole byte. For
            // example, width 10 at 1 bit gives (10 + 7) / 8 = 2, and width 3 at 24 bits gives (72
            // + 7) / 8 = 9. A stride equal to the minimum passes. An unset stride of zero fails
            // whenever the minimum is positive.
            if (Stride < minStride)
            {
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "Stride: {0}, must be greater than {1}.", Stride, minStride);
				ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }

            // Validate PixelFormat
            if (PixelFormat <= 0 || PixelFormat > AllPixelFormatValues)
            {
                // Repeats the setter's range test so that a format never set, still zero, is
                // reported here.
                string message = String.Format(CultureInfo.CurrentUICulture,
                    "PixelFormat: {0} value is out of the range of possible values.", PixelFormat);
                ArgumentException exception = new ArgumentException(message);
                ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
            }

            // Make sure we are not mixing color formats
            switch (_colorFormat)
            {
                // Same 8-to-16 range as the first depth check, reported this time as a
                // pixel-format error.
                case ImageXPixelFormat.HighGray:
                    if (BitsPerPixel < 8 || BitsPerPixel > 16)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: HighGray, BitsPerPixel must be 8 to 16.");
                        ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        return;
                    }
                    break;
                // Both packed 16-bit color formats need exactly 16 bits per pixel.
                case ImageXPixelFormat.Rgb555:
                case ImageXPixelFormat.Rgb565:
                    if (BitsPerPixel != 16)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: {0}, BitsPerPixel must be 16.", _colorFormat.ToString());
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        return;
                    }
                    break;
                // Rgb needs exactly 24 bits per pixel.
                case ImageXPixelFormat.Rgb:
                    if (BitsPerPixel != 24)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: Rgb, BitsPerPixel must be 24.");
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        return;
                    }
                    break;
                // Gray and ColorMapped need 1 to 8 bits. The first depth check already limits
                // non-HighGray depths to the six common values, so only 1, 4 and 8 reach the end
                // of this case without an error.
                case ImageXPixelFormat.Gray:
                case ImageXPixelFormat.ColorMapped:
                    if (BitsPerPixel < 1 || BitsPerPixel > 8)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: {0}, BitsPerPixel must be 1 to 8.", _colorFormat.ToString());
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message,exception);
                        return;
                    }
                    break;
                // Argb and Cmyk need exactly 32 bits per pixel.
                case ImageXPixelFormat.Argb:
                case ImageXPixelFormat.Cmyk:
                    if (BitsPerPixel != 32)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: {0}, BitsPerPixel must be 32.", _colorFormat.ToString());
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        return;
                    }
                    break;
                // Alpha needs exactly 8 bits per pixel.
                case ImageXPixelFormat.Alpha:
                    if (BitsPerPixel != 8)
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                            "PixelFormat: {0}, BitsPerPixel must be 8.", _colorFormat.ToString());
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        return;
                    }

                    break;
                // Reached when `_colorFormat` is zero because PixelFormat was never set, or when
                // it is not one of the listed single formats.
                default:
                    {
                        string message = String.Format(CultureInfo.CurrentUICulture,
                             "PixelFormat: {0} must be one of and only one of the following types: Alpha, Argb, Cmyk, ColorMapped, Gray, HighGray, Rgb, Rgb555 or Rgb565", _colorFormat);
						ArgumentException exception = new ArgumentException(message);
                        ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
                        break;
                    }

            } // switch _colorFormat
        }

        #endregion

    }
}
