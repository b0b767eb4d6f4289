/*
 * Shows a notice about borderless mode whose tick box writes the shared static
 * Form1.show_AboutNoBorderMode flag, and OK or Enter closes the notice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageOpen
{
	public class AboutNoBorderMode : Form
	{
		private Label label_Info;
		private CheckBox checkBox_Do_Not_Show;
		private Button button_OK;

		public AboutNoBorderMode()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label_Info = new System.Windows.Forms.Label();
			this.checkBox_Do_Not_Show = new System.Windows.Forms.CheckBox();
			this.button_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_Info
			// 
			this.label_Info.Location = new System.Drawing.Point(12, 12);
			this.label_Info.Name = "label_Info";
			this.label_Info.Size = new System.Drawing.Size(300, 60);
			this.label_Info.TabIndex = 0;
			this.label_Info.Text = "The window has no title bar now. Drag the picture with the right mouse button to move it. Choose No Border (Ctrl+F12) in the right-click menu to bring the border back.";
			// 
			// checkBox_Do_Not_Show
			// 
			this.checkBox_Do_Not_Show.Location = new System.Drawing.Point(12, 80);
			this.checkBox_Do_Not_Show.Name = "checkBox_Do_Not_Show";
			this.checkBox_Do_Not_Show.Size = new System.Drawing.Size(200, 24);
			this.checkBox_Do_Not_Show.TabIndex = 1;
			this.checkBox_Do_Not_Show.Text = "Do not show this again";
			this.checkBox_Do_Not_Show.CheckedChanged += new System.EventHandler(this.checkBox_Do_Not_Show_CheckedChanged);
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(237, 80);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 2;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// AboutNoBorderMode
			// 
			this.AcceptButton = this.button_OK;
			this.ClientSize = new System.Drawing.Size(324, 115);
			this.Controls.Add(this.label_Info);
			this.Controls.Add(this.checkBox_Do_Not_Show);
			this.Controls.Add(this.button_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutNoBorderMode";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "No Border";
			this.ResumeLayout(false);
		}

		private void checkBox_Do_Not_Show_CheckedChanged(object sender, EventArgs e)
		{
			// This runs on every change, so unticking the box before OK sets the flag back to
			// true.
			Form1.show_AboutNoBorderMode = !this.checkBox_Do_Not_Show.Checked;
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
