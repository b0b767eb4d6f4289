/*
 * Checks Form1 from the outside by building blank pictures and non-pictures in a fresh temporary
 * folder, starting the form on a file and clicking its context-menu items by their text. Titles
 * read after each click are the main evidence of what the form did. Modal dialogs are answered by
 * WhenShown, which must be armed before the click or start that opens them, because that call
 * blocks until the dialog closes. Private members of Form1 and Mono's dialogs are reached through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ImageOpen.Tests
{
	// Drives the real Form1 as Main does, under Mono's Windows Forms (one test at a time: one class).
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty folder.
		/// </summary>
		private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		private Form1 form;

		public void Dispose()
		{
			// The forms are copied to an array first because disposing one removes it from
			// OpenForms while it is being walked.
			foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) open.Dispose();
			Directory.Delete(folder, true);
		}

		private string Picture(string name, int width, int height)
		{
			string path = Path.Combine(folder, name);
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				// The format follows the extension, with PNG for any other name; the pictures are
				// blank.
				bitmap.Save(path, name.EndsWith(".jpg") ? ImageFormat.Jpeg : name.EndsWith(".bmp") ? ImageFormat.Bmp : ImageFormat.Png);
			}
			return path;
		}

		private string NotAPicture(string name)
		{
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, "not a picture");
			return path;
		}

		private void Start(string file)
		{
			// Only one form is kept, so starting again disposes the previous one.
			if (form != null) form.Dispose();
			form = new Form1();
			form.selectedFile = file;
			form.Show();
			// This lets queued window messages run before a test asserts on the form.
			Application.DoEvents();
		}

		private MenuItem Item(string text)
		{
			// Single throws if no item or more than one item has this text, so a renamed item
			// fails the test here.
			return form.ContextMenu.MenuItems.Cast<MenuItem>().Single(item => item.Text == text);
		}

		// Clicks the item, and returns the title after each click.
		private string[] Click(string text, int times = 1)
		{
			return Enumerable.Range(0, times).Select(n => { Item(text).PerformClick(); return form.Text; }).ToArray();
		}

		private PictureBox PictureBox
		{
			// This relies on the picture box being the form's first control.
			get { return (PictureBox)form.Controls[0]; }
		}

		private Timer Timer
		{
			// The field name timer1 must match Form1's private field, or GetValue is called on
			// null and throws.
			get { return (Timer)typeof(Form1).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
		}

		private static string Title(string file)
		{
			return Path.GetFileName(file) + " - ImageOpen";
		}

		// Answers a window of the given type from a timer once it is open, as a user would.
		private static void WhenShown(string type, Action<Form> answer)
		{
			// A timer is used because its ticks still run inside the modal loop of the dialog,
			// while the test thread is blocked in the click.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.GetType().Name == type);
				if (shown == null) return;
				// Disposing the timer before answering makes sure each window is answered only
				// once.
				timer.Dispose();
				answer(shown);
			};
			timer.Start();
		}

		private static IEnumerable<Control> Controls(Control parent)
		{
			// Flattens the tree depth first, so controls nested in panels are found too.
			return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
		}

		// Opens the file through the Open dialog, with the file type at filterIndex chosen.
		private void Open(string file, int filterIndex)
		{
			// Mono's dialog starts in the folder it showed last, or on the desktop where that is gone, and opens nothing while that is missing.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			WhenShown("DialogForm", shown =>
			{
				ComboBox[] boxes = Controls(shown).OfType<ComboBox>().ToArray();
				// filterIndex counts from 1, as FileDialog.FilterIndex does, while SelectedIndex
				// counts from 0: an index of 6 selects entry 5.
				boxes.Single(box => box.Items.Contains("Portable Network Graphics (*.png)")).SelectedIndex = filterIndex - 1;
				// The only editable drop-down is the file name box.
				boxes.Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				// The ampersand is removed because it marks the mnemonic in the button's text.
				Controls(shown).OfType<Button>().Single(button => button.Text.Replace("&", "") == "Open").PerformClick();
			});
			// This blocks until the answer above has closed the dialog.
			Click("Open");
		}

		[Fact]
		public void StartOnAFileShowsItInAWindowOfItsSize()
		{
			string jpg = Picture("a.jpg", 120, 80);
			NotAPicture("notes.txt");
			Start(jpg);
			Assert.Equal(Title(jpg), form.Text);
			Assert.Equal(new Size(120, 80), PictureBox.Image.Size);
			Assert.Equal(new Size(120, 80), form.ClientSize);
			// With one picture and a text file in the folder, both items are disabled, so
			// non-pictures do not count.
			Assert.False(Item("Next").Enabled);
			Assert.False(Item("Previous").Enabled);

			// A second picture in the folder enables both items.
			Picture("b.bmp", 50, 50);
			Start(jpg);
			Assert.True(Item("Next").Enabled);
			Assert.True(Item("Previous").Enabled);

			// A bare name, as given from the picture's own folder.
			string current = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			// A relative name is resolved against the current directory, which is restored right
			// after the start.
			Start("a.jpg");
			Environment.CurrentDirectory = current;
			Assert.Equal(new Size(120, 80), PictureBox.Image.Size);
			Assert.Equal(new[] { Title("b.bmp") }, Click("Next"));
		}

		[Fact]
		public void StartOnANonPictureOrNoFileLeavesAnEmptyWindow()
		{
			string text = NotAPicture("notes.png");
			string message = null;
			// The message box appears during Start, so it is answered here beforehand.
			WhenShown("MessageBoxForm", box =>
			{
				// msgbox_text is a private field of Mono's message box.
				message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				box.Close();
			});
			Start(text);
			Assert.Equal("The file does not have a valid image format: " + text, message);
			Assert.Null(PictureBox.Image);
			Assert.Equal("ImageOpen", form.Text);

			Start("");
			Assert.Null(PictureBox.Image);
			Assert.Equal("ImageOpen", form.Text);
		}

		[Fact]
		public void OpenShowsTheChosenFileAndItsTypeLimitsNextAndPrevious()
		{
			string a = Picture("a.png", 160, 120);
			string b = Picture("b.png", 160, 120);
			string c = Picture("c.bmp", 30, 20);
			Start("");
			// With filter 6, Next steps only between a.png and b.png and skips c.bmp.
			Open(a, 6);
			Assert.Equal(Title(a), form.Text);
			Assert.Equal(new Size(160, 120), form.ClientSize);
			Assert.Equal(new[] { Title(b), Title(a) }, Click("Next", 2));

			Open(a, 1);
			// Filter 1 walks all three files; the titles are sorted because the folder order is
			// not fixed.
			Assert.Equal(new[] { a, b, c }.Select(Title).OrderBy(t => t), Click("Next", 3).OrderBy(t => t));
		}

		[Fact]
		public void NextPreviousAndALeftClickGoThroughTheFolderWrappingAtBothEnds()
		{
			Picture("a.png", 40, 30);
			Picture("b.jpg", 40, 30);
			Picture("c.bmp", 40, 30);
			// The order from Directory.GetFiles is taken as the folder order, so Previous from
			// files[0] wraps to files[2].
			string[] files = Directory.GetFiles(folder);
			Start(files[0]);
			Assert.Equal(new[] { Title(files[2]) }, Click("Previous"));
			Assert.Equal(new[] { Title(files[0]), Title(files[1]) }, Click("Next", 2));

			// OnMouseDown is protected, so it is invoked through reflection; a left click from
			// files[1] advances to files[2].
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PictureBox, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
			Assert.Equal(Title(files[2]), form.Text);
		}

		[Fact]
		public void AnUnreadableFileIsDroppedAndThePictureBeforeItKept()
		{
			string a = Picture("a.png", 40, 30);
			string b = Picture("b.png", 40, 30);
			NotAPicture("bad.png");
			// Each walk steps onto the unreadable file once, across an end where the folder's order puts it there,
			// and turns back right after: the step onto it keeps the picture, every other step changes it.
			foreach (string start in new[] { a, b })
			{
				foreach (string[] walk in new[] { new[] { "Next", "Previous" }, new[] { "Previous", "Next" } })
				{
					Start(start);
					// Five titles give four steps: one of walk[0], two of walk[1], then one more
					// of walk[0].
					string[] titles = new[] { form.Text }.Concat(Click(walk[0])).Concat(Click(walk[1], 2)).Concat(Click(walk[0])).ToArray();
					Assert.All(titles, title => Assert.Contains(title, new[] { Title(a), Title(b) }));
					// Exactly one step keeps its title, namely the step onto bad.png.
					Assert.Single(Enumerable.Range(1, 4), n => titles[n] == titles[n - 1]);
					Assert.NotNull(PictureBox.Image);
				}
			}
		}

		[Fact]
		public void SlideshowFasterAndSlowerStepTheTimerWithinItsBounds()
		{
			string a = Picture("a.png", 40, 30);
			string b = Picture("b.png", 40, 30);
			Start(a);
			// Faster before the slideshow starts leaves the picture's title in place.
			Assert.Equal(new[] { Title(a) }, Click("Faster"));
			Click("Slideshow");
			Assert.True(Item("Slideshow").Checked);
			Assert.True(Timer.Enabled);
			// From 1.5 s each Faster takes 0.5 s down to 1 s and then 0.1 s.
			Assert.Equal(new[] { "Timer = 1.5 s", "Timer = 1 s", "Timer = 0.9 s" }, Click("Faster", 3));
			// Twenty more clicks stop at the floor of 0.1 s.
			Assert.Equal("Timer = 0.1 s", Click("Faster", 20).Last());
			Stopwatch watch = Stopwatch.StartNew();
			while (form.Text != Title(b) && watch.ElapsedMilliseconds < 5000) Application.DoEvents();
			Assert.Equal(Title(b), form.Text);

			Assert.Equal(new[] { "Timer = 0.2 s" }, Click("Slower"));
			// From 0.2 s, nine clicks go 0.3 through 0.9, then 1, then 1.5.
			Assert.Equal(new[] { "Timer = 1 s", "Timer = 1.5 s" }, Click("Slower", 9).Skip(7));
			// Eight more clicks go 2, 2.5, 3, 3.5, 4, 4.5, then 5, then 6.
			Assert.Equal(new[] { "Timer = 5 s", "Timer = 6 s" }, Click("Slower", 8).Skip(6));
			// Thirty more clicks stop at the ceiling of 30 s.
			Assert.Equal("Timer = 30 s", Click("Slower", 30).Last());

			Click("Slideshow");
			Assert.False(Timer.Enabled);
			// With the slideshow off, Faster and Slower only report the interval, and the interval
			// stays at 30000 ms.
			Assert.Equal(new[] { "Timer = 30 s", "Timer = 30 s" }, Click("Faster").Concat(Click("Slower")));
			Assert.Equal(30000, Timer.Interval);
		}

		[Fact]
		public void ClearTopAndExit()
		{
			string a = Picture("a.png", 40, 30);
			Start(a);
			Click("Top");
			Assert.True(Item("Top").Checked);
			Assert.True(form.TopMost);
			Click("Top");
			Assert.False(form.TopMost);

			Assert.Equal(new[] { "ImageOpen" }, Click("Clear"));
			Assert.Null(PictureBox.Image);

			Click("Exit");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void NoBorderShowsTheNoticeUntilItsBoxIsTicked()
		{
			// The flag is static and shared by all tests, so it is set at the start and restored
			// at the end.
			Form1.show_AboutNoBorderMode = true;
			Start(Picture("a.png", 40, 30));
			Click("No Border");
			Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
			Form notice = Application.OpenForms.OfType<AboutNoBorderMode>().Single();
			Assert.True(notice.Visible);

			Click("No Border");
			Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
			// Turning the border back on disposes the open notice.
			Assert.True(notice.IsDisposed);

			Click("No Border");
			notice = Application.OpenForms.OfType<AboutNoBorderMode>().Single();
			Controls(notice).OfType<CheckBox>().Single().Checked = true;
			Controls(notice).OfType<Button>().Single().PerformClick();
			Assert.False(Form1.show_AboutNoBorderMode);
			Assert.Empty(Application.OpenForms.OfType<AboutNoBorderMode>());
			// Once the flag is cleared, two toggles end borderless and no notice appears.
			Click("No Border", 2);
			Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
			Assert.Empty(Application.OpenForms.OfType<AboutNoBorderMode>());
			Form1.show_AboutNoBorderMode = true;
		}

		[Fact]
		public void AboutShowsTheVersion()
		{
			Start("");
			string shown = null;
			WhenShown("About", about =>
			{
				shown = Controls(about).OfType<Label>().Single().Text;
				Controls(about).OfType<Button>().Single().PerformClick();
			});
			Click("About");
			Assert.Equal(Form1.version, shown);
		}

		[Fact]
		public void OpenWithIEIsOfferedForAPictureLargerThanTheScreenAndWritesItsPage()
		{
			string small = Picture("small.png", 40, 30);
			Start(small);
			// The item stays hidden for a picture that fits on the screen.
			Assert.False(Item("Open with IE").Visible);

			string large = Picture("large.png", 3000, 2000);
			Start(large);
			Assert.True(Item("Open with IE").Visible);
			Assert.Equal(PictureBoxSizeMode.Zoom, PictureBox.SizeMode);
			string page = Path.Combine(Path.GetTempPath(), "ImageOpen.html");
			// The old page is deleted so that the read below proves a new write.
			File.Delete(page);
			Click("Open with IE");
			Assert.Equal("<title>large.png</title><img src=\"" + large + "\" />", File.ReadAllText(page));
		}
	}
}
