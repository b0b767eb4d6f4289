/*
 * Shows a fixed-size dialog whose label is filled with Form1.version once InitializeComponent has
 * created it; OK or Enter closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageOpen
{
	public class About : Form
	{
		private Label label_Version;
		private Button button_OK;

		public About()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			this.label_Version.Text = Form1.version;
		}

		private void InitializeComponent()
		{
			this.label_Version = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_Version
			// 
			this.label_Version.Location = new System.Drawing.Point(12, 15);
			this.label_Version.Name = "label_Version";
			this.label_Version.Size = new System.Drawing.Size(210, 20);
			this.label_Version.TabIndex = 0;
			this.label_Version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(80, 48);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// About
			// 
			this.AcceptButton = this.button_OK;
			this.ClientSize = new System.Drawing.Size(234, 84);
			this.Controls.Add(this.label_Version);
			this.Controls.Add(this.button_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About ImageOpen";
			this.ResumeLayout(false);
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
