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
    ///  Press and Tap event args hold informations about a press and tap gesture.
	/// </summary>
	public class PressAndTapEventArgs : System.EventArgs
	{
		#region Object model
        /// <summary>
        /// This stays at the origin when the object is built with the public constructor.
        /// </summary>
        private Point _pressedFingerLocation = new Point(0, 0);
		/// <summary>
        /// Constructor
		/// </summary>
		public PressAndTapEventArgs()
		{
		}

		/// <summary>
		/// The finger position is copied once from the native event information.
		/// </summary>
		internal PressAndTapEventArgs(TouchPressAndTapEventInfo eventInfo)
		{
            _pressedFingerLocation.X = eventInfo.fingerX;
            _pressedFingerLocation.Y = eventInfo.fingerY;
		}
		#endregion

		#region Public Members
		/// <summary>
        ///  Gets the location of the pressed finger on the X and Y coordinates.
		/// </summary>
		public Point PressedFingerLocation
		{
			get
			{
                return _pressedFingerLocation;
			}
		}
		#endregion
	}
}
