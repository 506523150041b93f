/*
 * Wraps images held by a native worker library, together with their description, CAD layout and
 * layer data, and IPTC tags. An ImageX is made by a static factory that registers it with its
 * workspace and asks the worker to load a file or copy a bitmap; if the worker reports failure,
 * the factory disposes it again. ToBitmap copies the pixels back out. ImageXData is created lazily
 * from the image's id and worker pointer, and while attached it re-reads the worker's description
 * on each property read. For a DXF drawing it copies the layouts and layers out of a
 * SafeCadHandle, closes that handle, and can later rebuild a native CAD object from the cached
 * lists; SafeCadHandle keeps its own reference count on top of the SafeHandle count, and
 * ImageXIptcData stores one IPTC dataset as bytes that it can compare, show and set as text.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Drarivan.ImagXpressSdk
{
    #region SafeCadHandle
    /// <summary>
    /// Owns a native CAD data handle; zero and minus one count as invalid, and closing goes through
    /// the worker's IX_CloseCadData.
    /// </summary>
    [ SecurityPermission(SecurityAction.Demand, UnmanagedCode=true)]
        [ SecurityPermission( SecurityAction.InheritanceDemand, UnmanagedCode=true)]
        internal class SafeCadHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Counts AddRefCount calls not yet matched by DecrementRefCount; only the move from 0 to 1
        /// and from 1 to 0 touches the SafeHandle's own reference count.
        /// </summary>
        private int _refCount = 0;

        /// <summary>
        /// Starts with no handle and owns whatever handle is set later.
        /// </summary>
        internal SafeCadHandle() : base(true) { }

        /// <summary>
        /// Owns the handle only when one is given; a zero pointer leaves an invalid, non-owning
        /// handle.
        /// </summary>
        internal SafeCadHandle(IntPtr newHandle) : base(newHandle != IntPtr.Zero)
        {
            if (newHandle != IntPtr.Zero)
            {
                SetHandle(newHandle);
            }
        }

        /// <summary>
        /// Closes the native data and marks the handle invalid whether or not the close succeeded,
        /// and resets the count so a later handle starts from zero.
        /// </summary>
        [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            bool ret = false;

            if (!IsInvalid)
            {

                // Any exception from the worker is swallowed, so the handle is still marked
                // invalid below and the result stays false.
                try
                {
                    ret = WorkerImports.IX_CloseCadData(DangerousGetHandle());
                }
                catch
                {
                }
            }
            SetHandleAsInvalid();
            _refCount = 0;

            return ret;
        }

        /// <summary>
        /// Reading gives IntPtr.Zero when invalid. Setting first closes any current valid handle
        /// through ReleaseHandle, so assigning IntPtr.Zero is how callers close the CAD data.
        /// </summary>
        internal IntPtr CadHandle
        {
            get
            {
                if (!IsInvalid)
                {
                    return DangerousGetHandle();
                }
                else
                {
                    return IntPtr.Zero;
                }
            }
            set
            {
                if (!IsInvalid)
                {
                    ReleaseHandle();
                }
                SetHandle(value);
            }
        }

        /// <summary>
        /// Only the first reference calls DangerousAddRef, which sets success; later calls succeed
        /// while the handle is valid. The count grows only on success and the new count is
        /// returned: two successful calls return 1 and then 2, with a single DangerousAddRef.
        /// </summary>
        public int AddRefCount( ref bool success)
        {
            if (_refCount == 0)
            {
                DangerousAddRef(ref success);
            }
            else if (IsInvalid)
            {
                success = false;
            }
            else
            {
                success = true;
            }

            if (success)
            {
                _refCount++;
            }

            return _refCount;
        }

        /// <summary>
        /// Undoes one AddRefCount; when the count falls to zero on a valid handle, the single
        /// SafeHandle reference is dropped. Continuing the example, counts 2 and then 1 lead to 0
        /// and one DangerousRelease; at zero the call does nothing and returns 0.
        /// </summary>
        public int DecrementRefCount()
        {
            if (_refCount > 0)
            {
                _refCount--;

                if ( ((!IsInvalid) && (_refCount == 0)) )
                {
                    DangerousRelease();
                }
            }
            return _refCount;
        }


    }
    #endregion
    #region ImageX
    /// <summary>
    /// An image held by the worker. It belongs to the workspace that made it, which disposes it
    /// with itself.
    /// </summary>
    public class ImageX : IDisposable
    {
        /// <summary>
        /// Last id handed out; Interlocked.Increment keeps ids unique across threads, the first
        /// being 1.
        /// </summary>
        private static int _lastImageId;

        /// <summary>
        /// Worker's image pointer; zero until a load or creation succeeds, and again after Dispose.
        /// </summary>
        internal IntPtr _imagePointer = IntPtr.Zero;
        private ImagXpress _workspace;
        private ImageXData _imageXData;
        private int _imageId;
        private bool _disposed;

        /// <summary>
        /// Kept in a field so the garbage collector cannot reclaim it while the worker calls it
        /// during a load.
        /// </summary>
        internal WorkerImports.ImageEventProc _eventProc;

        /// <summary>
        /// Registers the new image with the workspace before any worker call, so Dispose can remove
        /// it if the load fails.
        /// </summary>
        internal ImageX(ImagXpress workspace)
        {
            _workspace = workspace;
            _imageId = System.Threading.Interlocked.Increment(ref _lastImageId);
            _eventProc = new WorkerImports.ImageEventProc(OnWorkerEvent);
            _workspace.Add(this);
        }

        /// <summary>
        /// Loads a BMP, PNG, JPEG, GIF or TIFF file, or a DXF drawing: its page as the image, its
        /// format, layouts and layers in ImageXData.
        /// </summary>
        public static ImageX FromFile(ImagXpress workspace, string fileName)
        {
            ImageX image = new ImageX(workspace);
            // The extension test ignores case, so ".DXF" also takes the CAD path.
            if (String.Equals(System.IO.Path.GetExtension(fileName), ".dxf", StringComparison.OrdinalIgnoreCase))
            {
                // The description object captures _imagePointer when it is first created, so it is
                // only read after the load has set the pointer.
                IntPtr cadHandle;
                // The worker returns both the image and a separate CAD data handle, which the
                // SafeCadHandle below takes ownership of.
                image.Loaded(WorkerImports.IX_LoadCadFile(workspace.Worker, fileName, image._eventProc, out image._imagePointer, out cadHandle));
                // The description is read first: UpdateFromQuery tests its cached format.
                ImageXData data = image.ImageXData;
                // A zero handle from the worker gives an invalid SafeCadHandle, and
                // UpdateFromQuery then reads no layouts or layers.
                data._handle = new SafeCadHandle(cadHandle);
                if (data.Format == ImageXFormat.Cad)
                {
                    // Copies layouts and layers into cached lists and then closes the CAD handle.
                    data.UpdateFromQuery();
                }
                return image;
            }
            image.Loaded(WorkerImports.IX_LoadFile(workspace.Worker, fileName, image._eventProc, out image._imagePointer));
            return image;
        }

        /// <summary>
        /// Loads a file of raw pixels laid out as the options describe them. The options are
        /// checked before the file is read.
        /// </summary>
        public static ImageX FromFile(ImagXpress workspace, string fileName, LoadOptionsRaw options)
        {
            // Validation runs before the image is created and registered with the workspace.
            options.Validate();
            LoadOptionsRawData data = options.Data;
            ImageX image = new ImageX(workspace);
            image.Loaded(WorkerImports.IX_LoadRaw(workspace.Worker, fileName, ref data, image._eventProc, out image._imagePointer));
            return image;
        }

        /// <summary>
        /// Loads the page of a TIFF file whose image file directory starts at the options'
        /// IFDOffset (0: the first page), turned by its orientation tag when the options say so.
        /// </summary>
        public static ImageX FromFile(ImagXpress workspace, string fileName, LoadOptionsTiff options)
        {
            LoadOptionsTiffData data = options.Data;
            ImageX image = new ImageX(workspace);
            image.Loaded(WorkerImports.IX_LoadTiff(workspace.Worker, fileName, ref data, image._eventProc, out image._imagePointer));
            return image;
        }

        /// <summary>
        /// Makes an image from a copy of the bitmap's pixels.
        /// </summary>
        public static ImageX FromBitmap(ImagXpress workspace, Bitmap bitmap)
        {
            PixelFormat format = bitmap.PixelFormat;
            // Indexed 1, 4 and 8-bit formats keep their depth; any format with alpha is read as
            // 32-bit ARGB and every other one as 24-bit RGB, so LockBits converts, for example, a
            // 16-bit RGB565 bitmap or a 32-bit RGB one without alpha to 24-bit pixels.
            int bitsPerPixel = format == PixelFormat.Format1bppIndexed ? 1
                : format == PixelFormat.Format4bppIndexed ? 4
                : format == PixelFormat.Format8bppIndexed ? 8
                : System.Drawing.Image.IsAlphaPixelFormat(format) ? 32 : 24;
            if (bitsPerPixel > 8)
            {
                format = bitsPerPixel == 32 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            }
            int[] palette = null;
            // Indexed images send their palette as ARGB integers in entry order; deeper images
            // send null.
            if (bitsPerPixel <= 8)
            {
                Color[] entries = bitmap.Palette.Entries;
                palette = new int[entries.Length];
                for (int i = 0; i < entries.Length; i++)
                {
                    palette[i] = entries[i].ToArgb();
                }
            }

            // The image is registered before the pixels are locked, and Loaded below disposes it
            // again if the worker rejects them.
            ImageX image = new ImageX(workspace);
            BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            Result result;
            try
            {
                // Width, height, stride and Scan0 come from the locked data, so the worker reads
                // rows in the converted format with the bitmap's own row padding; the bitmap's DPI
                // goes along as the resolution.
                result = WorkerImports.IX_CreateImage(workspace.Worker, bd.Width, bd.Height, bitsPerPixel, bd.Stride,
                    bd.Scan0, palette, new SizeF(bitmap.HorizontalResolution, bitmap.VerticalResolution), out image._imagePointer);
            }
            finally
            {
                // Unlocking in finally leaves the bitmap usable even if the worker call throws.
                bitmap.UnlockBits(bd);
            }
            image.Loaded(result);
            return image;
        }

        /// <summary>
        /// A new Bitmap at the image's depth: 1, 4 and 8 bits indexed with its palette (a
        /// high-gray image as 8-bit gray), 24 bits RGB, and 32 bits ARGB for an image with an
        /// alpha channel; at the image's resolution.
        /// </summary>
        public Bitmap ToBitmap()
        {
            // Reads the worker's current description into a fresh structure rather than through
            // the cached ImageXData.
            ImageXDataStructure data = new ImageXDataStructure();
            Result result = WorkerImports.IX_GetImageDescription(_imagePointer, ref data);
            if (result != Result.Ok)
            {
                ErrorHandler.HandleError(this, result);
            }
            // 1 and 4 bits keep their depth; anything up to 16 bits, such as 8 or 16-bit gray,
            // becomes 8-bit indexed; 24 stays RGB; every other depth becomes 32-bit ARGB.
            PixelFormat format = data.bitsPerPixel == 1 ? PixelFormat.Format1bppIndexed
                : data.bitsPerPixel == 4 ? PixelFormat.Format4bppIndexed
                : data.bitsPerPixel <= 16 ? PixelFormat.Format8bppIndexed
                : data.bitsPerPixel == 24 ? PixelFormat.Format24bppRgb
                : PixelFormat.Format32bppArgb;

            Bitmap bitmap = new Bitmap(data.width, data.height, format);
            // A zero resolution on either axis leaves the Bitmap's default.
            if (data.resolution.dimensions.Width > 0 && data.resolution.dimensions.Height > 0)
            {
                bitmap.SetResolution(data.resolution.dimensions.Width, data.resolution.dimensions.Height);
            }
            if (data.bitsPerPixel <= 16)
            {
                int count;
                // The worker fills up to 256 colors and reports how many in count.
                int[] colors = new int[256];
                WorkerImports.IX_GetPalette(_imagePointer, colors, out count);
                ColorPalette palette = bitmap.Palette;
                // Copies no more than the bitmap's palette holds, so a 4-bit image takes at most
                // 16 of the worker's colors.
                for (int i = 0; i < count && i < palette.Entries.Length; i++)
                {
                    palette.Entries[i] = Color.FromArgb(colors[i]);
                }
                // Bitmap.Palette hands out a copy, so the edited palette only takes effect when
                // assigned back.
                bitmap.Palette = palette;
            }
            BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, data.width, data.height), ImageLockMode.WriteOnly, format);
            try
            {
                // The worker writes rows at the Bitmap's stride into the locked buffer, in the
                // format chosen above.
                result = WorkerImports.IX_GetImageBits(_imagePointer, bd.Stride, bd.Scan0);
            }
            finally
            {
                bitmap.UnlockBits(bd);
            }
            if (result != Result.Ok)
            {
                // On failure the half-filled bitmap is disposed before the error is reported.
                bitmap.Dispose();
                ErrorHandler.HandleError(this, result);
            }
            // Keeps the image reachable until the worker calls that used its pointer have
            // returned.
            GC.KeepAlive(this);
            return bitmap;
        }

        /// <summary>
        /// The description of the image.
        /// </summary>
        public ImageXData ImageXData
        {
            get
            {
                // Created on first read with the image's id and its pointer at that moment; an
                // existing description does not see later changes to _imagePointer.
                if (_imageXData == null)
                {
                    _imageXData = new ImageXData(_imageId, _imagePointer);
                }
                return _imageXData;
            }
        }

        /// <summary>
        /// A failed load or creation disposes the new image and throws.
        /// </summary>
        private void Loaded(Result result)
        {
            if (result != Result.Ok)
            {
                Dispose();
                ErrorHandler.HandleError(this, result);
            }
            // Keeps the image and its _eventProc delegate reachable until the worker's load call
            // has returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Forwards the worker's events of a load to the workspace.
        /// </summary>
        private void OnWorkerEvent(ref EventData eventData)
        {
            // Events with other ids are ignored.
            switch (eventData.Id)
            {
                case IxEventId.ProgressEvent:
                    _workspace.FireProgressEvent(this, eventData.progress);
                    break;
                case IxEventId.ImageStatusEvent:
                    _workspace.FireImageStatusEvent(this, eventData.imageStatus);
                    break;
            }
        }

        /// <summary>
        /// Frees the worker's image, releases the description and leaves the workspace's list.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // Set before the cleanup so a second call skips it.
                _disposed = true;
                // The description reads the image as it detaches, so it goes first.
                if (_imageXData != null)
                {
                    _imageXData.Dispose();
                }
                if (_imagePointer != IntPtr.Zero)
                {
                    // The pointer is zeroed after freeing so it is not freed twice.
                    WorkerImports.IX_FreeImage(_imagePointer);
                    _imagePointer = IntPtr.Zero;
                }
                // Removal happens even after a failed load, because the constructor always added
                // the image.
                _workspace.Remove(this);
            }
            GC.SuppressFinalize(this);
        }
    }
    #endregion

	/// <summary>
	/// contains IC_ImageDescription structure. Describes the raw image data in memory.
	/// </summary>
	public class ImageXData : IDisposable
	{
		/// <summary>
		/// Guards Dispose(bool) under lockThis.
		/// </summary>
		private bool disposed = false;
        private object lockThis = new object();

        /// <summary>
        /// Cached description: RefreshData refreshes it from the worker while attached, and
        /// otherwise it holds the values set by InitializeData.
        /// </summary>
        internal ImageXDataStructure _data = new ImageXDataStructure();
        internal SafeCadHandle _handle;
        /// <summary>
        /// The counts and identifiers below are copied from the worker by UpdateFromQuery and
        /// handed back by AssembleCadDataforWorker.
        /// </summary>
        internal int _layoutcount;
        internal int _layercount;
        internal int _cadFileType;
        internal int _cadVersion;
        internal int _currentLayout;
        internal int _currentLayer;
        internal CadUnit _cadUnit;
        /// <summary>
        /// True while _handle holds a live CAD object that CloseCadDataHandle or Dispose must
        /// release.
        /// </summary>
        internal bool _CadHandleValid;
        /// <summary>
        /// True once UpdateFromQuery has cached at least one layout or layer;
        /// AssembleCadDataforWorker rebuilds a CAD object only then.
        /// </summary>
        internal bool _HaveCadData;
        /// <summary>
        /// Cached CadLayer and CadLayout objects indexed by position; null when no CAD data has
        /// been read.
        /// </summary>
        ArrayList _cadlayers;
        ArrayList _cadlayouts;
        int _imageId;
        IntPtr _imagePointer = IntPtr.Zero;
        Resolution resolution = new Resolution();

        /// <summary>
        /// ImageXData constructor
        /// </summary>
		public ImageXData()
		{
            // Detached: _imagePointer stays zero, so property reads return InitializeData's
            // defaults.
            _handle = new SafeCadHandle();
            InitializeData();
		}

        /// <summary>
        /// ImageXData constructor
        /// </summary>
        public ImageXData( int imageId, IntPtr imagePointer)
        {
            // The pointer is only stored here; the description is read from the worker on each
            // property access.
            _imageId = imageId;
            _imagePointer = imagePointer;
            InitializeData();
            // The resolution is built against the same image pointer.
            resolution = new Resolution(_imagePointer);
        }

		/// <summary>
		/// Detaches from the image, resets the description and CAD fields to their initial values
		/// and drops the cached lists; the SafeCadHandle itself is left for Dispose.
		/// </summary>
		internal void Release()
		{
			_imageId = 0;
			_imagePointer = IntPtr.Zero;
			InitializeData();
            resolution.Detach();

            if (_cadlayers != null)
            {
                _cadlayers.Clear();
            }
            _cadlayers = null;

            if (_cadlayouts != null)
            {
                _cadlayouts.Clear();
            }
            _cadlayouts = null;

            _layoutcount = 0;
            _layercount = 0;
            _cadFileType = 0;
            _cadVersion = 0;
            _currentLayout = 0;
            _currentLayer = 0;
            _HaveCadData = false;
            _cadUnit = CadUnit.Undefined;

		}

		/// <summary>
		/// Defaults are zero size and depth, unknown format and compression, RGB color space and a
		/// zero resolution in inches.
		/// </summary>
		private void InitializeData()
		{
			_data.width = 0;
			_data.height = 0;
			_data.stride = 0;
			_data.size = 0;
			_data.bitsPerPixel = 0;
			_data.format = ImageXFormat.Unknown;
			_data.compression = Compression.Unknown;
			_data.colorSpace = ColorSpace.Rgb;
			_data.progressive = false;
			_data.resolution = new ResolutionData();
			_data.resolution.dimensions = new System.Drawing.SizeF(0f, 0f);
			_data.resolution.units = GraphicsUnit.Inch;

		}


		/// <summary>
		/// Returns the cached structure without refreshing it.
		/// </summary>
		internal ImageXDataStructure Data
		{
			get { return _data; }
		}

		/// <summary>
		/// ImageXData finalizer
		/// </summary>
		~ImageXData()
		{
			// The finalizer goes through the public Dispose.
			Dispose();
		}

        /// <summary>
        /// Walks every tag from the first and takes the first value of each tag 262 stored as
        /// shorts, so when several match the last one wins. Returns None when detached or when no
        /// such tag exists; 262 is the PhotometricInterpretation tag of the TIFF standard.
        /// </summary>
        public PhotometricInterpretation PhotometricInterpretation
        {
            get
            {
                PhotometricInterpretation ret = PhotometricInterpretation.None;
                if (_imagePointer != IntPtr.Zero)
                {
                    TagTypes type;
                    object data;
                    // Iteration ends when IX_NextTag stops returning Ok.
                    Result result = WorkerImports.IX_FirstTag(_imagePointer, 0);
                    while ( result == Result.Ok)
                    {
                        int code = WorkerImports.IX_GetTagNumber(_imagePointer);
                        type = (TagTypes)WorkerImports.IX_GetTagType(_imagePointer);
                        if (code == 262 && type == TagTypes.Short)
                        {
                            WorkerImports.IX_GetTagDataPtr(_imagePointer, out data);
                            // For a Short tag the data comes back as a ushort array.
                            ushort[] shorts = (ushort[])data;
                            if (shorts.Length > 0)
                            {
                                ret = (PhotometricInterpretation)shorts[0];
                            }

                        }

                        result = WorkerImports.IX_NextTag(_imagePointer);


                    }
                }

                return ret;
            }

        }
    
		/// <summary>
		/// Each getter from here on asks the worker for a fresh description while attached, so
		/// every read costs a worker call and can report an error; when detached it returns the
		/// cached value.
		/// </summary>
		public int Width
		{
			get
			{
				RefreshData();
				return _data.width;
			}
		}

		public int Height
		{
			get
			{
				RefreshData();
				return _data.height;
			}
		}
     
		public int Stride
		{
			get
			{
				RefreshData();
				return _data.stride;
			}
		}

		public int Size
		{
			get
			{
				RefreshData();
				return _data.size;
			}
		}

		public ImageXFormat Format
		{
			get
			{
				RefreshData();
				return _data.format;
			}
		}    

		public Compression Compression
		{
			get
			{
				RefreshData();
				return _data.compression;
			}
		}

		public ColorSpace ColorSpace
		{
			get
			{
				RefreshData();
				return _data.colorSpace;
			}
		}


		public bool Progressive
		{
			get
			{
				RefreshData();
				return _data.progressive;
			}
		}


		public int BitsPerPixel
		{
			get
			{
				RefreshData();
				return _data.bitsPerPixel;
			}
		}


        /// <summary>
        /// Acts only for a CAD format: with a valid handle it reads the counts, copies each layout
        /// and layer into the lists, takes the unit from layout 0 and then closes the native CAD
        /// data. For example, 2 layouts and 0 layers give two CadLayout entries, no layer list and
        /// _HaveCadData true. In every case the resolution is rebuilt at the end.
        /// </summary>
        internal void UpdateFromQuery()
        {
            if (_data.format == ImageXFormat.Cad)
            {
                if (null == _handle)
                {
                    _handle = new SafeCadHandle();
                }

                if (!_handle.IsInvalid)
                {
                    WorkerImports.IX_QueryCadFormat(_handle.CadHandle, out _cadFileType, out _cadVersion, out _layercount, out _layoutcount, out _currentLayout);

                    // Set while the lists are filled; RetrieveLayout and RetrieveLayer read
                    // through the handle at this point.
                    _CadHandleValid = true;
  
                    if (_layoutcount > 0)
                    {
                        _cadlayouts = new ArrayList();

                        for (int i = 0; i < _layoutcount; i++)
                        {
                            _cadlayouts.Add( RetrieveLayout(i));
                        }

                        CadLayout layout = (CadLayout)_cadlayouts[0];
                        this._cadUnit = layout.Unit;
                    }
  
                    if (_layercount > 0)
                    {
                        _cadlayers = new ArrayList( _layercount);
                        for (int i = 0; i < _layercount ; i++)
                        {
                            _cadlayers.Add( RetrieveLayer(i));
                        }
                    }

 
                    // Assigning zero closes the native CAD data through ReleaseHandle; from here
                    // on Layout and Layer read only the cached lists.
                    _handle.CadHandle = IntPtr.Zero;
                    _CadHandleValid = false;

                    if ((_layoutcount > 0) || (_layercount > 0))
                    {
                        _HaveCadData = true;
                    }
                }

            }

            // Replaces the resolution built in the constructor with one made from the last cached
            // dimensions and units.
            resolution = new Resolution( _data.resolution.dimensions, _data.resolution.units);
        }


        public Resolution Resolution
        {
            get
            {
                return resolution;
            }
        }

        /// <summary>
        /// The image counts as attached while its worker pointer is non-zero; RefreshData calls the
        /// worker only then.
        /// </summary>
        internal bool IsAttached
        {
            get { return _imagePointer != IntPtr.Zero; }
        }

        internal IntPtr CadHandle
        {
            get
            {
                if (_handle != null)
                {
                    return _handle.CadHandle;
                }
                else
                {
                    return IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Returns cached values only; before UpdateFromQuery or after Release they are all zero.
        /// </summary>
        public void QueryCadFormat(out CadFileType cadFileType, out CadVersion cadVersion, out int layerCount, out int layoutCount)
        {
            cadFileType = (CadFileType)_cadFileType;
            cadVersion = (CadVersion)_cadVersion;
            layerCount = _layercount;
            layoutCount = _layoutcount;
        }

        /// <summary>
        /// Only the upper bound is checked: with 3 layouts, index 3 reports "Bad index: 3 out of
        /// range of 0 to 2", and with none it reports that no layouts exist. A negative index
        /// reaches the ArrayList indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public CadLayout Layout( int LayoutIndex)
        {
            if (LayoutIndex >= _layoutcount)
            {
                String helpString;
                if (_layoutcount > 0)
                {
                    helpString = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "Bad index: {0} out of range of 0 to {1}",
                                       LayoutIndex, _layoutcount -1);
                }
                else
                {
                    helpString = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "There are no layouts available");                
                }

                ErrorHandler.HandleError(typeof(ImageX), Result.ErrorInvalidOption, helpString);
            }
            return (CadLayout)_cadlayouts[LayoutIndex];
        }


        /// <summary>
        /// Also records the index as the current layer, which AssembleCadDataforWorker passes to
        /// the worker.
        /// </summary>
        public CadLayer Layer(int LayerIndex)
        {
            if (LayerIndex >= _layercount)
            {
                String helpString = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "Bad index: {0} out of range of 0 to {1}",
                                   LayerIndex, _layercount -1);
                ErrorHandler.HandleError(typeof(ImageX), Result.ErrorInvalidOption, helpString);
            }
            _currentLayer = LayerIndex;
            return (CadLayer)_cadlayers[LayerIndex];
        }

        /// <summary>
        /// Called only while UpdateFromQuery holds the handle open; checks handle validity, a file
        /// type of -1 and the index before asking the worker.
        /// </summary>
        private CadLayout RetrieveLayout( int LayoutIndex)
        {
            if (_handle.IsInvalid)
            {
                ErrorHandler.HandleError( typeof(ImageX), Result.ErrorInvalidHandle);
            }

            if (_cadFileType == -1)
            {
                ErrorHandler.HandleError( typeof(ImageX), Result.ErrorInvalidOption, "Not a cad file or QueryCadFormat not called first");
            }

            if (LayoutIndex >= _layoutcount)
            {
                String helpString = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "Bad index: {0} out of range of 0 to {1}",
                                   LayoutIndex, _layoutcount -1);
                ErrorHandler.HandleError( typeof(ImageX), Result.ErrorInvalidOption, helpString);
            }

            String name;
            double width, height;
            int unit;
            WorkerImports.IX_QueryCadLayout(_handle.CadHandle, LayoutIndex, out name, out width, out height, out unit);

            return new CadLayout( LayoutIndex, name, width, height, (CadUnit)unit);
        }

        /// <summary>
        /// Same checks as RetrieveLayout; the flags start false and the names empty before the
        /// worker fills them.
        /// </summary>
        private CadLayer RetrieveLayer(int LayerIndex)
        {
            String LayerName = "";
            String LayerDesc = "";
            bool frozen =false;
            bool locked = false;
            bool plottable = false;
            bool layerOn = false;
            bool inUse = false;

            if (_handle.IsInvalid)
            {
                ErrorHandler.HandleError(typeof(ImageX), Result.ErrorInvalidHandle);
            }

            if (_cadFileType == -1)
            {
                ErrorHandler.HandleError(typeof(ImageX), Result.ErrorInvalidOption, "Not a cad file or QueryCadFormat not called first");
            }

            if (LayerIndex >= _layercount)
            {
                String helpString = String.Format(System.Globalization.CultureInfo.CurrentUICulture, "Bad index: {0} out of range of 0 to {1}",
                                   LayerIndex, _layercount -1);
                ErrorHandler.HandleError(typeof(ImageX), Result.ErrorInvalidOption, helpString);
            }

            WorkerImports.IX_QueryCadLayer(_handle.CadHandle, LayerIndex, out LayerName, out LayerDesc, out frozen, out locked, out plottable, out layerOn, out inUse);

            return new CadLayer( LayerIndex, LayerName, LayerDesc, frozen, locked, plottable, layerOn, inUse);
        }

        /// <summary>
        /// Rebuilds a native CAD object from the cached counts, version, file type, unit and
        /// current layer, then pushes every cached layout and layer back into it. It returns at
        /// once when a live handle already exists or no CAD data was cached, so two calls in a row
        /// create one object.
        /// </summary>
        internal void AssembleCadDataforWorker(int currentLayout)
        {
            if (_CadHandleValid  || !_HaveCadData)
                return;

            if ((_handle == null) || (_handle.IsInvalid))
            {
                // A new SafeCadHandle replaces a missing or closed one; the worker fills it
                // through the ref parameter.
                _handle = new SafeCadHandle();
            }


            Result r = WorkerImports.IX_NewCadObject( _layercount, _layoutcount, currentLayout, _currentLayer, _cadVersion, _cadFileType, 
                                                      (int)_cadUnit, ref _handle);

            if (r != Result.Ok)
            {
                ErrorHandler.HandleError(typeof(ImageXData), r);
            }

            // An Ok result that leaves no handle is reported as a lack of resources.
            if (_handle.IsInvalid)
            {
                ErrorHandler.HandleError(typeof(ImageXData), Result.ErrorNoResources);
            }

            // Marks the handle as live so CloseCadDataHandle or Dispose will release it.
            _CadHandleValid = true;

            for (int i = 0; i < _layoutcount; i++)
            {
                CadLayout layout = (CadLayout)_cadlayouts[i];
                WorkerImports.IX_SetCadLayout(_handle.CadHandle, i, layout.Name, layout.Width, layout.Height);
            }

            for (int i = 0; i < _layercount; i++)
            {
                CadLayer layer = (CadLayer)_cadlayers[i];
                WorkerImports.IX_SetCadLayer(_handle.CadHandle, i, layer.LayerName, layer.LayerDescription, layer.Frozen, layer.InUse, layer.Locked, layer.Plottable, layer.LayerOn);
            }
        }

        /// <summary>
        /// Counterpart of AssembleCadDataforWorker: when the reference count reaches zero the
        /// native object is closed by assigning zero, and the flag is cleared either way.
        /// </summary>
        internal void CloseCadDataHandle()
        {
            if (_CadHandleValid)
            {
                if (_handle.DecrementRefCount() == 0)
                {
                    _handle.CadHandle = IntPtr.Zero;
                }
                _CadHandleValid = false;
            }
        }

        /// <summary>
        /// Errors are reported against the ImageX type rather than this object.
        /// </summary>
        void RefreshData()
		{
			if (IsAttached)
			{
				Result result = Result.Ok;
                result =  WorkerImports.IX_GetImageDescription(_imagePointer, ref _data);
                if (result != Result.Ok)
                {
                    ErrorHandler.HandleError(typeof(ImageX), result);
                }

			}
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose of this object
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed before the cleanup runs.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// called by both the user initiated Dispose() call as well as the garbage cleaner
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
            // The lock keeps concurrent Dispose calls from releasing the data twice.
            lock (lockThis)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        // Release drops the image link and the cached lists; any live CAD handle
                        // is then released the same way CloseCadDataHandle does it.
                        Release();

                        if (_CadHandleValid)
                        {
                            if (_handle.DecrementRefCount() == 0)
                            {
                                _handle.CadHandle = IntPtr.Zero;
                            }
                            _CadHandleValid = false;
                        }
                    }
                }
                // Marked disposed whether or not disposing is true, so later calls do nothing.
                this.disposed = true;
            }
		}


        internal bool IsDisposed
        {
            get { return this.disposed; }
        }

		#endregion


	}

    ///<summary>
    ///Holds Iptc tag information.
    ///</summary>
    [Serializable]
    public class ImageXIptcCollection : Collection<ImageXIptcData>
    {
       /// <summary>
        /// Creates an ImageXIptcCollection
        /// </summary>
        public ImageXIptcCollection()
        {}

        /// <summary>
        /// Copys another ImageXIptcCollection into this object
        /// </summary>
        /// <param name="copytag">ImageXIptcCollection to copy into this object</param>
        public ImageXIptcCollection(ImageXIptcCollection copytag)
        {
            // A null source gives an empty collection.
            if (copytag == null)
            {
                return;
            }

            // Adds the same tag objects, so both collections share them.
            foreach (ImageXIptcData tag in copytag)
            {
                Add(tag);
            }
        }

    }


    /// <summary>
    /// ImageXIptcData - Holds Iptc tag information.
    /// </summary>
    public class ImageXIptcData : IComparable
    {
        /// <summary>
        /// The type and length fields keep only the low 32 bits of the long values given.
        /// </summary>
        byte _record;
        byte _dataSet;
        uint _dataSetType;
        uint _dataSetLength;
        byte[] _dataField;

        /// <summary>
        /// Creates an ImageXIptcData object
        /// </summary>
        /// <param name="record">Record value.  Generally 1 or 2</param>
        /// <param name="dataSet">The Iptc Dataset type</param>
        /// <param name="dataSetType">2 for a string, 1 for a number</param>
        /// <param name="dataSetLength">the length of <paramref name="data"/> if it is binary</param>
        /// <param name="data">The binary data for the Iptc field.</param>
        public ImageXIptcData( byte record, byte dataSet, long dataSetType, long dataSetLength, object data)
        {
            _record = record;
            _dataSet = dataSet;
            // Masking keeps only the low 32 bits: 0x100000002 becomes 2.
            _dataSetType = (uint)(dataSetType & 0xffffffff);
            // The length is taken as given and is not checked against the array.
            _dataSetLength = (uint)(dataSetLength & 0xffffffff);
            if (data != null)
            {
                // Only a byte array is accepted; any other object type throws ImageXException
                // naming the object.
                if (data is Byte[])
                {
                    _dataField = (byte[])data;
                }
                else
                {
                    throw new ImageXException( Result.ErrorInternalFailure, " Unknown Iptc Object: " + data.ToString());
                }
            }
            else
            {
                // Null data gives an empty field.
                _dataField = new Byte[0];
            }
        }

        /// <summary>
        /// Creates an ImageXIptcData object
        /// </summary>
        /// <param name="record">Record value.  Generally 1 or 2</param>
        /// <param name="dataSet">The Iptc Dataset type</param>
        /// <param name="dataSetType">2 for a string, 1 for a number</param>
        /// <param name="data">The string value for the Iptc field. </param>
        public ImageXIptcData(byte record, byte dataSet, long dataSetType, string data)
        {
            _record = record;
            _dataSet = dataSet;
            _dataSetType = (uint)(dataSetType & 0xffffffff);
            if (data != null)
            {
                // Goes through the DataFieldString setter, which stores the ASCII bytes and their
                // count; the next line sets the same count again.
                DataFieldString = data;
                _dataSetLength = (uint)_dataField.Length;
            }
            else
            {
                String helpString = String.Format( System.Globalization.CultureInfo.CurrentUICulture, "A string must be passed in." );
                throw ( new System.ArgumentNullException( "data", helpString ) );
            }
        }

        /// <summary>
        /// Creates an ImageXIptcData object
        /// </summary>
        /// <param name="Record">Record value.  Generally 1 or 2</param>
        /// <param name="dataSet">The Iptc Dataset type</param>
        /// <param name="dataSetType">2 for a string, 1 for a number</param>
        /// <param name="data">The byte array value for the Iptc field. </param>
        public ImageXIptcData(byte Record, byte dataSet, long dataSetType, byte[] data )
        {
            _record = Record;
            _dataSet = dataSet;
            _dataSetType = (uint)(dataSetType & 0xffffffff);
            if (data != null)
            {
                // The caller's array is kept by reference, so later changes to it show in this
                // tag.
                _dataField = data;
                _dataSetLength = (uint)_dataField.Length;
            }
            else
            {
                String helpString = String.Format( System.Globalization.CultureInfo.CurrentUICulture, "A byte array must be passed in." );
                throw ( new System.ArgumentNullException( "data", helpString ) );
            }
        }

        /// <summary>
        /// Get or set the Record value
        /// </summary>
        public byte Record
        {
            get { return _record; }
            set { _record = value; }
        }

        /// <summary>
        /// Get or set the DataSet value
        /// </summary>
        public byte DataSet
        {
            get { return _dataSet; }
            set { _dataSet = value; }
        }

        /// <summary>
        /// Get or set the Dataset type
        /// </summary>
        public long DataSetType
        {
            get { return _dataSetType; }
            // Same 32-bit masking as the constructors.
            set { _dataSetType = (uint)(value & 0xffffffff); }
        }

        /// <summary>
        /// Get the length of <see cref="DataField"/>
        /// </summary>
        public long DataSetLength
        {
            // Follows the field's length, except after the object-taking constructor, where it is
            // the length passed in.
            get { return _dataSetLength; }
        }

        ///<summary>
        /// Get the binary data associated with this Iptc tag
        ///</summary>
        public byte[] DataField
        {
            get { return _dataField; }
            set 
            { 
                // The length follows the new array, which is read at once, so the value cannot be
                // null.
                _dataField = value;
                _dataSetLength = (uint)(value.GetLength(0));
            }
        }

        /// <summary>
        /// Get or set the Iptc data as a string.
        /// </summary>
        public string DataFieldString
        {
            get
            {
                // Type 2 is read as ASCII text: the bytes are converted to UTF-16 and then
                // decoded.
                if (_dataSetType == 2)
                {
                    Byte[] origstr = System.Text.Encoding.Convert( System.Text.Encoding.ASCII, 
                                                                   System.Text.Encoding.Unicode, 
                                                                   _dataField);
                    char[] chars = new char[System.Text.Encoding.Unicode.GetCharCount(origstr)];
                    System.Text.Encoding.Unicode.GetChars(origstr, 0, origstr.Length, chars, 0);
                    return new string(chars);
                }
                else
                {
                    //Return numbers as space delimited text
                    string temp = "";
                    // Any other type lists each byte in decimal, separated by single spaces: bytes
                    // 1, 20 and 255 give "1 20 255", and an empty field gives "".
                    foreach (Byte i in _dataField)
                    {
                        if (temp != "")
                            temp += " ";    // space delimiter
                        temp += i.ToString();
                    }
                    return temp;
                }
            }
            set 
            {
                // Encodes as UTF-16 and then converts to ASCII, so characters outside ASCII become
                // the ASCII encoder's replacement "?"; the dataset type is left unchanged.
                Byte[] newbytes = System.Text.Encoding.Convert( System.Text.Encoding.Unicode, System.Text.Encoding.ASCII,
                                                                System.Text.Encoding.Unicode.GetBytes( value) );

                _dataField = newbytes;
                _dataSetLength = (uint)newbytes.Length;
                
            }
        }

        #region IComparable Members

        /// <summary>
        /// This is here to support the ImageXIptcCollection
        /// </summary>
        /// <param name="obj">an object</param>
        /// <returns>0 if the objects are equal, else 1 or -1 depending on which is greater</returns>
        public int CompareTo(object obj)

        {
            // Orders by data length first, then record, dataset and type, then byte by byte;
            // lengths 3 and 5 give -1 whatever the records are. Equal fields sharing the same
            // array return 0 early, while equal contents in separate arrays reach the byte loop
            // and also return 0.
            if (obj is ImageXIptcData)
            {
                ImageXIptcData object2 = (ImageXIptcData)obj;
                if (obj == null) return 1;
                // We will do the smallest objects first.
                if ((_record == object2._record) && (_dataSet == object2._dataSet) &&
                    (_dataSetType == object2._dataSetType) && (_dataSetLength == object2._dataSetLength) &&
                    (_dataField == object2._dataField))
                    return 0;

                if (_dataSetLength > object2._dataSetLength) return 1;
                if (_dataSetLength < object2._dataSetLength) return -1;

                if (_record > object2._record) return 1;
                if (_record < object2._record) return -1;

                if (_dataSet > object2._dataSet) return 1;
                if (_dataSet < object2._dataSet) return -1;

                if (_dataSetType > object2._dataSetType) return 1;
                if (_dataSetType < object2._dataSetType) return -1;

                // The lengths are equal here, so both arrays are indexed over the same count.
                for (int i = 0; i < _dataSetLength; i++)
                {
                    if (_dataField[i] > object2._dataField[i]) return 1;
                    if (_dataField[i] < object2._dataField[i]) return -1;
                }

                return 0;

            }
            else
            {
                // A null argument sorts this object after it; any other non-IPTC object throws
                // ArgumentException.
                if (obj == null)
                    return 1;
                throw (new ArgumentException("object is not an ImageXIptcData object"));
            }
        }

        #endregion
    }
}
