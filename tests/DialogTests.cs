/*
 * UI tests for the editor's dialogs: Edit menu commands, Find, Replace, Go To Line, printing,
 * Options and file associations. Each test starts a PHPNotepadForm with a ConfigurationManager
 * from Settings, drives it through menu items and dialog buttons, and checks the editor text, the
 * selection or the stored settings. Answer is always called before the step that raises a modal
 * dialog. It gives the button to press and, where needed, text to enter or an action to run on
 * that dialog. Dialog finds a visible owned form of a given type, and Click presses a button by
 * its caption.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PHPNotepad;
using Xunit;
using static PHPNotepad.Tests.Helpers;

namespace PHPNotepad.Tests
{
	public class DialogTests
	{
		/// <summary>
		/// Only visible owned forms count, because FindForm hides itself instead of closing. The
		/// method returns null when no form of type T is showing.
		/// </summary>
		static T Dialog<T>(Form form) where T : Form
		{
			foreach (Form f in form.OwnedForms)
				if (f is T && f.Visible)
					return (T)f;
			return null;
		}

		/// <summary>
		/// FindAll's result is cast to Button, so the caption must belong to a Button. PerformClick
		/// runs the same Click handlers a mouse click would.
		/// </summary>
		static void Click(Form dialog, string button)
		{
			((Button)FindAll(dialog, c => c is Button && c.Text == button)).PerformClick();
		}

		[Fact]
		public void EditMenuWorksOnTheCurrentEditor()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				// nothing on the clipboard: Paste pastes nothing
				Clipboard.Clear();
				Menu(form, "Edit", "Paste");
				Assert.Equal("", editor.GetText());
				Type(editor, "abc def");
				// Undo removes only " def", so the typed text is undone in more than one step.
				Menu(form, "Edit", "Undo");
				Assert.Equal("abc", editor.GetText());
				Menu(form, "Edit", "Redo");
				Assert.Equal("abc def", editor.GetText());
				editor.Select(0, 3);
				Menu(form, "Edit", "Cut");
				Assert.Equal(" def", editor.GetText());
				// Two pastes of the cut "abc" at the start give "abcabc def".
				Menu(form, "Edit", "Paste");
				Menu(form, "Edit", "Paste");
				Assert.Equal("abcabc def", editor.GetText());
				Menu(form, "Edit", "Select All");
				Menu(form, "Edit", "Copy");
				Menu(form, "Edit", "Delete");
				Assert.Equal("", editor.GetText());
				Menu(form, "Edit", "Paste");
				Assert.Equal("abcabc def", editor.GetText());
			}
		}

		[Fact]
		public void FindSearchesDownAndUpAndSaysWhenNothingIsFound()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				editor.SetText("Foo foo FOO");
				Menu(form, "Edit", "Find...");
				FindForm find = Dialog<FindForm>(form);
				find.SearchFor = "foo";
				Menu(form, "Edit", "Find Next");
				// Without match case, the three Find Next steps reach Foo, foo and FOO at indexes
				// 0, 4 and 8.
				Assert.Equal(0, editor.GetFirstSelectedIndex());
				Menu(form, "Edit", "Find Next");
				Assert.Equal(4, editor.GetFirstSelectedIndex());
				Menu(form, "Edit", "Find Next");
				Assert.Equal(8, editor.GetFirstSelectedIndex());
				((RadioButton)FindAll(find, c => c.Text == "Up")).Checked = true;
				// The search text is unchanged, so PrepareFind is skipped; the new MatchCase
				// reaches the editor only through the checkbox handler.
				find.MatchCase = true;
				Menu(form, "Edit", "Find Next");
				// Searching up from FOO at 8 with match case finds only the lowercase foo at 4.
				Assert.Equal(4, editor.GetFirstSelectedIndex());
				// The next search up finds nothing, so the reply to the not-found box is queued
				// first, and the selection stays at 4.
				Answer("OK");
				Menu(form, "Edit", "Find Next");
				Assert.Equal(4, editor.GetFirstSelectedIndex());
			}
		}

		[Fact]
		public void ReplaceAndReplaceAllAlsoAfterFindNext()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				editor.SetText("foo 1 foo 2 foo 3");
				Menu(form, "Edit", "Replace...");
				ReplaceForm replace = Dialog<ReplaceForm>(form);
				replace.SearchFor = "foo";
				replace.ReplaceWith = "bar";
				Click(replace, "Replace");
				// Two clicks give only one replacement, so the first click selects the match and
				// the second replaces it.
				Click(replace, "Replace");
				Assert.Equal("bar 1 foo 2 foo 3", editor.GetText());
				Click(replace, "Replace All");
				Assert.Equal("bar 1 bar 2 bar 3", editor.GetText());

				// Replace All starts from the top even right after a Find Next
				editor.SetText("foo 1 foo 2 foo 3");
				replace.SearchFor = "oo";
				replace.ReplaceWith = "x";
				Click(replace, "Find Next");
				Click(replace, "Replace All");
				// All three "oo" become "x", including the one Find Next had already passed.
				Assert.Equal("fx 1 fx 2 fx 3", editor.GetText());
			}
		}

		[Fact]
		public void GoToLineMovesToTheNumberGiven()
		{
			using (PHPNotepadForm form = Start(Settings(), TempFile("a\nb\nc\nd")))
			{
				SyntaxBox_Control editor = Editor(form);
				Answer("OK", "3");
				Menu(form, "Edit", "Go To Line...");
				Assert.Equal(2, editor.GetCursorLine());
				Answer("OK", "abc");
				Menu(form, "Edit", "Go To Line...");
				Assert.Equal(2, editor.GetCursorLine());
			}
		}
	
		[Fact]
		public void PrintSendsTheDocumentToThePrinter()
		{
			// Printing is checked through PDF files that appear in a PDF folder under the Personal
			// folder.
			string pdf_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
			string file = TempFile("<?php echo 'printed by the test';");
			// start is set one second early so that a file stamped within the same second still
			// counts as new.
			DateTime start = DateTime.Now.AddSeconds(-1);
			using (PHPNotepadForm form = Start(Settings(), file))
			{
				// a preview before and after printing leaves the printer to Print
				Answer("Close");
				Menu(form, "File", "Print Preview...");
				Answer("OK");
				Menu(form, "File", "Print...");
				int pages = 0;
				Answer("Close", null, preview =>
				{
					PrintPreviewControl control = Find<PrintPreviewControl>(preview);
					control.Refresh();
					// The preview's page count is read from its private page_infos field after
					// Refresh has rendered it; one short line should give one page.
					pages = ((PreviewPageInfo[])Field(control, "page_infos")).Length;
				});
				Menu(form, "File", "Print Preview...");
				Assert.Equal(1, pages);
			}
			string text = "";
			// Polls every half second, up to 60 times (30 seconds), until the text taken from a
			// new PDF contains the echoed line.
			for (int i = 0; i < 60 && !text.Contains("printed by the test"); i++)
			{
				Thread.Sleep(500);
				if (Directory.Exists(pdf_dir))
					foreach (string pdf in Directory.GetFiles(pdf_dir, "*.pdf"))
						if (File.GetLastWriteTime(pdf) >= start)
						{
							Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
							text += p.StandardOutput.ReadToEnd();
							p.WaitForExit();
						}
			}
			// The printed line appears after its line number 1 and some spaces.
			Assert.Matches(@"1 +<\?php echo 'printed by the test';", text);
		}

		[Fact]
		public void PrintedPagesWrapLongLinesOnlyWhenSet()
		{
			string text = "";
			for (int i = 0; i < 40; i++)
				text += new string('x', 300) + "\n";
			// pages[0] holds the count without word wrap and pages[1] the count with it. Forty
			// lines of 300 characters fit on one page unwrapped, but wrapping makes several
			// printed lines from each.
			int[] pages = new int[2];
			for (int wrap = 0; wrap < 2; wrap++)
			{
				using (PHPNotepadForm form = Start(Settings("options_print_word_wrap", wrap == 1), TempFile(text)))
				{
					PrintDocument document = (PrintDocument)Field(Editor(form), "print_document");
					// A PreviewPrintController renders pages in memory, so pages can be counted
					// without a printer.
					PreviewPrintController preview = new PreviewPrintController();
					document.PrintController = preview;
					document.Print();
					pages[wrap] = preview.GetPreviewPageInfo().Length;
				}
			}
			Assert.Equal(1, pages[0]);
			Assert.True(pages[1] >= 3);
		}

		static void Set(Form dialog, string name, object value)
		{
			// Searches the whole dialog for the name; a missing name throws at index 0.
			Control c = dialog.Controls.Find(name, true)[0];
			// A CheckBox takes a bool, and any other control takes a string as its Text.
			if (c is CheckBox)
				((CheckBox)c).Checked = (bool)value;
			else
				c.Text = (string)value;
		}

		[Fact]
		public void OptionsOkAppliesToEveryTabAndIsSaved()
		{
			ConfigurationManager cm = Settings();
			using (PHPNotepadForm form = Start(cm, TempFile("a"), TempFile("b")))
			{
				// The action changes controls on three tabs before OK. The test then checks both
				// open editors, the status bar, and the values reloaded from the file.
				Answer("OK", null, dialog =>
				{
					Set(dialog, "linenumbers_checkbox", false);
					Set(dialog, "statusbar_checkbox", false);
					Set(dialog, "tabsize_textbox", "4");
				});
				Menu(form, "Tools", "Options...");
				foreach (TabPage page in Find<TabControl>(form).TabPages)
				{
					SyntaxBox_Control editor = (SyntaxBox_Control)page.Controls[0];
					Assert.False(editor.DisplayLineNumbers);
					Assert.Equal(4, editor.TabWidth);
				}
				Assert.False(Find<StatusBar>(form).Visible);
				cm.LoadFromFile();
				Assert.Equal(4, cm.GetValue("options_tab_size"));
				Assert.Equal(false, cm.GetValue("options_line_numbering"));
			}
		}

		[Fact]
		public void OptionsDefaultsComeBackOnOkAndCancelKeepsTheEditorAsItWas()
		{
			Color orange = Color.FromArgb(255, 128, 0);
			using (PHPNotepadForm form = Start(Settings("options_syntax_highlight_keyword", orange, "options_tab_size", 3)))
			{
				// Defaults is pressed and its confirmation answered OK inside the action, then the
				// dialog is cancelled. The orange keyword colour must survive on this editor and
				// on a new one.
				Answer("Cancel", null, dialog => { Answer("OK"); Click(dialog, "Defaults"); });
				Menu(form, "Tools", "Options...");
				Assert.Equal(orange, Editor(form).SyntaxHighlight_Keyword);
				Menu(form, "File", "New");
				Assert.Equal(orange, Editor(form).SyntaxHighlight_Keyword);

				Answer("OK", null, dialog => { Answer("OK"); Click(dialog, "Defaults"); });
				Menu(form, "Tools", "Options...");
				// With OK the defaults take effect: blue keywords and a tab width of 8 replace the
				// orange and 3 set at start.
				Assert.Equal(Color.Blue, Editor(form).SyntaxHighlight_Keyword);
				Assert.Equal(8, Editor(form).TabWidth);
			}
		}

		[Fact]
		public void AssociationCheckboxesWriteAndRemoveTheRegistryKeys()
		{
			using (OptionsForm options = new OptionsForm(Settings()))
			{
				CheckBox php = (CheckBox)options.Controls.Find("assoc_php", true)[0];
				Answer("OK");
				// Ticking assoc_php writes .php pointing at php_file, plus an open command that
				// quotes the running executable and %1. Each change is preceded by an OK reply.
				php.Checked = true;
				Assert.Equal("php_file", Registry.ClassesRoot.OpenSubKey(".php").GetValue(""));
				Assert.Equal("\"" + Application.StartupPath + "\\PHPNotepad.exe\" \"%1\"",
					Registry.ClassesRoot.OpenSubKey("php_file\\shell\\open\\command").GetValue(""));
				Answer("OK");
				php.Checked = false;
				// Unticking removes both keys.
				Assert.Null(Registry.ClassesRoot.OpenSubKey(".php"));
				Assert.Null(Registry.ClassesRoot.OpenSubKey("php_file"));
			}
		}
	}
}
