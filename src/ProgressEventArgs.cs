using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// The progress of an operation on an image.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private ImageX _image;
        private ProgressEventInfo _info;

        internal ProgressEventArgs(ImageX image, ProgressEventInfo info)
        {
            _image = image;
            _info = info;
        }

        public ImageX Image { get { return _image; } }

        /// <summary>
        /// Percent of the operation done, 0 to 100.
        /// </summary>
        public int PercentDone { get { return _info.percentDone; } }

        public bool IsComplete { get { return _info.isComplete; } }
    }

    /// <summary>
    /// The state of an image when a load ends.
    /// </summary>
    public class ImageStatusEventArgs : EventArgs
    {
        private ImageX _image;
        private ImageStatusEventInfo _info;

        internal ImageStatusEventArgs(ImageX image, ImageStatusEventInfo info)
        {
            _image = image;
            _info = info;
        }

        public ImageX Image { get { return _image; } }

        public ImageStatus Status { get { return _info.status; } }

        /// <summary>
        /// The error that ended the load; Ok when it completed.
        /// </summary>
        public Result Error { get { return _info.error; } }
    }
}
