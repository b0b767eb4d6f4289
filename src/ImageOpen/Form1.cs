/*
 * A Windows Forms image viewer that shows one picture at a time, taken from the first command-line
 * argument or an Open dialog, and sizes the window to fit it on the primary monitor. After a
 * successful load it lists the image files in the same folder, filtered by extension, so Next,
 * Previous, left-click and the slideshow timer can step through them with wraparound. State is
 * shared across all handlers: i is the displayed image, dirs the folder list, index_image the
 * position in it, and h/w the monitor size. Load or Open must run first, because they fill dirs
 * and h/w, which navigation depends on. Right-drag moves the window, and a borderless mode removes
 * the frame while keeping the picture in place on screen.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ImageOpen
{
	public class Form1 : Form
	{
		/// <summary>
		/// Path of the image opened by Load or Open. Load makes it absolute so it can be compared
		/// with the full paths in dirs.
		/// </summary>
		private string strFileName;
		/// <summary>
		/// The image currently assigned to pictureBox1.Image. It is disposed before each
		/// replacement and set to null whenever loading fails.
		/// </summary>
		private Image i;
		private string directoryName;
		/// <summary>
		/// Position of the displayed file within dirs. Next and Previous wrap it into the range
		/// 0..dirs.Count-1.
		/// </summary>
		private int index_image;
		/// <summary>
		/// Primary monitor height and width, refreshed on each Load or Open and reused by Next and
		/// Previous when fitting the window.
		/// </summary>
		private static int h, w;
		public static string version = "ImageOpen 1.4.0000";
		public static int border_w = 4;
		public static int border_h = 30;
		private AboutNoBorderMode anbm;
		public Point lastPoint;
		public bool mouseDown;
		public static bool show_AboutNoBorderMode = true;
		private OpenFileDialog openFileDialog1;
		private ContextMenu contextMenu1;
		private MenuItem menu_Open;
		private MenuItem menu_Clear;
		private MenuItem menu_Top;
		private PictureBox pictureBox1;
		public string selectedFile = "";
		private MenuItem menu_Open_IE;
		private MenuItem menu_About;
		private ToolTip toolTip1;
		/// <summary>
		/// Full paths of same-folder files whose extension is in ext_image, kept in the order
		/// Directory.GetFiles returned them.
		/// </summary>
		private StringCollection dirs = new StringCollection();
		/// <summary>
		/// Lowercase extensions without the dot. Open replaces this set according to the dialog
		/// filter, and the choice persists for later opens.
		/// </summary>
		private string[] ext_image = {"bmp", "ico", "gif", "jpeg", "jpg", "jfif", "png", "tif", "tiff", "wmf", "emf"};
		private MenuItem menu_Next;
		private MenuItem menu_Previous;
		private MenuItem menu_No_Border_Mode;
		private MenuItem menu_Exit;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private MenuItem menu_Hide_menu;
		private MenuItem menu_Slideshow;
		private MenuItem menuItem3;
		private MenuItem menu_Faster;
		private MenuItem menu_Slower;
		private System.ComponentModel.IContainer components;
		private Timer timer1;

		public Form1()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			
			// The tooltip is cleared by the first Next or Previous and restored by Clear.
			toolTip1.SetToolTip(this.pictureBox1, "Right-click for contextual menu access");
			menu_Open_IE.Visible=false;

			//Getting version from AssemblyInfo
			try
			{
				// Reads the assembly full name and takes the eight characters after its first '=',
				// where the version starts. Any failure leaves the default version string.
				Assembly curAssembly = Assembly.LoadFrom(Path.Combine(Application.StartupPath, "ImageOpen.exe"));
				string fullName = curAssembly.FullName;
				int sub = fullName.IndexOf("=");
				version = "ImageOpen " + fullName.Substring(sub+1,8);
			}
			catch {}
			
			// The form's outer width minus the 292-pixel client width gives both side borders, so
			// halving gives one. For example, Width 300 gives 4.
			border_w = (this.Width-292)/2;
			// Outer height minus the 266-pixel client height minus the bottom border leaves the
			// title bar plus top border. For example, Height 300 with border_w 4 gives 30.
			border_h = this.Height-266-border_w;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menu_Open = new System.Windows.Forms.MenuItem();
			this.menu_Next = new System.Windows.Forms.MenuItem();
			this.menu_Previous = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menu_Slideshow = new System.Windows.Forms.MenuItem();
			this.menu_Faster = new System.Windows.Forms.MenuItem();
			this.menu_Slower = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menu_Clear = new System.Windows.Forms.MenuItem();
			this.menu_No_Border_Mode = new System.Windows.Forms.MenuItem();
			this.menu_Top = new System.Windows.Forms.MenuItem();
			this.menu_Open_IE = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menu_Hide_menu = new System.Windows.Forms.MenuItem();
			this.menu_About = new System.Windows.Forms.MenuItem();
			this.menu_Exit = new System.Windows.Forms.MenuItem();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menu_Open,
			this.menu_Next,
			this.menu_Previous,
			this.menuItem1,
			this.menu_Slideshow,
			this.menu_Faster,
			this.menu_Slower,
			this.menuItem2,
			this.menu_Clear,
			this.menu_No_Border_Mode,
			this.menu_Top,
			this.menu_Open_IE,
			this.menuItem3,
			this.menu_Hide_menu,
			this.menu_About,
			this.menu_Exit});
			// 
			// menu_Open
			// 
			this.menu_Open.Index = 0;
			this.menu_Open.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menu_Open.Text = "Open";
			this.menu_Open.Click += new System.EventHandler(this.menu_Open_Click);
			// 
			// menu_Next
			// 
			this.menu_Next.Enabled = false;
			this.menu_Next.Index = 1;
			this.menu_Next.Shortcut = System.Windows.Forms.Shortcut.AltRightArrow;
			this.menu_Next.Text = "Next";
			this.menu_Next.Click += new System.EventHandler(this.menu_Next_Click);
			// 
			// menu_Previous
			// 
			this.menu_Previous.Enabled = false;
			this.menu_Previous.Index = 2;
			this.menu_Previous.Shortcut = System.Windows.Forms.Shortcut.AltLeftArrow;
			this.menu_Previous.Text = "Previous";
			this.menu_Previous.Click += new System.EventHandler(this.menu_Previous_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// menu_Slideshow
			// 
			this.menu_Slideshow.Index = 4;
			this.menu_Slideshow.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menu_Slideshow.Text = "Slideshow";
			this.menu_Slideshow.Click += new System.EventHandler(this.menu_Slideshow_Click);
			// 
			// menu_Faster
			// 
			this.menu_Faster.Index = 5;
			this.menu_Faster.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menu_Faster.Text = "Faster";
			this.menu_Faster.Click += new System.EventHandler(this.menu_Faster_Click);
			// 
			// menu_Slower
			// 
			this.menu_Slower.Index = 6;
			this.menu_Slower.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.menu_Slower.Text = "Slower";
			this.menu_Slower.Click += new System.EventHandler(this.menu_Slower_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 7;
			this.menuItem2.Text = "-";
			// 
			// menu_Clear
			// 
			this.menu_Clear.Index = 8;
			this.menu_Clear.Shortcut = System.Windows.Forms.Shortcut.CtrlDel;
			this.menu_Clear.Text = "Clear";
			this.menu_Clear.Click += new System.EventHandler(this.menu_Clear_Click);
			// 
			// menu_No_Border_Mode
			// 
			this.menu_No_Border_Mode.Index = 9;
			this.menu_No_Border_Mode.Shortcut = System.Windows.Forms.Shortcut.CtrlF12;
			this.menu_No_Border_Mode.Text = "No Border";
			this.menu_No_Border_Mode.Click += new System.EventHandler(this.menu_No_Border_Mode_Click);
			// 
			// menu_Top
			// 
			this.menu_Top.Index = 10;
			this.menu_Top.Text = "Top";
			this.menu_Top.Click += new System.EventHandler(this.menu_Top_Click);
			// 
			// menu_Open_IE
			// 
			this.menu_Open_IE.Index = 11;
			this.menu_Open_IE.Text = "Open with IE";
			this.menu_Open_IE.Click += new System.EventHandler(this.menu_Open_IE_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 12;
			this.menuItem3.Text = "-";
			// 
			// menu_Hide_menu
			// 
			this.menu_Hide_menu.Index = 13;
			this.menu_Hide_menu.Text = "Hide Menu";
			// 
			// menu_About
			// 
			this.menu_About.Index = 14;
			this.menu_About.Text = "About";
			this.menu_About.Click += new System.EventHandler(this.menu_About_Click);
			// 
			// menu_Exit
			// 
			this.menu_Exit.Index = 15;
			this.menu_Exit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menu_Exit.Text = "Exit";
			this.menu_Exit.Click += new System.EventHandler(this.menu_Exit_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.GhostWhite;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(292, 266);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            //
            // timer1
            //
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
            //
            // Form1
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.pictureBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "ImageOpen";
			this.Load += new System.EventHandler(this.Form1Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for its dialogs and clipboard.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			string sSelectedFile = "";
			if (args.Length > 0) {
				sSelectedFile = args[0];
			}
			
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Form1 form = new Form1();
			// Set before Run so that Form1Load, which runs when the form is first shown, finds the
			// file.
			form.selectedFile = sSelectedFile;
			Application.Run(form);
		}
		
		private void Form1Load(object sender, EventArgs e)
		{	
			// With no argument the window opens empty, and dirs and h/w stay unset until Open is
			// used.
			if (selectedFile != "")
			{
				strFileName = selectedFile;
				double ratio;
				string[] dirs_temp;
				string ext_temp;
				int i_array;
				try
				{
					if (i != null) i.Dispose();
					dirs.Clear();
					h = SystemInformation.PrimaryMonitorSize.Height;
					w = SystemInformation.PrimaryMonitorSize.Width;
					i = Image.FromFile(strFileName);
					if (i != null) pictureBox1.Image = i;
					else return;
					pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
					menu_Open_IE.Visible=false;
					// An image that fits within the monitor, less a margin, gets a window equal to
					// its size plus the frame.
					if (i.Height <= h-40) Height = i.Height + border_h + border_w;
					if (i.Width <= w-8) Width = i.Width + 2*border_w;
					// Oversized images are scaled to keep their aspect ratio. For example, a
					// 4000x3000 image on a 1920x1080 monitor gives ratio 0.75, Width 1912, and
					// Height 1434, clamped to 1030.
					if (i.Height > h-40 || i.Width > w-8)
					{
						ratio = (double)i.Height/(double)i.Width;
						// Portrait example: a 2000x3000 image on a 1080-high monitor gives ratio
						// 1.5, Height 1030 and Width (int)(1030/1.5) = 686.
						if (i.Height > i.Width)
						{
							Height = h-50;
							Width = (int)(Height/ratio);
						}
						else
						{
							Width = w-8;
							Height = (int)(Width*ratio);
							if (Height > h-50) Height = h-50;
						}
						// Zoom mode keeps the aspect ratio inside whatever window size results, so
						// the clamped height only letterboxes the picture.
						Location = new Point((w - this.Width)/2,(h - 30 - this.Height)/2);
						pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
						menu_Open_IE.Visible=true;
					}
					else Location = new Point((w - i.Width)/2,(h - 70 - i.Height)/2);
				}
				catch
				{
                    // Any load failure, including a missing file or unsupported format, resets the
                    // viewer to empty with navigation disabled.
                    MessageBox.Show("The file does not have a valid image format: " + selectedFile, "ImageOpen");
                    pictureBox1.Image = null;
                    i = null;
					Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				try
				{
					// GetFiles returns full paths, so a relative argument must be made absolute
					// for the comparison further down to find it.
					strFileName = Path.GetFullPath(strFileName);
					this.Text = Path.GetFileName(strFileName) + " - ImageOpen";
					directoryName = Path.GetDirectoryName(strFileName);
					dirs_temp = Directory.GetFiles(directoryName);
					foreach(string fn in dirs_temp)
                    {
						// Takes the text after the last dot of the full path. With no dot at all,
						// the whole path is taken and matches no extension.
						ext_temp = fn.Substring(fn.LastIndexOf(".") + 1, (fn.Length - fn.LastIndexOf(".")) - 1);
						ext_temp = ext_temp.ToLower();
						foreach(string ext in ext_image)
						{
							if (ext_temp == ext)
							{
								dirs.Add(fn);
								break;
							}
						}
					}
					// If no entry matches, index_image keeps its earlier value.
					for (i_array=0; i_array< dirs.Count; i_array++)
					{
						if (dirs[i_array] == strFileName)
						{
							index_image = i_array;
							break;
						}
					}
					// Navigation is pointless with a single file, so both items are enabled only
					// when there are at least two.
					if (dirs.Count > 1)
					{
						menu_Next.Enabled = true;
						menu_Previous.Enabled = true;
					}
					else
					{
						menu_Next.Enabled = false;
						menu_Previous.Enabled = false;
					}
				}
				catch
				{
                    pictureBox1.Image = null;
                    i = null;
					this.Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
				}
			}
		}

		private void menu_Open_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "All Image Files|*.bmp;*.ico;*.gif;*.jpeg;*.jpg;*.jfif;*.png;*.tif;*.tiff;*.wmf;*.emf|Windows Bitmap (*.bmp)|*.bmp|Windows Icon (*.ico)|*.ico|Graphics Interchange Format (*.gif)|*.gif|JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg;*.jfif|Portable Network Graphics (*.png)|*.png|Tag Image File Format (*.tif)|*.tif;*.tiff|Windows Metafile (*.wmf)|*.wmf|Enhanced Metafile (*.emf)|*.emf";
			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				double ratio;
				string[] dirs_temp;
				string ext_temp;
				int i_array;
				try
				{
					if (i != null) i.Dispose();
					dirs.Clear();
					h = SystemInformation.PrimaryMonitorSize.Height;
					w = SystemInformation.PrimaryMonitorSize.Width;
					i = Image.FromFile(openFileDialog1.FileName);
					if (i != null) pictureBox1.Image = i;
					else return;
					pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
					menu_Open_IE.Visible=false;
					// In borderless mode the window is exactly the image size, because there is no
					// frame to add.
					if (FormBorderStyle == FormBorderStyle.Sizable)
					{
						if (i.Height <= h-40) Height = i.Height + border_h + border_w;
						if (i.Width <= w-8) Width = i.Width + 2*border_w;
					}
					else
					{
						if (i.Height <= h-40) Height = i.Height;
						if (i.Width <= w-8) Width = i.Width;
					}
					if (i.Height > h-40 || i.Width > w-8)
					{
						ratio = (double)i.Height/(double)i.Width;
						if (i.Height > i.Width)
						{
							Height = h-50;
							Width = (int)(Height/ratio);
						}
						else
						{
							Width = w-8;
							Height = (int)(Width*ratio);
							if (Height > h-50) Height = h-50;
						}
						pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
						menu_Open_IE.Visible=true;
					}
				}
				catch
				{
                    MessageBox.Show("The file does not have a valid image format: " + openFileDialog1.FileName, "ImageOpen", MessageBoxButtons.OK);
                    pictureBox1.Image = null;
                    i = null;
					this.Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				try
				{
					strFileName = openFileDialog1.FileName;
					this.Text = Path.GetFileName(strFileName) + " - ImageOpen";
					directoryName = Path.GetDirectoryName(strFileName);
					dirs_temp = Directory.GetFiles(directoryName);

					// FilterIndex is 1-based and follows the order of the Filter string above. It
					// narrows navigation to the chosen type.
					switch(openFileDialog1.FilterIndex)
					{
						case 1:
							ext_image = new string[]{"bmp", "ico", "gif", "jpeg", "jpg", "jfif", "png", "tif", "tiff", "wmf", "emf"};
							break;
						case 2:
							ext_image = new string[]{"bmp"};
							break;
						case 3:
							ext_image = new string[]{"ico"};
							break;
						case 4:
							ext_image = new string[]{"gif"};
							break;
						case 5:
							ext_image = new string[]{"jpeg", "jpg", "jfif"};
							break;
						case 6:
							ext_image = new string[]{"png"};
							break;
						case 7:
							ext_image = new string[]{"tif", "tiff"};
							break;
						case 8:
							ext_image = new string[]{"wmf"};
							break;
						case 9:
							ext_image = new string[]{"emf"};
							break;
					}                
					
					foreach(string fn in dirs_temp)
                    {
						ext_temp = fn.Substring(fn.LastIndexOf(".") + 1, (fn.Length - fn.LastIndexOf(".")) - 1);
						ext_temp = ext_temp.ToLower();
						foreach(string ext in ext_image)
						{
							if (ext_temp == ext)
							{
								dirs.Add(fn);
								break;
							}
						}
					}
					for (i_array=0; i_array< dirs.Count; i_array++)
					{
						if (dirs[i_array] == strFileName)
						{
							index_image = i_array;
							break;
						}
					}
					if (dirs.Count > 1)
					{
						menu_Next.Enabled = true;
						menu_Previous.Enabled = true;
					}
					else
					{
						menu_Next.Enabled = false;
						menu_Previous.Enabled = false;
					}
				}
				catch
				{
                    pictureBox1.Image = null;
                    i = null;
					this.Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
				}
			}
		}
		
		private void menu_Clear_Click(object sender, EventArgs e)
		{
			if (pictureBox1.Image != null)
			{
				pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
			this.Text = "ImageOpen";
			toolTip1.SetToolTip(this.pictureBox1, "Right-click for contextual menu access");
		}
	
		private void menu_Top_Click(object sender, EventArgs e)
		{
			menu_Top.Checked = !menu_Top.Checked;
			this.TopMost = menu_Top.Checked;
		}

		private void menu_Open_IE_Click(object sender, EventArgs e)
		{
			// Builds a minimal HTML page showing the current list entry, which is offered only for
			// images that had to be shrunk.
			string content = String.Format("<title>{0}</title><img src=\"{1}\" />", Path.GetFileName(this.dirs[index_image]), this.dirs[index_image]);
			string fileName = Path.Combine(Path.GetTempPath(), "ImageOpen.html");
			try
			{
	            // An existing page from an earlier call is deleted so File.Create starts from an
	            // empty file.
	            if (File.Exists(fileName))
	            {
	                File.Delete(fileName);
	            }
				using (FileStream fs = File.Create(fileName, 1024)) 
	            {                  
	                Byte[] info = Encoding.Default.GetBytes(content);   
	                fs.Write(info, 0, info.Length);
					// Failures are silently ignored, including a missing browser or an index
					// beyond an empty dirs.
					System.Diagnostics.Process.Start(@"IExplore.exe", fileName);  
	            }
	        }
			catch
			{
			}
		}

		/// <summary>
		/// Advances with wraparound and refits the window using the same rules as Open.
		/// </summary>
		private void menu_Next_Click(object sender, EventArgs e)
		{
			toolTip1.SetToolTip(this.pictureBox1, "");
			try
			{
				index_image++;
				if (index_image == dirs.Count) index_image = 0;
				i.Dispose();
				i = Image.FromFile(dirs[index_image]);
				if (i != null) pictureBox1.Image = i;
				else return;
				pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				menu_Open_IE.Visible=false;
				if (FormBorderStyle == FormBorderStyle.Sizable)
				{
					if (i.Height <= h-40) Height = i.Height + border_h + border_w;
					if (i.Width <= w-8) Width = i.Width + 2*border_w;
				}
				else
				{
					if (i.Height <= h-40) Height = i.Height;
					if (i.Width <= w-8) Width = i.Width;
				}
				if (i.Height > h-40 || i.Width > w-8)
				{
					double ratio = (double)i.Height/(double)i.Width;
					if (i.Height > i.Width)
					{
						Height = h-50;
						Width = (int)(Height/ratio);
					}
					else
					{
						Width = w-8;
						Height = (int)(Width*ratio);
						if (Height > h-50) Height = h-50;
					}
					pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
					menu_Open_IE.Visible = true;
				}
				Text = Path.GetFileName(dirs[index_image]) + " - ImageOpen";
			}
			catch
			{
				// The new file failed to load, so the previous entry is shown again and the failed
				// one is dropped from dirs.
				try
				{
					i = Image.FromFile(dirs[(index_image+dirs.Count-1)%dirs.Count]);
					if (i != null) pictureBox1.Image = i;
					else return;
				}
				catch
				{
                    pictureBox1.Image = null;
                    i = null;
					this.Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				dirs.RemoveAt(index_image);
				if (dirs.Count > 1)
				{
					menu_Next.Enabled = true;
					menu_Previous.Enabled = true;
				}
				else
				{
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				// Steps back so the index points at the image still on screen. For example, with
				// five files and index 3 failing, index 2 is reloaded, entry 3 is removed and the
				// index becomes 2. If index 0 fails, the last entry is reloaded and the index
				// wraps to dirs.Count-1, which is that same file.
				index_image--;
				if (index_image < 0) index_image = dirs.Count-1;
			}
		}
		
		/// <summary>
		/// The mirror of Next, stepping backwards with wraparound.
		/// </summary>
		private void menu_Previous_Click(object sender, EventArgs e)
		{
			toolTip1.SetToolTip(this.pictureBox1, "");
			try
			{
				index_image--;
				if (index_image < 0) index_image = dirs.Count-1;
				i.Dispose();
				i = Image.FromFile(dirs[index_image]);
				if (i != null) pictureBox1.Image = i;
				else return;
				pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				menu_Open_IE.Visible=false;
				if (FormBorderStyle == FormBorderStyle.Sizable)
				{
					if (i.Height <= h-40) Height = i.Height + border_h + border_w;
					if (i.Width <= w-8) Width = i.Width + 2*border_w;
				}
				else
				{
					if (i.Height <= h-40) Height = i.Height;
					if (i.Width <= w-8) Width = i.Width;
				}
				if (i.Height > h-40 || i.Width > w-8)
				{
					double ratio = (double)i.Height/(double)i.Width;
					if (i.Height > i.Width)
					{
						Height = h-50;
						Width = (int)(Height/ratio);
					}
					else
					{
						Width = w-8;
						Height = (int)(Width*ratio);
						if (Height > h-50) Height = h-50;
					}
					pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
					menu_Open_IE.Visible=true;
				}
				Text = Path.GetFileName(dirs[index_image]) + " - ImageOpen";
			}
			catch
			{
				try
				{
					i = Image.FromFile(dirs[(index_image+1)%dirs.Count]);
					if (i != null) pictureBox1.Image = i;
					else return;
				}
				catch
				{
                    pictureBox1.Image = null;
                    i = null;
					this.Text = "ImageOpen";
					dirs.Clear();
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				// After the failed entry is removed, the following file slides into index_image,
				// which is the one reloaded above. For example, with five files and index 4
				// failing, entry 0 is shown and the index wraps from 4 to 0.
				dirs.RemoveAt(index_image);
				if (dirs.Count > 1)
				{
					menu_Next.Enabled = true;
					menu_Previous.Enabled = true;
				}
				else
				{
					menu_Next.Enabled = false;
					menu_Previous.Enabled = false;
					return;
				}
				if (index_image == dirs.Count) index_image = 0;
			}
		}
		
		private void menu_About_Click(object sender, EventArgs e)
		{
			About frmAbout = new About();
			frmAbout.ShowDialog();
		}

		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			// A left click acts as Next. The right button starts a window drag, while the form's
			// context menu still opens on right-click.
			if (e.Button==MouseButtons.Left && i!=null && dirs.Count>1) menu_Next_Click(sender,e);
			if (e.Button==MouseButtons.Right)
			{
				mouseDown = true;
				lastPoint = new Point(e.X,e.Y);
			}
		}

		private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
		{
			if (mouseDown)
			{
				// Moves the form by the pointer's offset from where the button went down. The
				// picture box moves with the form, so lastPoint stays valid in its coordinates.
				Location= new Point((this.Left - (this.lastPoint.X - e.X)),(this.Top - (this.lastPoint.Y - e.Y)));
			}
		}

		private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
		{
			mouseDown = false;
			lastPoint = new Point(e.X,e.Y);
		}
		
		private void menu_No_Border_Mode_Click(object sender, EventArgs e)
		{
			menu_No_Border_Mode.Checked = !menu_No_Border_Mode.Checked;
			try
			{
				if (menu_No_Border_Mode.Checked)
				{
					// Hidden while the frame is removed to avoid visible flicker. The shift by the
					// border sizes keeps the picture at the same screen position once the client
					// area moves to the form's origin.
					this.Visible=false;
					this.SuspendLayout();
					FormBorderStyle = FormBorderStyle.None;
					this.Left += border_w;
					this.Top += border_h;
					if (pictureBox1.Image != null && i != null && pictureBox1.SizeMode == PictureBoxSizeMode.Normal)
					{
						this.Height = i.Height;
						this.Width = i.Width;
					}
					this.ResumeLayout();
					this.Refresh();
					this.Visible=true;
					// Any earlier notice window is closed, so at most one is open.
					if (anbm != null) anbm.Close();
					if (show_AboutNoBorderMode) 
					{
						anbm = new AboutNoBorderMode();
						anbm.Show();
					}
				}
				else
				{
					this.Visible=false;
					this.SuspendLayout();
					FormBorderStyle = FormBorderStyle.Sizable;
					// Reverses the earlier shift so the restored frame surrounds the picture where
					// it already is.
					this.Left -= border_w;
					this.Top -= border_h;
					this.ResumeLayout();
					this.Refresh();
					this.Visible=true;
					if (anbm != null) anbm.Close();
				}
			}
			catch
			{
                // On any failure the viewer is emptied and made visible again so the form is not
                // left hidden.
                pictureBox1.Image = null;
                i = null;
				this.Text = "ImageOpen";
				dirs.Clear();
				menu_Next.Enabled = false;
				menu_Previous.Enabled = false;
				this.ResumeLayout();
				this.Refresh();
				this.Visible=true;
			}
		}

		private void menu_Exit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void Timer1Tick(object sender, EventArgs e)
		{
			// Each tick reuses Next, including its wraparound and its removal of unreadable files.
			if (i != null && dirs.Count>1) menu_Next_Click(sender,e);
		}
		
		private void menu_Slideshow_Click(object sender, EventArgs e)
		{
			// The timer starts at its 2000 ms interval or keeps the last one chosen.
			menu_Slideshow.Checked = !menu_Slideshow.Checked;
			timer1.Enabled = menu_Slideshow.Checked;
		}
        
		/// <summary>
		/// Steps shrink with the interval: 100 ms at 1 s or less, 500 ms up to 5 s, otherwise 1 s,
		/// with a floor of 100 ms. For example, 2000 goes to 1500, then 1000, then 900. This has no
		/// effect unless the slideshow is on.
		/// </summary>
		private void menu_Faster_Click(object sender, EventArgs e)
		{
			if (menu_Slideshow.Checked)
			{
				int t = timer1.Interval;
				if (t <= 1000) t -= 100;
				else if (t > 1000 && t <= 5000) t -= 500;
				else t -= 1000;
				if (t < 100) t = 100;
				timer1.Interval = t;
				// The title shows the new interval in seconds with at most one decimal, for
				// example "Timer = 1.5 s", until the next image replaces it.
				this.Text = "Timer = " + String.Format("{0:0.#}",t/1000.0) + " s";
			}
		}
		
		/// <summary>
		/// The mirror of Faster: add 100 ms below 1 s, 500 ms below 5 s, otherwise 1 s, capped at
		/// 30 s. For example, 900 goes to 1000, then 1500.
		/// </summary>
		private void menu_Slower_Click(object sender, EventArgs e)
		{
			if (menu_Slideshow.Checked)
			{
				int t = timer1.Interval;
				if (t < 1000) t += 100;
				else if (t >= 1000 && t < 5000) t += 500;
				else t += 1000;
				if (t > 30000) t = 30000;
				timer1.Interval = t;
				this.Text = "Timer = " + String.Format("{0:0.#}",t/1000.0) + " s";
			}
		}
	}
}
