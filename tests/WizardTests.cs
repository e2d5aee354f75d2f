/*
 * Runs mainForm's wizard end to end against a registry, an all-users profile and a desktop that
 * the static constructor moves into the "run" folder under the test exe. Each test writes an
 * info.xml, opens the form with Show, and steps it with Next() or RunToFinish. Message boxes are
 * answered by the timer that Answer starts, so Answer must be called before the step that opens a
 * box. The tests then check folders, registry values and shortcut files. xUnit builds a new
 * instance for each test, so the instance constructor clears the keys and log that earlier tests
 * left, and Dispose frees the form and timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CristiPotlog.Controls;
using Microsoft.Win32;
using Xunit;

namespace installCab.Tests
{
	/// <summary>
	/// Drives mainForm as its users do: shown, moved on with Next() page by page, while the
	/// progress page's timer does the work. Each test lays its own info.xml beside the test exe.
	/// </summary>
	public class WizardTests : IDisposable
	{
		/// <summary>
		/// Everything a test writes lives under this folder, and the static constructor deletes the
		/// whole folder once per run.
		/// </summary>
		private static readonly string root = Path.Combine(Application.StartupPath, "run");
		/// <summary>
		/// Only one answering timer runs at a time; Answer disposes the previous one before
		/// starting another.
		/// </summary>
		private System.Windows.Forms.Timer answering;
		/// <summary>
		/// Set by Show's FormClosing handler when the form calls Application.Exit.
		/// </summary>
		private bool exited;
		private mainForm shown;

		/// <summary>
		/// Runs before any test touches Registry, so the registry path variable takes effect before
		/// the first key is opened.
		/// </summary>
		static WizardTests()
		{
			if (Directory.Exists(root))
				Directory.Delete(root, true);
			Directory.CreateDirectory(Path.Combine(root, "desktop"));
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
			Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Path.Combine(root, "allusers"));
			Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(root, "desktop"));
			Environment.CurrentDirectory = root;
		}

		/// <summary>
		/// DeleteSubKeyTree with false and File.Delete do not throw when the key or file is
		/// missing, so a first run starts cleanly.
		/// </summary>
		public WizardTests()
		{
			RegistryKey software = Registry.LocalMachine.CreateSubKey("Software");
			software.DeleteSubKeyTree("talvanor", false);
			software.DeleteSubKeyTree("Firebird Project", false);
			software.Close();
			// Tests check whether this log exists to tell whether the Firebird setup ran.
			File.Delete(Path.Combine(root, "firebird.log"));
		}

		public void Dispose()
		{
			if (answering != null)
				answering.Dispose();
			if (shown != null)
				shown.Dispose();
		}

		[Fact]
		public void StartShowsThePackage()
		{
			LayInfo("install", "", "10", "");
			mainForm form = Show();
			Assert.Equal("Склад", Find<Label>(form, "txtSoft").Text);
			Assert.Equal("Версия 1.0", Find<Label>(form, "txtVersion").Text);
			Assert.Equal("Лицензът", Find<Label>(form, "txtEula").Text);
		}

		[Fact]
		public void CancelAsksToConfirm()
		{
			LayInfo("install", "", "10", "");
			mainForm form = Show();
			Button cancel = FindButton(Find<Wizard>(form, "wizard1"), "Cancel");
			List<string> offered = Answer("No");
			cancel.PerformClick();
			// Answered No, the form stays open; answered Yes, the close goes through and disposes
			// the shown form.
			Assert.Equal(new[] { "Yes", "No" }, offered);
			Assert.True(form.Visible);
			Answer("Yes");
			cancel.PerformClick();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void InstallExtractsRegistersAndMakesShortcuts()
		{
			string folder = Fresh("install");
			// old.txt is missing from the expected list below, so an install clears the folder
			// before extracting.
			File.WriteAllText(Path.Combine(folder, "old.txt"), "");
			LayInfo("install", "", "10", "");
			mainForm form = Show();
			CheckBox program = Find<CheckBox>(form, "chProg");
			Assert.True(program.Checked);
			Assert.False(program.Enabled);
			TextBox path = Find<TextBox>(form, "textBox1");
			Assert.Equal(@"C:\Program Files\talvanor\Склад", path.Text);
			path.Text = folder;
			RunToFinish(form);
			// The ordinal sort puts "Help" and "Uninstall.exe" before "info.xml" because
			// upper-case letters come before lower-case ones.
			Assert.Equal(new[] { "Help", "Uninstall.exe", "info.xml", "sklad.exe", "sklad.ico" }, Names(folder));
			// Version "10" is the versionstrong that LayInfo wrote.
			Assert.Equal(new object[] { folder, "10" }, Registered());
			string menu = Path.Combine(root, "allusers/Start Menu/Programs/TalvaNor/Склад");
			Assert.Equal(new[] { "HELP.lnk", "Uninstall.lnk", "sklad.lnk" }, Names(menu));
			Assert.Contains("Icon=" + folder + @"\sklad.ico", File.ReadAllLines(Path.Combine(menu, "sklad.lnk")));
			Assert.Contains("Target=" + folder + @"\sklad.exe", File.ReadAllLines(Path.Combine(root, "desktop/sklad.lnk")));
		}

		[Theory]
		[InlineData("install", false)]
		[InlineData("install", true)]
		[InlineData("update", false)]
		public void AFailedStepStopsTheRest(string vidpaket, bool locked)
		{
			// A file where the folder should be: no folder is made and nothing is extracted there.
			// Locked, the folder is there and its file can't be deleted, as when the program runs.
			string folder = Fresh("failing");
			string file = Path.Combine(folder, "file");
			File.WriteAllText(file, "");
			if (vidpaket == "update")
				Register(file, "9");
			LayInfo(vidpaket, "client", "10", "");
			mainForm form = Show();
			// Unlocked, the path points at a file, so no folder can be made there; locked, it
			// points at the folder whose file is immutable.
			Find<TextBox>(form, "textBox1").Text = locked ? folder : file;
			if (locked)
				Chattr("+i", file);
			try
			{
				// Exactly one box, the error report, is allowed before the finish page.
				RunToFinish(form, 1);
			}
			finally
			{
				// Cleared in finally so that Fresh can delete the folder on the next run, even if
				// the run failed.
				Chattr("-i", file);
			}
			Assert.True(exited);
			RegistryKey program = Registry.LocalMachine.OpenSubKey(@"Software\talvanor\Sklad");
			// A failed update leaves the old "9" in place; a failed install registers nothing.
			Assert.Equal(vidpaket == "update" ? "9" : null, program == null ? null : program.GetValue("version"));
			// With firebird "client" the Firebird setup would write this log, so its absence shows
			// that the later steps did not run.
			Assert.False(File.Exists(Path.Combine(root, "firebird.log")));
		}

		[Fact]
		public void UpdateExtractsOverTheRegisteredFolder()
		{
			string folder = Fresh("update");
			// Unlike an install, an update keeps files that are already in the folder, so data.fdb
			// survives next to the new files.
			File.WriteAllText(Path.Combine(folder, "data.fdb"), "");
			Register(folder, "9");
			LayInfo("update", "", "10", "");
			mainForm form = Show();
			TextBox path = Find<TextBox>(form, "textBox1");
			// The path comes from the registry and cannot be changed during an update.
			Assert.Equal(folder, path.Text);
			Assert.False(path.Enabled);
			Assert.False(Find<Button>(form, "button1").Enabled);
			RunToFinish(form);
			Assert.Equal(new[] { "Help", "Uninstall.exe", "data.fdb", "sklad.exe", "sklad.ico" }, Names(folder));
			Assert.Equal(new object[] { folder, "10" }, Registered());
		}

		/// <summary>
		/// Traced cases: nothing installed, or 9 below the required 10, or 12 above the package's
		/// 10, each show an OK box and exit; an installed 10 equal to the package's 10 offers Yes
		/// and No, and with Yes the form stays.
		/// </summary>
		[Theory]
		[InlineData(null, "", "OK", true)]
		[InlineData("9", "10", "OK", true)]
		[InlineData("10", "", "Yes No", false)]
		[InlineData("12", "", "OK", true)]
		public void UpdateChecksTheInstalledVersion(string installed, string needversion, string buttons, bool exits)
		{
			if (installed != null)
				Register(Fresh("versions"), installed);
			LayInfo("update", "", "10", needversion);
			// The version check's box opens while Show runs, so the answer must be set up before
			// the form is created.
			List<string> offered = Answer(buttons.Split(' ')[0]);
			mainForm form = Show();
			Assert.Equal(buttons.Split(' '), offered);
			Assert.Equal(exits, exited);
		}

		[Fact]
		public void FirebirdSetupRunsForAnInstalledProgram()
		{
			string folder = Fresh("installed");
			Register(folder, "10");
			LayInfo("install", "server", "10", "");
			mainForm form = Show();
			// Two Next calls reach the page with the program and Firebird boxes.
			Find<Wizard>(form, "wizard1").Next();
			Find<Wizard>(form, "wizard1").Next();
			CheckBox program = Find<CheckBox>(form, "chProg");
			Assert.False(program.Checked || program.Enabled);
			Assert.True(Find<Label>(form, "lblProgN").Visible);
			Assert.False(Find<TextBox>(form, "textBox1").Enabled || Find<Button>(form, "button1").Enabled);
			CheckBox firebird = Find<CheckBox>(form, "chNeed");
			Assert.True(firebird.Checked);
			Assert.False(firebird.Enabled);
			RunToFinish(form);
			// The log holds the commanddos arguments from info.xml, which shows that the setup
			// received them.
			Assert.Equal("/SILENT /SP-", File.ReadAllText(Path.Combine(root, "firebird.log")).Trim());
			// The program was already installed, so nothing was extracted into its folder.
			Assert.Empty(Names(folder));
		}

		[Theory]
		[InlineData("", false, false, "serv", false, false)]
		[InlineData("client", false, true, "Firebird Client", true, false)]
		[InlineData("server", true, true, "Firebird Server", false, true)]
		public void FirebirdBoxFollowsThePackageAndAnInstalledServer(string firebird, bool serverInstalled, bool visible, string text, bool isChecked, bool notice)
		{
			if (serverInstalled)
			{
				// An existing DefaultInstance under this key counts as an installed Firebird
				// Server.
				RegistryKey instances = Registry.LocalMachine.CreateSubKey(@"Software\Firebird Project\Firebird Server\Instances");
				instances.SetValue("DefaultInstance", "/opt/firebird");
				instances.Close();
			}
			LayInfo("install", firebird, "10", "");
			mainForm form = Show();
			Find<Wizard>(form, "wizard1").Next();
			Find<Wizard>(form, "wizard1").Next();
			CheckBox box = Find<CheckBox>(form, "chNeed");
			Assert.Equal(visible, box.Visible);
			// With firebird empty the box stays hidden and keeps its own text "serv"; a server
			// package with a server installed is left unchecked and shows panel1's notice.
			Assert.Equal(text, box.Text);
			Assert.Equal(isChecked, box.Checked);
			Assert.True(box.Enabled);
			Assert.Equal(notice, Find<Panel>(form, "panel1").Visible);
		}

		private static void LayInfo(string vidpaket, string firebird, string versionstrong, string needversion)
		{
			// Only the four arguments vary between tests; the name, version text, licence,
			// registry key name, setup arguments, cabinet and one sklad.exe shortcut are fixed.
			File.WriteAllText(Path.Combine(Application.StartupPath, "info.xml"), "<program><programinfo><softname>Склад</softname><versionname>Версия 1.0</versionname>"
				+ "<textsplash>Лицензът</textsplash><keyreg>Sklad</keyreg><commanddos>/SILENT /SP-</commanddos><cabfile>sklad.cab</cabfile><vidpaket>" + vidpaket + "</vidpaket>"
				+ "<versionstrong>" + versionstrong + "</versionstrong><help>true</help><firebird>" + firebird + "</firebird><needversion>" + needversion + "</needversion>"
				+ "</programinfo><shortcuts><shortcut><name>sklad.exe</name></shortcut></shortcuts></program>");
		}

		private static string Fresh(string name)
		{
			string folder = Path.Combine(root, name);
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Sets (+i) or clears (-i) the immutable flag, which keeps even root from deleting a file.
		/// </summary>
		private static void Chattr(string flag, string file)
		{
			// Waits for chattr to finish so that the flag is in place before the test goes on.
			System.Diagnostics.Process.Start("chattr", flag + " \"" + file + "\"").WaitForExit();
		}

		private static string[] Names(string folder)
		{
			return Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		private static void Register(string folder, string version)
		{
			RegistryKey program = Registry.LocalMachine.CreateSubKey(@"Software\talvanor\Sklad");
			program.SetValue("path", folder);
			program.SetValue("version", version);
			program.Close();
		}

		private static object[] Registered()
		{
			RegistryKey program = Registry.LocalMachine.OpenSubKey(@"Software\talvanor\Sklad");
			object[] values = { program.GetValue("path"), program.GetValue("version") };
			program.Close();
			return values;
		}

		private mainForm Show()
		{
			mainForm form = new mainForm();
			// Closes for any other reason go through, so Cancel confirmed with Yes still closes
			// the form.
			form.FormClosing += delegate(object sender, FormClosingEventArgs e)
			{
				// Application.Exit would end the test run too: it is recorded and held back.
				if (e.CloseReason == CloseReason.ApplicationExitCall)
					exited = e.Cancel = true;
			};
			form.Show();
			// Processes the messages that opening the form posted before the test looks at its
			// controls.
			Application.DoEvents();
			return shown = form;
		}

		/// <summary>
		/// Clicks Next up to the progress page, then pumps messages until the timer's work has
		/// moved the wizard on to the finish page; on the way only the given number of message
		/// boxes may open, each answered OK.
		/// </summary>
		private void RunToFinish(mainForm form, int boxes = 0)
		{
			// Replaces any earlier answering, so every box on the way is answered OK and counted.
			List<string> offered = Answer("OK");
			Wizard wizard = Find<Wizard>(form, "wizard1");
			// The work starts once the progress page is showing, so Next is clicked only until
			// then.
			while (!Find<WizardPage>(form, "prbar").Visible)
				wizard.Next();
			WizardPage finish = Find<WizardPage>(form, "finish");
			DateTime deadline = DateTime.Now.AddSeconds(30);
			// Stops early once more than the allowed number of boxes has opened, so the count
			// assert below reports the extra box rather than the timeout.
			while (!finish.Visible && offered.Count <= boxes)
			{
				Assert.True(DateTime.Now < deadline, "the wizard did not reach its finish page");
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.Equal(boxes, offered.Count);
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			// A missing name gives an empty array, and indexing it throws, which fails the test.
			return (T)parent.Controls.Find(name, true)[0];
		}

		private static Button FindButton(Control parent, string text)
		{
			// Depth-first search that returns the first button with the given text, or null.
			foreach (Control c in parent.Controls)
			{
				Button b = c as Button;
				if (b == null)
					b = FindButton(c, text);
				else if (b.Text != text)
					b = null;
				if (b != null)
					return b;
			}
			return null;
		}

		/// <summary>
		/// From now on answers each message box that opens with the named button, and returns the
		/// list that then holds the buttons that the boxes offered.
		/// </summary>
		private List<string> Answer(string button)
		{
			if (answering != null)
				answering.Dispose();
			List<string> offered = new List<string>();
			// The last box handled, skipped on later ticks while its click or close is still
			// pending.
			Form answered = null;
			answering = new System.Windows.Forms.Timer();
			answering.Interval = 50;
			answering.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					// The wizard form itself is never answered.
					if (open is mainForm || open == answered)
						continue;
					answered = open;
					foreach (Control c in open.Controls)
						offered.Add(c.Text);
					// Clicked (or, lacking that button, closed) from a posted message, so that the
					// box's loop wakes up to close it.
					Button clicked = FindButton(open, button);
					open.BeginInvoke(clicked != null ? new MethodInvoker(clicked.PerformClick) : new MethodInvoker(open.Close));
					// Handles at most one box per tick.
					return;
				}
			};
			answering.Start();
			return offered;
		}
	}
}
