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
    ///  Press and Hold event args hold informations about a press and hold gesture.
	/// </summary>
	public class PressAndHoldEventArgs : System.EventArgs
	{
		#region Object model
        /// <summary>
        /// This stays at the origin when the object is built with the public constructor.
        /// </summary>
        private Point _heldFingerLocation = new Point(0, 0);
		/// <summary>
        /// Constructor
		/// </summary>
		public PressAndHoldEventArgs()
		{
		}

		/// <summary>
		/// The finger position is copied once from the native event information.
		/// </summary>
		internal PressAndHoldEventArgs(TouchPressAndHoldEventInfo eventInfo)
		{
            _heldFingerLocation.X = eventInfo.fingerX;
            _heldFingerLocation.Y = eventInfo.fingerY;
		}
		#endregion

		#region Public Members
		/// <summary>
        ///  Gets the location of the held finger on the X and Y coordinates.
		/// </summary>
		public Point HeldFingerLocation
		{
			get
			{
                return _heldFingerLocation;
			}
		}
		#endregion
	}
}
