/*
 * Tests of the main window: opening files at start, writing and reading the settings file, the
 * crash handler, line ends on save, closing changed documents, tabs, a second process start, the
 * status bar, and reloading a file changed on disk. Each test starts a PHPNotepadForm and checks
 * editors, tabs, the title, or files on disk. ThreadExceptionHandler is created by reflection from
 * its type name. Steps that wait for something outside the test poll with Application.DoEvents, so
 * the form can handle its messages meanwhile.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PHPNotepad;
using Xunit;
using static PHPNotepad.Tests.Helpers;

namespace PHPNotepad.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartOpensTheFilesAndAppliesTheSettings()
		{
			string file = TempFile("<?php\r\necho 1;\r\n");
			using (PHPNotepadForm form = Start(Settings("options_tab_size", 4, "options_line_numbering", false, "options_statusbar", false), file))
			{
				SyntaxBox_Control editor = Editor(form);
				// CRLF line ends are read in as LF.
				Assert.Equal("<?php\necho 1;\n", editor.GetText());
				Assert.Equal(file, editor.CurrentFilename);
				Assert.Equal(4, editor.TabWidth);
				Assert.False(editor.DisplayLineNumbers);
				Assert.False(Find<StatusBar>(form).Visible);
				// The title is "PHPNotepad - " followed by the full path.
				Assert.Equal("PHPNotepad - " + file, form.Text);
			}
		}

		[Fact]
		public void SavedSettingsReadBackWithTheirValuesAndTypes()
		{
			ConfigurationManager shipped = new ConfigurationManager(Path.Combine(Application.StartupPath, "settings.cfg"));
			shipped.LoadFromFile();
			string file = Path.GetTempFileName();
			ConfigurationManager cm = new ConfigurationManager(file);
			// Every setting named in the shipped settings.cfg is copied, with its type, into a new
			// temp file. Two values of less common types are then changed, so the saved and
			// reloaded settings can be compared name by name.
			foreach (string line in File.ReadAllLines(Path.Combine(Application.StartupPath, "settings.cfg")))
			{
				string name = line.Split(' ')[0];
				cm.SetValue(name, shipped.GetValue(name));
			}
			cm.SetValue("options_syntax_highlight_text", Color.FromArgb(1, 2, 3));
			cm.SetValue("options_font_size", 11.3f);
			cm.SaveToFile();
			ConfigurationManager read = new ConfigurationManager(file);
			read.LoadFromFile();
			// Each line holds one setting, named by the text before its first space, so this
			// counts the settings written.
			Assert.Equal(41, File.ReadAllLines(file).Length);
			foreach (string line in File.ReadAllLines(file))
			{
				string name = line.Split(' ')[0];
				Assert.Equal(cm.GetValue(name), read.GetValue(name));
				// Values must also come back with the same type, for example 11.3f as a float and
				// the RGB value as a Color.
				Assert.Equal(cm.GetValue(name).GetType(), read.GetValue(name).GetType());
			}
			Assert.Equal("Lucida Console", read.GetValue("options_font_name"));
			Assert.Equal(Color.LightGray, read.GetValue("options_page_width_color"));
		}

		[Fact]
		public void CrashHandlerLogsAndSavesTheOpenDocuments()
		{
			using (PHPNotepadForm form = Start(Settings("options_file_format", "uni")))
			{
				Type(Editor(form), "<?php echo 1;");
				Menu(form, "File", "New");
				string log = Path.Combine(Application.StartupPath, "crash.log");
				File.Delete(log);
				// The handler takes the form in its constructor. The Ignore reply answers its
				// dialog so that the call returns.
				object handler = Activator.CreateInstance(typeof(PHPNotepadForm).Assembly.GetType("PHPNotepad.ThreadExceptionHandler"), form);
				Answer("Ignore");
				Call(handler, "Application_ThreadException", form, new ThreadExceptionEventArgs(new InvalidOperationException("boom")));
				Assert.Contains("InvalidOperationException: boom", File.ReadAllText(log));
				// Each open document is saved next to the program as crash, its 1-based position,
				// then _Untitled, including the empty one.
				Assert.Equal("<?php echo 1;", File.ReadAllText(Path.Combine(Application.StartupPath, "crash1_Untitled")));
				Assert.Equal("", File.ReadAllText(Path.Combine(Application.StartupPath, "crash2_Untitled")));
			}
		}

		[Fact]
		public void SaveWritesUtf8WithTheLineEndsOfTheFileFormat()
		{
			// Each row pairs an options_file_format value with the line end Save must write.
			string[,] formats = { { "win", "\r\n" }, { "uni", "\n" }, { "mac", "\r" } };
			for (int i = 0; i < 3; i++)
			{
				string file = TempFile("a\r\nb");
				using (PHPNotepadForm form = Start(Settings("options_file_format", formats[i, 0]), file))
				{
					SyntaxBox_Control editor = Editor(form);
					editor.Select(editor.GetText().Length, 0);
					Type(editor, "\u00e9");
					Menu(form, "File", "Save");
					// The bytes are compared exactly, and GetBytes adds no byte order mark, so the
					// file must be UTF-8 without one; the é checks the multi-byte encoding.
					Assert.Equal(Encoding.UTF8.GetBytes("a" + formats[i, 1] + "b\u00e9"), File.ReadAllBytes(file));
				}
			}
		}

		[Fact]
		public void ClosingAChangedDocumentAsksFirst()
		{
			string file = TempFile("x\nz");
			using (PHPNotepadForm form = Start(Settings("options_file_format", "uni"), file))
			{
				SyntaxBox_Control editor = Editor(form);
				Type(editor, "y");
				editor.Select(4, 0);
				// Ctrl+W: the Ctrl key-up goes to the dialog
				Call(editor, "OnKeyDown", new KeyEventArgs(Keys.ControlKey));
				// Cancel keeps the tab and its text; the later Yes saves the file and closes the
				// tab.
				Answer("Cancel");
				Menu(form, "File", "Close");
				Assert.Same(editor, Editor(form));
				Assert.Equal("yx\nz", editor.GetText());
				Key(editor, Keys.Home);
				Assert.Equal(1, editor.GetCursorLine());
				Answer("Yes");
				Menu(form, "File", "Close");
				Assert.NotSame(editor, Editor(form));
				Assert.Equal("yx\nz", File.ReadAllText(file));
			}
		}

		[Fact]
		public void TabsHoldOneEditorPerDocument()
		{
			string a = TempFile("a"), b = TempFile("b");
			using (PHPNotepadForm form = Start(Settings(), a, b))
			{
				TabControl tabs = Find<TabControl>(form);
				Assert.Equal(2, tabs.TabCount);
				// The last file given on start is the selected tab.
				Assert.Equal(Path.GetFileName(b), tabs.SelectedTab.Text);
				Menu(form, "File", "New");
				Assert.Equal(3, tabs.TabCount);
				Assert.Equal("Untitled", tabs.SelectedTab.Text);
				Menu(form, "File", "Close");
				Assert.Equal(2, tabs.TabCount);
				Assert.Equal("b", Editor(form).GetText());
			}
			// without tabs, each file replaces the one document
			using (PHPNotepadForm form = Start(Settings("options_tabbed_editing", false), a, b))
			{
				// With tabbed editing off, no TabControl exists.
				Assert.Null(Find<TabControl>(form));
				Assert.Equal("b", Editor(form).GetText());
				Menu(form, "File", "New");
				Assert.Equal("", Editor(form).GetText());
				Assert.Equal("PHPNotepad - Untitled", form.Text);
			}
		}

		[Fact]
		public void ASecondStartHandsItsFilesToTheRunningWindow()
		{
			string third = TempFile("third");
			using (PHPNotepadForm form = Start(Settings(), TempFile("first")))
			{
				// A second process is started with the third file and must exit within 30 seconds;
				// otherwise it is killed so it cannot outlive the test.
				Process second = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Application.StartupPath, "PHPNotepad.exe") + "\" \"" + third + "\"") { UseShellExecute = false });
				bool exited = second.WaitForExit(30000);
				if (!exited)
					second.Kill();
				Assert.True(exited);
				TabControl tabs = Find<TabControl>(form);
				// The handed-over file is awaited for up to 50 rounds of 100 ms while the form
				// handles its messages.
				for (int i = 0; i < 50 && tabs.TabCount < 2; i++)
				{
					Application.DoEvents();
					Thread.Sleep(100);
				}
				Assert.Equal(2, tabs.TabCount);
				Assert.Equal("third", Editor(form).GetText());
			}
		}

		[Fact]
		public void StatusBarShowsTheCursorOfTheCurrentTab()
		{
			using (PHPNotepadForm form = Start(Settings(), TempFile("ab\ncd"), TempFile("x")))
			{
				StatusBar bar = Find<StatusBar>(form);
				TabControl tabs = Find<TabControl>(form);
				Editor(form).Select(1, 0);
				// The status bar shows a 1-based line and column, so index 1 in "x" is Col 2.
				// Switching tabs shows each tab's own cursor.
				Assert.Equal("Line 1, Col 2", bar.Text);
				tabs.SelectedIndex = 0;
				Assert.Equal("Line 1, Col 1", bar.Text);
				Key(Editor(form), Keys.Down);
				Assert.Equal("Line 2, Col 1", bar.Text);
				tabs.SelectedIndex = 1;
				Assert.Equal("Line 1, Col 2", bar.Text);
			}
		}

		[Fact]
		public void AFileChangedByAnotherProgramIsReloadedOnYes()
		{
			string file = TempFile("old");
			using (PHPNotepadForm form = Start(Settings(), file))
			{
				File.WriteAllText(file, "new");
				// The write time is moved a minute ahead, so the file counts as newer than the
				// loaded copy even within the clock's resolution.
				File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));
				// Yes answers the reload question, and polling for up to 5 seconds gives the
				// form's check time to run.
				Answer("Yes");
				for (int i = 0; i < 50 && Editor(form).GetText() == "old"; i++)
				{
					Application.DoEvents();
					Thread.Sleep(100);
				}
				Assert.Equal("new", Editor(form).GetText());
			}
		}
	}
}
