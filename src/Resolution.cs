using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// The resolution of an image. Attached to an image, it reads the image's current resolution
    /// from the worker; detached, it keeps the values it was built with.
    /// </summary>
    public class Resolution
    {
        private IntPtr _imagePointer = IntPtr.Zero;
        private ResolutionData _data;

        public Resolution()
        {
            _data.dimensions = new SizeF(0f, 0f);
            _data.units = GraphicsUnit.Inch;
        }

        public Resolution(SizeF dimensions, GraphicsUnit units)
        {
            _data.dimensions = dimensions;
            _data.units = units;
        }

        internal Resolution(IntPtr imagePointer) : this()
        {
            _imagePointer = imagePointer;
        }

        /// <summary>
        /// Cuts the link to the image; the last values read stay.
        /// </summary>
        internal void Detach()
        {
            Refresh();
            _imagePointer = IntPtr.Zero;
        }

        private void Refresh()
        {
            if (_imagePointer != IntPtr.Zero)
            {
                ImageXDataStructure data = new ImageXDataStructure();
                Result result = WorkerImports.IX_GetImageDescription(_imagePointer, ref data);
                if (result != Result.Ok)
                {
                    ErrorHandler.HandleError(typeof(ImageX), result);
                }
                _data = data.resolution;
            }
        }

        /// <summary>
        /// Dots per unit, horizontally (Width) and vertically (Height).
        /// </summary>
        public SizeF Dimensions
        {
            get
            {
                Refresh();
                return _data.dimensions;
            }
        }

        public GraphicsUnit Units
        {
            get
            {
                Refresh();
                return _data.units;
            }
        }
    }
}
