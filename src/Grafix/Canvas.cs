/*
 * An off-screen bitmap with a Graphics bound to it. Images draw themselves onto it, and callers
 * then pull a rectangle of its pixels as a native int pointer from GrafixTxt.GetBits. The
 * parameterless constructor sizes the bitmap to the screen working area. Clear resets the pixels
 * to transparent before the next drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grafix {
	/// <summary>
	/// Summary description for Canvas.
	/// </summary>
	public class Canvas : IDisposable
	{
		private Bitmap _bitmap;
		private Graphics _grfx;
				
		protected void Init(){
			_grfx = Graphics.FromImage(_bitmap);
		}
		public Canvas(int width, int height){
			_bitmap = new Bitmap(width,height);
			_grfx = Graphics.FromImage(_bitmap);
		}
		public Canvas() 
		{
			_bitmap = new Bitmap(SystemInformation.WorkingArea.Right,SystemInformation.WorkingArea.Bottom);
			_grfx = Graphics.FromImage(_bitmap);
		}
				
		public void Clear()
		{				
			// An alpha of 0 leaves the cleared area fully transparent, not opaque black.
			Color c = Color.FromArgb(0,0,0,0);
			_grfx.Clear(c);
		}
				
		public bool DrawImage(Image image, int x, int y)
		{
			return image.Draw(_grfx,x,y);
		}
				
		public unsafe int* GetBits(int x, int y, int width, int height)
		{
			Rectangle r = new Rectangle(x,y,width,height);
			Rectangle bounds = new Rectangle(0,0,_bitmap.Width,_bitmap.Height);
			// Negative sizes are rejected before the containment test. For example, on a 1280x1024
			// canvas, the region (0,0,1300,20) is not contained in the bounds and throws.
			if(width < 0 || height < 0 || !bounds.Contains(r))
				throw new ArgumentOutOfRangeException("width", "Requested region exceeds the canvas size");
			// The caller owns the returned buffer; ImageService frees it with GrafixTxt.delete.
			return GrafixTxt.GetBits(_bitmap,r);
		}

		public unsafe int* GetBits()
		{
			Rectangle r = new Rectangle(0,0,_bitmap.Width,_bitmap.Height);
			return GrafixTxt.GetBits(_bitmap,r);
		}

		protected virtual void Dispose(bool b)
		{
			if(b)
			{
				IDisposable idx;
				idx = _bitmap;
				if(idx != null) idx.Dispose();
				idx = _grfx;
				if(idx != null) idx.Dispose();
			}
			else
			{
			}
		}
	
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
