/*
 * Serves one client connection. It reads an XML plist request giving text and its formatting,
 * renders that text onto a canvas, and replies with a length-prefixed plist header followed by the
 * raw pixels. RunService drives the steps in order: receive, parse, draw, copy the bits, send the
 * header, and send the pixel bytes only when there was no error. One canvas is created with the
 * service and reused for every request. Argument errors and parse failures become the ERROR text
 * of the header instead of propagating.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using Grafix;
using XmlParsing;

namespace Service {
	public sealed class ImageService : ServiceStrategy
	{
		private Canvas _canvas;

		public ImageService()
		{
			_canvas = new Canvas();
		}
				
		private string ReceiveFromClient()
		{
			Socket clientSocket = GetSocket();
			byte[] bytesReceived = null;
			string xml = null;
			try {
				// The request may come in several pieces: read until the plist is closed or the client stops.
				System.IO.MemoryStream request = new System.IO.MemoryStream();
				// Poll waits up to 10 seconds (10,000,000 microseconds) for data. A timeout ends
				// the loop with whatever text has been decoded so far.
				while (clientSocket.Poll(10000000,SelectMode.SelectRead)){
					bytesReceived = new byte[clientSocket.Available];
					// A closed peer makes Poll report readable and Receive return 0, which ends
					// the loop.
					if(clientSocket.Receive(bytesReceived) == 0) break;
					request.Write(bytesReceived,0,bytesReceived.Length);
					UTF8Encoding utf8 = new UTF8Encoding();
					// The whole buffer is decoded on each pass, so a UTF-8 character split across
					// two reads is decoded correctly once both parts have arrived.
					xml = utf8.GetString(request.ToArray());
					if(xml.Contains("</plist>")) break;
				}
				
			} catch(SocketException) {
				return null;
			}
			// Null is returned on a socket error, or when no data arrives before the first poll
			// times out.
			return xml;
		}
				
		private bool SendXmlPlistToClient(int width, int height, string error)
		{
			XmlPlistWriter plist = new XmlPlistWriter();
			byte[] data = null;
			Socket clientSocket = GetSocket();
			try {					
				plist.WriteStartPlist();
				plist.WriteStartDict();
				plist.WritePair("WIDTH",width.ToString());
				plist.WritePair("HEIGHT",height.ToString());
				plist.WritePair("ERROR",error);
				// Four bytes per pixel. For example, a 100x20 image gives a DATASIZE of 8000, the
				// length of the pixel block sent after this header.
				uint size = (uint)(width * height * 4);
				plist.WritePair("DATASIZE",size.ToString());
				if(error == string.Empty){
					plist.WritePair("STATUS","Success");
				} else {
					plist.WritePair("STATUS","Failure");
				}
				plist.WritePair("AGENTID","WinXP");
				plist.WriteEndDict();
				plist.WriteEndPlist();
				data = plist.GetBytes();
				// The 4-byte length prefix is put in network byte order before being sent.
				int hold = (int)GrafixTxt.htonl((uint)data.Length);
				byte[] headbits = BitConverter.GetBytes(hold);
				try {
					clientSocket.Send(headbits, 4, SocketFlags.None);
					clientSocket.Send(data,data.Length,SocketFlags.None);
				} catch(SocketException) {
					return false;
				}
			} catch(SocketException){
				return false;
			}
			return true;
		}
		
		private unsafe bool SendImageBytesToClient(int* pBytes, int width, int height)
		{
			byte[] data;
			int size;
			Socket clientSocket = GetSocket();
			size = width * height * 4;
			data = new byte[size];
			try {
				// With a null pointer nothing is sent, but the method still returns true.
				if(pBytes != null) {
					IntPtr p = new IntPtr(pBytes);
					System.Runtime.InteropServices.Marshal.Copy(p,data,0,size);
					// The native buffer is freed before Send, so it is released even when sending
					// fails.
					GrafixTxt.delete(pBytes);
					clientSocket.Send(data,data.Length,SocketFlags.None);
				}								
			} catch(SocketException) {
				return false;
			}   
			return true;
		}
				
		protected override sealed void SetSocketOptions()
		{
			Socket clientSocket = GetSocket();
			// Blocking Receive calls give up after 2000 ms.
			clientSocket.ReceiveTimeout = 2000;
			// Linger is set last: Mono makes DontLinger false a zero-second linger, which resets
			// the connection on Close and loses the reply.
			clientSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.DontLinger,false);
			// With linger on for 10 seconds, Close waits for queued reply bytes to be sent, up to
			// that limit.
			clientSocket.LingerState = new LingerOption(true,10);
		}

		protected override sealed unsafe void RunService()
		{			
			GrafixTxtImage image = null;
			string error = string.Empty;
			int w,h;
			w = 0;
			h = 0;
			int* bits = null;
			string xml = ReceiveFromClient();
			if(xml != null){
				XmlPlistReader plist = new XmlPlistReader(xml);
				if(plist.Read()){
					string text = plist.GetText();
					TextAttr txt = plist.GetAttributes();					
					try {
						image = new GrafixTxtImage(text,txt);
						// The canvas is shared across requests, so clearing it removes the
						// previous request's pixels.
						_canvas.Clear();
						_canvas.DrawImage(image,1,1);
						w = image.GetWidth();
						h = image.GetHeight();
						// A region larger than the canvas throws ArgumentOutOfRangeException, an
						// ArgumentException, which the catch below turns into the error text.
						bits = _canvas.GetBits(0,0,image.GetWidth(),image.GetHeight());
					}catch (ArgumentException ae){
						error = ae.Message;
					} finally {
						if(image != null) image.Dispose();
					}
				} else error = "XML Plist Error: Dictionary not found";
			} else error = "Socket Error: No Text Attributes Read";
			// The header is always sent. Width and height stay 0 after a parse or socket error,
			// but hold the image size when only GetBits failed.
			if(SendXmlPlistToClient(w,h,error)){
				if(error == string.Empty){
					SendImageBytesToClient(bits,w,h);
				}
			} else if(bits != null) GrafixTxt.delete(bits);
		}		
		
		/// <summary>
		/// Call base Dispose [essential]
		/// </summary>
		protected override sealed void Dispose(bool b)
		{
			if(b)
			{
				base.Dispose(true);
			}
			else
			{
				base.Dispose(false);
			}
		}				
	}
}
