/*
 * Creates the main form and a TCP server, links their events, starts the server with an image
 * service, then runs the form's message loop.
 */
using System;
using System.Windows.Forms;
using Service;
using TCP;

namespace EggplantTIS
{
	public static class Program
	{
		[STAThread]
		static void Main()
		{
			Form1 form = new Form1();
			TCPServer server = new TCPServer();
			// The server starts before the form's message loop begins.
			Start(form, server);
			Application.Run(form);
		}

		/// <summary>
		/// Joins the form and the server and starts the server.
		/// </summary>
		public static void Start(Form1 form, TCPServer server)
		{
			server.DeclareService(new ImageService());
			server.RunEvent += form.UpdateStatus;
			server.StopEvent += form.UpdateStatus;
			form.PortChangeEvent += server.ResetPort;
			form.ExitEvent += server.Shutdown;
			server.Run();
		}
	}
}
