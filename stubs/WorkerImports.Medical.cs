// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: the view's medical display settings and the grayscale transforms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        #region Medical settings

        /// <summary>
        /// A lookup table: its entries, the input value of the first entry, the bits of an entry
        /// (8 or 16) and whether it is enabled.
        /// </summary>
        internal sealed class StubLut
        {
            internal int[] Entries;
            internal int First;
            internal int Bits = 8;
            internal bool Enabled;

            internal bool Active
            {
                get { return Enabled && Entries != null && Entries.Length > 0; }
            }

            /// <summary>
            /// The entry for a value; values before the first or past the last entry take that
            /// entry.
            /// </summary>
            internal int Map(double value)
            {
                int i = (int)Math.Round(value) - First;
                return Entries[Math.Max(0, Math.Min(Entries.Length - 1, i))];
            }

            /// <summary>
            /// Reads a table's bytes: one entry a byte at 8 bits, little-endian pairs at 16 bits.
            /// Returns false for a table that is not a byte array or a width that is neither.
            /// </summary>
            internal bool Set(object table, int count, int firstValueMapped, int numberOfBits)
            {
                byte[] bytes = table as byte[];
                if ((bytes == null && table != null) || (numberOfBits != 8 && numberOfBits != 16))
                {
                    return false;
                }
                count = bytes == null ? 0 : Math.Max(0, Math.Min(count, bytes.Length));
                int[] entries = new int[numberOfBits == 8 ? count : count / 2];
                for (int i = 0; i < entries.Length; i++)
                {
                    entries[i] = numberOfBits == 8 ? bytes[i] : bytes[2 * i] | (bytes[2 * i + 1] << 8);
                }
                Entries = entries;
                First = firstValueMapped;
                Bits = numberOfBits;
                return true;
            }
        }

        /// <summary>
        /// The medical display settings and the pipeline that turns a value into a display gray:
        /// rescale (or the modality table when enabled), then the window (or the values-of-interest
        /// table when enabled), inverted for Monochrome1.
        /// </summary>
        internal sealed class StubMedical
        {
            internal double WindowWidth = 256;
            internal double WindowCenter = 128;
            internal double RescaleSlope = 1;
            internal double RescaleIntercept;
            internal MedicalPhotometricInterpretation Photometric = MedicalPhotometricInterpretation.Monochrome2;
            internal StubLut Modality = new StubLut();
            internal StubLut ValuesOfInterest = new StubLut();

            /// <summary>
            /// The display gray, 0 to 255, of a raw value.
            /// </summary>
            internal int Display(int raw)
            {
                double value = Modality.Active ? Modality.Map(raw) : raw * RescaleSlope + RescaleIntercept;
                int gray = ValuesOfInterest.Active
                    ? ValuesOfInterest.Map(value) * 255 / ((1 << ValuesOfInterest.Bits) - 1)
                    : Clamp((int)Math.Round((value - (WindowCenter - WindowWidth / 2)) * 255 / WindowWidth));
                return Photometric == MedicalPhotometricInterpretation.Monochrome1 ? 255 - gray : gray;
            }

            /// <summary>
            /// Fills the window from an image's lowest and highest value, with rescale 1 and 0.
            /// </summary>
            internal void Fill(StubImage img)
            {
                int low = int.MaxValue, high = int.MinValue;
                for (int i = 0; i < img.Pixels.Length; i++)
                {
                    int v = Value(img, i);
                    low = Math.Min(low, v);
                    high = Math.Max(high, v);
                }
                WindowCenter = (low + high) / 2.0;
                WindowWidth = Math.Max(1, high - low);
                RescaleSlope = 1;
                RescaleIntercept = 0;
            }

            /// <summary>
            /// Every pixel of an image through the pipeline, as opaque grays.
            /// </summary>
            internal int[] Render(StubImage img)
            {
                int[] result = new int[img.Pixels.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    int g = Display(Value(img, i));
                    result[i] = Rgb(g, g, g);
                }
                return result;
            }
        }

        /// <summary>
        /// The value a pixel feeds the medical pipeline: its raw value in a high-gray image, else
        /// its gray level.
        /// </summary>
        private static int Value(StubImage img, int i)
        {
            return img.BitsPerPixel == 16 && img.Raw != null ? img.Raw[i] : Gray(img.Pixels[i]);
        }

        #endregion

        #region Views

        private static readonly Dictionary<IntPtr, StubView> Views = new Dictionary<IntPtr, StubView>();

        /// <summary>
        /// A view: the image it shows, its medical settings, the last error of a setting, and the
        /// call that repaints it.
        /// </summary>
        internal sealed class StubView
        {
            internal IntPtr Image;
            internal Action Repaint;
            internal StubMedical Medical = new StubMedical();
            internal Result Error;
        }

        private static StubView FindView(IntPtr view)
        {
            return Find(Views, view);
        }

        /// <summary>
        /// Makes a view; repaint is called whenever its display settings change.
        /// </summary>
        internal static Result IX_CreateView(out IntPtr view, Action repaint)
        {
            view = Add(Views, new StubView { Repaint = repaint });
            return Result.Ok;
        }

        internal static Result IX_DeleteView(IntPtr view)
        {
            return Take(Views, view) != null ? Result.Ok : Result.ErrorInvalidHandle;
        }

        /// <summary>
        /// Sets the image a view shows (zero for none) and fills its window from the image.
        /// </summary>
        internal static Result IX_SetViewImage(IntPtr view, IntPtr image)
        {
            StubView v = FindView(view);
            StubImage img = FindImage(image);
            if (v == null || (img == null && image != IntPtr.Zero))
            {
                return Result.ErrorInvalidHandle;
            }
            v.Image = image;
            if (img != null)
            {
                lock (img)
                {
                    v.Medical.Fill(img);
                }
            }
            return Trace(img == null ? null : img.Workspace, Result.Ok);
        }

        /// <summary>
        /// Writes the view's image as 32-bit ARGB rows (top-down) into bits: a high-gray image
        /// through the medical settings, any other image as its own colours.
        /// </summary>
        internal static Result IX_RenderView(IntPtr view, int stride, IntPtr bits)
        {
            StubView v = FindView(view);
            StubImage img = v == null ? null : FindImage(v.Image);
            if (img == null)
            {
                return Result.ErrorInvalidHandle;
            }
            lock (img)
            {
                int[] pixels = img.BitsPerPixel == 16 && img.Raw != null ? v.Medical.Render(img) : img.Pixels;
                for (int y = 0; y < img.Height; y++)
                {
                    Marshal.Copy(pixels, y * img.Width, new IntPtr(bits.ToInt64() + (long)y * stride), img.Width);
                }
            }
            return Trace(img.Workspace, Result.Ok);
        }

        /// <summary>
        /// Changes a view's settings and repaints it. A setting the body refuses records
        /// ErrorInvalidPropertyValue as the view's error and keeps the old value; a good one
        /// records Ok.
        /// </summary>
        private static void Change(IntPtr view, Func<StubMedical, bool> body)
        {
            StubView v = FindView(view);
            if (v == null)
            {
                return;
            }
            v.Error = body(v.Medical) ? Result.Ok : Result.ErrorInvalidPropertyValue;
            if (v.Repaint != null)
            {
                v.Repaint();
            }
        }

        /// <summary>
        /// Reads a view's setting, recording Ok as its error; an unknown view gives the default.
        /// </summary>
        private static T Read<T>(IntPtr view, Func<StubMedical, T> body)
        {
            StubView v = FindView(view);
            if (v == null)
            {
                return default(T);
            }
            v.Error = Result.Ok;
            return body(v.Medical);
        }

        #endregion

        #region PS_ imports

        internal static void PS_SetMEDWindowWidth(IntPtr view, double windowWidth)
        {
            Change(view, m =>
            {
                if (windowWidth <= 0)
                {
                    return false;
                }
                m.WindowWidth = windowWidth;
                return true;
            });
        }

        internal static double PS_GetMEDWindowWidth(IntPtr view)
        {
            return Read(view, m => m.WindowWidth);
        }

        internal static void PS_SetMEDWindowCenter(IntPtr view, double windowCenter)
        {
            Change(view, m => { m.WindowCenter = windowCenter; return true; });
        }

        internal static double PS_GetMEDWindowCenter(IntPtr view)
        {
            return Read(view, m => m.WindowCenter);
        }

        internal static void PS_SetMEDRescaleSlope(IntPtr view, double rescaleSlope)
        {
            Change(view, m => { m.RescaleSlope = rescaleSlope; return true; });
        }

        internal static double PS_GetMEDRescaleSlope(IntPtr view)
        {
            return Read(view, m => m.RescaleSlope);
        }

        internal static void PS_SetMEDRescaleIntercept(IntPtr view, double rescaleIntercept)
        {
            Change(view, m => { m.RescaleIntercept = rescaleIntercept; return true; });
        }

        internal static double PS_GetMEDRescaleIntercept(IntPtr view)
        {
            return Read(view, m => m.RescaleIntercept);
        }

        internal static void PS_SetMEDPhotometricInterpretation(IntPtr view, short photometricInterpretation)
        {
            Change(view, m =>
            {
                if (!Enum.IsDefined(typeof(MedicalPhotometricInterpretation), (int)photometricInterpretation))
                {
                    return false;
                }
                m.Photometric = (MedicalPhotometricInterpretation)photometricInterpretation;
                return true;
            });
        }

        internal static short PS_GetMEDPhotometricInterpretation(IntPtr view)
        {
            return Read(view, m => (short)m.Photometric);
        }

        internal static void PS_SetMEDModalityLUT(IntPtr view, ref object table, int count, int firstValueMapped, int numberOfBits)
        {
            object t = table;
            Change(view, m => m.Modality.Set(t, count, firstValueMapped, numberOfBits));
        }

        internal static void PS_SetMEDModalityLUTEnabled(IntPtr view, bool enabled)
        {
            EnableTable(view, m => m.Modality, enabled);
        }

        internal static void PS_SetMEDValuesOfInterestLUT(IntPtr view, ref object table, int count, int firstValueMapped, int numberOfBits)
        {
            object t = table;
            Change(view, m => m.ValuesOfInterest.Set(t, count, firstValueMapped, numberOfBits));
        }

        internal static void PS_SetMEDValuesOfInterestLUTEnabled(IntPtr view, bool enabled)
        {
            EnableTable(view, m => m.ValuesOfInterest, enabled);
        }

        /// <summary>
        /// Turns one of a view's tables on or off; this records no error, so the table's own
        /// outcome stays the view's last error.
        /// </summary>
        private static void EnableTable(IntPtr view, Func<StubMedical, StubLut> table, bool enabled)
        {
            StubView v = FindView(view);
            if (v != null)
            {
                table(v.Medical).Enabled = enabled;
                v.Repaint?.Invoke();
            }
        }

        /// <summary>
        /// The view's last error (ErrorInvalidHandle for an unknown view), cleared when asked.
        /// </summary>
        internal static int PS_GetIXError(IntPtr view, bool clear)
        {
            StubView v = FindView(view);
            if (v == null)
            {
                return (int)Result.ErrorInvalidHandle;
            }
            int error = (int)v.Error;
            if (clear)
            {
                v.Error = Result.Ok;
            }
            return error;
        }

        #endregion

        #region Grayscale transforms

        /// <summary>
        /// Brightness then contrast on a gray image: brightness is added to each gray, and
        /// contrast c stretches the grays from c/2 to 255 - c/2 over 0 to 255. A colour image is
        /// refused; the result is 8-bit gray.
        /// </summary>
        internal static Result IX_ApplyGrayscaleStandard(IntPtr image, int processorId, int brightness, int contrast)
        {
            return Run(image, processorId, (img, proc) =>
            {
                if (!AllGray(img))
                {
                    return Result.ErrorInvalidFormat;
                }
                double scale = 255.0 / Math.Max(1, 255 - contrast);
                Apply(img, proc, argb =>
                {
                    int g = Clamp((int)Math.Round((Red(argb) + brightness - contrast / 2.0) * scale));
                    return Rgb(g, g, g);
                });
                ToGray8(img);
                return Result.Ok;
            });
        }

        /// <summary>
        /// The medical display pipeline applied to the image's values (raw values of a high-gray
        /// image, else gray levels), leaving an 8-bit gray image.
        /// </summary>
        internal static Result IX_ApplyGrayscaleMedical(IntPtr image, int processorId, ref MedicalData medical, ref LookupTableData modalityData, ref object modalityTable, int modalityEntries, ref LookupTableData valuesOfInterestData, ref object valuesOfInterestTable, int valuesOfInterestEntries)
        {
            StubMedical m = new StubMedical
            {
                WindowWidth = medical.windowWidth,
                WindowCenter = medical.windowCenter,
                RescaleSlope = medical.rescaleSlope,
                RescaleIntercept = medical.rescaleIntercept,
                Photometric = medical.photometricInterpretation,
            };
            m.Modality.Enabled = modalityData.enabled;
            m.ValuesOfInterest.Enabled = valuesOfInterestData.enabled;
            bool valid = m.WindowWidth > 0
                && Enum.IsDefined(typeof(MedicalPhotometricInterpretation), m.Photometric)
                && m.Modality.Set(modalityTable, modalityEntries, modalityData.firstValueMapped, modalityData.numberOfBits)
                && m.ValuesOfInterest.Set(valuesOfInterestTable, valuesOfInterestEntries,
                    valuesOfInterestData.firstValueMapped, valuesOfInterestData.numberOfBits);
            return Run(image, processorId, (img, proc) =>
            {
                if (!valid)
                {
                    return Result.ErrorInvalidPropertyValue;
                }
                Commit(img, proc, m.Render(img));
                ToGray8(img);
                return Result.Ok;
            });
        }

        private static bool AllGray(StubImage img)
        {
            foreach (int p in img.Pixels)
            {
                if (Red(p) != Green(p) || Green(p) != Blue(p))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// After a grayscale transform: an image without alpha whose pixels are all gray becomes
        /// 8-bit gray.
        /// </summary>
        private static void ToGray8(StubImage img)
        {
            if (!img.HasAlpha && AllGray(img))
            {
                img.BitsPerPixel = 8;
                img.Palette = GrayPalette(8);
                img.ColorSpace = ColorSpace.Gray;
                img.Raw = null;
            }
        }

        #endregion
    }
}
