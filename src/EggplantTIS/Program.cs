using System;
using System.Windows.Forms;
using Service;
using TCP;

namespace EggplantTIS
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Form1 form = new Form1();
			TCPServer server = new TCPServer();
			server.DeclareService(new ImageService());
			server.RunEvent += form.UpdateStatus;
			server.StopEvent += form.UpdateStatus;
			form.PortChangeEvent += server.ResetPort;
			form.ExitEvent += server.Shutdown;
			server.Run();
			Application.Run(form);
		}
	}
}
