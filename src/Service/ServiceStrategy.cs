/*
 * A base for per-connection services. AttachTo stores a socket, and ExecuteService then applies
 * the subclass's socket options, runs the service and closes the socket. ExecuteService throws
 * NotConnected if no socket has been attached. Each call to AttachTo replaces the single stored
 * socket.
 */
using System;
using System.Net.Sockets;

namespace Service {
	public abstract class ServiceStrategy : IDisposable
	{
		Socket _client;
		protected abstract void RunService();
		
		protected ServiceStrategy(){
		}
		
		protected virtual void SetSocketOptions(){
		}
		
		public void AttachTo(Socket client){
			_client = client;
		}
		
		public Socket GetSocket(){
			return _client;
		}
							
		public void ExecuteService()
		{
			if(_client == null) throw new SocketException((int)SocketError.NotConnected);
			SetSocketOptions();
			RunService();
			_client.Close();
		}
		
		protected virtual void Dispose(bool b)
		{
			if(b)
			{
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
