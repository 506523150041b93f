using System;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// The licensing object of a workspace, bound to its worker handle.
    /// </summary>
    public class Licensing
    {
        private IntPtr _worker;

        internal Licensing(IntPtr worker)
        {
            _worker = worker;
        }
    }
}
