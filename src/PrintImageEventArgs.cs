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
	/// Holds information about an image print event.
	/// </summary>
	public class PrintImageEventArgs : EventArgs
	{
		#region Object model
		Graphics _graphics;
		PrintType _printType;
		/// <summary>
		/// The print rectangle is expressed in _graphicsUnit, while the image rectangle is in image
		/// coordinates. The two are not in the same units.
		/// </summary>
		Rectangle _printRectangle = new Rectangle(0,0,0,0);
		/// <summary>
		/// Pixel is the unit used when no unit is supplied. The public constructor leaves the
		/// rectangles empty and Graphics null.
		/// </summary>
		GraphicsUnit _graphicsUnit = GraphicsUnit.Pixel;
		Rectangle _imageRectangle = new Rectangle(0,0,0,0);

		/// <summary>
        /// Constructor.
		/// </summary>
		public PrintImageEventArgs()
		{
		}

		internal PrintImageEventArgs(Graphics g, Rectangle printRectangle,
			GraphicsUnit graphicsUnit, Rectangle imageRectangle, PrintType printType)
		{
			_graphics = g;
			_printRectangle = printRectangle;
			_graphicsUnit = graphicsUnit;
			_imageRectangle = imageRectangle;
			_printType = printType;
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
		///  Page size in Graphics coordinates to print. 
		/// </summary>
		public Rectangle PrintRectangle
		{
			get
			{
				return _printRectangle;
			}
		}

		/// <summary>
        /// The mateasurement unit of Graphics object.
		/// </summary>
		public GraphicsUnit GraphicsUnit
		{
			get
			{
				return _graphicsUnit;
			}
		}

		/// <summary>
        /// Image rectangle in ImagXpress coordinates to print.
		/// </summary>
		public Rectangle ImageRectangle
		{
			get
			{
				return _imageRectangle;
			}
		}

		/// <summary>
        /// Type of the print action being performed.
		/// </summary>
		public PrintType PrintType
		{
			get
			{
				return _printType;
			}
		}

		#endregion
	}
}
