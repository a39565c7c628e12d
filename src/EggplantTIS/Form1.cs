/*
 * Runs a tray-resident window for choosing a port. Apply parses the text box as a 16-bit port and
 * raises PortChangeEvent; Default raises it with parameterless arguments. The listener reports
 * back through UpdateStatus, from any thread. UpdateStatus sets the title to "Running" or "Not
 * Running" and records the applied text in _currValue, which the TextChanged handler compares
 * against to decide whether Apply is enabled. A user close only hides the window; the Exit menu
 * item raises ExitEvent and then allows the close to go through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using XmlParsing;
using SingleInstance;
using Observe;

namespace EggplantTIS
{
	/// <summary>
	/// Class containing all options for the GrafixEgp
	/// </summary>
	public class Form1 : SingleInstForm
	{
		#region Member Variables
			private System.ComponentModel.IContainer _components;
			private System.Windows.Forms.Label _label1;
			private System.Windows.Forms.Button _btnApply;
			private System.Windows.Forms.Button _btnDefault;
			private System.Windows.Forms.TextBox _textBox1;
			private System.Windows.Forms.NotifyIcon _notifyIcon1;
			private System.Windows.Forms.ToolStripSeparator _separator;
			private System.Windows.Forms.ContextMenuStrip _contextMenuStrip1;
			private System.Windows.Forms.ToolStripMenuItem _exitToolStripMenuItem;
			private System.Windows.Forms.ToolStripMenuItem _optionsToolStripMenuItem;
			private System.Windows.Forms.ToolStripMenuItem _aboutToolStripMenuItem;
			private string _currValue;
			private AboutBox _aboutBox;
			// Allows form to be closed
			private bool _allowed;
		#endregion
		
		#region Constructors & Destructors
			public Form1()
			{
				InitializeComponent();
				
				// Initialize member variables
				_aboutBox = new AboutBox();
				_allowed = false;
			}
		#endregion
		
		#region Delegates & Events
			protected void OnExitEvent()
			{
				// Copying the delegate to a local first means a subscriber removed between the
				// null check and the call cannot cause a null invocation.
				EventHandler handler = ExitEvent;
				if(handler != null)
				{
					handler( this, EventArgs.Empty );
				}
			}
		
			/// <remarks>
			/// <para>
			/// Add event handlers to this event (i.e. for delegation of event objects)
			/// </para>
			/// </remarks>
			public event EventHandler ExitEvent;
			
			public event PortChangeEventHandler PortChangeEvent;
			
			protected void OnPortChangeEvent(PortChangeEventArgs e)
			{
				PortChangeEventHandler handler = PortChangeEvent;
				if(handler != null)
				{
					handler( this, e);
				}
			}
			
			// Thread-safe method to update the form
			private delegate void UpdateStatusDelegate(object sender, PortChangeEventArgs e);
			public void UpdateStatus(object sender, PortChangeEventArgs e)
			{
				// If the invoke isn't required, we're in the same thread as the form
				// Allows for the form to be updated.  If the thread were to change,
				// an exception would be thrown
				if(!_textBox1.InvokeRequired)
				{
					// Update the port in the textbox
					_textBox1.Text = e.GetPort().ToString();
					
					// Assigning the text above already fired TextChanged against the old
					// _currValue, so the Apply state must be set again here, after that
					// assignment.
					if(e.IsPortOpen())
					{
						Text = "Running";
						_btnApply.Enabled = false;
						// Recording the shown port keeps Apply disabled until the user types a
						// different value.
						_currValue = _textBox1.Text;
					}
					else
					{
						// With an empty _currValue, any non-empty text typed later re-enables
						// Apply.
						_currValue = string.Empty;
						Text = "Not Running";
						_textBox1.Select();
						_btnApply.Enabled = true;
					}
				}
				else // Different thread wants to update form
				{
					// Invoke is synchronous, so the calling thread waits until the UI thread has
					// finished this update.
					UpdateStatusDelegate sDelegate = new UpdateStatusDelegate(UpdateStatus);
					Object[] tmpArgs = new Object[2] {sender, e};
					
					// call this method again on the main thread.
					Invoke(sDelegate, tmpArgs);
				}
			}
		#endregion
		
		#region Form Events
			// Updates the form when it's shown
			private void Form1_Shown(object sender, EventArgs e)
			{
				// Depends on UpdateStatus having set the title before the form is first shown;
				// once the port is open, the window stays in the tray.
				if(this.Text == "Running")
				{
					this.Hide();
				}
			}

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				try
				{
					if( disposing )
					{
						if(_components != null)
						{
							_components.Dispose();
						}
						
						if(_notifyIcon1 != null)
						{
							_notifyIcon1.Dispose();
						}
					}
				}
				finally
				{
					// Placed in finally so the base cleanup still runs if disposing a component
					// throws.
					base.Dispose( disposing );
				}
			}
			
			private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
			{
				// Only user-initiated closes are turned into a hide; other close reasons, such as
				// application exit, proceed normally.
				if(e.CloseReason == CloseReason.UserClosing && !_allowed)
				{
					e.Cancel = true;
					this.Hide();
				}
			}
		#endregion
		
		#region Control Events
			/// <summary>
			/// Shuts down the server and the application
			/// </summary>
			private void _exitToolStripMenuItem_Click(object sender, EventArgs e)
			{
				// Shutdown the program
				OnExitEvent();
				// Must be set before Close, otherwise Form1_FormClosing would cancel the close and
				// only hide the window.
				_allowed = true;
				this.Close();
			}
			
			// Show the form when clicked on
			private void _notifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				this.ShowInTaskbar = true;
				this.Show();
				SetForegroundWindow(this.Handle);
			}
			
			private void _optionsToolStripMenuItem_Click(object sender, EventArgs e)
			{
				// The double-click handler ignores its arguments, so an empty MouseEventArgs is
				// enough to reuse it.
				_notifyIcon1_MouseDoubleClick(sender, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
			}
			
			private void _aboutToolStripMenuItem_Click(object sender, EventArgs e)
			{
				_aboutBox.Show();
			}
			
			private void _textBox1_TextChanged(object sender, EventArgs e)
			{
				if(_textBox1.Text != _currValue)
				{
					_btnApply.Enabled = true;
				}
				else
				{
					_btnApply.Enabled = false;
				}
			}
			
			private void _btnApply_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				// Validate the text field contents
				try
				{
					// A number outside the port range, 0 to 65535, throws OverflowException.
					int port = Convert.ToUInt16(_textBox1.Text);
					// Examples: "8080" raises the event with port 8080. "abc" or an empty box
					// throws FormatException. "70000" or "-1" throws OverflowException.
					OnPortChangeEvent(new PortChangeEventArgs(port));
				}
				catch(System.FormatException)
				{
					MessageBox.Show("Please Enter a Number");
				}
				catch(System.OverflowException)
				{
					MessageBox.Show("Please Enter a Number");
				}
			}
			
			private void _btnDefault_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				OnPortChangeEvent(new PortChangeEventArgs());
			}
		#endregion
		
		#region Windows Form Designer generated code
			/// <summary>
			/// Sets the starting state that UpdateStatus later changes: Apply disabled, title "Not
			/// Running" and the form hidden from the taskbar.
			/// </summary>
			public void InitializeComponent()
			{
				this._components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
				this._btnApply = new System.Windows.Forms.Button();
				this._btnDefault = new System.Windows.Forms.Button();
				this._notifyIcon1 = new System.Windows.Forms.NotifyIcon(this._components);
				this._contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this._components);
				this._optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
				this._separator = new System.Windows.Forms.ToolStripSeparator();
				this._exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
				this._label1 = new System.Windows.Forms.Label();
				this._textBox1 = new System.Windows.Forms.TextBox();
				this._aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
				this._contextMenuStrip1.SuspendLayout();
				this.SuspendLayout();
				// 
				// _btnApply
				// 
				this._btnApply.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
				this._btnApply.Enabled = false;
				this._btnApply.Location = new System.Drawing.Point(39, 68);
				this._btnApply.Name = "_btnApply";
				this._btnApply.Size = new System.Drawing.Size(77, 23);
				this._btnApply.TabIndex = 3;
				this._btnApply.Text = "Apply";
				this._btnApply.UseVisualStyleBackColor = true;
				this._btnApply.MouseClick += new System.Windows.Forms.MouseEventHandler(this._btnApply_MouseClick);
				// 
				// _btnDefault
				// 
				this._btnDefault.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
				this._btnDefault.Location = new System.Drawing.Point(39, 39);
				this._btnDefault.Name = "_btnDefault";
				this._btnDefault.Size = new System.Drawing.Size(77, 23);
				this._btnDefault.TabIndex = 2;
				this._btnDefault.Text = "Default";
				this._btnDefault.UseVisualStyleBackColor = true;
				this._btnDefault.MouseClick += new System.Windows.Forms.MouseEventHandler(this._btnDefault_MouseClick);
				// 
				// _notifyIcon1
				// 
				this._notifyIcon1.ContextMenuStrip = this._contextMenuStrip1;
				this._notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("_notifyIcon1.Icon");
				this._notifyIcon1.Text = "Eggplant Text Image Server";
				this._notifyIcon1.Visible = true;
				this._notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._notifyIcon1_MouseDoubleClick);
				// 
				// _contextMenuStrip1
				// 
				this._contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(10, 10);
				this._contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
					this._aboutToolStripMenuItem,
					this._optionsToolStripMenuItem,
					this._separator,
					this._exitToolStripMenuItem});
				this._contextMenuStrip1.Name = "_contextMenuStrip1";
				this._contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
				this._contextMenuStrip1.ShowImageMargin = false;
				this._contextMenuStrip1.Size = new System.Drawing.Size(128, 94);
				// 
				// _optionsToolStripMenuItem
				// 
				this._optionsToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				this._optionsToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
				this._optionsToolStripMenuItem.MergeIndex = 0;
				this._optionsToolStripMenuItem.Name = "_optionsToolStripMenuItem";
				this._optionsToolStripMenuItem.Padding = new System.Windows.Forms.Padding(0);
				this._optionsToolStripMenuItem.Size = new System.Drawing.Size(127, 20);
				this._optionsToolStripMenuItem.Text = "Options....";
				this._optionsToolStripMenuItem.Click += new System.EventHandler(this._optionsToolStripMenuItem_Click);
				// 
				// _separator
				// 
				this._separator.Name = "_separator";
				this._separator.Size = new System.Drawing.Size(124, 6);
				// 
				// _exitToolStripMenuItem
				// 
				this._exitToolStripMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
				this._exitToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
				this._exitToolStripMenuItem.MergeIndex = 0;
				this._exitToolStripMenuItem.Name = "_exitToolStripMenuItem";
				this._exitToolStripMenuItem.Padding = new System.Windows.Forms.Padding(0);
				this._exitToolStripMenuItem.ShortcutKeyDisplayString = "";
				this._exitToolStripMenuItem.Size = new System.Drawing.Size(127, 20);
				this._exitToolStripMenuItem.Text = "Exit";
				this._exitToolStripMenuItem.Click += new System.EventHandler(this._exitToolStripMenuItem_Click);
				// 
				// _label1
				// 
				this._label1.AutoSize = true;
				this._label1.Location = new System.Drawing.Point(26, 15);
				this._label1.Name = "_label1";
				this._label1.Size = new System.Drawing.Size(26, 13);
				this._label1.TabIndex = 3;
				this._label1.Text = "Port";
				// 
				// _textBox1
				// 
				this._textBox1.Location = new System.Drawing.Point(58, 12);
				this._textBox1.Name = "_textBox1";
				this._textBox1.Size = new System.Drawing.Size(45, 20);
				this._textBox1.TabIndex = 1;
				this._textBox1.TextChanged += new System.EventHandler(this._textBox1_TextChanged);
				// 
				// _aboutToolStripMenuItem
				// 
				this._aboutToolStripMenuItem.Name = "_aboutToolStripMenuItem";
				this._aboutToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
				this._aboutToolStripMenuItem.Text = "About";
				this._aboutToolStripMenuItem.Click += new System.EventHandler(this._aboutToolStripMenuItem_Click);
				// 
				// Form1
				// 
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.ClientSize = new System.Drawing.Size(115, 94);
				this.Controls.Add(this._textBox1);
				this.Controls.Add(this._btnDefault);
				this.Controls.Add(this._label1);
				this.Controls.Add(this._btnApply);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "Form1";
				this.ShowInTaskbar = false;
				this.Text = "Not Running";
				this.Shown += new System.EventHandler(this.Form1_Shown);
				this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
				this._contextMenuStrip1.ResumeLayout(false);
				this.ResumeLayout(false);
				this.PerformLayout();
			}
		#endregion
	}
}
