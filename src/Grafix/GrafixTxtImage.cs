using System;
using System.Drawing;
using System.Windows.Forms;
using XmlParsing;

namespace Grafix
{
	/// <summary>
	/// Class that handles all text drawing
	/// </summary>
	/// <remarks>
	/// <para>
	/// Class makes it easier to design a GrafixObject tree with drawing capabilities
	/// </para>
	/// </remarks>
	public class GrafixTxtImage : Grafix.Image
	{
		#region Constructors & Destructors
			public GrafixTxtImage(string text, XmlParsing.TextAttr properties)
			{
				_txt = text;
				_txtColor = properties._txtColor;
				_bkColor = properties._bkColor;
				try
				{
					_font = new Font(new FontFamily(properties._font), properties._size, properties._style);
				}
				catch(ArgumentException e)
				{
					// Just show what was attempted passed to the font constructor 
					if(e.ParamName == "emSize")
					{
						// Only a bad size is reported with a new message; any other
						// ArgumentException, such as an unknown font family name, is rethrown with
						// its stack intact.
						throw new System.ArgumentException("Invalid size specified");
					}
					else
					{
						throw;
					}
				}
			}
			
			public GrafixTxtImage()
			{
				_txt = "null";
				_txtColor = Color.FromArgb(255,255,255,255);
				_bkColor = Color.FromArgb(255,0,0,0);
				_font = new Font(new FontFamily("Tahoma"), 8, FontStyle.Regular);
			}
			
			// Turn on memory management if you don't have a using
			#region Resource Deallocation
				protected override void Dispose(bool disposing)
				{
					try
					{
						if( disposing )
						{
							// Dispose objects here
							if(_font != null)
							{
								_font.Dispose();
							}
						}
					}
					finally
					{
						base.Dispose( disposing );
					}
				}
			#endregion
		#endregion
		
		#region Accessors
			public unsafe void SetTxtColor(uint* red, uint* green, uint* blue, uint* alpha)
			{
				// Each channel must be 0 to 255 or FromArgb throws ArgumentException; values above
				// int.MaxValue wrap negative in the cast.
				_txtColor = Color.FromArgb((int)(*alpha), (int)(*red), (int)(*green), (int)(*blue));
			}
		
			public unsafe void SetBkColor(uint* red, uint* green, uint* blue, uint* alpha)
			{
				_bkColor =Color.FromArgb((int)(*alpha), (int)(*red), (int)(*green), (int)(*blue));
			}
			
			public int GetTxtColor()
			{
				return _txtColor.ToArgb();
			}
			
			public int GetBkColor()
			{
				return _bkColor.ToArgb();
			}
			
			public unsafe void SetTxt(sbyte *txt)
			{
				// Copies the string into a unicode string
				_txt = new string(txt);
			}
		#endregion
		
		#region Class Methods
			
			public override bool Draw(Graphics grfxInterface, Int32 x, Int32 y)
			{
				// Set the size of the message to the amount of space it requires
				Size measurement = TextRenderer.MeasureText(grfxInterface, _txt, _font);
				_size = measurement;
				// Text is drawn at (x, y), but the fill below starts at (0, 0), so the background
				// covers the text only when x and y are zero.
				Rectangle rect = new Rectangle(x, y, _size.Width + 1, _size.Height+1);
				
				// Pad this region so there's an offset from the border
				_size.Width += 2;
				_size.Height += 4;
				
				using(SolidBrush brush = new SolidBrush(_bkColor))
				{
					grfxInterface.FillRectangle(brush, 0, 0, _size.Width, _size.Height);
				}
				TextRenderer.DrawText(grfxInterface, _txt, _font, rect, _txtColor, _bkColor);
				
				return true;
			}
		#endregion
		
		#region Member Variables
			private string _txt;
			private Font _font;
			private Color _txtColor;
			private Color _bkColor;
		#endregion
	}
}
