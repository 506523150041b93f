using System;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Drarivan.ImagXpressSdk
{
	/// <summary>
	///  This object is used to specify how Medical Images are to be displayed. It holds criteria such as:
    ///  whether the image is enabled for medical processing or not, the rescale intercept, rescale slope, window center, window width, 
    ///  photometric interpretation, as well as methods to obtain more information about the image. You can also specify modality lookup 
    ///  tables or values of interest lookup tables with which the image can be displayed.
	/// </summary>
	public class Medical
	{
        #region Object model
        /// <summary>
        /// Zero means the object is not attached. In that state the getters return the cached
        /// values and the setters only cache.
        /// </summary>
        private IntPtr _viewPointer = IntPtr.Zero;

		internal MedicalData _data;

		internal LookupTable _modalityLookupTable;

		internal LookupTable _valuesOfInterestLookupTable;

		/// <summary>
        /// Creates a new instance of the medical object.
		/// </summary>
		public Medical()
		{
			InitializeData();
		}

		internal Medical(IntPtr viewPointer)
		{
			_viewPointer = viewPointer;
			InitializeData();
		}


		private void InitializeData()
		{
			_data.photometricInterpretation = MedicalPhotometricInterpretation.Monochrome1;
			_data.rescaleIntercept = 0.0;
			_data.rescaleSlope = 1.0;
			_data.windowCenter = 0.0;
			_data.windowWidth = 1.0;
			// The child tables share this view pointer. A detached Medical object therefore
			// creates detached tables.
			_modalityLookupTable = new LookupTable(_viewPointer,
                LookupTableType.ModalityType
				);
			_valuesOfInterestLookupTable = new LookupTable(_viewPointer,
				LookupTableType.ValuesOfInterestType
				);
		}


		internal bool IsAttached
		{
			get 
			{
				return _viewPointer != IntPtr.Zero;
			}
		}

		#endregion

		#region Internal

		internal MedicalData Data
		{
			get
			{
				return _data;
			}
		}

		/// <summary>
		/// Reads the view's settings into the cache, as the getters do; the view fills them from
		/// an image it shows.
		/// </summary>
		internal void Refresh()
		{
			_data.photometricInterpretation = PhotometricInterpretation;
			_data.rescaleIntercept = RescaleIntercept;
			_data.rescaleSlope = RescaleSlope;
			_data.windowCenter = WindowCenter;
			_data.windowWidth = WindowWidth;
		}

		#endregion

		#region public methods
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
			if (IsAttached)
			{
				// Each value is sent separately and checked straight away, so an error is reported
				// against the setting that caused it. The lookup tables are pushed last.
				WorkerImports.PS_SetMEDWindowWidth(_viewPointer, _data.windowWidth);
				this.CheckError();

				WorkerImports.PS_SetMEDWindowCenter(_viewPointer, _data.windowCenter);
				this.CheckError();

				WorkerImports.PS_SetMEDRescaleSlope(_viewPointer, _data.rescaleSlope);
				this.CheckError();

				WorkerImports.PS_SetMEDRescaleIntercept(_viewPointer, _data.rescaleIntercept);
				this.CheckError();

				WorkerImports.PS_SetMEDPhotometricInterpretation(_viewPointer,
					(short) _data.photometricInterpretation);
				this.CheckError();

				_modalityLookupTable.Flush(_viewPointer);

				_valuesOfInterestLookupTable.Flush(_viewPointer);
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
                        lastError = -lastError;
                    }

                    result = (Result)lastError;
                    ErrorHandler.HandleError(_viewPointer, result);
                }
            }
            else
            {
                ErrorHandler.HandleError(typeof(ImagXpress), Result.ErrorInternalFailure);
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region Public Properties
		/// <summary>
        /// Gets/Sets a modality lookup table. The image's raw data is passed through modality lookup table before windowing. 
        /// This function (or functions) map the raw data of the image and converts it to have a meaingful range.
        /// </summary>
		public LookupTable ModalityLookupTable
		{
			get
			{
				return _modalityLookupTable;
			}
			set
			{
				_modalityLookupTable = value;
				// The assigned table is re-bound to this view and forced into the modality role,
				// whatever role it was created with. A null value throws here.
				_modalityLookupTable.Flush(_viewPointer, LookupTableType.ModalityType);
			}
		}

		/// <summary>
		/// Gets/Sets the type of photometric interpretation for this image.
		/// </summary>
		public MedicalPhotometricInterpretation PhotometricInterpretation
		{
			get
			{
				// While attached, the getter reads the value back from the view and overwrites the
				// cache, so the view is the source of truth.
				if (IsAttached)
				{
					_data.photometricInterpretation =
						(MedicalPhotometricInterpretation)
						WorkerImports.PS_GetMEDPhotometricInterpretation(_viewPointer);
					this.CheckError();
				}

				return _data.photometricInterpretation;
			}
			set
			{
				_data.photometricInterpretation = value;

				if (_viewPointer != IntPtr.Zero)
				{
					WorkerImports.PS_SetMEDPhotometricInterpretation(_viewPointer,
						(short) _data.photometricInterpretation);
					this.CheckError();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the rescale intercept. The rescale value is used to calculate the units of the image's raw data. Default is 0.
		/// </summary>
		public double RescaleIntercept
		{
			get
			{
				if (IsAttached)
				{
					_data.rescaleIntercept = WorkerImports.PS_GetMEDRescaleIntercept(_viewPointer);
					this.CheckError();
				}

				return _data.rescaleIntercept;
			}
			set
			{
				_data.rescaleIntercept = value;

				if (IsAttached)
				{
					WorkerImports.PS_SetMEDRescaleIntercept(_viewPointer,
						_data.rescaleIntercept);
					this.CheckError();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the rescale slope. The rescale value is used to calculate the units of the image's raw data. Default is 1.
		/// </summary>
		public double RescaleSlope
		{
			get
			{
				if (IsAttached)
				{
					_data.rescaleSlope = WorkerImports.PS_GetMEDRescaleSlope(_viewPointer);
					this.CheckError();
				}

				return _data.rescaleSlope;
			}
			set
			{
				_data.rescaleSlope = value;

				if (IsAttached)
				{
					WorkerImports.PS_SetMEDRescaleSlope(_viewPointer, _data.rescaleSlope);
					this.CheckError();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the values of interest lookup table. The image's raw data is passed through this lookup table 
		/// 
		/// </summary>
		public LookupTable ValuesOfInterestLookupTable
		{
			get
			{
				return _valuesOfInterestLookupTable;
			}
			set
			{
				_valuesOfInterestLookupTable = value;
				// The assigned table is re-bound to this view and forced into the
				// values-of-interest role. A null value throws here.
				_valuesOfInterestLookupTable.Flush(_viewPointer, LookupTableType.ValuesOfInterestType);
			}
		}

		/// <summary>
		/// Gets/Sets the window center. The window center value, specifies the point in the raw data (raw data * rescale slope + rescale intercept), that should be the middle of the windowed image.
		/// </summary>
		public double WindowCenter
		{
			get
			{
				if (IsAttached)
				{
					_data.windowCenter = WorkerImports.PS_GetMEDWindowCenter(_viewPointer);
					this.CheckError();
				}

				return _data.windowCenter;
			}
			set
			{
				_data.windowCenter = value;

				if (IsAttached)
				{
					WorkerImports.PS_SetMEDWindowCenter(_viewPointer, _data.windowCenter);
					this.CheckError();
				}
			}
		}

		/// <summary>
		/// Gets/Sets the window width. The window width value specifies the range that should be show as the image's original number calculated by the (raw data * rescale slope + rescale intercept)
		/// </summary>
		public double WindowWidth
		{
			get
			{
				if (IsAttached)
				{
					_data.windowWidth = WorkerImports.PS_GetMEDWindowWidth(_viewPointer);
					this.CheckError();
				}

				return _data.windowWidth;
			}
			set
			{
				_data.windowWidth = value;

				if (IsAttached)
				{
					WorkerImports.PS_SetMEDWindowWidth(_viewPointer, _data.windowWidth);
					this.CheckError();
				}
			}
		}

		#endregion
	}
}
