using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Globalization;

namespace Drarivan.ImagXpressSdk
{
	/// <summary>
    /// Lookup tables are used when a Medical image is displayed. Lookup Table is a class which holds two types of LUTs, one is a modality LUT described in PS 3.3-2003, C.11.1 and the other is a values of interest LUT described in PS 3.3-2003, C.11.2.
	/// </summary>
	public class LookupTable
	{
        /// <summary>
        /// This stays zero for a table created through the public constructor. Until it is attached
        /// to a view, Flush does not reach native code and changes are kept only in this object.
        /// </summary>
        private IntPtr _viewPointer = IntPtr.Zero;

		/// <summary>
		/// Constructs a new Lookup table with default values.
		/// </summary>
		public LookupTable()
		{
			InitializeData();
		}

		internal LookupTable(IntPtr viewPointer, LookupTableType tableType)
		{
			_viewPointer = viewPointer;
            _tableType = tableType;
			InitializeData();
		}

		private void InitializeData()
		{
			_data.enabled = false;
			// The default of 8 bits per entry is one of the two widths that NumberOfBits accepts.
			_data.numberOfBits = 8;
			_data.firstValueMapped = 0;
		}

        internal LookupTableData Data
		{
			get
			{
				return _data;
			}
		}

		/// <summary>
        /// Gets/Sets whether the lookup table is enabled or not.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _data.enabled;
			}
			set
			{
				_data.enabled = value;
                // Every setter pushes its change straight away. This has an effect only when the
                // table is attached and Table is not null.
                Flush();
			}
		}

		/// <summary>
        /// Gets/Sets the number of bits per lookup entry. Valid values are either 8 or 16.
		/// </summary>
		public int NumberOfBits
		{
			get
			{
				return _data.numberOfBits;
			}
			set
			{
				if (value == 8 || value == 16)
				{
					_data.numberOfBits = value;
                    Flush();
				}
				else 
				{
					String message = String.Format(CultureInfo.CurrentUICulture,
						"NumberOfBits: {0}, must be either 8 or 16.", value);
					ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(message);
					ErrorHandler.HandleError(this, Result.ErrorInvalidPropertyValue, message, exception);
				}
			}
		}

		/// <summary>
        /// Gets/Sets the input pixel value that maps to the first entry of the actual lookup table.
		/// </summary>
		public int FirstValueMapped
		{
			get
			{
				return _data.firstValueMapped;
			}
			set
			{
				_data.firstValueMapped = value;
                Flush();
			}
		}

		/// <summary>
        /// Gets/Sets the lookup table.
		/// </summary>
		public byte[] Table
		{
			get
			{
				return _table;
			}
			// The array is stored by reference. Editing its elements later does not push anything
			// until some property is set again or the table is flushed.
			set
			{
				_table = value;
                Flush();
			}
		}

		/// <summary>
		/// This lets a table built for one role, or one view, be reassigned to another. The role
		/// decides which native lookup table receives the data.
		/// </summary>
		internal void Flush(IntPtr view, LookupTableType tableType)
		{
			if (_tableType != tableType)
			{
				_tableType = tableType;
			}

			Flush(view);
		}

		internal void Flush(IntPtr view)
		{
			if (_viewPointer != view)
			{
				_viewPointer = view;
			}

			Flush();
		}

		internal void Flush()
		{
			// When the table is null nothing is sent, so the Enabled flag alone never reaches the
			// view.
			if (IsAttached && _table != null)
			{
				// The array is boxed into an object because the native call takes it by reference
				// as an object.
				object tableObject = _table;
				int count = _table.Length;

				if (_tableType == LookupTableType.ModalityType)
				{
					WorkerImports.PS_SetMEDModalityLUT(_viewPointer, ref tableObject,
						count, _data.firstValueMapped, _data.numberOfBits);

					WorkerImports.PS_SetMEDModalityLUTEnabled(_viewPointer, _data.enabled);

					this.CheckError();
				}
				else if (_tableType == LookupTableType.ValuesOfInterestType)
				{
					WorkerImports.PS_SetMEDValuesOfInterestLUT(_viewPointer, ref tableObject,
						count, _data.firstValueMapped, _data.numberOfBits);

					WorkerImports.PS_SetMEDValuesOfInterestLUTEnabled(_viewPointer, _data.enabled);

					this.CheckError();
				}
			}
		}

		internal bool IsAttached
		{
			get
			{
				return _viewPointer != IntPtr.Zero;
			}
		}

		private void CheckError()
		{
			int lastError = 0;
			Result result = Result.Ok;

			if (IsAttached)
			{
				lastError = WorkerImports.PS_GetIXError(_viewPointer, false);
				if (lastError != 0)
				{
					if (lastError < 0)
					{
						lastError = - lastError;
					}
					// Native error codes may come back as negatives. Their absolute value is
					// mapped onto Result, so -5 and 5 report the same error.
					result = (Result) lastError;
					ErrorHandler.HandleError(_viewPointer, result);
				}
			}
			else
			{
				// Reaching this without a view is treated as an internal failure rather than as an
				// error from the view.
				ErrorHandler.HandleError(typeof(ImagXpress),Result.ErrorInternalFailure);
			}
			// This keeps the object alive until the native calls that use its view pointer have
			// returned.
			GC.KeepAlive(this);
		}

		#region Fields
        internal byte[] _table;

		internal LookupTableData _data;

		private LookupTableType _tableType;

		#endregion
	}
}
