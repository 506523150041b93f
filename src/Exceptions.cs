using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// Thrown by the ImagXpress workspace and the classes without an exception of their own.
    /// Result holds the worker's code.
    /// </summary>
    [Serializable]
    public class ImagXpressException : Exception
    {
        private Result _result = Result.ErrorInternalFailure;

        public ImagXpressException(string message) : base(message)
        {
        }

        public ImagXpressException(Result result, string message) : base(message)
        {
            _result = result;
        }

        public ImagXpressException(Result result, string message, Exception innerException)
            : base(message, innerException)
        {
            _result = result;
        }

        /// <summary>
        /// The code that caused the exception.
        /// </summary>
        public Result Result
        {
            get { return _result; }
        }
    }

    /// <summary>
    /// Thrown by ImageX and ImageXData.
    /// </summary>
    [Serializable]
    public class ImageXException : ImagXpressException
    {
        public ImageXException(string message) : base(message)
        {
        }

        public ImageXException(Result result, string message) : base(result, message)
        {
        }

        public ImageXException(Result result, string message, Exception innerException)
            : base(result, message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown by Processor.
    /// </summary>
    [Serializable]
    public class ProcessorException : ImagXpressException
    {
        public ProcessorException(string message) : base(message)
        {
        }

        public ProcessorException(Result result, string message) : base(result, message)
        {
        }

        public ProcessorException(Result result, string message, Exception innerException)
            : base(result, message, innerException)
        {
        }
    }
}
