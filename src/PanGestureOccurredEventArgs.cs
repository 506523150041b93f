using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Drarivan.ImagXpressSdk;

namespace Drarivan.ImagXpressSdk
{    
	/// <summary>
    ///  Pan gesture event args hold informations about a pan gesture.
	/// </summary>
	public class PanGestureOccurredEventArgs : System.EventArgs
	{
		#region Object model
        /// <summary>
        /// This stays at the origin when the object is built with the public constructor.
        /// </summary>
        private Point _totalDelta = new Point(0, 0);
		/// <summary>
        /// Constructor
		/// </summary>
		public PanGestureOccurredEventArgs()
		{
		}

		/// <summary>
		/// The native totals are copied into the point once. Later changes to eventInfo are not
		/// reflected.
		/// </summary>
		internal PanGestureOccurredEventArgs(TouchPanEventInfo eventInfo)
		{
            _totalDelta.X = eventInfo.totalDeltaX;
            _totalDelta.Y = eventInfo.totalDeltaY;
		}
		#endregion

		#region Public Members
		/// <summary>
        ///  Gets how far the pan gesture has moved on the X and Y coordinates since the begginning.
		/// </summary>
		public Point TotalDelta
		{
			get
			{
                return _totalDelta;
			}
		}
		#endregion
	}
}
