// Stand-in for the native worker DLL (see README, "Stand-ins"). This file: the view's medical display settings and the grayscale transforms.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    internal partial class WorkerImports
    {
        internal static Result IX_ApplyGrayscaleStandard(IntPtr image, int processorId, int brightness, int contrast)
        {
            throw new NotImplementedException();
        }

        internal static Result IX_ApplyGrayscaleMedical(IntPtr image, int processorId, ref MedicalData medical, ref LookupTableData modalityData, ref object modalityTable, int modalityEntries, ref LookupTableData valuesOfInterestData, ref object valuesOfInterestTable, int valuesOfInterestEntries)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDWindowWidth(IntPtr view, double windowWidth)
        {
            throw new NotImplementedException();
        }

        internal static double PS_GetMEDWindowWidth(IntPtr view)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDWindowCenter(IntPtr view, double windowCenter)
        {
            throw new NotImplementedException();
        }

        internal static double PS_GetMEDWindowCenter(IntPtr view)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDRescaleSlope(IntPtr view, double rescaleSlope)
        {
            throw new NotImplementedException();
        }

        internal static double PS_GetMEDRescaleSlope(IntPtr view)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDRescaleIntercept(IntPtr view, double rescaleIntercept)
        {
            throw new NotImplementedException();
        }

        internal static double PS_GetMEDRescaleIntercept(IntPtr view)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDPhotometricInterpretation(IntPtr view, short photometricInterpretation)
        {
            throw new NotImplementedException();
        }

        internal static short PS_GetMEDPhotometricInterpretation(IntPtr view)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDModalityLUT(IntPtr view, ref object table, int count, int firstValueMapped, int numberOfBits)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDModalityLUTEnabled(IntPtr view, bool enabled)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDValuesOfInterestLUT(IntPtr view, ref object table, int count, int firstValueMapped, int numberOfBits)
        {
            throw new NotImplementedException();
        }

        internal static void PS_SetMEDValuesOfInterestLUTEnabled(IntPtr view, bool enabled)
        {
            throw new NotImplementedException();
        }

        internal static int PS_GetIXError(IntPtr view, bool clear)
        {
            throw new NotImplementedException();
        }
    }
}
