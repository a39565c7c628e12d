/*
 * A TCP listener that hands each accepted connection to the one declared ServiceStrategy on a new
 * thread. Run opens the listener on the current port, starts the accept loop and raises RunEvent
 * with the result. Shutdown stops the listener and raises StopEvent. ResetPort does the same and
 * then restarts on the requested port. DeclareService must be called before clients connect. The
 * listener, service and port are static, so all instances share them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Service;
using Observe;

namespace TCP {
	/// <summary>
	/// Summary description for Server.
	/// </summary>
	public sealed class TCPServer : IDisposable
	{
		/// <summary>
		/// This is the backlog of pending connections passed to TcpListener.Start.
		/// </summary>
		private static int _LIMIT = 10;
		private static int _DEFAULT = 5899;
		private static TcpListener _listener;
		public event Observe.PortChangeEventHandler StopEvent;
		public event Observe.PortChangeEventHandler RunEvent;
		private static ServiceStrategy _service;

		private static int _port;
		private void AcceptClients()
		{
			System.Net.Sockets.Socket client = null;
			Thread thread = null;
			try {
				do{					
					// AcceptSocket blocks. Stopping the listener makes it throw with the
					// Interrupted error, which ends the loop quietly; any other socket error is
					// rethrown on this thread.
					client = _listener.AcceptSocket();
					// The same service object is attached to each new client, so its socket is
					// always the most recently accepted one.
					_service.AttachTo(client);
					thread = new Thread(new ThreadStart(_service.ExecuteService));
					thread.Start(); 						
				} while(true);
			} catch(SocketException e) {
				if(e.ErrorCode != (int)SocketError.Interrupted) throw;
			}
		}		
		private void FireEventRun(PortChangeEventArgs pe)
		{
			if(RunEvent != null) RunEvent(this,pe);				
			// A failed open sets _port to -1. For example, if Run fails on 5899, a later ResetPort
			// with 0 finds -1 differs from the default, resets to 5899 and retries.
			if(pe.IsPortOpen() == false){
				_port = -1;
			}
		}

		private void FireEventStop(PortChangeEventArgs pe)
		{
			if(StopEvent != null) StopEvent(this,pe);
		}
		public TCPServer ()
		{
			_port = _DEFAULT;
		}
		public void DeclareService(ServiceStrategy serv)
		{
			_service = serv;
		}

		public void Shutdown(Object sender, EventArgs e)
		{
			_listener.Stop();
			PortChangeEventArgs pe = new PortChangeEventArgs(_port,false);
			FireEventStop(pe);

		}

		//
		// listener
		//
		public void ResetPort(Object sender, PortChangeEventArgs e)
		{		
			int new_port = e.GetPort();
			// Port 0 means the default port. If the server is already on the default, the listener
			// keeps running and RunEvent reports the port as open again.
			if(new_port == 0){
				if(_port == _DEFAULT) {
					FireEventRun(new PortChangeEventArgs(_port,true));
					return;
				} else if(_port != _DEFAULT){
					_port = _DEFAULT;
				}		
			} else if(new_port != _port){
				if(new_port != 0){
					_port = new_port;
				}
			} else return; // no port change
			
			// The old listener is stopped first, which also ends its accept thread through the
			// Interrupted error.
			_listener.Stop();
			PortChangeEventArgs pe = new PortChangeEventArgs(_port,false);
			FireEventStop(pe);

			Run();
		}

		public void Run()
		{			
			Thread thread = null;
			try {				
				_listener = new TcpListener(System.Net.IPAddress.Any,_port);
				_listener.Start(_LIMIT); 
				thread = new Thread (new ThreadStart(AcceptClients));
				thread.Start();
				FireEventRun(new PortChangeEventArgs (_port, true));
			} catch(SocketException e) {
				// Only a port in use shows a message; every other socket error is reported just
				// through RunEvent with the port closed.
				if(e.ErrorCode == (int)SocketError.AddressAlreadyInUse) {
					MessageBox.Show(string.Format("Port {0} in use.  Please choose a different port",_port),"Server Error");			
				}
				FireEventRun(new PortChangeEventArgs (_port, false));
				return;
			}
		}
		/// <summary>
		/// Do not throw any exception from this close.
		/// </summary>
		protected void Dispose(bool b)
		{
			if(b)
			{
				IDisposable idx = _listener as IDisposable;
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
