using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Runtime.InteropServices;

namespace Grafix {
	/// <summary>
	/// Pixel and byte order helpers for the text image service.
	/// </summary>
	public sealed class GrafixTxt
	{
		public static uint htonl(uint value)
		{
			return (uint)IPAddress.HostToNetworkOrder((int)value);
		}

		/// <summary>
		/// Copies the rectangle's pixels as 32-bit ARGB values, row after row, into unmanaged
		/// memory that the caller frees with delete.
		/// </summary>
		public static unsafe int* GetBits(Bitmap bitmap, Rectangle r)
		{
			BitmapData data = bitmap.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try {
				int rowBytes = r.Width * 4;
				int* bits = (int*)Marshal.AllocHGlobal(rowBytes * r.Height);
				for(int row = 0; row < r.Height; row++){
					Buffer.MemoryCopy((byte*)data.Scan0 + row * data.Stride, bits + row * r.Width, rowBytes, rowBytes);
				}
				return bits;
			} finally {
				bitmap.UnlockBits(data);
			}
		}

		public static unsafe void delete(int* bits)
		{
			Marshal.FreeHGlobal(new IntPtr(bits));
		}
	}
}
