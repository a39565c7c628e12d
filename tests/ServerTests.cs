/*
 * Drives the TIS server over TCP and drives its form through reflection. ServerFixture builds one
 * Form1 and one TCPServer and starts them, and every test in ServerTests shares them. Request
 * sends a plist and reads a length-prefixed XML reply into key/value pairs, keeping all bytes
 * after it as pixels. Serves probes a port, and Member reaches the form's private fields and
 * handlers so that tests can type ports and press buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using TCP;

namespace EggplantTIS.Tests
{
	/// <summary>
	/// The form and the server, started as Program.Main starts them. One Form1 per process:
	/// a second one is refused by the single-instance check.
	/// </summary>
	public class ServerFixture
	{
		public readonly Form1 Form = new Form1();
		public readonly TCPServer Server = new TCPServer();

		public ServerFixture()
		{
			Program.Start(Form, Server);
		}
	}

	public class ServerTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Left open after the colours so that each test can append its own TEXTSIZE pair and then
		/// close dict and plist.
		/// </summary>
		private const string Hello = "<plist version=\"1.0\"><dict><key>TEXT</key><string>Hello</string>"
			+ "<key>TEXTCOLOR</key><string>#FF0000</string><key>TEXTBACKGROUNDCOLOR</key><string>#0000FF</string>";
		private readonly ServerFixture _app;

		public ServerTests(ServerFixture app)
		{
			_app = app;
		}

		private static Dictionary<string, string> Request(int port, string xml, out byte[] pixels)
		{
			using(TcpClient client = new TcpClient("127.0.0.1", port))
			{
				NetworkStream stream = client.GetStream();
				// In two pieces, as a request larger than one packet comes.
				byte[] request = System.Text.Encoding.UTF8.GetBytes(xml);
				stream.Write(request, 0, request.Length / 2);
				System.Threading.Thread.Sleep(100);
				stream.Write(request, request.Length / 2, request.Length - request.Length / 2);
				BinaryReader reader = new BinaryReader(stream);
				// The reply starts with a 4-byte length in network order; for example, bytes 00 00
				// 01 2C give 300 bytes of XML.
				int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(System.Text.Encoding.UTF8.GetString(reader.ReadBytes(length)));
				Dictionary<string, string> reply = new Dictionary<string, string>();
				foreach(XmlNode key in doc.SelectNodes("/plist/dict/key"))
				{
					// In a plist dict, each key's value is the element that follows it.
					reply[key.InnerText] = key.NextSibling.InnerText;
				}
				MemoryStream rest = new MemoryStream();
				// CopyTo returns only when the server closes the connection, so pixels are
				// everything sent after the XML, and empty when nothing was.
				stream.CopyTo(rest);
				pixels = rest.ToArray();
				return reply;
			}
		}

		// A whole request, so that the server's one service is done with it before the next.
		private static bool Serves(int port)
		{
			try
			{
				byte[] pixels;
				// A live server is expected to answer an empty plist, which has no dict, with
				// Failure; a refused connection throws SocketException and counts as not serving.
				return Request(port, "<plist></plist>", out pixels)["STATUS"] == "Failure";
			}
			catch(SocketException)
			{
				return false;
			}
		}

		private object Member(string name, params object[] args)
		{
			FieldInfo field = typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			if(field != null) return field.GetValue(_app.Form);
			// Fields are tried first; otherwise a private instance method is invoked with args, so
			// Member("_btnApply_MouseClick", null, null) passes a null sender and null event
			// arguments.
			return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_app.Form, args);
		}

		[Fact]
		public void TextImageIsServedInTheAskedColours()
		{
			byte[] pixels;
			Dictionary<string, string> reply = Request(5899, Hello + "<key>TEXTSIZE</key><string>20</string></dict></plist>", out pixels);
			Assert.Equal("Success", reply["STATUS"]);
			int width = int.Parse(reply["WIDTH"]), height = int.Parse(reply["HEIGHT"]);
			// Four bytes per pixel, so DATASIZE and the trailing byte count must both equal
			// width*height*4.
			Assert.Equal(width * height * 4, int.Parse(reply["DATASIZE"]));
			Assert.Equal(width * height * 4, pixels.Length);
			Assert.Equal(Color.Blue.ToArgb(), BitConverter.ToInt32(pixels, 0));
			int text = 0;
			for(int i = 0; i < pixels.Length; i += 4)
			{
				if(BitConverter.ToInt32(pixels, i) == Color.Red.ToArgb()) text++;
			}
			Assert.True(text > 20);
		}

		[Fact]
		public void BadTextSizeAnswersFailureWithoutPixels()
		{
			byte[] pixels;
			Dictionary<string, string> reply = Request(5899, Hello + "<key>TEXTSIZE</key><string>big</string></dict></plist>", out pixels);
			Assert.Equal("Failure", reply["STATUS"]);
			Assert.NotEqual(string.Empty, reply["ERROR"]);
			Assert.Empty(pixels);
		}

		[Fact]
		public void ApplyMovesTheServerAndDefaultBringsItBack()
		{
			((TextBox)Member("_textBox1")).Text = "5898";
			Member("_btnApply_MouseClick", null, null);
			Assert.True(Serves(5898));
			Assert.False(Serves(5899));
			Assert.Equal("Running", _app.Form.Text);
			Assert.False(((Button)Member("_btnApply")).Enabled);

			Member("_btnDefault_MouseClick", null, null);
			Assert.True(Serves(5899));
			Assert.False(Serves(5898));
			Assert.Equal("5899", ((TextBox)Member("_textBox1")).Text);

			// No port: "Please Enter a Number", closed here by a timer, and the server stays.
			Timer close = new Timer();
			// Ticks arrive through this thread's message loop, which keeps running inside a modal
			// dialog, so the handler can close any modal form still open.
			close.Tick += delegate { foreach(Form form in Application.OpenForms.Cast<Form>().ToList()) if(form.Modal) form.Close(); };
			close.Start();
			((TextBox)Member("_textBox1")).Text = "99999999999";
			Member("_btnApply_MouseClick", null, null);
			close.Stop();
			Assert.True(Serves(5899));
		}

		[Fact]
		public void ExitStopsTheServer()
		{
			Member("OnExitEvent");
			Assert.False(Serves(5899));
			Assert.Equal("Not Running", _app.Form.Text);
			// The fixture is shared across this class, so the server is run again after the exit
			// handler has stopped it.
			_app.Server.Run();
		}
	}
}
