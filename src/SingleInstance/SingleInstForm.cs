/*
 * A base form that keeps only one copy of the application running. Its constructor creates a mutex
 * named after the assembly. If another process already created it, the constructor broadcasts a
 * registered window message and exits the process. In the running copy, DefWndProc recognises that
 * message and restores, shows and focuses the window. The message ID and the mutex are static and
 * shared by every instance in the process.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;

namespace SingleInstance
{
	/// <summary>
	/// Summary description for SingleInstForm.
	/// </summary>
	public abstract class SingleInstForm : Form
	{
		/// <summary>
		/// RegisterWindowMessage gives the same number to every process that registers the same
		/// string, which is how the copies recognise each other's message.
		/// </summary>
		private static int _messageID;
		/// <summary>
		/// The static reference keeps the mutex reachable for the life of the process.
		/// </summary>
		private static Mutex _instanceMutex;
		[DllImport("USER32.DLL")]
		protected static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("USER32.DLL", EntryPoint = "BroadcastSystemMessageA", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		protected static extern int BroadcastSystemMessage(int dwFlags, ref int pdwRecipients, int uiMessage, int wParam, int lParam);
		[DllImport("USER32.DLL", EntryPoint = "RegisterWindowMessageA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]		
		protected static extern int RegisterWindowMessage(string  pString);
		[DllImport("USER32.DLL", EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]	
		protected static extern int SendMessage(uint hwnd, int Msg, int wParam, int lParam);
		[DllImport("KERNEL32.DLL", EntryPoint = "GetLastError", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]	
		protected static extern int GetLastError();
		private void CheckPrevious()
		{
			string Token = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
			bool bOnlyInstance = false;
			// bOnlyInstance is set to true only when this call created the mutex, and
			// initiallyOwned makes this process its owner.
			_instanceMutex = new Mutex(true,Token,out bOnlyInstance);
			_messageID = RegisterWindowMessage(Token);
			if(!bOnlyInstance)
			{
				int BSM_APPLICATIONS = 0x0008;
				// The flag names combine ignoring the current task with posting instead of
				// sending, so the broadcast does not wait for receivers and skips this process.
				int BSF_IGNORECURRENTTASK_POSTMESSAGE = 0x0012;
				BroadcastSystemMessage(BSF_IGNORECURRENTTASK_POSTMESSAGE, ref BSM_APPLICATIONS, _messageID, 0, 0);
				// The process exits with code 1 before the form is ever shown.
				Environment.Exit(1);
			}
		}
		protected SingleInstForm()
		{
			bool valid = false;
			try {
				CheckPrevious();
				valid = true;
			} finally {
				if(!valid) Dispose(true);
			}

		}
        /// <summary>
        /// Registered messages get no handling from Form and fall through to DefWndProc, where the
        /// activation message is caught; every other message takes the default path.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message msg)
		{
			if(msg.Msg == _messageID){
				// A minimized window is restored, and a window hidden from the taskbar is put back
				// on it; Show and SetForegroundWindow then bring it to the front.
				if(this.WindowState == FormWindowState.Minimized){
					this.WindowState = FormWindowState.Normal;
				} else if(!this.ShowInTaskbar){
					this.ShowInTaskbar = true;
				}
				Show();
				SetForegroundWindow(this.Handle);
			}else {
				base.DefWndProc(ref msg);
			}
		}
	}
}
