using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using Drarivan.Common.Net;
using System.Reflection;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// ImagXpress API; provides control management, error checking, and event handling
    /// </summary>
    [ToolboxBitmap(typeof(ImagXpress), "ImagXpress.ico"), ComVisible(true)]
    public class ImagXpress : Component
    {
		#region Fields

        internal WorkerImports.DesignRunProc _designRun;        
        
        private Licensing _licensing = null;

        private IntPtr UNUSED_PARAM = IntPtr.Zero;
        private IntPtr _worker = IntPtr.Zero;

        private bool _disposed = false;
        private List<IDisposable> _picObjectsList;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="ImagXpress"/> class with 
        /// default settings.        
        /// </summary>
        public ImagXpress()
        {
            Initialize(null);
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ImagXpress"/> class with 
        /// default settings and adds the component to the <see cref="System.ComponentModel.Container"/> 
        /// that is passed in.          
        /// </summary>
        /// <param name="container"></param>
        public ImagXpress(System.ComponentModel.IContainer container)
        {
            Initialize(container);
        }

        private void Initialize(System.ComponentModel.IContainer container)
        {
            // Loading the worker DLL, creating the worker and building Licensing happen under the
            // same lock as Dispose, so they form one step per instance.
            lock (dllProtector)
            {
                // create instance of worker class                
                WorkerImports worker = new WorkerImports();

                // load dll from resource
                WorkerImports.LoadWorkerDllFromResource();

                // The delegate is kept in a field so the garbage collector cannot reclaim it while
                // the native worker holds the callback pointer passed to it below.
                _designRun = new WorkerImports.DesignRunProc(OnDesignRun);

                // initialize the worker object
                WorkerImports.IX_WrkrInit(out _worker, "Drarivan.ImagXpress13.Net.dll", IxControlType.DotNet,
                    _designRun, UNUSED_PARAM);

                if (container != null)
                {
                    container.Add(this);
                }
                // Licensing is bound to the worker handle, so it must be built after IX_WrkrInit
                // has filled _worker.
                _licensing = new Licensing(_worker);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        ///	<para>
        /// Adds a picture type object to the internal list of currently 
        /// attached picture objects.
        /// </para>
        ///	<para>
        /// This list is used when disposing of ImagXpress objects as
        /// well as when shutting down the ImagXpress Xcessory control.
        /// </para>
        /// </summary>
        /// <param name="picObject"></param>
        internal void Add(IDisposable picObject)
        {
            // The list is created on first use. Null entries are ignored, and the same object can
            // be added more than once.
            if (_picObjectsList == null)
            {
                _picObjectsList = new List<IDisposable>();
            }
            if (picObject != null)
            {
                _picObjectsList.Add(picObject);
            }
        }


        /// <summary>
        /// Removes a picture type object from the internal list
        /// </summary>
        /// <param name="picObject"></param>
        internal void Remove(IDisposable picObject)
        {
            // Removes only the first matching entry. A null argument or a list never created does
            // nothing.
            if ((_picObjectsList != null) && (picObject != null))
            {
                _picObjectsList.Remove(picObject);
            }
        }
        #endregion

        #region Destructors

        /// <summary>
        /// Destructor
        /// </summary>
        ~ImagXpress()
        {
            Dispose(false);
        }

        #endregion

        #region Dispose methods

        /// <summary>
        /// Releases the resources used by the <see cref="ImagXpress"/> class.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The lock is static, so disposing any instance waits while another instance loads or
            // initializes the shared worker DLL, and the reverse.
            lock (dllProtector)
            {
                if (!_disposed)
                {
                    try
                    {
                        // Attached picture objects and event handlers are managed, so they are
                        // touched only on an explicit Dispose. From the finalizer they may already
                        // have been collected, and only the native worker is released.
                        if (disposing)
                        {
                            // Remove all objects inside the list
                            if(_picObjectsList != null)
                            {
                                while (_picObjectsList.Count > 0)
                                {
                                    // Items are taken from the end and removed by reference only
                                    // after disposal. If an item's Dispose already detaches it
                                    // through Remove, the later List.Remove just returns false. As
                                    // long as Dispose adds nothing, each pass leaves the list at
                                    // least one entry shorter, so the loop ends.
                                    IDisposable obj = _picObjectsList[_picObjectsList.Count - 1];
                                    obj.Dispose();
                                    _picObjectsList.Remove(obj);
                                }
                            }
                            EventHelper.RemoveAllEventHandlers(this);
                        }

                        // release unmanaged resources
                        ReleaseUnmanagedResources();
                    }
                    finally
                    {
                        // Runs even if releasing the worker throws, so the instance is still
                        // marked disposed and a second Dispose call does nothing.
                        base.Dispose(disposing);
                        _disposed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs with or without managed disposal. The worker is freed only while attached. _worker
        /// is then zeroed, so IsAttached turns false and Worker throws from then on. The DLL unload
        /// runs whatever IsWorkerDllLoaded reported.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            // Clean up component
            // Detach control object from worker object if possible
            if (WorkerImports.IsWorkerDllLoaded())
            {
                if (IsAttached)
                {
                    WorkerImports.IX_WrkrDelete();
                    WorkerImports.IX_FreeWorkspace(_worker);                    
                }
                _worker = IntPtr.Zero;
            }

            // unload worker dll
            WorkerImports.UnloadWorkerDll();
        }

        #endregion

        #region Control Members

        /// <summary>
        /// True while a worker handle is held. Properties skip their native call when false.
        /// </summary>
        internal bool IsAttached
        {
            get
            {
                return _worker != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Displays contact information, copyright notice, 
        /// version, and build date.
        /// </summary>
        public void AboutBox()
        {
            using (Drarivan.Common.Net.AboutBox ab = new AboutBox())
            {
                ab.ShowDialog();
            }
        }

        /// <summary>
        /// Native callback that returns true only while the component is hosted in a designer, and
        /// false at run time.
        /// </summary>
        internal bool OnDesignRun(int dwID)
        {
            if (DesignMode)
            {
                // Since this is a non-visual control, unneeded at designtime                              
                return true;
            }         
            return false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the ImagXpress Licensing object.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Licensing Licensing
        {
            get
            {
                return _licensing;
            }
        }

        /// <summary>
        /// Gets current value of the _worker.
        /// </summary>
        /// <returns>Handle to the worker object.</returns>
        internal IntPtr Worker
        {
            get
            {
                // Zero if the worker was never created or has been released. Internal callers get
                // an exception instead of passing a zero handle to the worker.
                if (_worker == IntPtr.Zero)
                {
                    throw new ImagXpressException(
                        "An instance of the ImagXpress class must be initialized before you perform this operation.");
                }
                return _worker;
            }
        }

        /// <summary>
        /// Gets a string containing the current version of the Assembly.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> containing the current 
        /// version of the Assembly.
        /// </returns>
        [Browsable(false)]
        public string Version
        {
            get
            {
                // This is the version of the assembly that holds this class, not of the host
                // application.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Enables debug mode for ImagXpress.  This method is used 
        /// when collecting information for Technical Support.  This
        /// should not be used in a production version of your application.
        /// </summary>
        /// <returns>True if debug mode is set to true.</returns>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool Debug
        {
            get
            {
                // A detached instance reports false without calling the worker.
                bool debug = false;

                if (IsAttached)
                {
                    Result res = Result.Ok;

                    if ((res = WorkerImports.IX_GetDebug(_worker, out debug)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                // Keeps this component reachable until the native call returns. Without it the
                // finalizer could free the worker while the call still uses _worker.
                GC.KeepAlive(this);

                return debug;
            }
            set
            {
                if (IsAttached)
                {
                    Result res = Result.Ok;

                    if ((res = WorkerImports.IX_SetDebug(_worker, value)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets the name of the file where the debug information will be sent.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string DebugLogFile
        {
            get
            {
                Result res = Result.Ok;
                IntPtr toolkitString = IntPtr.Zero;
                // Unattached returns an empty string. A zero pointer from the worker becomes null
                // through PtrToStringUni.
                string logFile = String.Empty;

                if (IsAttached)
                {
                    if ((res = WorkerImports.IX_GetDebugLogFile(_worker, out toolkitString)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                    logFile = Marshal.PtrToStringUni(toolkitString);
                }
                GC.KeepAlive(this);

                return logFile;
            }
            set
            {
                if (IsAttached)
                {
                    Result res = Result.Ok;

                    if ((res = WorkerImports.IX_SetDebugLogFile(_worker, value)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the DebugErrorLevel property.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public DebugErrorLevel DebugErrorLevel
        {
            get
            {
                Result res = Result.Ok;
                // Production is returned when no worker is attached.
                DebugErrorLevel level = DebugErrorLevel.Production;

                if (IsAttached)
                {
                    if ((res = WorkerImports.IX_GetErrorLevel(_worker, out level)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                GC.KeepAlive(this);

                return level;
            }
            set
            {
                // The value is checked before the attach test, so an undefined level throws
                // InvalidEnumArgumentException even on a detached instance. Only the three named
                // levels ever reach the worker.
                switch (value)
                {
                    case DebugErrorLevel.Production:
                    case DebugErrorLevel.Development:
                    case DebugErrorLevel.Detailed:
                        if (IsAttached)
                        {
                            Result res = Result.Ok;

                            if ((res = WorkerImports.IX_SetErrorLevel(_worker, value)) != Result.Ok)
                            {
                                ErrorHandler.HandleError(
                                    this, res);
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    default:
                        throw new System.ComponentModel.InvalidEnumArgumentException(
                            "DebugErrorLevel", ((int)value), typeof(DebugErrorLevel));
                }
            }
        }

        /// <summary>
        /// Specifies the frequency for the progress event.  Must be between 1 and 100.
        /// </summary>
        [
        Browsable(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        DefaultValue(10),
        Description("Gets or sets how often the progress event will fire.")
]
        public int ProgressPercent
        {
            get
            {
                // A detached instance reports the default of 10 without calling the worker.
                int percent = 10;

                if (IsAttached)
                {
                    Result res = Result.Ok;

                    if ((res = WorkerImports.IX_GetProgressPercent(_worker, out percent)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                GC.KeepAlive(this);

                return percent;
            }
            set
            {
                // The accepted range is 1 to 100 inclusive, so 0 and 101 are both out of range.
                if (value < 1 || value > 100)
                {
                    string errorText = string.Format(CultureInfo.CurrentUICulture,
                          "Invalid percent: {0}, range is 1 to 100", value);
                    ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException(errorText);
                    ErrorHandler.HandleError(
                        this, Result.ErrorInvalidOption, errorText, ex);
                }

                if (IsAttached)
                {
                    Result res = Result.Ok;

                    if ((res = WorkerImports.IX_SetProgressPercent(_worker, value)) != Result.Ok)
                    {
                        ErrorHandler.HandleError(
                            this, res);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region Events

        #region ProgressEvents
        private ProgressEventHandler progressEventHandlerDelegate;

        /// <summary>
        /// A delegate for the <see cref="ProgressEventArgs"/> event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <see cref="ProgressEventHandler"/>
        public delegate void ProgressEventHandler(Object sender, ProgressEventArgs e);

        /// <summary>
        /// A <see cref="ProgressEventHandler"/> that is used when performing an Xpress operation
        /// </summary>
        public event ProgressEventHandler ProgressEvent
        {
            add
            {
                // After every add or remove, native progress reporting is on while at least one
                // handler remains and off once the last is removed, so the worker does no progress
                // work that nobody listens to.
                progressEventHandlerDelegate += value;

                bool enabled = (progressEventHandlerDelegate != null);

                WorkerImports.IX_SetProgressEnabled(_worker, enabled);
            }
            remove
            {
                progressEventHandlerDelegate -= value;

                bool enabled = (progressEventHandlerDelegate != null);

                WorkerImports.IX_SetProgressEnabled(_worker, enabled);
            }
        }
        internal void FireProgressEvent(ImageX image, ProgressEventInfo progressEventInfo)
        {
            // With no handler subscribed, no event args are built.
            if (progressEventHandlerDelegate != null)
            {
                ProgressEventArgs e = new ProgressEventArgs(image, progressEventInfo);
                progressEventHandlerDelegate(this, e);
            }
        }
        #endregion

        #region ImageStatus
        private ImageStatusEventHandler imageStatusEventHandlerDelegate;

        /// <summary>
        /// A delegate for the <see cref="ImageStatusEventArgs"/> event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <see cref="ImageStatusEventHandler"/>
        public delegate void ImageStatusEventHandler(Object sender, ImageStatusEventArgs e);

        /// <summary>
        /// A <see cref="ImageStatusEventHandler"/> that is used when performing an Xpress operation
        /// </summary>
        public event ImageStatusEventHandler ImageStatusEvent
        {
            add
            {
                // Same rule as ProgressEvent, applied to image-status notifications.
                imageStatusEventHandlerDelegate += value;

                bool enabled = (imageStatusEventHandlerDelegate != null);

                WorkerImports.IX_SetImageStatusEnabled(_worker, enabled);
            }
            remove
            {
                imageStatusEventHandlerDelegate -= value;

                bool enabled = (imageStatusEventHandlerDelegate != null);

                WorkerImports.IX_SetImageStatusEnabled(_worker, enabled);
            }
        }
        internal void FireImageStatusEvent(ImageX image, ImageStatusEventInfo imageStatusEventInfo)
        {
            if (imageStatusEventHandlerDelegate != null)
            {
                ImageStatusEventArgs e = new ImageStatusEventArgs(image, imageStatusEventInfo);
                imageStatusEventHandlerDelegate(this, e);
            }
        }
        #endregion

        #endregion

        #region DLL Protection
        /// <summary>
        /// Methods and properties for protecting the worker Dll from concurrent access.
        /// </summary>
        private static object dllProtector = new object();

        #endregion

    }
}
