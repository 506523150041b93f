// Stand-in for the native worker DLL that the library loads from a resource (see README,
// "Stand-ins"). That DLL is not available, so this partial class does its work in managed code.
// This file: the DLL load count, the handle tables, the workspace (debug log, progress flags) and
// the processor's bookkeeping (events, progress, area and region, contrast method, background
// colour, log palette), with the helpers that every pixel operation of the other files goes through.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region Delegates

        /// <summary>
        /// Asked by the worker whether the control runs in a designer.
        /// </summary>
        internal delegate bool DesignRunProc(int dwID);

        #endregion

        #region Tables

        /// <summary>
        /// Every table is guarded by this lock; handles are never reused and zero is never one.
        /// </summary>
        private static readonly object Sync = new object();
        private static long _lastHandle;
        private static int _loadCount;
        private static int _workerCount;
        private static readonly Dictionary<IntPtr, StubWorkspace> Workspaces = new Dictionary<IntPtr, StubWorkspace>();
        private static readonly Dictionary<int, StubProcessor> Processors = new Dictionary<int, StubProcessor>();

        /// <summary>
        /// The entry of a table under a handle, or null.
        /// </summary>
        internal static T Find<TKey, T>(Dictionary<TKey, T> table, TKey key) where T : class
        {
            lock (Sync)
            {
                T item;
                table.TryGetValue(key, out item);
                return item;
            }
        }

        /// <summary>
        /// Adds an entry to a table under a new handle.
        /// </summary>
        internal static IntPtr Add<T>(Dictionary<IntPtr, T> table, T item)
        {
            IntPtr handle = NewHandle();
            lock (Sync)
            {
                table.Add(handle, item);
            }
            return handle;
        }

        /// <summary>
        /// Removes the entry under a handle from its table and returns it, or null.
        /// </summary>
        internal static T Take<TKey, T>(Dictionary<TKey, T> table, TKey key) where T : class
        {
            lock (Sync)
            {
                T item;
                if (table.TryGetValue(key, out item))
                {
                    table.Remove(key);
                }
                return item;
            }
        }

        internal static IntPtr NewHandle()
        {
            lock (Sync)
            {
                return new IntPtr(++_lastHandle);
            }
        }

        internal sealed class StubWorkspace
        {
            internal bool Debug;
            internal string DebugLogFile = String.Empty;
            internal IntPtr DebugLogFileString = IntPtr.Zero;
            internal DebugErrorLevel ErrorLevel = DebugErrorLevel.Production;
            internal int ProgressPercent = 10;
            internal bool ProgressEnabled;
            internal bool ImageStatusEnabled;
        }

        internal sealed class StubProcessor
        {
            internal StubWorkspace Workspace;
            internal Processor.ProcessorEventsDelegate Events;
            internal bool ProgressEnabled;
            internal int ProgressPercent = 10;
            internal ContrastMethod ContrastMethod = ContrastMethod.DefaultContrast;
            internal Color BackgroundColor = Color.Black;
            internal IntPtr LogPalette = IntPtr.Zero;
            internal bool AreaEnabled;
            internal Rectangle Area;
            internal bool RegionEnabled;
            internal List<Point> RegionPoints = new List<Point>();
            /// <summary>The region's outline (polygon), or null.</summary>
            internal Point[] RegionPolygon;
            /// <summary>The ellipse region's bounds, when the region is an ellipse.</summary>
            internal Rectangle? RegionEllipse;

            /// <summary>
            /// Which pixels an operation may change: null for all of them, else one flag a pixel
            /// (row by row) from the enabled area or region.
            /// </summary>
            internal bool[] Mask(int width, int height)
            {
                if (AreaEnabled)
                {
                    bool[] mask = new bool[width * height];
                    Rectangle r = Rectangle.Intersect(Area, new Rectangle(0, 0, width, height));
                    for (int y = r.Top; y < r.Bottom; y++)
                        for (int x = r.Left; x < r.Right; x++)
                            mask[y * width + x] = true;
                    return mask;
                }
                if (RegionEnabled && (RegionPolygon != null || RegionEllipse != null))
                {
                    bool[] mask = new bool[width * height];
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                            mask[y * width + x] = InRegion(x + 0.5, y + 0.5);
                    return mask;
                }
                return null;
            }

            private bool InRegion(double px, double py)
            {
                if (RegionEllipse != null)
                {
                    Rectangle e = RegionEllipse.Value;
                    double rx = e.Width / 2.0, ry = e.Height / 2.0;
                    if (rx <= 0 || ry <= 0) return false;
                    double dx = (px - (e.X + rx)) / rx, dy = (py - (e.Y + ry)) / ry;
                    return dx * dx + dy * dy <= 1.0;
                }
                // Even-odd rule over the polygon's edges.
                bool inside = false;
                Point[] p = RegionPolygon;
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                {
                    if ((p[i].Y > py) != (p[j].Y > py) &&
                        px < (double)(p[j].X - p[i].X) * (py - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X)
                    {
                        inside = !inside;
                    }
                }
                return inside;
            }
        }

        #endregion

        #region Worker DLL

        internal static void LoadWorkerDllFromResource()
        {
            lock (Sync)
            {
                _loadCount++;
            }
        }

        internal static bool IsWorkerDllLoaded()
        {
            lock (Sync)
            {
                return _loadCount > 0;
            }
        }

        internal static void UnloadWorkerDll()
        {
            lock (Sync)
            {
                if (_loadCount > 0)
                {
                    _loadCount--;
                }
            }
        }

        #endregion

        #region Workspace

        internal static Result IX_WrkrInit(out IntPtr worker, string assemblyName, IxControlType controlType,
            DesignRunProc designRun, IntPtr unused)
        {
            worker = IntPtr.Zero;
            if (!IsWorkerDllLoaded())
            {
                return Result.ErrorInternalFailure;
            }
            worker = NewHandle();
            lock (Sync)
            {
                Workspaces.Add(worker, new StubWorkspace());
                _workerCount++;
            }
            return Result.Ok;
        }

        internal static Result IX_WrkrDelete()
        {
            lock (Sync)
            {
                if (_workerCount == 0)
                {
                    return Result.ErrorInvalidHandle;
                }
                _workerCount--;
            }
            return Result.Ok;
        }

        internal static Result IX_FreeWorkspace(IntPtr worker)
        {
            StubWorkspace ws = Take(Workspaces, worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            if (ws.DebugLogFileString != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ws.DebugLogFileString);
                ws.DebugLogFileString = IntPtr.Zero;
            }
            return Result.Ok;
        }

        internal static StubWorkspace FindWorkspace(IntPtr worker)
        {
            return Find(Workspaces, worker);
        }

        /// <summary>
        /// Appends a line for a worker call to the workspace's debug log: every call at the
        /// Detailed level, failed calls at the others. Returns the result it was given.
        /// </summary>
        internal static Result Trace(StubWorkspace ws, Result result, [CallerMemberName] string call = "")
        {
            if (ws != null && ws.Debug && !String.IsNullOrEmpty(ws.DebugLogFile) &&
                (ws.ErrorLevel == DebugErrorLevel.Detailed || result != Result.Ok))
            {
                lock (ws)
                {
                    File.AppendAllText(ws.DebugLogFile, String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}",
                        DateTime.Now, call, result, Environment.NewLine));
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a workspace setting's body on a known workspace, logging the call.
        /// </summary>
        private static Result OnWorkspace(IntPtr worker, Action<StubWorkspace> body, [CallerMemberName] string call = "")
        {
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            body(ws);
            return Trace(ws, Result.Ok, call);
        }

        /// <summary>
        /// Reads a workspace setting into value, logging the call.
        /// </summary>
        private static Result FromWorkspace<T>(IntPtr worker, Func<StubWorkspace, T> read, out T value,
            [CallerMemberName] string call = "")
        {
            T result = default(T);
            Result status = OnWorkspace(worker, ws => result = read(ws), call);
            value = result;
            return status;
        }

        internal static Result IX_GetDebug(IntPtr worker, out bool debug)
        {
            return FromWorkspace(worker, ws => ws.Debug, out debug);
        }

        internal static Result IX_SetDebug(IntPtr worker, bool debug)
        {
            return OnWorkspace(worker, ws => ws.Debug = debug);
        }

        /// <summary>
        /// Hands out a pointer to the log file's name as a Unicode string that the workspace owns.
        /// </summary>
        internal static Result IX_GetDebugLogFile(IntPtr worker, out IntPtr fileName)
        {
            IntPtr value = IntPtr.Zero;
            Result result = OnWorkspace(worker, ws =>
            {
                if (ws.DebugLogFileString == IntPtr.Zero)
                {
                    ws.DebugLogFileString = Marshal.StringToHGlobalUni(ws.DebugLogFile);
                }
                value = ws.DebugLogFileString;
            });
            fileName = value;
            return result;
        }

        internal static Result IX_SetDebugLogFile(IntPtr worker, string fileName)
        {
            return OnWorkspace(worker, ws =>
            {
                ws.DebugLogFile = fileName ?? String.Empty;
                if (ws.DebugLogFileString != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ws.DebugLogFileString);
                    ws.DebugLogFileString = IntPtr.Zero;
                }
            });
        }

        internal static Result IX_GetErrorLevel(IntPtr worker, out DebugErrorLevel level)
        {
            return FromWorkspace(worker, ws => ws.ErrorLevel, out level);
        }

        internal static Result IX_SetErrorLevel(IntPtr worker, DebugErrorLevel level)
        {
            return OnWorkspace(worker, ws => ws.ErrorLevel = level);
        }

        internal static Result IX_GetProgressPercent(IntPtr worker, out int percent)
        {
            return FromWorkspace(worker, ws => ws.ProgressPercent, out percent);
        }

        internal static Result IX_SetProgressPercent(IntPtr worker, int percent)
        {
            return OnWorkspace(worker, ws => ws.ProgressPercent = percent);
        }

        internal static Result IX_SetProgressEnabled(IntPtr worker, bool enabled)
        {
            return OnWorkspace(worker, ws => ws.ProgressEnabled = enabled);
        }

        internal static Result IX_SetImageStatusEnabled(IntPtr worker, bool enabled)
        {
            return OnWorkspace(worker, ws => ws.ImageStatusEnabled = enabled);
        }

        #endregion

        #region Processor

        internal static Result IX_ProcessorInit(out int processorId, IntPtr worker)
        {
            processorId = 0;
            StubWorkspace ws = FindWorkspace(worker);
            if (ws == null)
            {
                return Result.ErrorInvalidHandle;
            }
            processorId = (int)NewHandle();
            lock (Sync)
            {
                Processors.Add(processorId, new StubProcessor { Workspace = ws });
            }
            return Trace(ws, Result.Ok);
        }

        internal static Result IX_ProcessorDelete(int processorId)
        {
            StubProcessor proc = Take(Processors, processorId);
            if (proc == null)
            {
                return Result.ErrorInvalidHandle;
            }
            return Trace(proc.Workspace, Result.Ok);
        }

        internal static StubProcessor FindProcessor(int processorId)
        {
            return Find(Processors, processorId);
        }

        /// <summary>
        /// Runs a processor setting's body on a known processor, logging the call.
        /// </summary>
        private static Result OnProcessor(int processorId, Action<StubProcessor> body, [CallerMemberName] string call = "")
        {
            StubProcessor proc = FindProcessor(processorId);
            if (proc == null)
            {
                return Result.ErrorInvalidHandle;
            }
            body(proc);
            return Trace(proc.Workspace, Result.Ok, call);
        }

        /// <summary>
        /// Reads a processor setting into value, logging the call.
        /// </summary>
        private static Result FromProcessor<T>(int processorId, Func<StubProcessor, T> read, out T value,
            [CallerMemberName] string call = "")
        {
            T result = default(T);
            Result status = OnProcessor(processorId, p => result = read(p), call);
            value = result;
            return status;
        }

        internal static Result IX_RegisterProcessorEventDelegate(int processorId, Processor.ProcessorEventsDelegate events)
        {
            return OnProcessor(processorId, p => p.Events = events);
        }

        internal static Result IX_ReleaseProcessorEventDelegate(int processorId)
        {
            return OnProcessor(processorId, p => p.Events = null);
        }

        internal static Result IX_SetProcessorProgressEnabled(int processorId, bool enabled)
        {
            return OnProcessor(processorId, p => p.ProgressEnabled = enabled);
        }

        internal static Result IX_GetProcessorProgressPercent(int processorId, out int percent)
        {
            return FromProcessor(processorId, p => p.ProgressPercent, out percent);
        }

        internal static Result IX_SetProcessorProgressPercent(int processorId, int percent)
        {
            return OnProcessor(processorId, p => p.ProgressPercent = percent);
        }

        internal static Result IX_SetContrastMethod(int processorId, ContrastMethod method)
        {
            return OnProcessor(processorId, p => p.ContrastMethod = method);
        }

        internal static Result IX_SetBackGroundColor(int processorId, int colorRef)
        {
            return OnProcessor(processorId, p => p.BackgroundColor = ColorTranslator.FromWin32(colorRef));
        }

        /// <summary>
        /// Keeps the pointer to a LOGPALETTE that ColorDepth's logical palette type reads.
        /// </summary>
        internal static Result IX_SetLogPaletteFile(int processorId, IntPtr logPalette)
        {
            return OnProcessor(processorId, p => p.LogPalette = logPalette);
        }

        #endregion

        #region Area and region

        /// <summary>
        /// Sets the area; enabling it turns the region off.
        /// </summary>
        internal static Result IX_Area(int processorId, bool enabled, int x, int y, int width, int height)
        {
            return OnProcessor(processorId, p =>
            {
                p.Area = new Rectangle(x, y, width, height);
                p.AreaEnabled = enabled;
                if (enabled) p.RegionEnabled = false;
            });
        }

        internal static Result IX_SetIPArea(int processorId, bool enabled)
        {
            return OnProcessor(processorId, p =>
            {
                p.AreaEnabled = enabled;
                if (enabled) p.RegionEnabled = false;
            });
        }

        internal static Result IX_GetIPArea(int processorId, out bool enabled)
        {
            return FromProcessor(processorId, p => p.AreaEnabled, out enabled);
        }

        internal static Result IX_RgnAddPoint(int processorId, int x, int y)
        {
            return OnProcessor(processorId, p => p.RegionPoints.Add(new Point(x, y)));
        }

        /// <summary>
        /// Makes the region from the points added so far and enables it, which turns the area off.
        /// </summary>
        internal static Result IX_RgnCreate(int processorId)
        {
            return OnProcessor(processorId, p =>
            {
                p.RegionPolygon = p.RegionPoints.ToArray();
                p.RegionEllipse = null;
                p.RegionPoints.Clear();
                p.RegionEnabled = true;
                p.AreaEnabled = false;
            });
        }

        /// <summary>
        /// Makes a rectangular or elliptic region. The rectangle's width and height fields hold
        /// its right and bottom edges.
        /// </summary>
        internal static Result IX_RgnCreateFromRect(int processorId, ProcessorRect rect, RegionType regionType)
        {
            return OnProcessor(processorId, p =>
            {
                Rectangle bounds = Rectangle.FromLTRB(rect.x, rect.y, rect.width, rect.height);
                p.RegionPoints.Clear();
                if (regionType == RegionType.Ellipse)
                {
                    p.RegionEllipse = bounds;
                    p.RegionPolygon = null;
                }
                else
                {
                    p.RegionEllipse = null;
                    p.RegionPolygon = new Point[] { new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top),
                        new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom) };
                }
                p.RegionEnabled = true;
                p.AreaEnabled = false;
            });
        }

        internal static Result IX_RgnDelete(int processorId)
        {
            return OnProcessor(processorId, p =>
            {
                p.RegionPoints.Clear();
                p.RegionPolygon = null;
                p.RegionEllipse = null;
                p.RegionEnabled = false;
            });
        }

        internal static Result IX_SetRgnEnabled(int processorId, bool enabled)
        {
            return OnProcessor(processorId, p =>
            {
                p.RegionEnabled = enabled;
                if (enabled) p.AreaEnabled = false;
            });
        }

        internal static Result IX_GetRgnEnabled(int processorId, out bool enabled)
        {
            return FromProcessor(processorId, p => p.RegionEnabled, out enabled);
        }

        #endregion

        #region Operation helpers

        /// <summary>
        /// Reports progress about every ProgressPercent percent of the rows, and once when done,
        /// to the processor's registered delegate while its progress is enabled.
        /// </summary>
        internal sealed class Progress
        {
            private readonly StubProcessor _proc;
            private int _lastPercent;

            internal Progress(StubProcessor proc)
            {
                _proc = proc;
            }

            internal void Rows(int done, int total)
            {
                if (_proc == null || !_proc.ProgressEnabled || _proc.Events == null || total <= 0)
                {
                    return;
                }
                int percent = (int)((long)done * 100 / total);
                if (percent < 100 && percent - _lastPercent >= Math.Max(1, _proc.ProgressPercent))
                {
                    _lastPercent = percent;
                    Send(percent, false);
                }
            }

            internal void Complete()
            {
                if (_proc != null && _proc.ProgressEnabled && _proc.Events != null)
                {
                    Send(100, true);
                }
            }

            private void Send(int percent, bool complete)
            {
                EventData data = new EventData();
                data.Id = IxEventId.ProgressEvent;
                data.progress.percentDone = percent;
                data.progress.isComplete = complete;
                _proc.Events(ref data);
            }
        }

        /// <summary>
        /// Runs an operation that changes an image: finds the image and the processor, runs the
        /// body, and when it succeeds keeps the pixels from before it for Blend. Logs the call.
        /// </summary>
        internal static Result Run(IntPtr image, int processorId, Func<StubImage, StubProcessor, Result> body,
            [CallerMemberName] string call = "")
        {
            StubImage img = FindImage(image);
            StubProcessor proc = FindProcessor(processorId);
            if (img == null || proc == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                StubImage before = img.Clone();
                Result result = body(img, proc);
                if (result == Result.Ok)
                {
                    img.Before = before;
                }
                return Trace(proc.Workspace, result, call);
            }
        }

        /// <summary>
        /// Runs a call that only reads an image (counts and results). Logs the call.
        /// </summary>
        internal static Result Query(IntPtr image, int processorId, Func<StubImage, StubProcessor, Result> body,
            [CallerMemberName] string call = "")
        {
            StubImage img = FindImage(image);
            StubProcessor proc = FindProcessor(processorId);
            if (img == null || proc == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                return Trace(proc.Workspace, body(img, proc), call);
            }
        }

        /// <summary>
        /// Maps each pixel's colour (its alpha byte is kept) inside the processor's area or
        /// region, reporting progress by rows.
        /// </summary>
        internal static void Apply(StubImage img, StubProcessor proc, Func<int, int> map)
        {
            int[] result = (int[])img.Pixels.Clone();
            bool[] mask = proc.Mask(img.Width, img.Height);
            for (int i = 0; i < result.Length; i++)
            {
                if (mask == null || mask[i])
                {
                    result[i] = map(result[i]);
                }
            }
            Commit(img, proc, result);
        }

        /// <summary>
        /// Writes the result of a pixel or filter operation (same size) into the image: only the
        /// pixels inside the processor's area or region change, and the alpha bytes stay. Reports
        /// progress by rows, then fits the depth to the new colours (StubImage.Fit).
        /// </summary>
        internal static void Commit(StubImage img, StubProcessor proc, int[] result)
        {
            bool[] mask = proc.Mask(img.Width, img.Height);
            Progress progress = new Progress(proc);
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0, i = y * img.Width; x < img.Width; x++, i++)
                {
                    if (mask == null || mask[i])
                    {
                        img.Pixels[i] = (int)(((uint)img.Pixels[i] & 0xFF000000u) | ((uint)result[i] & 0x00FFFFFFu));
                    }
                }
                progress.Rows(y + 1, img.Height);
            }
            img.Fit();
            progress.Complete();
        }

        /// <summary>
        /// Replaces the whole image by pixels of a new size (geometric operations), alpha bytes
        /// included, reporting progress, then fits the depth to the new colours.
        /// </summary>
        internal static void Reshape(StubImage img, StubProcessor proc, int width, int height, int[] pixels)
        {
            Progress progress = new Progress(proc);
            img.Width = width;
            img.Height = height;
            img.Pixels = pixels;
            img.Raw = null;
            progress.Rows(height / 2, Math.Max(1, height));
            img.Fit();
            progress.Complete();
        }

        #endregion
    }
}
