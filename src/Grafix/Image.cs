/*
 * An abstract drawable image: a subclass draws itself through a Graphics and records its
 * dimensions in _size. A width or height of zero counts as not drawn yet, so GetWidth and
 * GetHeight throw until _size has been set.
 */
using System;
using System.Drawing;

namespace Grafix {
	/// <summary>
	/// Summary description for Image.
	/// Abstract class for holding image.
	/// </summary>
	public abstract class Image :IDisposable
	{		
		protected Size _size;
		
		public abstract bool Draw(Graphics grfxInterface, int x, int y);
		
		public int GetWidth()
		{
			if(_size.Width == 0) throw new InvalidOperationException("Width:  Image needs to be drawn first");
			return _size.Width;
		}

		public int GetHeight()
		{
			if(_size.Height == 0) throw new InvalidOperationException("Height:  Image needs to be drawn first");
			return _size.Height;
		}
		protected virtual void Dispose(bool b)
		{
			if(b)
			{
				IDisposable finalizeObject = (object)_size as IDisposable;
				if(finalizeObject != null)
				{
					finalizeObject.Dispose();
				}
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
