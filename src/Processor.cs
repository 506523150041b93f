using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Drarivan.ImagXpressSdk
{
	/// <summary>
	/// Processor will help with all image processing provided by the IXPressGDI image processing dll.
	/// You instantiate it by attaching it to the ImagXpress workspace either in the properties tab or in code.
	/// By attaching it, you are able to call the methods and properties provided.
	/// 
	/// Methods:
	/// AutoContrast()
	/// AutoLevel()
	/// Brightness(Int16 intensity) 
	/// Contrast(Int16 intensity) 
	/// Gamma(Single gamma)
	/// ColorDepth(Int32 bitsPerPixel, PaletteType paletteType, DitherType ditherType)
	/// AdjustHSL(AdjustType adjustType, Int32 hue, Int32 saturation, Int32 luminance)
	/// AdjustRGB(AdjustType adjustType, Int32 red, Int32 green, Int32 blue)
	/// ApplyGrayscaleTransform(Int32 brightness, Int32 contrast)
	/// ColorCount(Color color)
	/// UniqueColors()
	/// ReplaceColors(Color fromColor, Color toColor, Color replacementColor)
	/// RGBColorCount()
	/// AutoCrop(Single percentCrop, Point border)
	/// CropBorder(Single percentToCrop, CropType cropType)
	/// Crop(Rectangle cropRectangle)
	/// Flip()
	/// Mirror()
	/// Negate()
	/// Rotate(Double rotationAngle)
	/// Resize(Size newSize, ResizeType resizeType)
	/// Blend(Int32 blendPercent)
	/// Buttonize(ButtonStyle style, Int32 bevelWidth, Int32 bevelIntensity)
	/// Blur()
	/// Diffuse()
	/// Dilate()
	/// Despeckle()
	/// Deskew(DeskewType deskewType)
	/// Emboss()
	/// Equalize()
	/// Erode()
	/// Merge(ref ImageX sourceImage, MergeSize mergeSize, MergeStyle mergeStyle, Boolean transparent, Color transparentColor, Int32 mergePercentHigh, Int32 mergePercentLow)
	/// MotionBlur(Int32 intensity, int velocityX, int velocityY)
	/// Median()
	/// Mosaic(Int32 blockSize)
	/// Noise(Int32 frequency, Int32 intensity)
	/// Outline()
	/// Parabolic(ParabolicType type)
	/// Perspective(PerspectiveType perspectiveType, Int32 percent)
	/// Pinch(Int32 intensity)
	/// Posterize(Int32 numberOfLevels)
	/// PolynomialWarp(Point boundingPoint1, Point boundingPoint2, Point boundingPoint3, Point boundingPoint4)
	/// RemoveDust(int defectThreshold, int defectFilterAdjustment, int defectSmoothingAdjustment, DefectType defectType)
	/// RemoveScratches(Point scratchStartingPoint, Point scratchEndingPoint, int scratchLineWidth, int scratchThreshold,  int scratchFilterAdjustment, int scratchSmoothingAdjustment, DefectType scratchType)
	/// RemoveRedeye(RedeyePrecision precision, RedeyeShade eyeShade, RedeyeGlare eyeGlare);
	/// AutoRemoveRedeye(RedeyeShade eyeShade, RedeyeGlare eyeGlare, bool bUseRedeyeRectangles)
	/// Redeyes - RedeyeCollection collection object, holds a collection of RedeyeRectangle objects 
	/// Ripple(Int32 frequency, Int32 intensity, RippleDirection direction)
	/// Sharpen(Int32 intensity)
	/// Sharpen(Int32 intensity, SharpenFilter filter)
	/// Soften(Int32 intensity)
	/// Soften(Int32 intensity, SoftenFilter filter)
	/// Solarize(Int32 threshold)
	/// Swirl(Double degrees)
	/// Tile(Size tileSize)
	/// Twist(Int32 blockSize, TwistRotation rotation)
	/// Unsharpen(Int32 intensity)
	/// Unsharpen(Int32 intensity, UnsharpenFilter filter)
	/// SetRegion(GraphicsPath region)
	/// DeleteRegion()
	/// SetRegion(RectangleF boundingArea, RegionType regionType)
	/// SetArea(RectangleF boundingArea)
	/// Matrix(Int16[] nIPMatrixV, Int16 nIPMatrixD, Int16 nIPMatrixI)
	/// Binarize(BinarizeMode mode, Int32 lowThreshold, Int32 highThreshold, Int32 gridAngle, Int32 gridPitch, Int32 eccentricity, Int32 lceFactor, BinarizeBlur blur)
	/// AutoBinarize()
	/// AutoBinarize2()
	/// BinarizeMode
	/// BinarizeLowThreshold
	/// BinarizeHighThreshold
	/// BinarizeGridAngle
	/// BinarizeGridPitch
	/// BinarizeEccentricity
	/// BinarizeLceFactor
	/// BinarizeBlur
	/// 
	/// ColorSeparation(SeparationType enumIPSeparationType, out IntPtr hPlane1, out IntPtr hPlane2, out IntPtr hPlane3, out IntPtr hPlane4)
	/// ColorJoin(JoinType nJoinType, IntPtr hPlane1, IntPtr hPlane2, IntPtr hPlane3, IntPtr hPlane4)
	/// Confidence
	/// CountOfLinesFound
	/// CountOfObjectsFound
	/// CountOfSpecsFound
	/// EnableRegion
	/// EnableArea
	/// ImageWasModified
	/// RotationAngle
	/// Variation
	/// 
	///   
	/// </summary>
	[ToolboxBitmap(typeof(Processor), "ImagXpress.ico")]
	public class Processor : Component
	{
		// Where the library object is stored
		private ImagXpress _workspace = null;

		// Has this been initialized?
		private bool _initialized;

		// the bitmap object created from the library
		private ImageX _image = null;

		// the unique processor ID
		private int ProcessorId = 0;

		// Has this class been disposed or are we disposing?
		private bool disposed = false;

		// What is the last error that occurred?
		private String errmsg = String.Empty;
		private Result _error = Result.Ok;

		// What is the current state of the binarize parameters?
		private BinarizeMode _mode;
		private int _lowThreshold = 0;
		private int _highThreshold = 1;
		private int _gridAngle = 0;
		private int _gridPitch = 1;
		private int _eccentricity = 0;
		private int _lceFactor = 0;
		private BinarizeBlur _blur;
		private RedeyeCollection _redeyes = null;

		/// <summary>
		/// Static, so initialization and disposal of every Processor instance are serialized
		/// against one another, not only calls on the same instance.
		/// </summary>
		private static object dllProtector = new object();


		// internal event delegate so that events get forwarded correctly
		internal delegate void ProcessorEventsDelegate(ref EventData eventData);

		// Keeps the worker event delegate alive while it is registered
		private ProcessorEventsDelegate _eventsDelegate = null;

        // Progress Event Delegate
        public delegate void ProgressEventHandler(Object sender, ProgressEventArgs e);

        /// <summary>
        /// Defines an event handler for the ProgressEvent event.
        /// </summary>
        public event ProgressEventHandler ProgressEvent
        {
            // Native progress reporting is switched on only while at least one handler is
            // subscribed, so the library is told the new state after every add and remove.
            add
            {
                progressEventHandlerDelegate += value;
                // True while any handler remains; removing the last one turns native progress off.
                bool doEvent = (progressEventHandlerDelegate != null);
                Result error = Result.Ok;
                if( (error = WorkerImports.IX_SetProcessorProgressEnabled(ProcessorId, doEvent)) != Result.Ok)
                    ErrorHandler.HandleError(this, error);
            }
            // Mirrors add: after the last handler goes, the library stops sending progress.
            remove
            {
                progressEventHandlerDelegate -= value;
                bool doEvent = (progressEventHandlerDelegate != null);
                Result error = Result.Ok;
                if ((error = WorkerImports.IX_SetProcessorProgressEnabled(ProcessorId, doEvent)) != Result.Ok)
                    ErrorHandler.HandleError(this, error);
            }
        }
        private ProgressEventHandler progressEventHandlerDelegate = null;

       
        #region Default constant values

		const ContrastMethod DefaultContrastMethodValue = ContrastMethod.DefaultContrast;
		const int DefaultProgressPercentValue = 10;
		const bool	DefaultAreaEnabledValue = false;
		const bool  DefaultRgnEnabledValue = false;
		System.Drawing.Color	 DefaultBkgroundColorValue = Color.Black;
		IntPtr		 DefaultLogPaletteValue = IntPtr.Zero;
		#endregion

		#region Default property values
		private ContrastMethod _contrastMethod = ContrastMethod.DefaultContrast;
		private System.Drawing.Color	 _bkgroundColor = Color.Black;
		private int _progressPercent = DefaultProgressPercentValue;
		private IntPtr		 _logPalette = IntPtr.Zero;
		private bool _bAreaEnabled = false;
		private System.Drawing.Rectangle _area = new System.Drawing.Rectangle(0,0,0,0);
		private bool _bRgnEnabled = false;
		private System.Drawing.Drawing2D.GraphicsPath  _region = null;
		#endregion
		/// <summary>
		/// Creates an instance of the Processor component.
		/// </summary>
		public Processor()
		{
		}

        /// <summary>
        /// Instantiates a Processor instance via the designer.
        /// </summary>
        /// <param name="container">The container of the component.</param>
        public Processor(System.ComponentModel.IContainer container)
        {
            Initialize(container, null, false);
        }

        /// <summary>
        /// Creates an instance of the Processor component.
        /// </summary>
        /// <param name="imagXpress">The Workspace to associate the control with.</param>
        public Processor(ImagXpress imagXpress)
        {
            Initialize(null, imagXpress, true);
        }

        /// <summary>
        /// Creates an instance of the Processor component.
        /// </summary>
        /// <param name="imagXpress">The Workspace to associate the control with.</param>
        /// <param name="image">The ImageX instance to associate with this control.</param>
        public Processor(ImagXpress imagXpress, ImageX image)
        {
            Initialize(null, imagXpress, true);
            this._image = image;
        }
        
        /// <summary>
        /// Initializes an instance of the Processor control.
        /// </summary>
        /// <param name="container">The container of the component.</param>
        /// <param name="imagXpress">The Workspace to associate the control with.</param>
        public Processor(System.ComponentModel.IContainer container, ImagXpress imagXpress)
        {
            Initialize(container, imagXpress, false);
        }

        /// <summary>
        /// Initializes an instance of the Processor control.
        /// </summary>
        /// <param name="container">The container of the component.</param>
        /// <param name="imagXpress">The Workspace to associate the control with.</param>
        /// <param name="Image">The ImageX instance to associate with this control.</param>
        public Processor(System.ComponentModel.IContainer container, ImagXpress imagXpress, ImageX Image)
        {
            Initialize(container, imagXpress, false);
            this._image = Image;
        }

		// Destructor
		~Processor()
		{
			// We should never get here folks, but just in case...
			Dispose( false );
		}
        /// <summary>
        /// Binds this component to a workspace and creates the native processor once. A workspace
        /// passed in wins over one found in the container. With bFinalCheck set and no workspace,
        /// it removes itself from the container and throws. Without bFinalCheck, a missing
        /// workspace leaves the component uninitialized so a later Workspace assignment or
        /// CheckForWorkspace can finish the job.
        /// </summary>
        private void Initialize(System.ComponentModel.IContainer container, ImagXpress workspace, bool bFinalCheck)
        {
            lock (dllProtector)
            {
                // Guards against a second native processor being created when Initialize runs
                // again, for example through DelayedInitialize.
                if (!_initialized)
                {
                    Result error = Result.Ok;
                    bool workspaceKnown = false;
                    bool foundWorkspace = false;

                    // Check to see if the desinger host adjusted the properties as a parameter.
                    if (workspace != null)
                        foundWorkspace = (workspace != null);

                    // If a container is present, bind to it.
                    if (container != null)
                    {
                        // The component joins the container before searching it, so it will also
                        // appear in container.Components; the type test below skips it.
                        container.Add(this);

                        // Look for an ImagXpress workspace object
                        if (!foundWorkspace)
                        {
                            // Takes the first ImagXpress found; any further workspaces in the
                            // container are ignored.
                            foreach (IComponent c in container.Components)
                            {
                                if (c is ImagXpress)
                                {
                                    workspace = (ImagXpress)c;
                                    foundWorkspace = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (foundWorkspace)
                    {
                        // We found one, so use it
                        _workspace = workspace;
                        // The workspace keeps a reference to this processor and drops it in
                        // ReleaseManagedResources.
                        _workspace.Add(this);
                    }
                    else if (bFinalCheck)
                    {
                        // Undo the container.Add above so a failed component is not left
                        // registered.
                        if (container != null)
                        {
                            bool hasSite = false;


                            // If it is the designer host site, then we try showing a friendly message in this case
                            if (Site != null && Site.GetType().FullName == "System.ComponentModel.Design.DesignerHost+Site")
                            {
                                hasSite = true;
                            }

                            container.Remove(this);

                            if (hasSite)
                            {
                                MessageBox.Show("Please drop an ImagXpress component on the form first!");
                            }

                        }

                        // No visible Imagxpress component, nor one on the Container. No one wants to report this!
                        throw new ProcessorException("A valid ImagXpress component must be dropped onto the form first or call the proper constructor with a valid ImagXpress component when creating the Processor component dynamically.");

                    }

                    // Check to see if we are able to initialize.
                    if (_workspace != null)
                    {

                        // Create the Processor object
                        if ((error = WorkerImports.IX_ProcessorInit(out ProcessorId, _workspace.Worker)) != Result.Ok)
                            ErrorHandler.HandleError(this, error);

                            
                        // Hook up the event handler passthrough
                        _eventsDelegate = new ProcessorEventsDelegate(OnProcessorWorkerEvent);
                        // Registered right after IX_ProcessorInit because the delegate is keyed by
                        // ProcessorId, which is only valid once init has returned.
                        if ((error = WorkerImports.IX_RegisterProcessorEventDelegate(ProcessorId,
                            _eventsDelegate)) != Result.Ok)
                            ErrorHandler.HandleError(this, error);

                        // Set only when a workspace exists, so an instance built without one stays
                        // uninitialized and can be completed later.
                        _initialized = true;
                    }
                }
            }
            // The GC has no references so collects the a processor object
            // prematurely.  To fix the problem we need to implement some
            // sort of referencing counting, but we aren't sure this is
            // the problem so for now we guarantee the processor object
            // is keep alive.
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// Used when the workspace arrives after construction: values stored in fields while
		/// unattached are pushed to the library once the native processor exists.
		/// </summary>
		private void DelayedInitialize(System.ComponentModel.IContainer container, ImagXpress workspace, bool bFinalCheck)
		{
			Initialize(container, workspace, bFinalCheck);
			InitialUpdateProperties();
		}

		/// <summary>
		/// Pushes the property values set before initialization down to the library.
		/// </summary>
		private void InitialUpdateProperties()
		{
			// Only values that differ from their defaults are sent, relying on the library
			// starting with the same defaults as these fields.
			if (_bkgroundColor != DefaultBkgroundColorValue)
				BackgroundColor = _bkgroundColor;
			if (_contrastMethod != DefaultContrastMethodValue)
				this.ContrastMethod = _contrastMethod;
			if (_progressPercent != DefaultProgressPercentValue)
				ProgressPercent = _progressPercent;
			if (_bRgnEnabled)
				EnableRegion = _bRgnEnabled;
			// Replays a stored region through SetRegion so the library receives the points again
			// after the native processor is created.
			if (_region != null)
				SetRegion(_region);
			if (_bAreaEnabled)
				EnableArea = _bAreaEnabled;
			// An empty rectangle means no area was set, so nothing is sent.
			if (!_area.IsEmpty)
				SetArea(_area);
			if (_logPalette != DefaultLogPaletteValue)
				LogPalette = _logPalette;
		}

		/// <summary>
		/// Gets or sets the ImagXpress workspace component.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue((string)null)]
		[Description("Gets or sets the ImagXpress workspace component.")]
		public ImagXpress Workspace
		{
			get { return _workspace; }
			// Only the first assignment takes effect; once a workspace is attached, further sets
			// are ignored.
			set
			{
				if (_workspace == null)
					DelayedInitialize(null, value, true);
			}
		}

        /// <summary>
        /// Gets and sets the parent object of this control.
        /// </summary>
        public override System.ComponentModel.ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                base.Site = value;
            }
        }

        /// <summary>
        /// A protected method where disposing=true if invoked by the Dispose() method via
        /// a developer with the control instance or disposing=false if the method is invoked
        /// by the garbage collector automatically.
        /// </summary>
        /// <param name="disposing">Whether it is safe to dispose any
        /// managed objects contained and owned by the class.</param>
        protected override void Dispose(bool disposing)
        {
            // Shares the static lock with Initialize, so a processor cannot be created and
            // destroyed at the same time.
            lock (dllProtector)
            {
                // Make sure we aren't just disposing twice
                if (!disposed)
                {
                    // The finally block marks the object disposed even if releasing resources
                    // throws, so a second Dispose never repeats the native delete.
                    try
                    {
                        // If it is safe, dispose of objects not
                        // controlled by the GC.
                        if (disposing)
                        {
                            // Dispose of any managed resources
                            ReleaseManagedResources();
                        }

                        // Dispose of any unmanaged resources
                        ReleaseUnmanagedResources();
                    }
                    finally
                    {
                        // Base disposal runs first, then the flag is set.
                        base.Dispose(disposing);
                        // Ensure flag knows we are already disposed
                        disposed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Releases managed resources
        /// </summary>
        private void ReleaseManagedResources()
        {
            // Managed members are only touched when disposing is true; on the finalizer path they
            // may already have been collected.
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }

            if (_redeyes != null)
            {
                _redeyes.Dispose();
                _redeyes = null;
            }

            _image = null;

            // Detaches subscribers before the workspace link is dropped so no handler fires on a
            // disposed component.
            EventHelper.RemoveAllEventHandlers(this);

            // Removing from the workspace undoes the _workspace.Add made in Initialize.
            if (_workspace != null)
            {
                _workspace.Remove(this);
                _workspace = null;
            }
        }

        /// <summary>
        /// Releases unmanaged resources
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            // We want to be cautious about unloading the dll, because our reference
            // counting is not per threaded, hence two copies of the db that are on
            // different threads might conflict with each other.  Needless to say we
            // don't want to unload the wrong copy of the dll, hence the call to
            // IsAttach.  Please see Version::IsAttached for more infromation.
			if (WorkerImports.IsWorkerDllLoaded() == true && this.IsAttached == true)
			{
				// The event delegate is released before the processor is deleted because the
				// release call is keyed by ProcessorId.
				if (_eventsDelegate != null)
                    // Release the delegate
					WorkerImports.IX_ReleaseProcessorEventDelegate( this.ProcessorId );

                // Delete our internal data structures
                WorkerImports.IX_ProcessorDelete(ProcessorId);
				
			}
			// Zeroing the id makes IsAttached false, so property setters afterwards only store
			// their values and make no native calls.
			ProcessorId = 0;
        }
        /// <summary>
        /// Check if the Processor is associated with a valid Processor object.
        /// </summary>
        internal bool IsAttached
        {
			// ProcessorId is 0 before IX_ProcessorInit succeeds and after
			// ReleaseUnmanagedResources.
			get { return ProcessorId != 0; }
        }

        /// <summary>
        /// Indicates whether this component has a valid ImagXpress workspace.
        /// This property is used by properties and methods before actually
        /// performing any actions to ensure that no unneeded exceptions are thrown.
        /// </summary>
			internal bool HasValidWorkspace
			{
				get { return _workspace != null; }
			}


			/// <summary>
			/// Called at the start of every image operation: a workspace must be present, then an
			/// image.
			/// </summary>
			private void SafetyChecks()
			{
				CheckForWorkspace();
				CheckForImage();
			}

			/// <summary>
			/// When no workspace is attached but the component is sited, the site's container is
			/// searched, with bFinalCheck set so failure throws.
			/// </summary>
			private void CheckForWorkspace()
			{
				if (!this.HasValidWorkspace)
				{
                    // Check to see if the designer host adjusted the properties as a parameter.
                    if(this.Site != null)
                        DelayedInitialize(this.Site.Container, null, true);
                    else
					    throw new ProcessorException("A valid ImagXpress workspace component must be attached to this component before calling any properties or methods.");
				}
			}


        /// <summary>
        /// Gets called when we have an event coming from the processor in the
        /// worker dll.
        /// </summary>
        /// <param name="eventData">The event data</param>
        private void OnProcessorWorkerEvent(ref EventData eventData)
        {
            // Only progress events are forwarded; other ids are dropped.
            switch (eventData.Id)
            {
                case IxEventId.ProgressEvent:
                    if (progressEventHandlerDelegate != null)
                    {
                        // Passes the current Image so handlers can tell which image is being
                        // processed.
                        ProgressEventArgs progressEvent = new ProgressEventArgs(Image, eventData.progress);
                        progressEventHandlerDelegate(this, progressEvent);
                    }
                    break;
            }
        }

        /// <summary>
        /// Changes the sensitivity of the event firing for progress events.
        /// The events will occur approximately every N percent.
        /// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(DefaultProgressPercentValue)]
		[Description("Gets and sets the ProgressEvent frequency.")]
		public int ProgressPercent
		{
			// When attached, the library value is read back into the field, so the getter reflects
			// the library rather than only the last set.
			get
			{
				if (this.IsAttached)
				{
					Result result = Result.Ok;
					if ((result = WorkerImports.IX_GetProcessorProgressPercent(ProcessorId, out _progressPercent)) != Result.Ok)
						ErrorHandler.HandleError(this, result);
				}
				return _progressPercent;
			}
			set
			{
				Result result = Result.Ok;
				// Accepted range is 1 to 100 inclusive.
				if (value < 1  || value  > 100 )
				{
					string err = String.Format(CultureInfo.CurrentUICulture, "Invalid percent: {0}, range is 1 to 100", value);
					ArgumentOutOfRangeException e = new ArgumentOutOfRangeException(err);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, err, e);
				}
				// When unattached the value is only stored; InitialUpdateProperties sends it later
				// if it differs from the default of 10.
				if (this.IsAttached)
				{
					if ((result = WorkerImports.IX_SetProcessorProgressPercent(ProcessorId, value)) != Result.Ok)
						ErrorHandler.HandleError(this, result);
				}
				// The field is updated even when the native call reports an error.
				_progressPercent = value;

				// This object is kept alive via progress event.  Since we
				// read the _progressPercent variable above an don't reference
				// the object in the body, the GC can collect the object before
				// the call to IX_GetProcessorProgressPercent (ProcessorId, out_progressPercent).
				System.GC.KeepAlive(this);
			}
		}

		
		/// <summary>
		/// Reports ErrorNoCurrentBuffer when no image is assigned; every image operation reads
		/// _image._imagePointer right after this.
		/// </summary>
		private void CheckForImage()
		{
			if (_image == null)
				ErrorHandler.HandleError(this, Result.ErrorNoCurrentBuffer);
		}

        /// <summary>
        /// Gets or sets the ImageX bitmap for the Processor to act upon.
        /// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageX Image
		{
			get { return _image; }
			set
			{
				// Assigning an image requires a workspace, or a site to find one through.
				CheckForWorkspace();
				_image = value;
			}
		}


		#region Methods

		/// <summary>
		/// Every operation below follows the same pattern: SafetyChecks, parameter checks, one
		/// native call on the image and ProcessorId, then GC.KeepAlive(this). The library result
		/// goes to _error and is reported if not Ok.
		/// </summary>
		public void AutoContrast()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_AutoContrast(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);		

			// Keeps this object reachable until the native call has returned; otherwise the
			// finalizer could delete the native processor during the call.
			System.GC.KeepAlive(this);
		}

		public void AutoLevel()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_AutoLevel(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);		
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Brightens each pixel in the image by adding the specified number. This number can be positive (to brighten) or negative (to darken).
        /// </summary>
        /// <param name="intensity">Int16. The value of applying a brightness to an image. The value is from -100 thru 100.</param>
		public void Brightness(Int16 intensity)
		{
			SafetyChecks();

			// Int16 input; accepted range is -100 to 100 inclusive.
			if (intensity < -100 || intensity > 100)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is -100 to 100", intensity);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Brightness(_image._imagePointer, ProcessorId, intensity)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);	
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Increase or decreases the mid-range pixels by the amount you specify. 
        /// The contrast and brightness are interconnected on the whole image.
        /// </summary>
        /// <param name="intensity">Int16. The value of applying a contrast to an image. The value is from -100 thru 100.</param>
		public void Contrast(Int16 intensity)
		{
			SafetyChecks();

			if (intensity < -100 || intensity > 100)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is -100 to 100", intensity); 
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if((_error = WorkerImports.IX_Contrast(_image._imagePointer, ProcessorId, intensity)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);	

			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Applies a linear change to the image. 
        /// The gamma values from 1.0-2.2 will lighten the image, 
        /// and values .98-.10 will make the image appear darker. 
        /// This method does not modify the actual value of the pixel, 
        /// but sets the intensity level of the output device for that pixel.
        /// </summary>
        /// <param name="gamma">Single. The value is from 0.1 thru 10.0</param>
		public void Gamma(float gamma)
		{
			SafetyChecks();

			// A float is compared with double literals, so the bounds are 0.1 and 10.0 in double
			// precision. Example: 0.1f widens to 0.100000001..., which passes.
			if (gamma < 0.1 || gamma > 10.0)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid gamma: {0}, range is 0.1 to 10.0", gamma);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Gamma(_image._imagePointer, ProcessorId, gamma)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);		
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Converts the input image to 1-bit, 4-bit, 8-bit grayscale, or 24-bit, 
        /// with the specified palette type (black and white, grayscale, color optimized, or logical) 
        /// and the specified dither type (FloydSteinberg, ForegroundUnweighted, Ordered).
        /// </summary>
        /// <param name="bitsPerPixel">The color depth level you want. First tiff page, first construction. Range is 1, 4, 8, or 24.</param>
        /// <param name="paletteType">The Enum type you want to use.</param>
        /// <param name="ditherType">The Enum type you want to use.</param>
		public void ColorDepth(Int32 bitsPerPixel, PaletteType paletteType, DitherType ditherType)
		{
			SafetyChecks();

			// Only 1, 4, 8 and 24 bits per pixel are accepted; every other value is reported.
			switch (bitsPerPixel)
			{
				case 1:
				case 4:
				case 8:
				case 24:
					break;
				default:
					errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Bits: {0}, bits must be 1, 4, 8, or 24", bitsPerPixel);
					ArgumentException e = new ArgumentException(errmsg);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
					break;
			}

			if ((_error = WorkerImports.IX_ColorDepth(_image._imagePointer, ProcessorId, bitsPerPixel, paletteType, ditherType)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);		

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// AdjustHSL changes the hue (the color, not the shade), 
		/// saturation (the vividness, not the shade) 
		/// and luminance (the shade or lightness, not color nor vividness). 
		/// on an image.
		/// </summary>
		/// <param name="adjustType">The Enum type you want to use.</param>
		/// <param name="hue">Int32. The value of applying a hue to an image.</param>
		/// <param name="saturation">Int32. The value of applying a saturation to an image.</param>
		/// <param name="luminance">Int32. The value of applying a luminance to an image.</param>
		public void AdjustHSL(AdjustType adjustType, Int32 hue, Int32 saturation, Int32 luminance)
		{
			SafetyChecks();
			Int32 maxValue;
			Int32 minValue;

			// AbsoluteAdjust limits each component to -100..100; any other adjust type allows
			// -360..360.
			if (adjustType == AdjustType.AbsoluteAdjust)
			{
				maxValue = 100;
				minValue = -100;
			}
			else
			{
				maxValue = 360;
				minValue = -360;
			}

			// Only the first out-of-range component is reported; the else-if chain skips checking
			// the rest.
			if (hue > maxValue || hue < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid hue: {0}, range is {1} to {2}", hue, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (saturation > maxValue || saturation < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid saturation: {0}, range is {1} to {2}", saturation, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (luminance > maxValue || luminance < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid luminance: {0}, range is {1} to {2}", luminance, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if((_error = WorkerImports.IX_AdjustHSL(_image._imagePointer, ProcessorId, adjustType, hue, saturation, luminance)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);

		}

		/// <summary>
		/// AdjustRGB calculates the proportional weight of the red, 
		/// green or blue compared to the other color. 
		/// This calculates and adjusts each pixel of the image.
		/// </summary>
		/// <param name="adjustType">The Enum type you want to use.</param>
		/// <param name="red">Int32. The value of adjusting a red tint to an image.</param>
		/// <param name="green">Int32. The value of adjusting a green tint to an image.</param>
		/// <param name="blue">Int32. The value of adjusting a blue tint to an image.</param>
		public void AdjustRGB(AdjustType adjustType, Int32 red, Int32 green, Int32 blue)
		{
			SafetyChecks();
			Int32 maxValue = 100;
			Int32 minValue = 0;

			// AbsoluteAdjust allows -100..100; any other adjust type allows -255..255. The values
			// set at declaration are always overwritten here.
			if (adjustType == AdjustType.AbsoluteAdjust)
			{
				maxValue = 100;
				minValue = -100;
			}
			else
			{
				maxValue = 255;
				minValue = -255;
			}

			if (red > maxValue || red < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid red: {0}, range is {1} to {2}", red, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (green > maxValue || green < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid green: {0}, range is {1} to {2}", green, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (blue > maxValue || blue < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid blue: {0}, range is {1} to {2}", blue, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if((_error = WorkerImports.IX_AdjustRGB(_image._imagePointer, ProcessorId, adjustType, red, green, blue)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies the brightness factor to each pixel in the grayscale colormap of the DIB 
		/// and applies the contrast factor to each pixel individually.
		/// 
		/// Does not work on TWAIN Bitonal Images, only MemBitmap Bitonal images.
		/// </summary>
		/// <param name="brightness">Int32. Specifies the degree to brighten the colormap. The range of valid values is -255 to 255.</param>
		/// <param name="contrast">Int32. Specifies the degree to increase the contrast. The range of valid values is 0 to 255.</param>
		public void ApplyGrayscaleTransform(Int32 brightness, Int32 contrast)
		{
			SafetyChecks();
			// Brightness and contrast go to the library unchecked.
			if ((_error = WorkerImports.IX_ApplyGrayscaleStandard(_image._imagePointer, ProcessorId, brightness, contrast)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies the modality lookup table (LUT) to the dataset and then applies the value of interest lookup table (LUT).
		/// 
		/// Does not work on TWAIN Bitonal Images, only MemBitmap Bitonal images.
		/// </summary>
		/// <param name="medical">The medical information to transform the image with.</param>
		public void ApplyGrayscaleTransform(Medical medical)
		{
			SafetyChecks();
			// Each lookup table may be null; in that case its entry count is sent as 0 alongside
			// the null contents.
			object iLutContents = medical._modalityLookupTable._table;
			Int32 iLutContainedEntries = 0;
			object vlLutData = medical._valuesOfInterestLookupTable._table;
			Int32 vlLutContainedEntries = 0;

			if (medical._modalityLookupTable._table != null)
				iLutContainedEntries = medical._modalityLookupTable._table.Length;
			if (medical._valuesOfInterestLookupTable._table != null)
				vlLutContainedEntries = medical._valuesOfInterestLookupTable._table.Length;

			// The medical data and table headers are passed by ref, so the library can read and
			// write them in place.
			if ((_error = WorkerImports.IX_ApplyGrayscaleMedical(_image._imagePointer, ProcessorId, ref medical._data,
			ref medical._modalityLookupTable._data, ref iLutContents, iLutContainedEntries,
			ref medical._valuesOfInterestLookupTable._data, ref vlLutData, vlLutContainedEntries)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Counts the total number of pixels that match the given color in the current image. 
		/// The total is returned to the caller.
		/// </summary>
		/// <param name="color">Color. The color to find total number of pixels of in the image.</param>
		/// <returns>The total number of pixels that match the given color in the current image.</returns>
		public Int64 ColorCount(Color color)
		{
			SafetyChecks();
			UInt32 total = 0;
			// ColorTranslator.ToWin32 produces a COLORREF with red in the low byte.
			if ((_error = WorkerImports.IX_ColorCount(_image._imagePointer, ProcessorId, ColorTranslator.ToWin32(color),
			ref total)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  

			// The unsigned 32-bit count widens to Int64, so the result ranges from 0 to 4294967295
			// and is never negative.
			System.GC.KeepAlive(this);
			return total;
		}

		
		/// <summary>
		/// Counts and returns the total number of unique colors in the image.
		/// </summary>
		/// <returns>The total number of unique colors.</returns>
		public Int64 UniqueColors()
		{
			SafetyChecks();
			UInt32 total = 0;

			if ((_error = WorkerImports.IX_UniqueColors(_image._imagePointer, ProcessorId, ref total)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
				
			// Same widening as ColorCount: a 32-bit unsigned total returned as a non-negative
			// Int64.
			System.GC.KeepAlive(this);
			return total;
		}

		
		/// <summary>
		/// Searches through the image and replaces similar colors with the 
		/// replacement color you specified.
		/// </summary>
		/// <param name="fromColor">Color. is the value from the pixel bits that you assume are the same color.</param>
		/// <param name="toColor">Color. is the range of colors from the adjacent pixel.</param>
		/// <param name="replacementColor">Color. is the replaced color of the two ranges.</param>
		public void ReplaceColors(Color fromColor, Color toColor, Color replacementColor)
		{
			SafetyChecks();
			Int32 fromColorConverted = ColorTranslator.ToWin32(fromColor);
			Int32 toColorConverted = ColorTranslator.ToWin32(toColor);
			Int32 replacementColorConverted = ColorTranslator.ToWin32(replacementColor);
			if ((_error = WorkerImports.IX_ReplaceColors(_image._imagePointer, ProcessorId, fromColorConverted,
				toColorConverted, replacementColorConverted)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// returns three arrays: the number of red, the number of green, and the number of blue values 
		/// found in the image.
		/// </summary>
		/// <param name="redCounts">Array of Int32. The total red colors in the image.</param>
		/// <param name="greenCounts">Array of Int32. The total green colors in the image.</param>
		/// <param name="blueCounts">Array of Int32. The total blue colors in the image.</param>
		public void RGBColorCount(out Int32[] redCounts, out Int32[] greenCounts, out Int32[] blueCounts)
		{
			SafetyChecks();
			// One 256-entry histogram per channel, indexed by the channel value 0..255; the
			// library fills the arrays in place.
			redCounts = new Int32[256];
			greenCounts = new Int32[256];
			blueCounts = new Int32[256];
			if ((_error = WorkerImports.IX_RGBColorCount(_image._imagePointer, ProcessorId, redCounts, greenCounts,
				blueCounts)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			// The arrays are kept reachable until after the native call that writes into them.
			System.GC.KeepAlive(redCounts);
			System.GC.KeepAlive(greenCounts);
			System.GC.KeepAlive(blueCounts);
			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// Crops the border areas in the image that contain less than or equal to 
		/// PercentCrop percent in BlackPixelCount.
		/// </summary>
		/// <param name="percentCrop">The adjustment of cropping in percent form (5 = 5%) borders </param>
		/// <param name="border">The width and height of the border to maintain from the crop.</param>
		public void AutoCrop(float percentCrop, Point border)
		{
			// The upper bound is Int32.MaxValue, so only negative borders are rejected.
			const int MaxBorderValue = Int32.MaxValue;
			const int MinBorderValue = 0;

			SafetyChecks();
			// percentCrop is a fraction from 0.0 to 1.0, so 5 percent is passed as 0.05.
			if (percentCrop > 1.0 || percentCrop < 0.0)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid percentCrop: {0}, range is {1} to {2}", percentCrop, 0.0, 1.0);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (border.X > MaxBorderValue || border.X < MinBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid border.X: {0}, range is {1} to {2}", border.X, MinBorderValue, MaxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (border.Y > MaxBorderValue || border.Y < MinBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid border.Y: {0}, range is {1} to {2}", border.Y, MinBorderValue, MaxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_AutoCrop(_image._imagePointer, ProcessorId, percentCrop, border)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// When called, it will calculate the total number of black pixels contained 
        /// in each border area of the image. If this value is smaller than the given percent crop, 
        /// the border area is automatically cropped. 
        /// </summary>
        /// <param name="percentToCrop">Adjustment in percentage (5 = 5%) of border. 0.0-1.0F (0-100 percent) valid range.</param>
        /// <param name="cropType">The Enum type you want to use.</param>
		public void CropBorder(Single percentToCrop, CropType cropType)
        {
            SafetyChecks();
            // Same 0.0 to 1.0 fraction as AutoCrop.
            if (percentToCrop > 1.0F || percentToCrop < 0.0F)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid percentToCrop: {0}, range is {1} to {2}", percentToCrop, 0.0, 1.0);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if ((_error = WorkerImports.IX_CropBorder(_image._imagePointer, ProcessorId, percentToCrop, cropType)) !=
            Result.Ok)
                ErrorHandler.HandleError(this, _error);  
            System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Crops the image based on the cropRectangle that is inside the image frame. 
        /// If the cropRectangle is not inside the image frame, 
        /// an error will be returned to the caller.
        /// </summary>
        /// <param name="cropRectangle">Enum Rectangle.</param>
		public void Crop(Rectangle cropRectangle)
        {
			int maxBorderValue = Int32.MaxValue;
			int minBorderValueMinWidth = 1;
			int minBorderValueMinHeight = 1;
			int minBorderValue = 0;
            // Converted into the library's rectangle struct, whose fields hold x, y, width and
            // height.
            ProcessorRect cropRect;
            cropRect.x = cropRectangle.X;
            cropRect.y = cropRectangle.Y;
            cropRect.width = cropRectangle.Width;
            cropRect.height = cropRectangle.Height;


            SafetyChecks();
			// Width and height must each be at least 1; negative or zero sizes are reported.
			if (cropRect.width < minBorderValueMinWidth || cropRect.width > maxBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid cropRectangle.Width: {0}, valid range is from {1} to {2}", cropRectangle.Width, minBorderValueMinWidth, maxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (cropRect.height < minBorderValueMinHeight || cropRect.height > maxBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid cropRectangle.Height: {0}, valid range is from {1} to {2}", cropRectangle.Height, minBorderValueMinHeight, maxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if ((cropRect.x + cropRect.width) > maxBorderValue || cropRect.x < minBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid cropRectangle.X: {0} and/or cropRectangle.Width: {1} - valid range is from {2} to {3} for X to (X + Width)", cropRectangle.X, cropRectangle.Width, minBorderValue, maxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if ((cropRect.y + cropRect.height) > maxBorderValue || cropRect.y < minBorderValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid cropRectangle.Y: {0 } and/or cropRectangle.Height: {1} - valid range is from {2} to {3} for Y to (Y + Height)", cropRectangle.Y, cropRectangle.Height, minBorderValue, maxBorderValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Crop(_image._imagePointer, ProcessorId, cropRect)) != Result.Ok)
				ErrorHandler.HandleError(this, _error); 
			System.GC.KeepAlive(this);
		}

		
		/// <summary>
		/// flips the current displayed image top-down 
		/// </summary>
		public void Flip()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Flip(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// mirrors the current displayed image left to right.
		/// </summary>
		public void Mirror()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Mirror(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error); 
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Turns a black pixel to white, and a white pixel to black.
		/// </summary>
		public void Negate()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Negate(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error); 
			System.GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Rotates current displayed image. A positive number (i.e., 30 deg) will rotate the image counter-clockwise
		/// while a negative one (i.e., -30 deg) will rotate the image clockwise. The angle unit is degree with valid
		/// range is from -360 to 360 degree.
		/// </summary>
		/// <param name="rotationAngle">A double, The number to rotate the image by.</param>
		public void Rotate(Double rotationAngle)
		{
			// Angles from -360 to 360 degrees inclusive; out of range is reported as
			// ErrorBadAngle, not ErrorInvalidOption.
			const Double MaxAngleValue = 360.0;
			const Double MinAngleValue = -360.0;

			SafetyChecks();
			if (rotationAngle > MaxAngleValue || rotationAngle < MinAngleValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid rotationAngle: {0}, range is {1} to {2}", rotationAngle, MinAngleValue, MaxAngleValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorBadAngle, errmsg, e);
			}
			if((_error = WorkerImports.IX_Rotate(_image._imagePointer, ProcessorId, rotationAngle)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Resizes the image to new width and height dimensions.
		/// </summary>
		/// <param name="newSize">The new pixel dimensions of the image</param>
		/// <param name="resizeType">The resize algorithm to use.</param>
		public void Resize(Size newSize, ResizeType resizeType)
		{
			// The short overload converts without grayscale and without preserving black.
			Resize(newSize, resizeType, false, false);
		}


		/// <summary>
		/// Resizes the image to new width and height dimensions.
		/// </summary>
		/// <param name="newSize">The new pixel dimensions of the image</param>
		/// <param name="resizeType">The resize algorithm to use.</param>
		/// <param name="scaleResizeToGray">
		/// True to invoke the Gray Scale resize algorithm to convert
		/// the image to grayscale and then resize it.
		/// </param>
		/// <param name="scaleResizePreserveBlack">
		/// If <paramref name="scaleResizeToGray" /> is true and this
		/// parameter is true the image is converted to 8-bit grayscale
		/// and then resize retaining as many dark pixels as possible
		/// in the resized image.
		/// </param>
		public void Resize(Size newSize, ResizeType resizeType, bool scaleResizeToGray, bool scaleResizePreserveBlack)
		{
			const int MaxSizeValue = Int32.MaxValue;
			const int MinSizeValue = 0;

			SafetyChecks();
			// Zero is allowed for width and height here; only negative sizes are rejected.
			if (newSize.Width > MaxSizeValue || newSize.Width < MinSizeValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid newSize.Width: {0}, range is {1} to {2}", newSize.Width, MinSizeValue, MaxSizeValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (newSize.Height > MaxSizeValue || newSize.Height < MinSizeValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid newSize.Height: {0}, range is {1} to {2}", newSize.Height, MinSizeValue, MaxSizeValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Resize(_image._imagePointer, ProcessorId, newSize, resizeType, scaleResizeToGray, scaleResizePreserveBlack)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Combines the current selected image area with the original image to produce a 
		/// composite image using the percentage specified for mixing the two images.
		/// </summary>
		/// <param name="blendPercent">The percent you want to apply.</param>
		public void Blend(Int32 blendPercent)
		{
			int maxValue = 100;
			int minValue = 0;

			SafetyChecks();
			if (blendPercent > maxValue || blendPercent < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid blendPercent: {0}, range is {1} to {2}", blendPercent, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Blend(_image._imagePointer, ProcessorId, blendPercent)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// buttonize applies a raised or recessed bevel at the image borders, making the image look like a button.
		/// </summary>
		/// <param name="style">enum</param>
		/// <param name="bevelWidth">Int32.</param>
		/// <param name="bevelIntensity">Int32.</param>
		public void Buttonize(ButtonStyle style, Int32 bevelWidth, Int32 bevelIntensity)
		{
			// Only bevelIntensity is range-checked, 1 to 100; bevelWidth goes to the library
			// unchecked.
			int maxValue = 100;
			int minValue = 1;

			SafetyChecks();
			if (bevelIntensity > maxValue || bevelIntensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid bevelIntensity: {0}, range is {1} to {2}", bevelIntensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if((_error = WorkerImports.IX_Buttonize(_image._imagePointer, ProcessorId, style, bevelWidth, bevelIntensity)) != 
				Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Blurs a 24-Bit's image's colors depending on its neighboring pixels.
		/// </summary>
		public void Blur()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Blur(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Causes the current image to look faded.
		/// </summary>
		public void Diffuse()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Diffuse(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Expands the size of black areas and shrinks white areas.
		/// </summary>
		public void Dilate()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Dilate(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes black and/or white noisy edges from the image.
		/// </summary>
		public void Despeckle()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Despeckle(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Deskews the image. It can deskew normally (less than 2 seconds), fine (about a minute), 
		/// or in extension mode (10 Minutes) at 45 degree angles.
		/// </summary>
		/// <param name="deskewType">Enum: Normal, Fine, 45Degrees, Disabled</param>
		public void Deskew(DeskewType deskewType)
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_Deskew(_image._imagePointer, ProcessorId, deskewType)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Deskews the image using the default (normal) method.
        /// It can deskew normally (less than 2 seconds), fine (about a minute), 
        /// or in extension mode (10 Minutes) at 45 degree angles.
        /// </summary>
        public void Deskew()
        {
            SafetyChecks();
            // Same as Deskew(DeskewType.Normal).
            if ((_error = WorkerImports.IX_Deskew(_image._imagePointer, ProcessorId, DeskewType.Normal)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// Causes the image to appear embossed by converting black pixels to gray and white pixels to a shade of 
		/// darker gray.
		/// </summary>
		public void Emboss()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Emboss(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Evens out the picture based on the frequency of color of pixel occurrence, 
		/// adjusting the intensity of color. the Image looks more realistic and brighter.
		/// </summary>
		public void Equalize()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Equalize(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Shrinks black items, expands white items.
		/// </summary>
		public void Erode()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Erode(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Merges one image onto another.
		/// 
		/// Ensure: The pixel depth of background and overlaying images agree. The pixel dimensions of the 
		/// overlaying image and the merged region (if MergeSize = UseMergeArea) are the same.
		/// 
		/// Merging two 1-bit images does not support the following enumerated types: Intensity, Highlight, and Shadow
		/// </summary>
		/// <param name="sourceImage">Merges an Image over the destination image. Handle to a valid DIB.</param>
		/// <param name="mergeSize">The Enum size of the image.</param>
		/// <param name="mergeStyle">The Enum style of the type of merge.</param>
		/// <param name="transparent">Whether the image is transparent or not.</param>
		/// <param name="transparentColor">the color to make the merged image suitable for.</param>
		/// <param name="mergePercentHigh">the high end of the percentage scale to transform the image by.</param>
		/// <param name="mergePercentLow">the low end of the percentage scale to transform the image to.</param>
		public void Merge(ref ImageX sourceImage, MergeSize mergeSize, MergeStyle mergeStyle, Boolean transparent, Color transparentColor, Int32 mergePercentHigh, Int32 mergePercentLow)
		{
			int maxValue = 100;
			int minValue = 0;

			SafetyChecks();
			// Both merge percentages must be 0..100, checked independently; no order between high
			// and low is enforced.
			if (mergePercentHigh < minValue || mergePercentHigh > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid mergePercentHigh: {0}, range is {1} to {2}", mergePercentHigh, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (mergePercentLow < minValue || mergePercentLow > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid mergePercentLow: {0}, range is {1} to {2}", mergePercentLow, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			// The transparent color goes as an OLE color, unlike the ToWin32 conversions used
			// elsewhere.
			if ((_error = WorkerImports.IX_Merge(_image._imagePointer, sourceImage._imagePointer, ProcessorId, mergeSize, mergeStyle, transparent, 
				ColorTranslator.ToOle(transparentColor), mergePercentHigh, mergePercentLow)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Blurs the image based on movement of the image in horizontal (x) or (y) vertical direction.
		/// </summary>
		/// <param name="intensity">Int32. The higher the intensity the more blurring occurs.</param>
		/// <param name="velocityX">int. The velocityX can be negative this will move the image left over the screen.</param>
		/// <param name="velocityY">int. The velocity can be negative this will move the image up over the screen.</param>
		public void MotionBlur(Int32 intensity, int velocityX, int velocityY)
		{
			// Intensity must be 1..25; the same variables are then reused for the velocity bounds
			// -10..10.
			int maxValue = 25;
			int minValue = 1;
			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 10;
			minValue = -10;
			if (velocityX > maxValue || velocityX < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid velocityX: {0}, range is {1} to {2}", velocityX, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (velocityY > maxValue || velocityY < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid velocityY: {0}, range is {1} to {2}", velocityY, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_MotionBlur(_image._imagePointer, ProcessorId, intensity, velocityX,
				velocityY)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Reduces a noised image by determining the median RGB value within the seven neighborhood pixels of the current pixel.
		/// </summary>
		public void Median()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Median(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates an image using a mosaic pattern by using the average of square blocks within the image.
		/// </summary>
		/// <param name="blockSize">The dimension-size of the square to subdivide the image into.</param>
		public void Mosaic(Int32 blockSize)
		{
			// Block sizes from 1 to 63 pixels.
			int maxValue = 63;
			int minValue = 1;

			SafetyChecks();
			if (blockSize > maxValue || blockSize < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid blockSize: {0}, range is {1} to {2}", blockSize, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Mosaic(_image._imagePointer, ProcessorId, blockSize)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds noise to the image.
		/// </summary>
		/// <param name="frequency">Int32. the frequency of black or white pixels being applied to the destination image (range: 1-20).</param>
		/// <param name="intensity">Int32. The deviation of the black or white pixels being applied to the destination image (range: 1-255).</param>
		public void Noise(Int32 frequency, Int32 intensity)
		{
			// Intensity is checked first against 1..255, then frequency against 1..20, reusing the
			// same bound variables.
			int maxValue = 255;
			int minValue = 1;

			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 20;
			minValue = 1;
			if (frequency > maxValue || frequency < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid frequency: {0}, range is {1} to {2}", frequency, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);				
			}

			if ((_error = WorkerImports.IX_Noise(_image._imagePointer, ProcessorId, frequency, intensity)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);

		}

		/// <summary>
		/// Adds an outline effect to the image.
		/// </summary>
		public void Outline()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Outline(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Parabolic transforms the image based by taking the function variable, and using an imaginary hyperbolid in the image
		/// </summary>
		/// <param name="type">Enum, has two directions, Concave or Convex.</param>
		public void Parabolic(ParabolicType type)
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_Parabolic(_image._imagePointer, ProcessorId, type)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);

		}

		/// <summary>
		/// Adds a three-dimensional perspective to the image.
		/// </summary>
		/// <param name="perspectiveType">The Enum you want to use for a perspective.</param>
		/// <param name="percent">Int32, the percentage applied to the algorithm 0-100</param>
		public void Perspective(PerspectiveType perspectiveType, Int32 percent)
		{
			int maxValue = 100;
			int minValue = 0;
			SafetyChecks();
			if (percent > maxValue || percent < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid percent: {0}, range is {1} to {2}", percent, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Perspective(_image._imagePointer, ProcessorId, perspectiveType, percent)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Pinches an image at its midpoint. The size of the image remains the same.
		/// </summary>
		/// <param name="intensity">Int32. The higher the intensity, the more pinching will occur to the image.</param>
		public void Pinch(Int32 intensity)
		{
			int maxValue = 100;
			int minValue = -100;
			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Pinch(_image._imagePointer, ProcessorId, intensity)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Reduces the number of grayscale levels of the image to the value specified.
		/// </summary>
		/// <param name="numberOfLevels">Int32. Specify a number between 2 and 255</param>
		public void Posterize(Int32 numberOfLevels)
		{
			// At least 2 levels, at most 255.
			int maxValue = 255;
			int minValue = 2;
			SafetyChecks();
			if (numberOfLevels > maxValue || numberOfLevels < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid numberOfLevels: {0}, range is {1} to {2}", numberOfLevels, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Posterize(_image._imagePointer, ProcessorId, numberOfLevels)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Warps (stretch or compress) the image from an old coordinate space to a new coordinate space which can be transformed by using the method
		/// being passed which is not bounded - the application computes the new coordinates by using the method RotateBilinear to create
		/// the polynomial warp effect.
		/// </summary>
		/// <param name="boundingPoint1">A structure at the current point (x,y) of the beginning of the wrapping algorithm.</param>
		/// <param name="boundingPoint2">A structure at the ending point (x,y) of the beginning of the wrapping algorithm. 
		/// Must not equal start.</param>
		/// <param name="boundingPoint3">A structure at the middle of the image for a new point of the wrapping algorithm.</param>
		/// <param name="boundingPoint4">A structure at the newly warped point of the wrapping algorithm.</param>
		public void PolynomialWarp(Point boundingPoint1, Point boundingPoint2, Point boundingPoint3, Point boundingPoint4)
		{
			// Every coordinate must be non-negative; the upper bound is Int32.MaxValue, so only
			// negatives are rejected. Only the first failing coordinate is reported.
			int maxBoundingPointDotXDotYValue = Int32.MaxValue;
			int minBoundingPointDotXDotYValue = 0;
			SafetyChecks();
			if (boundingPoint1.X > maxBoundingPointDotXDotYValue || boundingPoint1.X < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint1.X: {0}, range is {1} to {2}", boundingPoint1.X, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			} 
			else if (boundingPoint1.Y > maxBoundingPointDotXDotYValue || boundingPoint1.Y < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint1.Y: {0}, range is {1} to {2}", boundingPoint1.Y, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint2.X > maxBoundingPointDotXDotYValue || boundingPoint2.X < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint2.X: {0}, range is {1} to {2}", boundingPoint2.X, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint2.Y > maxBoundingPointDotXDotYValue || boundingPoint2.Y < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint2.Y: {0}, range is {1} to {2}", boundingPoint2.Y, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint2.X > maxBoundingPointDotXDotYValue || boundingPoint2.X < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint2.X: {0}, range is {1} to {2}", boundingPoint2.X, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint2.Y > maxBoundingPointDotXDotYValue || boundingPoint2.Y < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint2.Y: {0}, range is {1} to {2}", boundingPoint2.Y, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint3.X > maxBoundingPointDotXDotYValue || boundingPoint3.X < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint3.X: {0}, range is {1} to {2}", boundingPoint3.X, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint3.Y > maxBoundingPointDotXDotYValue || boundingPoint3.Y < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint3.Y: {0}, range is {1} to {2}", boundingPoint3.Y, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint4.X > maxBoundingPointDotXDotYValue || boundingPoint4.X < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint4.X: {0}, range is {1} to {2}", boundingPoint4.X, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (boundingPoint4.Y > maxBoundingPointDotXDotYValue || boundingPoint4.Y < minBoundingPointDotXDotYValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid boundingPoint4.Y: {0}, range is {1} to {2}", boundingPoint4.Y, minBoundingPointDotXDotYValue, maxBoundingPointDotXDotYValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_PolynomialWarp(_image._imagePointer, ProcessorId, boundingPoint1,
				boundingPoint2, boundingPoint3, boundingPoint4)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);

		}


		/// <summary>
		/// Removes dust spots in the image by using a threshold and clean up algorithms.
		/// </summary>
		/// <param name="defectThreshold">Int32. The Threshold of the clean up in the image</param>
		/// <param name="defectFilterAdjustment">Int32. The filter adjustment of the defect</param>
		/// <param name="defectSmoothingAdjustment">Int32. The smoothing adjustment of the defect</param>
		/// <param name="defectType">The Enum Type of the defect</param>
		public void RemoveDust(int defectThreshold, int defectFilterAdjustment, int defectSmoothingAdjustment, DefectType defectType)
		{
			// The bound variables are reused for each parameter: threshold -255..255, filter
			// adjustment -6..2, smoothing -5..100.
			int maxValue = 255;
			int minValue = -255;

			SafetyChecks();
			if (defectThreshold > maxValue || defectThreshold < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid defectThreshold: {0}, range is {1} to {2}", defectThreshold, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 2;
			minValue = -6;
			if (defectFilterAdjustment > maxValue || defectFilterAdjustment < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid defectFilterAdjustment: {0}, range is {1} to {2}", defectFilterAdjustment, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 100;
			minValue = -5;
			if (defectSmoothingAdjustment > maxValue || defectSmoothingAdjustment < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid defectSmoothingAdjustment: {0}, range is {1} to {2}", defectSmoothingAdjustment, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_RemoveDust(_image._imagePointer, ProcessorId, defectThreshold,
				defectFilterAdjustment, defectSmoothingAdjustment, defectType)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes scratched spots in a whole image. There is no undo on this function.
		/// </summary>
		/// <param name="scratchStartingPoint">Point (x,y)</param>
		/// <param name="scratchEndingPoint">Point (x,y)</param>
		/// <param name="scratchLineWidth">The width of line (10-pixels, 5 = 5-pixels, etc.</param>
		/// <param name="scratchThreshold">Int32 The threshold of the cleanup.</param>
		/// <param name="scratchFilterAdjustment">The filter adjustment of the scratches being removed.</param>
		/// <param name="scratchSmoothingAdjustment">The smoothing adjustment of the resulting image.</param>
		/// <param name="scratchType">Enum Type, which side of the rubber band to erase the scratches from.</param>
		public void RemoveScratches(Point scratchStartingPoint, Point scratchEndingPoint, int scratchLineWidth, int scratchThreshold, int scratchFilterAdjustment, int scratchSmoothingAdjustment, DefectType scratchType)
		{
			// Point coordinates must be non-negative. The start and end points must differ,
			// because the scratch is the line between them.
			int maxValue = Int32.MaxValue;
			int minValue = 0;

			SafetyChecks();
			if (scratchStartingPoint.X > maxValue || scratchStartingPoint.X < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchStartingPoint.X: {0}, range is {1} to {2}", scratchStartingPoint.X, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (scratchStartingPoint.Y > maxValue || scratchStartingPoint.Y < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchStartingPoint.Y: {0}, range is {1} to {2}", scratchStartingPoint.Y, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (scratchEndingPoint.X > maxValue || scratchEndingPoint.X < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchEndingPoint.X: {0}, range is {1} to {2}", scratchEndingPoint.X, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (scratchEndingPoint.Y > maxValue || scratchEndingPoint.Y < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchEndingPoint.Y: {0}, range is {1} to {2}", scratchEndingPoint.Y, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (scratchStartingPoint == scratchEndingPoint)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Scratch starting and ending points can't be the same.");
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			// maxValue is still Int32.MaxValue here, so line width is 1 up to Int32.MaxValue.
			minValue = 1;
			if (scratchLineWidth > maxValue || scratchLineWidth < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchLineWidth: {0}, range is {1} to {2}", scratchLineWidth, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			// Threshold, filter and smoothing use the same ranges as RemoveDust.
			maxValue = 255;
			minValue = -255;
			if (scratchThreshold > maxValue || scratchThreshold < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchThreshold: {0}, range is {1} to {2}", scratchThreshold, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 2;
			minValue = -6;
			if (scratchFilterAdjustment > maxValue || scratchFilterAdjustment < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchFilterAdjustment: {0}, range is {1} to {2}", scratchFilterAdjustment, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 100;
			minValue = -5;
			if (scratchSmoothingAdjustment > maxValue || scratchSmoothingAdjustment < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid scratchSmoothingAdjustment: {0}, range is {1} to {2}", scratchSmoothingAdjustment, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			// dpp defect 42975
			if ((_error = WorkerImports.IX_RemoveScratches(_image._imagePointer,
				ProcessorId,
				scratchStartingPoint,
				scratchEndingPoint,
				scratchLineWidth,
				scratchThreshold, 
				scratchFilterAdjustment, 
				scratchSmoothingAdjustment,
				scratchType)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Looks for and repairs red eye in pictures based on precision level, redeye shade and redeye glare for higher 
        /// precision levels, but lower speed. This can be configured in the Imagxpress properties editor panel.
        /// </summary>
        /// <param name="precision">Enum RedeyePrecision Level, High performance is not as slow as high precision.</param>
        /// <param name="eyeShade">Enum RedeyeShade Type, amount of shade the redeye(s) have.</param>
        /// <param name="eyeGlare">Enum RedeyeShade Type, amount of glare the redeye(s) have.</param>
        public void RemoveRedeye(RedeyePrecision precision, RedeyeShade eyeShade, RedeyeGlare eyeGlare)
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_RemoveRedeye(_image._imagePointer, ProcessorId, precision,
                eyeShade, eyeGlare)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Looks for and repairs red eye in pictures based on the shade and glare strength. 
		/// If <paramref name="bUseRedeyeRectangles" /> is true it will apply the auto redeye removal in only the rectangle(s) you defined.
		/// </summary>
		/// <param name="eyeShade">Enum RedeyeShade Type, amount of shade the red eye(s) have.</param>
		/// <param name="eyeGlare">Enum RedeyeGlare Type, amount of glare the red eye(s) have.</param>
		/// <param name="bUseRedeyeRectangles">True to use the current set of red eye rectangle(s) defined in ImagXpress.</param>
		public void AutoRemoveRedeye(RedeyeShade eyeShade, RedeyeGlare eyeGlare, bool bUseRedeyeRectangles)
		{
			SafetyChecks();

			int count;
			int i;
			int index;
			int xPos;
			int yPos;
			int width;
			int height;
			int confidence;
			RedeyeRectangle rrect;

			// When rectangles are used, the collection must exist and hold at least one entry;
			// each one is registered with the library before the removal runs.
			if (bUseRedeyeRectangles)
			{
				// Pass each of the user's red eye rectangles to the library.
				if (_redeyes != null)
				{
					count = _redeyes.Count;
					if (count == 0)
						ErrorHandler.HandleError(this, Result.ErrorInvalidOption);
					for (i = 0; i < count; i++)
					{
						rrect = _redeyes[i];
						xPos = rrect.Xposition;
						yPos = rrect.Yposition;
						width = rrect.Width;
						height = rrect.Height;
						confidence = rrect.Confidence;
						// The library returns an index for each added rectangle; it is not kept.
						if ((_error = WorkerImports.IX_AddRedeyeRectangle(_image._imagePointer, ProcessorId,
							out index, xPos, yPos, width, height, confidence)) != Result.Ok)
						{
							ErrorHandler.HandleError(this, _error);
						}
					}
				}
				else
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption);

			}
			if ((_error = WorkerImports.IX_AutoRemoveRedeye(_image._imagePointer, ProcessorId,
				eyeShade,
				eyeGlare, bUseRedeyeRectangles)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);

			// In fully automatic mode, the collection is rebuilt from what the library found:
			// existing entries are cleared, or a collection is created, and then refilled.
			if (!bUseRedeyeRectangles)
			{
				if (_redeyes != null)
				{
					// Entries are removed one by one from the front so the same collection
					// instance stays in place for existing holders.
					while (_redeyes.Count > 0)
						_redeyes.RemoveRectangle(0);
				}
				else
					_redeyes = new RedeyeCollection();

				if ((_error = WorkerImports.IX_GetRedeyeTotalCount(_image._imagePointer, ProcessorId, out count))  != Result.Ok)
					ErrorHandler.HandleError(this, _error);

				for (i = 0; i < count; i++)
				{
					rrect = new RedeyeRectangle();

					if ((_error = WorkerImports.IX_GetRedeyeRectangle(_image._imagePointer, ProcessorId,
						i, 
					out xPos, out yPos, out width, out height, out confidence)) != Result.Ok)
					{
						ErrorHandler.HandleError(this, _error);
					}
					rrect.Xposition = xPos;
					rrect.Yposition = yPos;
					rrect.Width = width;
					rrect.Height = height;
					rrect.Confidence = confidence;
					_redeyes.Add(rrect);
				}

				// Delete our internal data structures
				if ((_error = WorkerImports.IX_DeleteAllRedeyeRectangles(_image._imagePointer,
					this.ProcessorId)) != Result.Ok)
					ErrorHandler.HandleError(this, _error);
				System.GC.KeepAlive(this);
			}


		}

		/// <summary>
		/// Gets / sets a RedeyeCollection object which represents all Redeye rectangles.
		/// </summary>
		
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RedeyeCollection Redeyes
		{
			get { return _redeyes; }
			// Replaces the collection without disposing the previous one; Dispose only disposes
			// the instance held at that time.
			set { _redeyes = value; }
		}

        /// <summary>
        /// Causes a shift in the pixels for the RippleDirection specified.
        /// </summary>
        /// <param name="frequency">Int32. The frequency you set for the ripple algorithm. 1-100</param>
        /// <param name="intensity">Int32. The intensity you set for the ripple algorithm. -100 - 100</param>
        /// <param name="direction">The Enum direction of ripple of the image</param>
		public void Ripple(Int32 frequency, Int32 intensity, RippleDirection direction)
		{
			int maxValue = 100;
			int minValue = 1;
			SafetyChecks();
			if (frequency > maxValue || frequency < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid frequency: {0}, range is {1} to {2}", frequency, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			maxValue = 100;
			minValue = -100;
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Ripple(_image._imagePointer, ProcessorId, frequency, intensity,
				direction)) != Result.Ok)
				ErrorHandler.HandleError(this, _error); 
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Causes portions of the image a sharpening effect that is defined by the Filter passed.
        /// The percentage value is passed to define the intensity of the sharpening in a defined direction.
        /// The higher the value, the greater the effect.
        /// </summary>
        /// <param name="intensity">Int32. Intensity of the sharpen filter. The value is from 1 thru 10.</param>
		public void Sharpen(Int32 intensity)
		{
            // The single-argument overload always uses SharpenFilter1.
            SharpenFilter filter = SharpenFilter.SharpenFilter1;

            // The upper bound is DefaultProgressPercentValue, which is 10, so the intensity range
            // is 1..10 and follows that constant if it changes.
            int maxValue = DefaultProgressPercentValue;
            int minValue = 1;

            SafetyChecks();
		 	if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Sharpen(_image._imagePointer, ProcessorId, intensity, filter)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}


        /// <summary>
        /// Causes portions of the image a sharpening effect that is defined by the Filter passed.
        /// The percentage value is passed to define the intensity of the sharpening in a defined direction.
        /// The higher the value, the greater the effect.
        /// </summary>
        /// <param name="intensity">Int32. intensity of the sharpen filter. The value is from 1 thru 10.</param>
        /// <param name="filter">
        /// Specifies the area of the image to sharpen using the (integer) value of the enum for
        /// SharpenFilter.
        /// </param>
        public void Sharpen(Int32 intensity, SharpenFilter filter)
        {
            int maxValue = DefaultProgressPercentValue;
            int minValue = 1;
            SafetyChecks();
            if (intensity > maxValue || intensity < minValue)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }

            if ((_error = WorkerImports.IX_Sharpen(_image._imagePointer, ProcessorId, intensity, filter)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// Causes portions of the image a softening effect that is defined by the Filter passed.
		/// The percentage value is passed to define the intensity of the softening in a defined direction.
		/// The higher the value, the greater the effect.
		/// </summary>
		/// <param name="intensity">Int32. intensity of soften filter. The value is from 1 thru 10.</param>
		public void Soften(Int32 intensity)
        {
            // The single-argument overload always uses SoftenFilter0.
            SoftenFilter filter = SoftenFilter.SoftenFilter0;

            // Upper bound 10 comes from DefaultProgressPercentValue, as in Sharpen.
            int maxValue = DefaultProgressPercentValue;
            int minValue = 1;
                        
            SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Soften(_image._imagePointer, ProcessorId, intensity, filter)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Causes portions of the image a softening effect that is defined by the Filter passed.
		/// The percentage value is passed to define the intensity of the softening in a defined direction.
		/// The higher the value, the greater the effect.
		/// </summary>
		/// <param name="intensity">Int32. intensity of soften filter. The value is from 1 thru 10.</param>
		/// <param name="filter">
		/// Specifies the area of the image to soften using the value of the
		/// enum for SoftenFilter.
		/// </param>
		public void Soften(Int32 intensity, SoftenFilter filter)
		{
			int maxValue = DefaultProgressPercentValue;
			int minValue = 1;

			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Soften(_image._imagePointer, ProcessorId, intensity, filter)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Solarizes the image based on an over-exposed image to a certain point and then it is negated: what is dark 
		/// becomes light, then overexposed.
		/// </summary>
		/// <param name="threshold">Int32. The valid value is 0 thru 255</param>
		public void Solarize(Int32 threshold)
		{
			int maxValue = 255;
			int minValue = 0;
			SafetyChecks();
			if (threshold > maxValue || threshold < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid threshold: {0}, range is {1} to {2}", threshold, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Solarize(_image._imagePointer, ProcessorId, threshold)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Produce a effect in an image by moving pixels around the axis by the specified angle
		/// </summary>
		/// <param name="degrees">Double, Degrees to swirl the image by.</param>
		public void Swirl(Double degrees)
		{
			// Swirl accepts 0..360 degrees only, unlike Rotate, which also accepts negative
			// angles.
			Double maxValue = 360.0;
			Double minValue = 0.0;
			SafetyChecks();
			if (degrees > maxValue || degrees < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid degrees: {0}, range is {1} to {2}", degrees, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Swirl(_image._imagePointer, ProcessorId, degrees)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);  
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Creates a pattern on a image by repeating copies of the current image horizontally and vertically on the destination.
        /// </summary>
        /// <param name="tileSize">Enum Size you want to use for the image.</param>
		public void Tile(Size tileSize)
		{
			const int MaxSizeValue = Int32.MaxValue;
			// Tiles must be at least 1x1.
			const int MinSizeValue = 1;
			SafetyChecks();
			if (tileSize.Width > MaxSizeValue || tileSize.Width < MinSizeValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid tileSize.Width: {0}, range is {1} to {2}", tileSize.Width, MinSizeValue, MaxSizeValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			else if (tileSize.Height > MaxSizeValue || tileSize.Height < MinSizeValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid  tileSize.Height: {0}, range is {1} to {2}", tileSize.Height, MinSizeValue, MaxSizeValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Tile(_image._imagePointer, ProcessorId, tileSize)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);						
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Rearranges a subsection(i.e. 2x2) of an image into a twist pattern
        /// </summary>
        /// <param name="blockSize">Int32. The dimension-size of the square to subdivide the image into. (i.e. 2x2 = 2)</param>
        /// <param name="rotation">Enum, Clockwise or Counter Clockwise</param>
		public void Twist(Int32 blockSize, TwistRotation rotation)
		{
			int maxValue = 63;
			// Twist needs blocks of at least 2, unlike Mosaic, which allows 1.
			int minValue = 2;
			SafetyChecks();
			if (blockSize > maxValue || blockSize < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid blockSize: {0}, range is {1} to {2}", blockSize, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Twist(_image._imagePointer, ProcessorId, blockSize, rotation)) != Result.Ok)
				ErrorHandler.HandleError(this, _error); 
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Sharpens the image based on an unsharp mask filter where the intensity may be in the range from 
        /// 1 to 10 percent. This currently defaults to 1.
        /// </summary>
        /// <param name="intensity">Int32. Intensity of the Unsharpen filter. The value is from 1 thru 10.</param>
		public void Unsharpen(Int32 intensity)
		{
            // The single-argument overload always uses UnsharpenFilter1; the range is 1..10, as in
            // Sharpen.
            UnsharpenFilter filter = UnsharpenFilter.UnsharpenFilter1;

			int maxValue = DefaultProgressPercentValue;
			int minValue = 1;
			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Unsharpen(_image._imagePointer, ProcessorId, intensity, filter)) !=
				Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Sharpens the image based on an unsharp mask filter where the intensity may be in the range from 
		/// 1 to 10 percent. This currently defaults to 1.
		/// </summary>
		/// <param name="intensity">Int32. Intensity of the Unsharpen filter. The value is from 1 thru 10.</param>
		/// <param name="filter">
		/// Specifies the area of the image to sharpen using the value of the enum for
		/// UnsharpenFilter.
		/// </param>
		public void Unsharpen(Int32 intensity, UnsharpenFilter filter)
		{
			int maxValue = DefaultProgressPercentValue;
			int minValue = 1;
			SafetyChecks();
			if (intensity > maxValue || intensity < minValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid intensity: {0}, range is {1} to {2}", intensity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_Unsharpen(_image._imagePointer, ProcessorId, intensity, filter)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Region is an area selected by special rules to use, including rectangle with rubber banding along the borders.
        /// </summary>
        /// <param name="region">A graphics Path object representing the region.</param>
		public void SetRegion(System.Drawing.Drawing2D.GraphicsPath region)
        {
            SafetyChecks();
        
            if (region != null)
            {
                // Copies the caller's path, so later changes to the argument do not affect the
                // stored region and this object owns _region. The path it replaces is disposed
                // after the copy, since region may be that path when InitialUpdateProperties
                // replays it.
                GraphicsPath replaced = _region;
                _region = new GraphicsPath(region.PathPoints, region.PathTypes);
                if (replaced != null)
                    replaced.Dispose();
                // Closing and flattening turns curves into line segments, so the library receives
                // only vertices.
                _region.CloseFigure();
                _region.Flatten();

                PointF[] points = _region.PathPoints;
                foreach (PointF pathPoint in points)
                {
                    // Coordinates are truncated toward zero. Example: 12.9 becomes 12, and -0.5
                    // becomes 0.
                    WorkerImports.IX_RgnAddPoint(ProcessorId, (int)pathPoint.X, (int)pathPoint.Y);
                }
                _bRgnEnabled = true;
                // The region is built only after every point has been added.
                WorkerImports.IX_RgnCreate(ProcessorId);
            }
            else
            {
                // A null argument clears the region both here and in the library.
                if (_region != null)
                    _region.Dispose();
                _region = region;
                _bRgnEnabled = false;
                WorkerImports.IX_RgnDelete(ProcessorId);
            }

            // Region and area interact in the library, so the area flag is read back after the
            // region changes.
            WorkerImports.IX_GetIPArea(ProcessorId, out _bAreaEnabled);

            // dpp defect 42975
            System.GC.KeepAlive(this);
        }




        /// <summary>
        /// Deletes the region.
        /// </summary>
		public void DeleteRegion()
        {
            // Deletes only on the native side; _region and _bRgnEnabled are left as they were.
            Result result;
            if ((result = WorkerImports.IX_RgnDelete(ProcessorId)) != Result.Ok)
                ErrorHandler.HandleError(this, result);
            System.GC.KeepAlive(this);
            
        }


        /// <summary>
        /// Sets the area.
        /// </summary>
        /// <param name="boundingArea">The bounding area for the rectangle region.</param>
		public void SetArea(System.Drawing.RectangleF boundingArea)
        {
            // Negative coordinates throw directly instead of going through ErrorHandler; zero is
            // allowed.
            if (boundingArea.X < 0 || boundingArea.Y < 0 || boundingArea.Width < 0 || boundingArea.Height < 0)
                throw new ArgumentException("Please specify a rectangle with positive coordinates.");

            // Float values are truncated to int. Example: 10.7 becomes 10.
            _area = new Rectangle(
                (int)boundingArea.X, 
                (int)boundingArea.Y, 
                (int)boundingArea.Width, 
                (int)boundingArea.Height);

            // A zero width or height turns the area off instead of setting an empty one.
            if(_area.Width!=0 && _area.Height !=0)
            {
                _bAreaEnabled = true;
                WorkerImports.IX_Area(ProcessorId , _bAreaEnabled, _area.X,_area.Y, _area.Width, _area.Height );
            }
            else
            {
                _bAreaEnabled = false ;
                WorkerImports.IX_SetIPArea(ProcessorId, _bAreaEnabled);
            }

            // The region flag is read back because setting the area can change it in the library.
            WorkerImports.IX_GetRgnEnabled(ProcessorId, out _bRgnEnabled);  
            // dpp defect 42975
            System.GC.KeepAlive(this);

        }

        /// <summary>
        /// Turns Region on or off.
        /// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(DefaultRgnEnabledValue)]
		[Description("Gets and sets whether the region is enabled.")]
		public bool EnableRegion
		{
			get { return _bRgnEnabled; }
			set
			{
				_bRgnEnabled = value;
				WorkerImports.IX_SetRgnEnabled(ProcessorId, value);
				// After the region flag changes, the area flag is refreshed from the library so
				// both fields match it.
				WorkerImports.IX_GetIPArea(ProcessorId, out _bAreaEnabled);
				System.GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// Turns Area on or off.
        /// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(DefaultAreaEnabledValue)]
		[Description("Gets and sets whether the area is enabled.")]
		public bool EnableArea
		{
			get { return _bAreaEnabled; }
			set
			{
				_bAreaEnabled = value;
				WorkerImports.IX_SetIPArea(ProcessorId, value);
				// Mirrors EnableRegion: the region flag is refreshed after the area flag changes.
				WorkerImports.IX_GetRgnEnabled(ProcessorId, out _bRgnEnabled); 
				System.GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// Sets the contrast method to be used in an image when the Contrast method is called..
        /// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(DefaultContrastMethodValue)]
		[Description("Gets and sets the contrast method to use.")]
		public ContrastMethod ContrastMethod 
		{
			get { return _contrastMethod; }
			set 
			{
				_contrastMethod = value;
				// When unattached the value is only stored and sent later by
				// InitialUpdateProperties.
				if (this.IsAttached)
					WorkerImports.IX_SetContrastMethod(ProcessorId, value);

                System.GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// The palette to use and apply with the ColorDepth method in the library.
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(IntPtr), "Zero")]
		[Description("Gets and sets the palette for use when the ColorDepth method is called.")]
		public IntPtr LogPalette
		{
			get { return _logPalette; }
			set 
			{
				_logPalette = value;
				// The handle is passed through as is; this class neither creates nor frees it.
				if (this.IsAttached)
					WorkerImports.IX_SetLogPaletteFile(ProcessorId, _logPalette);

                System.GC.KeepAlive(this);
			}
        }

		
		/// <summary>
		/// combines two types form factors needed to create a region and a graphics path object.
		/// </summary>
		/// <param name="boundingArea"></param>
		/// <param name="regionType"></param>
		public void SetRegion(System.Drawing.RectangleF boundingArea, RegionType regionType)
        {
            
			ProcessorRect rect;     
			rect.x = (int) boundingArea.X;
			rect.y = (int) boundingArea.Y;
			// The library's width and height fields receive the right and bottom edges here, not
			// the sizes. Example: X=10, Width=20 sends 30 in the width field.
			rect.width = (int) boundingArea.Right;
			rect.height = (int) boundingArea.Bottom;
			
			WorkerImports.IX_RgnCreateFromRect(ProcessorId, rect, regionType);
            // Both flags are re-read because creating a region can change either one in the
            // library.
            WorkerImports.IX_GetRgnEnabled(ProcessorId, out _bRgnEnabled);
            WorkerImports.IX_GetIPArea(ProcessorId, out _bAreaEnabled);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets whatever the current color should be in the void space of an image
        /// </summary>
		[Browsable(true),DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(typeof(System.Drawing.Color), "Black")]
		[Description("Gets and sets the background color.")]
		public System.Drawing.Color BackgroundColor 
		{
			get { return _bkgroundColor; }
			set 
			{
				_bkgroundColor = value;
				// Sent as a Win32 COLORREF; when unattached it is stored and replayed by
				// InitialUpdateProperties.
				if (this.IsAttached)
					WorkerImports.IX_SetBackGroundColor(ProcessorId, ColorTranslator.ToWin32(value));
                System.GC.KeepAlive(this);
			}
        }
      
        /// <summary>
        /// Maps the result of a convolution matrix to 32-bit RGB pixels of an image. This works with all types
        /// of RGB based images. Bitonal images that are 24-bit RGB will work, otherwise this will not work.
        /// </summary>
        /// <param name="nIPMatrixV">The convolution matrix that is used for the destination image.</param>
        /// <param name="nIPMatrixD">The divisor your applying to the image. Only has a range of -999 to 999, exclusive and 
        /// has to be greater than 0.
        /// </param>
        /// <param name="nIPMatrixI">Applies gamma correction and add a bias for grayscale results.</param>
		public void Matrix(Int16[] nIPMatrixV, Int16 nIPMatrixD, Int16 nIPMatrixI)
		{
			// The bounds are read before SafetyChecks, so the array is used before any other check
			// runs.
			int lowerArray = nIPMatrixV.GetLowerBound(0);
			int upperArray = nIPMatrixV.GetUpperBound(0);

			SafetyChecks();

			// Requires exactly nine elements indexed 0..8, the coefficients of a 3x3 kernel.
			if (lowerArray != 0 || upperArray != 8)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Array Bounds: {0} to {1}, range is 0 to 8", lowerArray, upperArray);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			// The divisor may be negative but never zero.
			if (nIPMatrixD < -999 || nIPMatrixD > 999 || nIPMatrixD == 0)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid nIPMatrixD parameter: {0}, range is -999 to 999, excluding 0.", nIPMatrixD);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (nIPMatrixI < 0 || nIPMatrixI > 10)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid nIPMatrixI parameter: {0}, range is from 0 to 10.", nIPMatrixI);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_Matrix(_image._imagePointer, ProcessorId, nIPMatrixV,
				nIPMatrixD, nIPMatrixI)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);

		}

		/// <summary>
		/// Unlike the methods around it, this throws ArgumentOutOfRangeException directly instead
		/// of going through ErrorHandler.
		/// </summary>
		internal void CheckParameter(string propertyName, int value, int minValue, int maxValue)
		{
			if (value < minValue || value > maxValue)
			{
				string message = string.Format(CultureInfo.CurrentUICulture, "Value should be greater than or equal to {0} and less than or equal to {1}", minValue, maxValue);
				throw new ArgumentOutOfRangeException(propertyName, message);
			}
		}

		/// <summary>
		/// Binarize converts a grayscale or color image to a binary 1-bit bi-tonal black and white image 
		/// using one of three modes: 
		/// 1. LowThreshold Mode - uses the LowThreshold value to classify the image as black or white. 
		/// Values below LowThreshold are classified as black (0), while all other values are classified as white (1).
		/// 
		/// 2. LowAndHighThreshold Mode - uses the LowThreshold and HighThreshold values to classify the image as 
		/// black or white. Values below LowThreshold or above HighThreshold are classified as black (0), 
		/// while all other values are classified as white (1).
		/// 
		/// 3. AdaptiveThreshold Mode - uses the LowThreshold value with a variable threshold to classify the 
		/// image as black or white. Values below LowThreshold and the variable threshold are classified as black (0), 
		/// while all other values are classified as white (1). The variable threshold is automatically adjusted based 
		/// on the average brightness of a localized grid of pixels in the image. 
		/// 
		/// Additional options specify image rotation angle, the grid pitch (or spacing), and the adaptive threshold 
		/// eccentricity value in AdaptiveThreshold Mode. A blur value or the local contrast enhancement (LCE) 
		/// factor can also be specified to correct for noise and improve image quality. 
		/// </summary>
		/// <param name="mode">The Enum type of the mode. See the library help file for more information.</param>
		/// <param name="lowThreshold">Lowest value for which all other pixels in the image are classified as white. The value is from 0 thru 255.</param>
		/// <param name="highThreshold">Value above which all other pixels in the image are classified as black. The value is from lowThreshold thru 255.</param>
		/// <param name="gridAngle">Angle of rotation in degrees counterclockwise from 0-360.  This rotates the image.</param>
		/// <param name="gridPitch">Specifies the grid pitch or distance, in pixels between points at which the brightness of the image is measured. 1-32.</param>
		/// <param name="eccentricity">A value used in adaptive threshold mode that modifies the difference between the threshold calculated by averaging the grid around a pixel and the intensity value of the given pixel. The value is from -256 thru 256.</param>
		/// <param name="lceFactor">Sets the local contrast enhancement factor. Note that LowThreshold is not used in LCE mode. The value is from 0 thru 255.</param>
		/// <param name="blur">Enum, blur value. The Enum of blur.</param>
		public void Binarize(BinarizeMode mode, Int32 lowThreshold, Int32 highThreshold, Int32 gridAngle, Int32 gridPitch, Int32 eccentricity, Int32 lceFactor, BinarizeBlur blur)
		{
			int maxValue = 255;
			int minValue = 0;

			SafetyChecks();
			// Mode and blur are stored before any check, and each numeric value is stored right
			// after its check, so the Binarize* getters show the last requested values even if a
			// check or the native call fails.
			_mode = mode;
			_blur = blur;

			if (lowThreshold < minValue || lowThreshold > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid lowThreshold: {0}, range is {1} to {2}", lowThreshold, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			_lowThreshold = lowThreshold;
			// The high threshold's lower bound is the low threshold, so lowThreshold <=
			// highThreshold <= 255. Example: low 100 requires high from 100 to 255.
			if (highThreshold < lowThreshold || highThreshold > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid highThreshold: {0}, range is {1} to {2}", highThreshold, lowThreshold, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);

			}
			_highThreshold = highThreshold;

			if (lceFactor < minValue || lceFactor > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid lceFactor: {0}, range is {1} to {2}", lceFactor, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			_lceFactor = lceFactor;

			// minValue is still 0 here, so gridAngle is 0..360.
			maxValue = 360;
			if (gridAngle < minValue || gridAngle > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid gridAngle: {0}, range is {1} to {2}", gridAngle, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			_gridAngle = gridAngle;

			maxValue = 32;
			minValue = 1;
			if (gridPitch < minValue || gridPitch > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid gridPitch: {0}, range is {1} to {2}", gridPitch, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);				
			}
			_gridPitch = gridPitch;

			maxValue = 256;
			minValue = -256;
			if (eccentricity < minValue || eccentricity > maxValue)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid eccentricity: {0}, range is {1} to {2}", eccentricity, minValue, maxValue);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);				
			}
			_eccentricity = eccentricity;


			if ((_error = WorkerImports.IX_Binarize(_image._imagePointer, ProcessorId, mode, lowThreshold,
				highThreshold, gridAngle, gridPitch, eccentricity, lceFactor, blur)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// AutoBinarize performs color transform via: Red, Green and Blue planes.
		/// </summary>
		public void AutoBinarize()
		{
			SafetyChecks();
			// The library writes the parameters it chose straight into the fields, so the
			// Binarize* getters then report the automatic settings.
			if ((_error = WorkerImports.IX_AutoBinarize(_image._imagePointer, ProcessorId, out _mode, out _lowThreshold,
out _highThreshold, out _gridAngle, out _gridPitch, out _eccentricity, out _lceFactor, out _blur)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// performs binarization on bi-tonal image. 
		/// Color image will have been converted to gray like the image will have been converted to gray scale.
		/// </summary>
		public void AutoBinarize2()
		{
			SafetyChecks();
			// Unlike AutoBinarize, this leaves the Binarize* fields unchanged.
			if ((_error = WorkerImports.IX_AutoBinarize2(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// gets the binarize mode
		/// </summary>
		/// <returns>The binarize mode.</returns>
		[Browsable(false), Description("Gets the binarize mode used in AutoBinarize or Binarize.")]
		public BinarizeMode BinarizeMode
		{
			get { return _mode; }
		}
		/// <summary>
		/// Gets the low threshold in binarization mode.
		/// </summary>
		[Browsable(false),Description("Gets the low threshold value set by the AutoBinarize or Binarize methods.")]
		public int BinarizeLowThreshold
		{
			get { return _lowThreshold; }
        }

		/// <summary>
		/// Gets the high threshold in binarization mode.
		/// </summary>
		[Browsable(false),Description("Gets the high threshold value set by the AutoBinarize or Binarize methods.")]
		public int BinarizeHighThreshold
		{
			get { return _highThreshold; }
        }

		/// <summary>
		/// gets the grid angle of binarization.
		/// </summary>
		[Browsable(false),Description("Gets the grid angle value set by the AutoBinarize or Binarize methods.")]
		public int BinarizeGridAngle
		{
			get { return _gridAngle; }
        }

		/// <summary>
		/// gets the grid pitch of the binarization mode.
		/// </summary>
		[Browsable(false), Description("Gets the grid pitch value set by the AutoBinarize or Binarize methods.")]
		public int BinarizeGridPitch
		{
			get { return _gridPitch; }
        }

		/// <summary>
		/// gets the eccentricity of the binarization mode.
		/// </summary>
		[Browsable(false),Description("Gets the eccentricity value set by the AutoBinarize or Binarize methods.")]
		public int BinarizeEccentricity
		{
			get { return _eccentricity; }
        }

		/// <summary>
		/// gets the LCE factor of the binarization method.
		/// </summary>
		[Browsable(false),Description("Gets the local contrast enhancement factor set by AutoBinarize or Binarize methods.")]
		public int BinarizeLceFactor
		{
			get { return _lceFactor; }
        }

		/// <summary>
		/// gets the blur property of binarizeblur
		/// </summary>
		[Browsable(false),Description("Gets the blur value set by the AutoBinarize or Binarize methods.")]
		public BinarizeBlur BinarizeBlur
		{
			get { return _blur; }
        }

		/// <summary>
		/// Creates a monochrome image by using a specific plane of the ImagXpress image. 
		/// For example, the Cyan plane of the ImagXpress image would have all the cyan values represented 
		/// in white. All other values would be represented in black.
		/// </summary>
		/// <param name="enumIPSeparationType">Specifies the color plane to create the monochrome image.</param>
		/// <param name="hPlane1">IntPtr. A Windows device-independent bitmap (DIB) that represents the plane specified by the enumIPSeparationType parameter.</param>
		/// <param name="hPlane2">IntPtr. A Windows DIB that represents the plane specified by the enumIPSeparationType parameter.</param>
		/// <param name="hPlane3">IntPtr. A Windows DIB that represents the plane specified by the enumIPSeparationType parameter.</param>
		/// <param name="hPlane4">IntPtr. A Windows DIB that represents the plane specified by the enumIPSeparationType parameter.</param>
		public void ColorSeparation(SeparationType enumIPSeparationType, out IntPtr hPlane1, out IntPtr hPlane2, out IntPtr hPlane3, out IntPtr hPlane4)
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_ColorSeparation(_image._imagePointer, ProcessorId, enumIPSeparationType,
				out hPlane1, out hPlane2, out hPlane3, out hPlane4)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// Creates a monochrome image by using a specific plane of the ImagXpress image. 
		/// For example, the Cyan plane of the ImagXpress image would have all the cyan values represented 
		/// in white. All other values would be represented in black.
		/// </summary>
		/// <param name="enumIPSeparationType"></param>
		/// <param name="bitmap1">Bitmap1 is a bitonal bitmap to use in the highlight plane of the ImagXpress image.</param>
		/// <param name="bitmap2">Bitmap2 is a bitonal bitmap to use in the shadow plane of the ImagXpress image.</param>
		/// <param name="bitmap3">Bitmap3 is a bitonal bitmap to use in the intensity plane of the ImagXpress image.</param>
		/// <param name="bitmap4">Bitmap4 is a bitonal bitmap to use in the overlay plane of the ImagXpress image.</param>
		public void ColorSeparation(SeparationType enumIPSeparationType, out Bitmap bitmap1, out Bitmap bitmap2, out Bitmap bitmap3, out Bitmap bitmap4)
		{
			IntPtr hPlane1;
			IntPtr hPlane2;
			IntPtr hPlane3;
			IntPtr hPlane4;
			// Three planes are always converted; the fourth only exists for Rgba and Cmyk.
			ColorSeparation(enumIPSeparationType, out hPlane1, out hPlane2, out hPlane3, out hPlane4);
			// FromHbitmap makes a managed copy, so each native handle is freed right after its
			// conversion.
			bitmap1 = System.Drawing.Image.FromHbitmap(hPlane1);
			WorkerImports.IX_DisposeGDIResource(hPlane1);
			bitmap2 = System.Drawing.Image.FromHbitmap(hPlane2);
			WorkerImports.IX_DisposeGDIResource(hPlane2);
			bitmap3 = System.Drawing.Image.FromHbitmap(hPlane3);
			WorkerImports.IX_DisposeGDIResource(hPlane3);
			if (enumIPSeparationType == SeparationType.Rgba || enumIPSeparationType == SeparationType.Cmyk)
			{
				bitmap4 = System.Drawing.Image.FromHbitmap(hPlane4);
				WorkerImports.IX_DisposeGDIResource(hPlane4);
			}
			else
				bitmap4 = null;
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Joins multiple planes together to form one ImagXpress monochrome image.
        /// </summary>
        /// <param name="nJoinType">Specifies the color plain to join to form one ImagXpress monochrome image.</param>
        /// <param name="hPlane1">Handle to a device-independent bitmap use that represents in the plane specified by the Separation Type.</param>
        /// <param name="hPlane2">Handle to a device-independent bitmap use that represents in the plane specified by the Separation Type.</param>
        /// <param name="hPlane3">Handle to a device-independent bitmap use that represents in the plane specified by the Separation Type.</param>
        /// <param name="hPlane4">Handle to a device-independent bitmap use that represents in the plane specified by the Separation Type.</param>
		unsafe public void ColorJoin(JoinType nJoinType, IntPtr hPlane1, IntPtr hPlane2, IntPtr hPlane3, IntPtr hPlane4)
		{
			SafetyChecks();
			// The first three handles must be non-zero; the fourth is only required for Cmyk and
			// Argb joins.
			if (hPlane1 == IntPtr.Zero)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid parameter hPlane1: {0}", hPlane1);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (hPlane2 == IntPtr.Zero)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid parameter hPlane2: {0}", hPlane2);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (hPlane3 == IntPtr.Zero)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid parameter hPlane3: {0}", hPlane3);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (hPlane4 == IntPtr.Zero)
			{
				if (nJoinType == JoinType.Cmyk || nJoinType == JoinType.Argb)
				{
					errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid parameter hPlane4: {0}", hPlane4);
					ArgumentException e = new ArgumentException(errmsg);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
				}
			}

			if((_error = WorkerImports.IX_ColorJoinHandle(_image._imagePointer, ProcessorId, nJoinType,
				hPlane1, hPlane2, hPlane3, hPlane4))
				!= Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);

		}


		/// <summary>
		/// Joins multiple planes together to form one ImagXpress monochrome image.
		/// </summary>
		/// <param name="nJoinType"></param>
		/// <param name="bitmap1">A Windows device-independent bitmap (DIB) that represents in the plane specified by 
		/// the Separation Type.</param>
		/// <param name="bitmap2">A Windows device-independent bitmap (DIB) that represents in the plane specified by 
		/// the Separation Type.</param>
		/// <param name="bitmap3">A Windows device-independent bitmap (DIB) that represents in the plane specified by 
		/// the Separation Type.</param>
		/// <param name="bitmap4">A Windows device-independent bitmap (DIB) that represents in the plane specified by 
		/// the Separation Type.</param>
		public void ColorJoin(JoinType nJoinType, Bitmap bitmap1, Bitmap bitmap2, Bitmap bitmap3,
			Bitmap bitmap4)
		{
			IntPtr pbuf1 = IntPtr.Zero;
			IntPtr pbuf2 = IntPtr.Zero;
			IntPtr pbuf3 = IntPtr.Zero;
			// The fourth pointer starts as zero and stays zero unless the join type needs a fourth
			// plane.
			IntPtr pbuf4 = IntPtr.Zero;

			// Verify PixelFormats
			SafetyChecks();
			// Every plane must be 8bpp indexed, with all planes the same size, since one stride
			// and one size are passed for all of them.
			if (bitmap1.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid bitmap1 PixelFormat: {0}, should be: {1}", bitmap1.PixelFormat, PixelFormat.Format8bppIndexed);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (bitmap2.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid bitmap2 PixelFormat: {0}, should be: {1}", bitmap2.PixelFormat, PixelFormat.Format8bppIndexed);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (bitmap3.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid bitmap3 PixelFormat: {0}, should be: {1}", bitmap3.PixelFormat, PixelFormat.Format8bppIndexed);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (bitmap1.Width != bitmap2.Width || bitmap2.Width != bitmap3.Width)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid,  Widths are not equal: {0}, {1}, {2}", bitmap1.Width, bitmap2.Width, bitmap3.Width);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (bitmap1.Height != bitmap2.Height || bitmap2.Height != bitmap3.Height)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid,  Heights are not equal: {0}, {1}, {2}", bitmap1.Height, bitmap2.Height, bitmap3.Height);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (nJoinType == JoinType.Argb || nJoinType == JoinType.Cmyk)
			{
				if (bitmap4.PixelFormat != PixelFormat.Format8bppIndexed)
				{
					errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid bitmap4 PixelFormat: {0}, should be: {1}", bitmap4.PixelFormat, PixelFormat.Format8bppIndexed);
					ArgumentException e = new ArgumentException(errmsg);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
				}
				if (bitmap1.Width != bitmap4.Width || bitmap1.Height != bitmap4.Height)
				{
					errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid,  Width or Heights are not equal: {0}, {1}, {2}, {3}", bitmap1.Width, bitmap4.Width, bitmap1.Height, bitmap4.Height);
					ArgumentException e = new ArgumentException(errmsg);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
				}
			}
			BitmapData bd4 = null;
			// All bitmaps are locked with the first bitmap's size, which the checks above require
			// to match the rest.
			Rectangle rect = new Rectangle(0,0, bitmap1.Width, bitmap1.Height);

			// Lock the bits into memory
			BitmapData bd1 = bitmap1.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
			pbuf1 = bd1.Scan0;
			BitmapData bd2 = bitmap2.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
			pbuf2 = bd2.Scan0;
			BitmapData bd3 = bitmap3.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
			pbuf3 = bd3.Scan0;
			if (nJoinType == JoinType.Argb || nJoinType == JoinType.Cmyk)
			{
				bd4 = bitmap4.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
				pbuf4 = bd4.Scan0;
			}


			// Only bd1's width, height and stride are sent; the other planes are assumed to share
			// that layout.
			if ((_error = WorkerImports.IX_ColorJoin(_image._imagePointer, ProcessorId, nJoinType, bd1.Width,
				bd1.Height, bd1.Stride, pbuf1, pbuf2, pbuf3, pbuf4)) != Result.Ok)
			{
				// unlock the buffers
				bitmap1.UnlockBits(bd1);
				bitmap2.UnlockBits(bd2);
				bitmap3.UnlockBits(bd3);
				if (nJoinType == JoinType.Argb || nJoinType == JoinType.Cmyk)
				{
					bitmap4.UnlockBits(bd4);
				}

				ErrorHandler.HandleError(this, _error);
			}

			// unlock the buffers
			bitmap1.UnlockBits(bd1);
			bitmap2.UnlockBits(bd2);
			bitmap3.UnlockBits(bd3);
			if (nJoinType == JoinType.Argb || nJoinType == JoinType.Cmyk)
			{
				bitmap4.UnlockBits(bd4);
			}
			System.GC.KeepAlive(this);
		}

		#endregion

		#region Readonly Properties

		/// <summary>
		/// This is the angle (in degrees) detected from video being Skewed from the Left or Right.   This
		/// Value is set when either the Processor.AutoBinarize, Processor.AutoBinarize2 or Processor.Deskew
		/// are executed.
		/// </summary>
		[Browsable(false)]
		public double RotationAngle
		{
			get
			{

				double r;
				Result error = Result.Ok;
				// Needs an image: the value is read from the library for the current image, not
				// cached.
				SafetyChecks();
				if ((error = WorkerImports.IX_GetIPRotationAngle(_image._imagePointer, 
					ProcessorId, out r))  != Result.Ok)
					ErrorHandler.HandleError(this, error);
				System.GC.KeepAlive(this);
				return r;
			}
		}
        
		/// <summary>
		/// This property returns the confidence factor as a percent of how certain we are the image was
		/// rotated at the specified angle.  This value is set when either the Processor.AutoBinarize,
		/// Processor.AutoBinarize2 or Processor.Deskew are executed. (0-100)
		/// </summary>
		[Browsable(false)]
		public short Confidence
		{
			get
			{
				// Like the other read-only properties below, this queries the library on every
				// access and reflects the last AutoBinarize, AutoBinarize2 or Deskew run on this
				// image.
				short confidence = 0;
				Result error = Result.Ok;
				SafetyChecks();
				if ((error = WorkerImports.IX_GetIPConfidence(_image._imagePointer,
					ProcessorId, out confidence))  != Result.Ok)
					ErrorHandler.HandleError(this, error);			
				System.GC.KeepAlive(this);
				return confidence;
			}
		}

		/// <summary>
		/// This property contains a number that represents the variation in angle of skew measured between the
		/// horizontal lines in the image.  When the deskew operation is executed, detected angles are computed
		/// and their differences are calculated.  This value is set whwen either the Processor.AutoBinarize,
		/// Processor.AutoBinarize2 or Processor.Deskew are executed. (0-100)
		/// </summary>
		[Browsable(false)]
		public short Variation
		{
			get
			{
				short variation;
				Result error = Result.Ok;
				SafetyChecks();
			
				if ((error = WorkerImports.IX_GetIPVariation(_image._imagePointer,
					ProcessorId, out variation))  != Result.Ok)
					ErrorHandler.HandleError(this, error);
							
				System.GC.KeepAlive(this);
				return variation;
			}
		}

		/// <summary>
		/// This property indicates if the image was modified by one of the binarize or autobinarize methods.
		/// </summary>
		[Browsable(false)]
		public bool ImageWasModified
		{
			get
			{
				bool isModified;
				Result error = Result.Ok;
				SafetyChecks();

				if ((error = WorkerImports.IX_GetIPImageWasModified(_image._imagePointer,
					ProcessorId, out isModified))  != Result.Ok)
					ErrorHandler.HandleError(this, error);
			
				System.GC.KeepAlive(this);
				return isModified;
			}
        }

		/// <summary>
		/// This is a read only property indicating the number of Lines found by the Processor.AutoBinarize,
		/// Processor.Deskew or Processor.AutoBinarize2 methods. This value is an integer.  If no lines are found
		/// in the Auto processing methods, a value of zero is returned.  Invoking the Auto methods will adjust
		/// this property to the number of lines found.
		/// </summary>
		[Browsable(false)]
		public int CountOfLinesFound
		{
			get
			{
				int count;
				Result error = Result.Ok;
				SafetyChecks();
				if ((error = WorkerImports.IX_GetIPCountOfLinesFound(_image._imagePointer,
					ProcessorId, out count))  != Result.Ok)
					ErrorHandler.HandleError(this, error);
				System.GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// This read only property indicates the number of Objects that were found by the
		/// Processor.AutoBinarize, Processor.AutoBinarize2 or Processor.Deskew methods.  This value
		/// within the limits of a positive Integer.  If objects are found, a value will be shown greater
		/// than Zero, if not this property will return a Zero. Invoking the Auto methods will adjust this
		/// property to the number of objects found.
		/// </summary>
		[Browsable(false)]
		public int CountOfObjectsFound
		{
			get
			{
				int count;
				Result error = Result.Ok;
				SafetyChecks();

				if ((error = WorkerImports.IX_GetIPCountOfObjectsFound(_image._imagePointer,
					ProcessorId, out count))  != Result.Ok)
					ErrorHandler.HandleError(this, error);
				
				System.GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// This read only property provides information on how many Specs were found by
		/// the Processor.AutoBinarize, Processor.AutoBinarize2 or Processor.Deskew methods.  This
		/// value is an Integer, if specs are found a value above zero will be returned.  If no
		/// specs are found, this property will return Zero. Invoking the Auto methods will adjust
		/// this property to the number of specks found.
		/// </summary>
		[Browsable(false)]
		public int CountOfSpecsFound
		{
			get
			{
				int count;
				Result error = Result.Ok;
				SafetyChecks();

				if ((error = WorkerImports.IX_GetIPCountOfSpecsFound(_image._imagePointer, 
					ProcessorId, out count ))  != Result.Ok)
					ErrorHandler.HandleError(this, error);

						
				System.GC.KeepAlive(this);
				return count;
			}

		}

        #endregion

        [Browsable(false)]
		public bool BlankPageDetected
		{
			get
			{
				bool value;
				Result error = Result.Ok;
				
				SafetyChecks();

				// Reported per image by the library after DocumentBlankPageDetect runs.
				if ((error = WorkerImports.IX_GetIPBlankPageDetected(_image._imagePointer, ProcessorId, out value)) != Result.Ok)
					ErrorHandler.HandleError(this, error);

				// dpp defect 42975
				System.GC.KeepAlive(this);
				return value;
			}
		}

        #region Specialized Methods

        /// <summary>
        /// This method will deskew a document image containing text. It will rotate the image to make the text
        /// horizontal.  The measured angular skew is in the plus or minus MinimumAngle range.  If the measured 
        /// angle is outside of the range the image will not be rotated. This function also registers the angle
        /// of skew and the confidence of the angle measured.
        /// </summary>
        /// <param name="MinimumAngle">
        /// Angle that the Processing method considers a significant skew. Any angle smaller than this won't be deskewed.
        /// 0 to 5 degrees is the valid range, default is 0 and a recommended setting is 0.3 degrees.
        /// </param>
        /// <param name="MinimumConfidence">
        /// Recommended value is 50. Levels of confidence in the calculation of the angle of
        ///  the detected skew. If the confidence isn't high enough, the image is not deskewed.
        ///  The range is 0 to 100 percent with 0 being no confidence in the angle calculation
        ///  to 100 percent being total confidence. Recommended value is 50
        /// </param>
        /// <param name="PadColor">
        /// If you're deskewing, clipping the corners as may happen could be a problem.
        /// Specify a color with PadColor so the area around the image is padded with this color.
        /// This is cropped afterwards. This is a .NET color parameter
        /// </param>
        /// <param name="MaintainOriginalSize">
        /// Default is true. If the image is deskewed and MaintainOriginalSize parameter set to TRUE, then the 
        /// original size of the image will be maintained after some of it has been trimmed or cut off, 
        /// whereby the deskewing algorithm calls another function to crop the image to its original size. 
        /// If the MaintainOriginalSize parameter is set to FALSE, then the new size of the image will be stretched 
        /// properly to fit all of the image after deskewing.
        /// </param>
        /// <param name="Quality">
        /// Recommended default value is 50. This number will interpolate the number of colors in a tiff,
        /// the number of greys in a jpeg, this slows performance greatly the larger the number. The range is 
        /// from 1 to 100. Any number above 50, slows performance greatly.
        /// </param>
        public void DocumentDeskew(double MinimumAngle, short MinimumConfidence, Color PadColor, bool MaintainOriginalSize, short Quality)
        {
            // Bounds for some of the minimum check
            double MAXIMUM_ANGLE = 5.0;
            double MINIMUM_ANGLE = 0.0;
            short MAXIMUM_CONFIDENCE = 100;
            short MINIMUM_CONFIDENCE = 0;
            short MAXIMUM_QUALITY = 100;
            short MINIMUM_QUALITY = 1;

            SafetyChecks();

            int nPadColorParam;
            // MinimumAngle must be 0..5 degrees and MinimumConfidence 0..100.
            if (MinimumAngle < MINIMUM_ANGLE || MinimumAngle > MAXIMUM_ANGLE)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinimumAngle: {0}, range is {1} to {2}", MinimumAngle, MINIMUM_ANGLE, MAXIMUM_ANGLE);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MinimumConfidence > MAXIMUM_CONFIDENCE || MinimumConfidence < MINIMUM_CONFIDENCE)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinimumConfidence: {0}, range is {1} to {2}", MinimumConfidence, MINIMUM_CONFIDENCE, MAXIMUM_CONFIDENCE);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            // If any color other than white or black is used this is invalid
            if (PadColor != Color.White && PadColor != Color.Black)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Color: {0}, valid values are only {1} and {2}", PadColor.ToString(), Color.White.ToString(), Color.Black.ToString());
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (Quality > MAXIMUM_QUALITY || Quality < MINIMUM_QUALITY)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Quality: {0}, range is {1} to {2}", Quality, MINIMUM_QUALITY, MAXIMUM_QUALITY);
                
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            // Black is sent as 0 and white as Int32.MaxValue; the library receives this flag
            // value, not a color.
            nPadColorParam = 0;
            if (PadColor == Color.White)
            {
                nPadColorParam = Int32.MaxValue;
            }
            if ((_error = WorkerImports.IX_DocumentDeskew(_image._imagePointer,
                ProcessorId, MinimumAngle, MinimumConfidence, nPadColorParam, MaintainOriginalSize, Quality)) !=
                Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This method will remove black or white spots from an image.  ABackground color are specks
        /// detected are treated as background color.
        /// </summary>
        public void DocumentDespeckle(short SpeckWidth = 2, short SpeckHeight = 2)
        {
            short MAXIMUM_SPECK = 100; // DPP uses 45 as a defaule value
            short MINIMUM_SPECK = 1;
            SafetyChecks();

            // Width and height are each 1..100 pixels.
            if (SpeckWidth > MAXIMUM_SPECK || SpeckWidth < MINIMUM_SPECK)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid SpeckWidth: {0}, range is {1} to {2}", SpeckWidth, MINIMUM_SPECK, MAXIMUM_SPECK);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (SpeckHeight > MAXIMUM_SPECK || SpeckHeight < MINIMUM_SPECK)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid SpeckHeight: {0}, range is {1} to {2}", SpeckHeight, MINIMUM_SPECK, MAXIMUM_SPECK);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if ((_error = WorkerImports.IX_DocumentDespeckle(_image._imagePointer, ProcessorId, 
                SpeckWidth, SpeckHeight)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// Line Removal detects lines within an image.  Lines are defined as objects with a high ratio of length
        /// to thickness or width to height.  There is no 'Fill' value for this method.
        /// </summary>
        /// <param name="MinLength">
        /// Used in doc processing, MinLength specifies the minimum length line to be removed. 
        /// This is the 
        /// length parameter equivalent to Document Imaging Pro. The length of a line does not have to be 
        /// specified in type Integer due to unspecified upper limits
        /// </param>
        /// <param name="MaxThickness">
        /// Used in doc processing, MaxThickness specifies the maximum thickness - used in combination with MinLength
        /// the linesESAY TO BE hidden behind the character are calculated. This is the thickness parameter
        /// in Document Imaging Pro
        /// </param>
        /// <param name="MinAspectRatio">
        /// MinAspectRatio specifies the minimum ratio between length and width, where the width is
        /// perpendicular to the length of the line - used to identify a filled object as a line.
        /// The valid range is 1 to 1000 and defaults to 10.
        /// </param>
        /// <param name="MaxGap">
        /// MaxGap specifies the maximum gap in a line allowed that will not cause the line to be regarded as broken. 
        /// Valid range is 0-20, default value 1.
        /// </param>
        /// <param name="MaxCharRepairSize">
        /// Keep this low, the higher the number - the more characters will be deleted to prevent lines
        /// from being detected.    Default value 20. Valid Range is 0-100.
        /// </param>
        public void DocumentLineRemoval(int MinLength = 50, short MaxThickness = 20, double MinAspectRatio = 10.0, short MaxGap = 1, short MaxCharRepairSize = 20)
        {
            // Define the bounds for the minimum check
            int MAXIMUM_LENGTH = 20000;
            int MINIMUM_LENGTH = 26;
            short MAXIMUM_THICKNESS = 50;
            short MINIMUM_THICKNESS = 1;
            short MAXIMUM_MAXGAP = 20;
            short MINIMUM_MAXGAP = 0;
            short MAXIMUM_CHARREPAIR = 100;
            short MINIMUM_CHARREPAIR = 0;
            double MAXIMUM_ASPECT = 1000;
            double MINIMUM_ASPECT = 1;


            SafetyChecks();
            // MinLength is 26..20000, so the default of 50 is valid but values below 26 are
            // reported.
            if (MinLength > MAXIMUM_LENGTH || MinLength < MINIMUM_LENGTH)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinLength: {0}, range is {1} to {2}", MinLength, MINIMUM_LENGTH, MAXIMUM_LENGTH);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MaxThickness > MAXIMUM_THICKNESS || MaxThickness < MINIMUM_THICKNESS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MaxThickness: {0}, range is {1} to {2}", MaxThickness, MINIMUM_THICKNESS, MAXIMUM_THICKNESS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MaxGap > MAXIMUM_MAXGAP || MaxGap < MINIMUM_MAXGAP)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MaxGap: {0}, range is {1} to {2}", MaxGap, MINIMUM_MAXGAP, MAXIMUM_MAXGAP);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MaxCharRepairSize > MAXIMUM_CHARREPAIR || MaxCharRepairSize < MINIMUM_CHARREPAIR)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MaxCharRepairSize: {0}, range is {1} to {2}", MaxCharRepairSize, MINIMUM_CHARREPAIR, MAXIMUM_CHARREPAIR);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MinAspectRatio < MINIMUM_ASPECT || MinAspectRatio > MAXIMUM_ASPECT)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinAspectRatio: {0}, range is {1} to {2}", MinAspectRatio, MINIMUM_ASPECT, MAXIMUM_ASPECT);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if ((_error = WorkerImports.IX_DocumentLineRemoval(_image._imagePointer, ProcessorId,
                MinLength, MaxThickness, MinAspectRatio, MaxGap, MaxCharRepairSize)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// This method will add detail to black and white images, e.g. lines. Gaps can be filled
        /// so that high resolution drawings can be easily converted to a 1 bit image. There is no
        /// minimum size of gap that causes the enhancement to be void.   The enhancement will only
        /// function on gaps in lines that are narrow.
        /// </summary>
        /// <param name="Amount">
        /// Amount specifies the erosion amount in tenths of a pixel. The valid range is from 1-500 meaning
        /// a maximum of 50 pixels enhancement.   The valid range is from 1 to 50 with a default value
        /// of 1.
        /// </param>
        /// <param name="Direction">
        /// Direction specifies the direction to perform the erosion, which can be vertical, horizontal or
        /// both (.All).  To fill vertical and horizontal gaps, .All must be specified. The valid
        /// range is from 1 to 3 with 1 being Horizontal, 2 being Vertical and 3 being All.   Default is 
        /// 3 or .All.
        /// </param>
        public void DocumentDilate(short Amount = 1, EnhancementDirection Direction = EnhancementDirection.All)
        {
            short MAXIMUM_ENHANCE = 500;
            short MINIMUM_ENHANCE = 1;

            SafetyChecks();

			// Amount is 1..500; the library receives the value unchanged.
			if (Amount > MAXIMUM_ENHANCE || Amount < MINIMUM_ENHANCE)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Amount: {0}, range is {1} to {2}", Amount, MINIMUM_ENHANCE, MAXIMUM_ENHANCE);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_DocumentDilate(_image._imagePointer, ProcessorId, Amount, Direction)) != 
			Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}


        /// <summary>
        /// This method will remove detail in black and white images.  It will shrink lines that are thick
        /// Setting the threshold too low may totally remove the line.
        /// </summary>
        /// <param name="Amount">
        /// Amount specifies the erosion amount in tenths of a pixel. The valid range is from 1-500 meaning
        /// a maximum of 50 pixels enhancement.   The valid range is from 1 to 50 with a default value
        /// of 1.
        /// </param>
        /// <param name="Direction">
        /// Direction specifies the direction to perform the erosion, which can be vertical, horizontal or
        /// both (.All).  To fill vertical and horizontal gaps, .All must be specified. The valid
        /// range is from 1 to 3 with 1 being Horizontal, 2 being Vertical and 3 being All.   Default is 
        /// 3 or .All.
        /// </param>
        public void DocumentErode(short Amount = 1, EnhancementDirection Direction = EnhancementDirection.All)
        {
            short MAXIMUM_ENHANCE = 500;
            short MINIMUM_ENHANCE = 1;

            SafetyChecks();
			// Same 1..500 range as DocumentDilate.
			if (Amount > MAXIMUM_ENHANCE || Amount < MINIMUM_ENHANCE)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Amount: {0}, range is {1} to {2}", Amount, MINIMUM_ENHANCE, MAXIMUM_ENHANCE);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_DocumentErode(_image._imagePointer, ProcessorId, Amount, Direction)) !=
			Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}



        /// <summary>
        /// This method works as the name suggests - it will perform a smooth enlargement operation.  This
        /// method is for bitonal images only. Color and Grayscale images are bi-tonal'd before enlarging
        /// by the method.
        /// </summary>
        public void DocumentZoomSmooth()
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_DocumentZoomSmooth(_image._imagePointer, ProcessorId)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
		}



        /// <summary>
        /// Real Perspective Shear enables you to scan callendered or wrinkled pages, by specifying the degree of shear.
        /// A negative skew value "undoes" a positive skew and vice versa.
        /// </summary>
        /// <param name="ShearAngle">
        /// ShearAngle specifies the direction of and angle in which to skew the image. A positive
        /// number will skew the image to the right (clockwise) while a negative number will skew the
        /// image to the left (counter clock wise)  The values may range from  70.0 degrees to -70.0 degrees.
        /// </param>
        /// <param name="PadColor">
        /// PadColor defines the Color in which the padding should take place to keep the image from cropping.
        /// Valid colors are currently only white or black. The default value of .ShearPad paramter must be set
        /// to DocumentShearWhitePad or DocumentShearBlackPad
        /// </param>
        /// <param name="ShearType">
        /// Specifies the type of shear to perform.  Valid values are RealPerspectiveShear Or
        /// LinearPerspectiveShear. The euclidean algorithm is not included, but may be easily constructed by
        /// taking the arctan of your straight opposite / straight adjacent. See another shear
        /// algorithm - Processor.Parabolic(ParabolicType)
        /// </param>
        public void DocumentShear(double ShearAngle, Color PadColor, ShearType ShearType)
        {
            double MAXIMUM_ANGLE = 70.0;
            double MINIMUM_ANGLE = -70.0;

            SafetyChecks();
			// Shear angles from -70 to 70 degrees. The pad color goes as a Win32 color and, unlike
			// DocumentDeskew, is not limited to black or white here.
			if (ShearAngle < MINIMUM_ANGLE || ShearAngle > MAXIMUM_ANGLE)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid ShearAngle: {0}, range is {1} to {2}", ShearAngle, MINIMUM_ANGLE, MAXIMUM_ANGLE);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if ((_error = WorkerImports.IX_DocumentShear(_image._imagePointer,
				ProcessorId, ShearAngle,
				ColorTranslator.ToWin32(PadColor),
				ShearType)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
		}


        /// <summary>
        /// Removes Blobs from an image.  A Blob surrounded by White (1) marked by Black(0), is turned to white
        /// since the specified size is met. (>=).
        /// </summary>
        /// <param name="Area">
        /// Optional Rectangle size.  If omitted the entire image is processeed.
        /// </param>
        /// <param name="MinPixelCount">
        /// Specifies the minimum number of pixels in an object for removal.   Objects must have at least
        /// minPixelCount to be removed. Valid range is 1 to Integer.MaxValue. Default value is 300.
        /// </param>
        /// <param name="MaxPixelCount">
        /// Objects must have no more than Me.nMaxPixelCount to be removed. The valid range is 1 to
        /// Integer.MaxValue. A reasonable value is 10,000 for this value.
        /// </param>
        /// <param name="MinDensity">
        /// MinDensity specifies the minimum black density for an object to be removed.
        /// Objects with more than minDensity to be removed - the smallest value that will
        /// work is 50. The range is from 0 to 100. The value 50 means the Blob object must
        /// be at least 50% black.
        /// </param>
        public void DocumentBlobRemoval(Rectangle Area, int MinPixelCount = 300, int MaxPixelCount = 10000, short MinDensity=50)
        {
            int MAXIMUM_PIXELCOUNT = Int32.MaxValue;
            int MINIMUM_PIXELCOUNT = 1;
            short MAXIMUM_DENSITY = 100;
            short MINIMUM_DENSITY = 0;

            SafetyChecks();

			// Both counts must be at least 1; no order between minimum and maximum is enforced.
			if (MinPixelCount > MAXIMUM_PIXELCOUNT || MinPixelCount < MINIMUM_PIXELCOUNT)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinPixelCount: {0}, range is {1} to {2}", MinPixelCount, MINIMUM_PIXELCOUNT, MAXIMUM_PIXELCOUNT);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (MaxPixelCount > MAXIMUM_PIXELCOUNT || MaxPixelCount < MINIMUM_PIXELCOUNT)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MaxPixelCount: {0}, range is {1} to {2}", MaxPixelCount, MINIMUM_PIXELCOUNT, MAXIMUM_PIXELCOUNT);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (MinDensity > MAXIMUM_DENSITY || MinDensity < MINIMUM_DENSITY)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinDensity: {0}, range is {1} to {2}", MinDensity, MINIMUM_DENSITY, MAXIMUM_DENSITY);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			// Check the Rectangle
			if(Area.Left != 0 || Area.Top != 0)
			{
				if(Area.Width == 0 || Area.Height == 0)
				{
					errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Area, width and height must be greater than 0.");
					ArgumentException e = new ArgumentException(errmsg);
					ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);

				}
			}
			if ((_error = WorkerImports.IX_DocumentBlobRemoval(_image._imagePointer, ProcessorId, Area,
				MinPixelCount, MaxPixelCount, MinDensity)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Overload Method: Checks the boundaries of an image to see if they're blank. 
        /// This removes points and small patterns of black pixels,
        /// checks to see if images are blank.  To check the borders, set your border values.
        /// </summary>
        /// <param name="Margin">
        /// all four border values:
        /// The top and bottom margins specify the valid width of a corresponding top or
        /// bottom margin, which will contain a blank page. Objects that touch or pierce
        /// these margins are considered as blank pages.  For example, a marginTop and a marginBottom value of 40
        /// specifies that any objects touching or piercing a page down 40 pixels from the top and 40 pixels from
        /// the bottom are blank pages.  Throws an exception if values are negative.
        /// </param>
        /// <param name="MinObjectDimension">
        /// Minimum object dimension. This minimum object dimension specifies a minimum
        /// size, so that
        /// smaller objects are ignored. This prevents marginal touching, parts of</param>
        /// <param name="GapFill">
        /// Default value is 5. GapFill specifies the distance in pixels to close gaps that
        /// are separated by this distance or less. This will close gaps that are closely spaced.</param>
        /// <param name="IgnoreBorder">
        /// Ignore borders, specified by a true or false value.</param>
        public void DocumentBlankPageDetect(int Margin, int MinObjectDimension, int GapFill, bool IgnoreBorder)
        {
            const int MAXIMUM_MARGINS = Int32.MaxValue;
            const int MINIMUM_MARGINS = 0;

            const int MINIMUM_DIMENSIONS = 1;

            SafetyChecks();

			if (Margin > MAXIMUM_MARGINS || Margin < MINIMUM_MARGINS)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Margin: {0}, range is {1} to {2}", Margin, MINIMUM_MARGINS, MAXIMUM_MARGINS);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (GapFill > MAXIMUM_MARGINS || GapFill < MINIMUM_MARGINS)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid GapFill: {0}, range is {1} to {2}", GapFill, MINIMUM_MARGINS, MAXIMUM_MARGINS);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (MinObjectDimension > MAXIMUM_MARGINS || MinObjectDimension < MINIMUM_DIMENSIONS)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinObjectDimension: {0}, range is {1} to {2}", MinObjectDimension, MINIMUM_DIMENSIONS, MAXIMUM_MARGINS);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			// The same Margin value is sent for all four sides: left, top, right and bottom.
			if ((_error = WorkerImports.IX_DocumentBlankPageDetect(_image._imagePointer, ProcessorId, Margin,
				Margin, Margin, Margin, MinObjectDimension, GapFill, IgnoreBorder)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Overload Method: This method checks the boundaries of an image to see if they're blank. This removes points and small patterns of
        /// black pixels, checks to see if images are blank.  To check the borders, set your border values.
        /// </summary>
        /// <param name="LeftMargin">
        /// The left margin specifies the valid width of a corresponding left margin,
        /// which can contain a blank page. Objects that touch or pierce this margin are
        /// considered blank pages. If all four margins (left top right and bottom) contains
        /// blank, then the page is considered blank. Throws an Exception if value is negative.
        /// </param>
        /// <param name="TopMargin">
        /// The left margin specifies the valid height of a corresponding top margin,
        /// which can contain a blank page. Objects that touch or pierce this margin are
        /// considered blank pages. If all four margins (left top right and bottom) contains
        /// blank, then the page is considered blank. Throws an Exception if value is negative.
        /// </param>
        /// <param name="RightMargin">
        /// The left margin specifies the valid width of a corresponding right margin,
        /// which can contain a blank page. Objects that touch or pierce this margin are
        /// considered blank pages. If all four margins (left top right and bottom) contains
        /// blank, then the page is considered blank. Throws an Exception if value is negative.
        /// </param>
        /// <param name="BottomMargin">
        /// The left margin specifies the valid height of a corresponding bottom margin,
        /// which can contain a blank page. Objects that touch or pierce this margin are
        /// considered blank pages. If all four margins (left top right and bottom) contains
        /// blank, then the page is considered blank. Throws an Exception if value is negative.
        /// </param>
        /// <param name="MinObjectDimension">
        /// It specifies the minimum dimension of an object
        /// so that small objects are ignored. This prevents marginal touching around the
        /// borders of the image and can be valuable if there are small particles or small
        /// lines around the border of the image.</param>
        /// <param name="GapFill">
        /// It specifies the distance in pixels to close gaps
        /// that are of gapFill distance or less.  If the gap is closely spaced a smaller number will be needed
        /// to close things up. If the gap is widely spaced a larger number will be needed to close the gap.
        /// </param>
        /// <param name="IgnoreBorder">
        /// If this value is true, then the border is ignored. If it's set to false, then the
        /// border is not ignored. If a border exists, the image can not be considered blank.
        /// </param>
        public void DocumentBlankPageDetect(int LeftMargin = 0, int TopMargin = 0, int RightMargin = 0, int BottomMargin = 0, int MinObjectDimension = 10, int GapFill = 5, bool IgnoreBorder = false)
        {
            const int MAXIMUM_MARGINS = Int32.MaxValue;
            const int MINIMUM_MARGINS = 0;

            const int MINIMUM_DIMENSIONS = 1;

            SafetyChecks();
            if (LeftMargin > MAXIMUM_MARGINS || LeftMargin < MINIMUM_MARGINS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Left Margin: {0}, range is {1} to {2}", LeftMargin, MINIMUM_MARGINS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (TopMargin > MAXIMUM_MARGINS || TopMargin < MINIMUM_MARGINS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Top Margin: {0}, range is {1} to {2}", TopMargin, MINIMUM_MARGINS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (RightMargin > MAXIMUM_MARGINS || RightMargin < MINIMUM_MARGINS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Right Margin: {0}, range is {1} to {2}", RightMargin, MINIMUM_MARGINS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (BottomMargin > MAXIMUM_MARGINS || BottomMargin < MINIMUM_MARGINS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid Bottom Margin: {0}, range is {1} to {2}", BottomMargin, MINIMUM_MARGINS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (GapFill > MAXIMUM_MARGINS || GapFill < MINIMUM_MARGINS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid GapFill: {0}, range is {1} to {2}", GapFill, MINIMUM_MARGINS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
            if (MinObjectDimension > MAXIMUM_MARGINS || MinObjectDimension < MINIMUM_DIMENSIONS)
            {
                errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid MinObjectDimension: {0}, range is {1} to {2}", MinObjectDimension, MINIMUM_DIMENSIONS, MAXIMUM_MARGINS);
                ArgumentException e = new ArgumentException(errmsg);
                ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
            }
			if ((_error = WorkerImports.IX_DocumentBlankPageDetect(_image._imagePointer, ProcessorId, LeftMargin,
				TopMargin, RightMargin, BottomMargin, MinObjectDimension, GapFill, IgnoreBorder)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Automatically crops an image using the black pixels on a per border basis. Duplicate of DocumentBorderCrop(true)
		/// </summary>
		[Obsolete("This method is deprecated, use DocumentBorderCrop(bool) instead.")]
        public void DocumentBorderCrop()
        {
            SafetyChecks();
            // Same as DocumentBorderCrop(true).
            if ((_error = WorkerImports.IX_DocumentBorderCrop(_image._imagePointer, ProcessorId, true)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

		public void DocumentBorderCrop(bool deskewBorder = true)
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_DocumentBorderCrop(_image._imagePointer, ProcessorId, deskewBorder)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adjusts the cyan, magenta, or yellow plane of the image.
		/// </summary>
		/// <param name="color">Cyan, Magenta, or Yellow plane to adjust. Valid range is 0 to 100. </param>
		/// <param name="red">Red coefficient value. Valid range is -100 to 100. </param>
		/// <param name="green">Green adjustment value. Valid range is -100 to 100. </param>
		/// <param name="blue">Blue adjustment value. Valid range is -100 to 100. </param>
		public void AdjustColorBalance(Int16 color, Int16 red, Int16 green, Int16 blue)
		{
			SafetyChecks();

			Int16 upperBound = 100;
			Int16 lowerBound = 0;

			// color is 0..100 while each channel is -100..100; the lower bound changes after the
			// first check.
			if (color > upperBound || color < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid color: {0}, range is {1} to {2}", color, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			lowerBound = -100;
			if (red > upperBound || red < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid red: {0}, range is {1} to {2}", red, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (green > upperBound || green < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid green: {0}, range is {1} to {2}", green, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (blue > upperBound || blue < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid blue: {0}, range is {1} to {2}", blue, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_AdjustColorBalance(_image._imagePointer, ProcessorId, color, red, green, blue)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adjusts the image shadows and highlights to a optimal level. The image is analyzed based 
		/// upon the user's parameters and the color balance is adjust accordingly. 
		/// </summary>
		/// <param name="shadows">Changes the color of the shadows. Range is 0 to 100 percent. </param>
		/// <param name="highlights">Changes the color of the highlights. Range is 0 to 100 percent. </param>
		public void AdjustLightness(Int16 shadows, Int16 highlights)
		{
			SafetyChecks();

			Int16 upperBound = 100;
			Int16 lowerBound = 0;

			// Both values are percentages 0..100.
			if (shadows > upperBound || shadows < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid shadows: {0}, range is {1} to {2}", shadows, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}
			if (highlights > upperBound || highlights < lowerBound)
			{
				errmsg = String.Format(CultureInfo.CurrentUICulture, "Invalid highlights: {0}, range is {1} to {2}", highlights, lowerBound, upperBound);
				ArgumentException e = new ArgumentException(errmsg);
				ErrorHandler.HandleError(this, Result.ErrorInvalidOption, errmsg, e);
			}

			if ((_error = WorkerImports.IX_AdjustLightness(_image._imagePointer, ProcessorId,
				shadows, highlights)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adjusts the cyan, magenta, or yellow plane of the image optimally.
		/// </summary>
		public void AutoColorBalance()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_AutoColorBalance(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adjusts the image shadows and highlights to a optimal level. The image is analyzed based upon the 
		/// user's parameters and the color balance is adjust accordingly. 
		/// </summary>
		public void AutoLightness()
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_AutoLightness(_image._imagePointer, ProcessorId)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds an alpha channel to the image using the passed IntPtr.
		/// <paramref name="hPlane" /> must be an 8-bit monochrome Global Device Independent Bitmap, 
		/// and can have a bit depth of 1, 8, 24 or 32.
		/// </summary>
		/// <param name="hPlane">Sets an already created plane / Device independent bitmap (DIB)</param>
		public void AlphaAdd(IntPtr hPlane)
		{
			SafetyChecks();
			if ((_error = WorkerImports.IX_AlphaAddHandle(_image._imagePointer, ProcessorId, hPlane)) != Result.Ok)
				ErrorHandler.HandleError(this, _error);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds an alpha channel to the image using the passed Bitmap plane<paramref name="Plane" />.
		/// <paramref name="Plane" /> must be an 8-bit monochrome Windows device-independent bitmap (DIB), 
		/// and can have a bit depth of 1, 8, 24 or 32.  
		/// </summary>
		/// <param name="Plane">Windows device-independent bitmap (DIB), monochrome plane used for the alpha channel.</param>
		public void AlphaAdd(Bitmap Plane)
		{
			SafetyChecks();
			// Only 8bpp indexed planes are accepted; other formats are reported as
			// ErrorInvalidFormat and no native call is made.
			if (Plane.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				ErrorHandler.HandleError(this, Result.ErrorInvalidFormat);
			}
			else
			{
				Rectangle rect = new Rectangle(0, 0, Plane.Width, Plane.Height);
				// Locked for the duration of the native call so Scan0 stays valid; it is unlocked
				// on both the error path and the success path.
				BitmapData bd = Plane.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
				if ((_error = WorkerImports.IX_AlphaAdd(_image._imagePointer, ProcessorId, Plane.Width, Plane.Height,
					bd.Stride, bd.Scan0)) != Result.Ok)
				{
					Plane.UnlockBits(bd);
					ErrorHandler.HandleError(this, _error);
				}
				Plane.UnlockBits(bd);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the alpha channel of this image as an IntPtr to an array of bytes representing the bitmap. 
		/// If this image does not contain an alpha channel this function will return an error result code.
		/// </summary>
		/// <param name="hPlane">IntPtr. An IntPtr that references the plane data.</param>
		[Obsolete("This method is deprecated, use GetAlphaChannelAsHBitmap() instead.")]
        public void AlphaBitmapReturn(out IntPtr hPlane)
        {
            SafetyChecks();
            IntPtr palette1; // dpp defect 42975
            // The returned palette handle is freed here; hPlane goes to the caller, who then owns
            // it.
            if ((_error = WorkerImports.IX_AlphaBitmapReturn(_image._imagePointer, 
				ProcessorId, out hPlane, out palette1)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            WorkerImports.IX_DisposeGDIResource(palette1);
            System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Returns the alpha channel of this image as an IntPtr to an array of bytes representing the bitmap. 
        /// If this image does not contain an alpha channel this function will return an error result code.
        /// </summary>
        /// <returns>IntPtr to a bitmap representing the image alpha channel</returns>
        public IntPtr GetAlphaChannelAsHBitmap()
        {
            SafetyChecks();
            IntPtr palette;
            IntPtr hPlane;
            // The caller owns the returned bitmap handle; only the palette is freed here.
            if ((_error = WorkerImports.IX_AlphaBitmapReturn(_image._imagePointer,
                ProcessorId, out hPlane, out palette)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            WorkerImports.IX_DisposeGDIResource(palette);
            System.GC.KeepAlive(this);
            return hPlane;
        }

		/// <summary>
		/// Returns the alpha channel of this image as a Bitmap form.
		/// If this image does not contain an alpha channel this function will return an error result code.
		/// </summary>
		/// <param name="ReturnBitmap">Id of the image plane.</param>
		[Obsolete("This method is deprecated, please use GetAlphaChannelAsBitmap() instead.")]
        public void AlphaBitmapReturn(out Bitmap ReturnBitmap)
        {
            SafetyChecks();
			IntPtr hPlane;
			IntPtr palette;

            if ((_error = WorkerImports.IX_AlphaBitmapReturn(_image._imagePointer,
				ProcessorId, out hPlane, out palette)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            // FromHbitmap copies the data, so both native handles are freed afterwards.
            ReturnBitmap = System.Drawing.Image.FromHbitmap(hPlane, palette);
            WorkerImports.IX_DisposeGDIResource(hPlane);
            WorkerImports.IX_DisposeGDIResource(palette);
            System.GC.KeepAlive(this);
		}

        /// <summary>
        /// Returns the alpha channel of this image as a Bitmap form.
        /// If this image does not contain an alpha channel this function will return an error result code.
        /// </summary>
        /// <returns>Bitmap containing the alpha channel</returns>
        public Bitmap GetAlphaChannelAsBitmap()
        {
            SafetyChecks();
            IntPtr hPlane;
            IntPtr palette;

            if ((_error = WorkerImports.IX_AlphaBitmapReturn(_image._imagePointer,
                ProcessorId, out hPlane, out palette)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            // Both native handles are freed after the copy; the returned Bitmap is managed and
            // belongs to the caller.
            Bitmap rtnBmp = System.Drawing.Image.FromHbitmap(hPlane, palette);
            WorkerImports.IX_DisposeGDIResource(hPlane);
            WorkerImports.IX_DisposeGDIResource(palette);
            System.GC.KeepAlive(this);
            return rtnBmp;
        }
        /// <summary>
        /// Deletes the Alpha Channel (if one exists) of this image.
        /// </summary>

        public void AlphaRemove()
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_AlphaRemove(_image._imagePointer, ProcessorId)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// Sets the alpha channel value at the given point of this image, only if there is an alpha channel.
		/// </summary>
		/// <param name="x">The X position in the alpha channel to retrieve.</param>
		/// <param name="y">The Y position in the alpha channel to retrieve.</param>
		/// <param name="AlphaValue">The alpha value to set at the given position.</param>
		public void AlphaSet(int x, int y, byte AlphaValue)
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_AlphaSet(_image._imagePointer, ProcessorId, x, y, AlphaValue)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the alpha channel value at the given point of this image, only if there is an alpha channel.
        /// </summary>
        /// <param name="x">The X position in the alpha channel to retrieve.</param>
        /// <param name="y">The Y position in the alpha channel to retrieve.</param>
        /// <param name="pAlphaValue">An output variable that will provide the alpha value of the requested pixel.</param>
		[Obsolete("This method is deprecated, use the other AlphaGet(Int32, Int32) method instead.")]
        public void AlphaGet(int x, int y, out byte pAlphaValue)
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_AlphaGet(_image._imagePointer, ProcessorId, x, y, out pAlphaValue)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the alpha channel value at the given point of this image, only if there is an alpha channel.
        /// </summary>
        /// <param name="x">The X position in the alpha channel to retrieve.</param>
        /// <param name="y">The Y position in the alpha channel to retrieve.</param>
        public byte AlphaGet(int x, int y)
        {
            SafetyChecks();
            byte pAlphaValue;
            if ((_error = WorkerImports.IX_AlphaGet(_image._imagePointer, ProcessorId, x, y, out pAlphaValue)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
            return pAlphaValue;
		}

        /// <summary>
        /// Inverts the alpha channel of this image, if there is one.
        /// </summary>
		public void AlphaInvert()
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_AlphaInvert(_image._imagePointer, ProcessorId)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the entire alpha channel of this image, if there is one, to
        /// the given alpha value.
        /// </summary>
        /// <param name="AlphaValue">The value to set the alpha channel to, through the entire image.</param>
		public void AlphaFill(byte AlphaValue)
        {
            SafetyChecks();
            if ((_error = WorkerImports.IX_AlphaFill(_image._imagePointer, ProcessorId, AlphaValue)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Applies a transparency color to an image by flattening that color to the image.
        /// </summary>
        /// <param name="color">The color to use when flattening the alpha channel.</param>
		public void AlphaFlatten(Color color)
        {
            SafetyChecks();
            // Sent as an OLE color, like Merge.
            int olecolor = ColorTranslator.ToOle(color);
            if ((_error = WorkerImports.IX_AlphaFlatten(_image._imagePointer, ProcessorId, olecolor)) != Result.Ok)
                ErrorHandler.HandleError(this, _error);
            System.GC.KeepAlive(this);
		}

		#endregion
    }
}
