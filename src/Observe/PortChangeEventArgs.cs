/*
 * Event data carrying a port number and whether a listener on that port is open. TCPServer raises
 * its run and stop events with it, and ResetPort treats port 0 as a request for the default port.
 */
using System;
using System.Windows.Forms;


namespace Observe {
	public class PortChangeEventArgs : EventArgs
	{
		private int _port;
		private bool _open;

		public PortChangeEventArgs(int port, bool status)
		{
			_port = port;
			_open = status;
		}
		public PortChangeEventArgs(int port)
		{
			_port = port;
			_open = false;
		}
		public PortChangeEventArgs ()
		{
			_port = 0;
		}

		public int GetPort()
		{
			return _port;
		}
		public bool IsPortOpen()
		{
			return _open;
		}
	}
}
