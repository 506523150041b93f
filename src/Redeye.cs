using System;
using System.Collections.Generic;

namespace Drarivan.ImagXpressSdk
{
    /// <summary>
    /// A rectangle around a red eye, with the confidence of the find.
    /// </summary>
    public class RedeyeRectangle
    {
        public int Xposition { get; set; }
        public int Yposition { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Confidence { get; set; }
    }

    /// <summary>
    /// The red-eye rectangles that AutoRemoveRedeye uses or reports.
    /// </summary>
    public class RedeyeCollection : IDisposable
    {
        private List<RedeyeRectangle> _rectangles = new List<RedeyeRectangle>();

        public int Count
        {
            get { return _rectangles.Count; }
        }

        public RedeyeRectangle this[int index]
        {
            get { return _rectangles[index]; }
        }

        public void Add(RedeyeRectangle rectangle)
        {
            _rectangles.Add(rectangle);
        }

        public void RemoveRectangle(int index)
        {
            _rectangles.RemoveAt(index);
        }

        public void Dispose()
        {
            _rectangles.Clear();
        }
    }
}
