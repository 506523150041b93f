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
	/// Holds information about an image paint event.
	/// </summary>
	public class PaintImageEventArgs : EventArgs
	{
		#region Object model
		Graphics _graphics;
		/// <summary>
		/// Rectangles start empty and the zoom starts at 1.0, so an instance built with the public
		/// constructor reports no area, no scaling and a null Graphics.
		/// </summary>
		Rectangle _viewRectangle = new Rectangle(0,0,0,0);
		Rectangle _logicalRectangle = new Rectangle(0,0,0,0);
		Rectangle _updateRectangle = new Rectangle(0,0,0,0);
		double _zoomFactor = 1.0;

		/// <summary>
        /// Creates a new instance of PaintImageEventAargs object.
		/// </summary>
		public PaintImageEventArgs()
		{
		}

		/// <summary>
		/// The Graphics object is passed in by the caller and only stored here.
		/// </summary>
		internal PaintImageEventArgs(Graphics g, Rectangle viewRectangle,
			Rectangle logicalRectangle, Rectangle updateRectangle,
			double zoomFactor)
		{
			_graphics = g;
			_viewRectangle = viewRectangle;
			_logicalRectangle = logicalRectangle;
			_updateRectangle = updateRectangle;
			_zoomFactor = zoomFactor;
		}

		#endregion

		#region Public Methods
		/// <summary>
        /// Gets a graphics object that can be used to draw.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return _graphics;
			}
		}

		/// <summary>
        /// Gets the rectangle of the actual image in view coordinates. 
		/// </summary>
		public Rectangle ViewRectangle
		{
			get
			{
				return _viewRectangle;
			}
		}

		/// <summary>
        /// Gets the rectangle of the actual image in logical coordinates.
		/// </summary>
		public Rectangle LogicalRectangle 
		{
			get
			{
				return _logicalRectangle;
			}
		}

		/// <summary>
        /// Gets the rectangle of the area that has changed in view coordinates. Region outside this 
        /// rectangle will only be repainted if the image is updated.
		/// </summary>
		public Rectangle UpdateRectangle 
		{
			get
			{
				return _updateRectangle;
			}
		}

		/// <summary>
        /// Gets the factor by which the image is currently zoomed.
		/// </summary>
		public double ZoomFactor
		{
			get
			{
				return _zoomFactor;
			}
		}

		#endregion

	}
}
