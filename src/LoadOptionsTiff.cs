using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Globalization;

namespace Drarivan.ImagXpressSdk
{
	/// <summary>
	///  LoadOptionsTiff is a class that controls the properties of a TIFF image to be loaded by ImagXpress.LoadOptionsTiff is passed to ImagXpress.Load when the topmost parameter has a value 
	///  of ImageXFormat.Tiff.
	/// </summary>
	public class LoadOptionsTiff
	{
        #region Object model

		/// <summary>
		/// The structure is returned by value through Data, so callers receive a snapshot of the
		/// settings.
		/// </summary>
		internal LoadOptionsTiffData _data;

		/// <summary>
		///  Creates a new LoadOptionTiff.
		/// </summary>
		/// <remarks>
		/// </remarks>
		public LoadOptionsTiff()
		{
			InitializeData();
		}

		private void InitializeData() 
		{
			// Zero means the first image file directory is used. A positive value selects a
			// directory at that offset.
			_data.ifdOffset = 0;
			_data.specialHandling = false;
			// The orientation tag is honored by default. Only SpecialHandling starts false.
			_data.honorOrientationTag = true;
		}

        #endregion

        #region Internal

		internal LoadOptionsTiffData Data 
		{ 
			get 
			{ 
				return _data; 
			} 
		}

        #endregion

        #region Public Properties

		/// <summary>
		/// Gets and sets the offset of an image file directory (IFD) within the Tiff image, to the image data. ImagXpress uses the first IFD if this value is zero or IFD otherwise.
		/// </summary>
		/// <remarks>
		/// </remarks>
		public int IFDOffset
		{
			get
			{
				return _data.ifdOffset;

			}
			set
			{
				// Zero is allowed because it is the value that selects the first directory.
				if (value >= 0)
				{
					_data.ifdOffset = value;
				}
				else
				{
					string message = String.Format(CultureInfo.CurrentUICulture,
						"IFDOffset: {0}, must be greater than or equal to 0.", value);
					ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
					ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
				}
			}
		}

		/// <summary>
		/// Gets and sets a boolean value to instruct ImagXpress to use a universal TIFF library. True, enables a universal TIFF library. False, the LoadOptions class cannot load special TIFF file types using this method. ImagXpress uses the value of False by default.
		/// </summary>
		/// <remarks>
		/// </remarks>
		public bool SpecialHandling
		{
			get
			{
				return _data.specialHandling;
			}
			set
			{
				// no validation is needed
				_data.specialHandling = value;
			}
		}
		/// <summary>
		/// Gets and sets whether the orientation tag is taken into account when loading or not.
		/// </summary>
		public bool HonorOrientationTag
		{
			get
			{
				return _data.honorOrientationTag;
			}
			set
			{					
				_data.honorOrientationTag = value;
			}
		}

		#endregion

	}
}
