/*
 * Checks Canvas drawing and reading back. A red-on-blue GrafixTxtImage of "Hello" is drawn, and
 * the pixels read back are checked by colour. A region wider than the canvas must throw.
 */
using System;
using System.Drawing;
using Xunit;
using Grafix;
using XmlParsing;

namespace EggplantTIS.Tests
{
	public class CanvasTests
	{
		[Fact]
		public unsafe void DrawsTextInAskedColours()
		{
			TextAttr attr = new TextAttr();
			attr._size = 20;
			attr._txtColor = Color.FromArgb(255, 0, 0);
			attr._bkColor = Color.FromArgb(0, 0, 255);
			using(Canvas canvas = new Canvas(300, 100))
			using(GrafixTxtImage image = new GrafixTxtImage("Hello", attr))
			{
				canvas.Clear();
				Assert.True(canvas.DrawImage(image, 1, 1));
				int w = image.GetWidth(), h = image.GetHeight();
				// The w*h ints are compared with ToArgb values, and the block is freed below with
				// GrafixTxt.delete.
				int* bits = canvas.GetBits(0, 0, w, h);
				int text = 0;
				for(int i = 0; i < w * h; i++)
				{
					if(bits[i] == Color.Red.ToArgb()) text++;
				}
				Assert.Equal(Color.Blue.ToArgb(), bits[0]);
				Assert.Equal(Color.Blue.ToArgb(), bits[w * h - 1]);
				Assert.True(text > 20);
				GrafixTxt.delete(bits);
			}
		}

		[Fact]
		public void RegionBeyondTheCanvasIsRefused()
		{
			using(Canvas canvas = new Canvas(10, 10))
			{
				Assert.Throws<ArgumentOutOfRangeException>(() => { unsafe { canvas.GetBits(0, 0, 11, 10); } });
			}
		}
	}
}
