using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// Turns a failed Result into the exception of the class that reported it.
    /// </summary>
    internal static class ErrorHandler
    {
        internal static void HandleError(object sender, Result result)
        {
            HandleError(sender, result, null, null);
        }

        internal static void HandleError(object sender, Result result, string message)
        {
            HandleError(sender, result, message, null);
        }

        /// <summary>
        /// Throws a ProcessorException for a Processor, an ImageXException for ImageX and
        /// ImageXData, and an ImagXpressException for any other sender. A sender may be the
        /// instance or its Type. Without a message, the result's name is the message.
        /// </summary>
        internal static void HandleError(object sender, Result result, string message, Exception innerException)
        {
            if (String.IsNullOrEmpty(message))
            {
                message = result.ToString();
            }

            Type type = (sender as Type) ?? (sender != null ? sender.GetType() : null);

            if (type == typeof(Processor))
            {
                throw new ProcessorException(result, message, innerException);
            }
            if (type == typeof(ImageX) || type == typeof(ImageXData))
            {
                throw new ImageXException(result, message, innerException);
            }
            throw new ImagXpressException(result, message, innerException);
        }
    }
}
