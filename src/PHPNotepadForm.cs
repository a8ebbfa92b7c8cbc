using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PHPNotepad
{
	/// <summary>
	/// The main window. It holds the menus, the status bar and one SyntaxBox_Control per open
	/// document, each in its own tab when tabbed editing is on.
	/// </summary>
	public class PHPNotepadForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu main_menu;
		private System.Windows.Forms.StatusBar status_bar;
		private System.Windows.Forms.TabControl tab_control;
		private System.Windows.Forms.Timer check_timer;
		private System.Windows.Forms.OpenFileDialog open_dialog;
		private System.Windows.Forms.SaveFileDialog save_dialog;

		/// <summary>
		/// One open document: its editor and dialogs, its text as last opened or saved, and the
		/// file's time on disk at that moment.
		/// </summary>
		private class Document
		{
			public SyntaxBox_Control editor;
			public FindForm find_form;
			public ReplaceForm replace_form;
			public string saved_text = "";
			public DateTime file_time;
		}

		private ConfigurationManager config_manager;
		private bool tabbed_editing;
		private ArrayList documents = new ArrayList();
		/// <summary>
		/// True while the user is asked to reload a file, so the timer does not ask again.
		/// </summary>
		private bool asking_reload = false;

		/// <summary>
		/// The running instance's process id, and the files a second start hands to it.
		/// </summary>
		private static string pid_file = Path.Combine(Application.StartupPath, "PHPNotepad.pid");
		private static string handover_file = Path.Combine(Application.StartupPath, "PHPNotepad.open");

		public PHPNotepadForm(ConfigurationManager cm, string[] files)
		{
			InitializeComponent();
			config_manager = cm;
			// Read only here, which is why the Options dialog asks for a restart.
			tabbed_editing = (bool)config_manager.GetValue("options_tabbed_editing");
			if (tabbed_editing)
			{
				Controls.Add(tab_control);
				tab_control.BringToFront();
				File.WriteAllText(pid_file, Process.GetCurrentProcess().Id.ToString());
			}
			ApplySettings();
			foreach (string file in files)
				OpenFile(file);
			if (documents.Count == 0)
				AddDocument();
			check_timer.Start();
		}

		[STAThread]
		static void Main(string[] args)
		{
			ConfigurationManager cm = new ConfigurationManager(Path.Combine(Application.StartupPath, "settings.cfg"));
			cm.LoadFromFile();
			if ((bool)cm.GetValue("options_tabbed_editing") && HandOver(args))
				return;
			PHPNotepadForm form = new PHPNotepadForm(cm, args);
			Application.ThreadException += new ThreadExceptionEventHandler(new ThreadExceptionHandler(form).Application_ThreadException);
			Application.Run(form);
		}

		/// <summary>
		/// Gives the files to the window of a running instance, which opens them in tabs. Returns
		/// false when there are no files or no such window.
		/// </summary>
		private static bool HandOver(string[] files)
		{
			int pid;
			if (files.Length == 0 || !File.Exists(pid_file) || !int.TryParse(File.ReadAllText(pid_file), out pid))
				return false;
			if (!new EnumerateWindows(pid).found)
				return false;
			StreamWriter sw = new StreamWriter(handover_file, true);
			foreach (string file in files)
				sw.WriteLine(Path.GetFullPath(file));
			sw.Close();
			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PHPNotepadForm));
			this.main_menu = new System.Windows.Forms.MainMenu(new MenuItem[] {
				new MenuItem("&File", new MenuItem[] {
					new MenuItem("&New", new System.EventHandler(this.menu_file_new_Click), Shortcut.CtrlN),
					new MenuItem("&Open...", new System.EventHandler(this.menu_file_open_Click), Shortcut.CtrlO),
					new MenuItem("&Save", new System.EventHandler(this.menu_file_save_Click), Shortcut.CtrlS),
					new MenuItem("Save &As...", new System.EventHandler(this.menu_file_saveas_Click), Shortcut.CtrlShiftS),
					new MenuItem("&Close", new System.EventHandler(this.menu_file_close_Click), Shortcut.CtrlW),
					new MenuItem("-"),
					new MenuItem("Page Set&up...", new System.EventHandler(this.menu_file_pagesetup_Click)),
					new MenuItem("Print Pre&view...", new System.EventHandler(this.menu_file_printpreview_Click)),
					new MenuItem("&Print...", new System.EventHandler(this.menu_file_print_Click), Shortcut.CtrlP),
					new MenuItem("-"),
					new MenuItem("E&xit", new System.EventHandler(this.menu_file_exit_Click), Shortcut.AltF4)}),
				new MenuItem("&Edit", new MenuItem[] {
					new MenuItem("&Undo", new System.EventHandler(this.menu_edit_undo_Click), Shortcut.CtrlZ),
					new MenuItem("&Redo", new System.EventHandler(this.menu_edit_redo_Click), Shortcut.CtrlY),
					new MenuItem("-"),
					new MenuItem("Cu&t", new System.EventHandler(this.menu_edit_cut_Click), Shortcut.CtrlX),
					new MenuItem("&Copy", new System.EventHandler(this.menu_edit_copy_Click), Shortcut.CtrlC),
					new MenuItem("&Paste", new System.EventHandler(this.menu_edit_paste_Click), Shortcut.CtrlV),
					new MenuItem("&Delete", new System.EventHandler(this.menu_edit_delete_Click), Shortcut.Del),
					new MenuItem("-"),
					new MenuItem("Select &All", new System.EventHandler(this.menu_edit_selectall_Click), Shortcut.CtrlA),
					new MenuItem("-"),
					new MenuItem("&Find...", new System.EventHandler(this.menu_edit_find_Click), Shortcut.CtrlF),
					new MenuItem("Find &Next", new System.EventHandler(this.menu_edit_findnext_Click), Shortcut.F3),
					new MenuItem("R&eplace...", new System.EventHandler(this.menu_edit_replace_Click), Shortcut.CtrlH),
					new MenuItem("&Go To Line...", new System.EventHandler(this.menu_edit_goto_Click), Shortcut.CtrlG)}),
				new MenuItem("&Tools", new MenuItem[] {
					new MenuItem("&Options...", new System.EventHandler(this.menu_tools_options_Click))})});
			this.status_bar = new System.Windows.Forms.StatusBar();
			this.tab_control = new System.Windows.Forms.TabControl();
			this.check_timer = new System.Windows.Forms.Timer(this.components);
			this.open_dialog = new System.Windows.Forms.OpenFileDialog();
			this.save_dialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// tab_control
			// 
			this.tab_control.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tab_control.Name = "tab_control";
			this.tab_control.SelectedIndexChanged += new System.EventHandler(this.tab_control_SelectedIndexChanged);
			// 
			// check_timer
			// 
			this.check_timer.Interval = 1000;
			this.check_timer.Tick += new System.EventHandler(this.check_timer_Tick);
			// 
			// open_dialog and save_dialog
			// 
			this.open_dialog.Filter = "PHP Files|*.php;*.php3;*.php4;*.phtml|All Files|*.*";
			this.save_dialog.Filter = this.open_dialog.Filter;
			// 
			// PHPNotepadForm
			// 
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.status_bar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.main_menu;
			this.Name = "PHPNotepadForm";
			this.Text = "PHPNotepad";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PHPNotepadForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		private Document CurrentDocument
		{
			get
			{
				if (tabbed_editing)
					return (Document)tab_control.SelectedTab.Tag;
				return (Document)documents[0];
			}
		}

		/// <summary>
		/// Creates a document with an empty editor: a new tab, or the one document when tabs are
		/// off.
		/// </summary>
		private Document AddDocument()
		{
			Document doc = new Document();
			doc.editor = new SyntaxBox_Control(Handle.ToInt32());
			doc.editor.Dock = DockStyle.Fill;
			doc.find_form = new FindForm(doc.editor);
			doc.find_form.Owner = this;
			doc.replace_form = new ReplaceForm(doc.editor);
			doc.replace_form.Owner = this;
			ApplySettings(doc);
			documents.Add(doc);
			if (tabbed_editing)
			{
				TabPage page = new TabPage();
				page.Tag = doc;
				page.Controls.Add(doc.editor);
				tab_control.TabPages.Add(page);
				tab_control.SelectedTab = page;
			}
			else
			{
				Controls.Add(doc.editor);
				doc.editor.BringToFront();
			}
			doc.editor.SelectionChanged += new SelectionChangedEventHandler(this.editor_SelectionChanged);
			ActiveControl = doc.editor;
			UpdateTitle();
			UpdateStatusBar();
			return doc;
		}

		/// <summary>
		/// Opens a file, read as UTF-8: in a new tab, or in the one document when tabs are off.
		/// </summary>
		private void OpenFile(string file)
		{
			string text;
			try
			{
				text = File.ReadAllText(file, Encoding.UTF8);
			}
			catch (Exception e)
			{
				MessageBox.Show("Could not open \"" + file + "\": " + e.Message, "PHPNotepad", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Document doc;
			if (tabbed_editing || documents.Count == 0)
				doc = AddDocument();
			else
				doc = CurrentDocument;
			LoadDocument(doc, file, text);
		}

		private void LoadDocument(Document doc, string file, string text)
		{
			// The file name goes first, so the files it includes are found beside it.
			doc.editor.CurrentFilename = Path.GetFullPath(file);
			doc.editor.SetText(text);
			doc.saved_text = doc.editor.GetText();
			doc.file_time = File.GetLastWriteTime(file);
			UpdateTitle();
			UpdateStatusBar();
		}

		/// <summary>
		/// Turns a document into an empty, untitled one.
		/// </summary>
		private void ResetDocument(Document doc)
		{
			doc.editor.CurrentFilename = "";
			doc.editor.SetText("");
			doc.saved_text = "";
			UpdateTitle();
			UpdateStatusBar();
		}

		/// <summary>
		/// Writes text as UTF-8 without a byte-order mark, with the line ends of the file format
		/// setting.
		/// </summary>
		private void WriteFile(string file, string text)
		{
			string format = (string)config_manager.GetValue("options_file_format");
			string newline = "\r\n";
			if (format == "uni")
				newline = "\n";
			else if (format == "mac")
				newline = "\r";
			File.WriteAllText(file, text.Replace("\n", newline), new UTF8Encoding(false));
		}

		private bool SaveDocument(Document doc, string file)
		{
			string text = doc.editor.GetText();
			try
			{
				WriteFile(file, text);
			}
			catch (Exception e)
			{
				MessageBox.Show("Could not save \"" + file + "\": " + e.Message, "PHPNotepad", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			doc.editor.CurrentFilename = Path.GetFullPath(file);
			doc.saved_text = text;
			doc.file_time = File.GetLastWriteTime(file);
			UpdateTitle();
			return true;
		}

		/// <summary>
		/// Saves under the document's name, or asks for one; false when nothing was saved.
		/// </summary>
		private bool Save(Document doc)
		{
			if (doc.editor.CurrentFilename.Length > 0)
				return SaveDocument(doc, doc.editor.CurrentFilename);
			return SaveAs(doc);
		}

		private bool SaveAs(Document doc)
		{
			save_dialog.FileName = DocumentName(doc);
			if (save_dialog.ShowDialog(this) != DialogResult.OK)
				return false;
			return SaveDocument(doc, save_dialog.FileName);
		}

		/// <summary>
		/// Asks whether to save a document whose text differs from the file's. Returns false when
		/// the user cancels, which stops the action that asked.
		/// </summary>
		private bool AskToSave(Document doc)
		{
			if (doc.editor.GetText() == doc.saved_text)
				return true;
			DialogResult result = MessageBox.Show("Do you want to save the changes to " + DocumentName(doc) + "?", "PHPNotepad", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (result == DialogResult.Cancel)
				return false;
			if (result == DialogResult.Yes)
				return Save(doc);
			return true;
		}

		private string DocumentName(Document doc)
		{
			if (doc.editor.CurrentFilename.Length > 0)
				return Path.GetFileName(doc.editor.CurrentFilename);
			return "Untitled";
		}

		private void UpdateTitle()
		{
			Document doc = CurrentDocument;
			if (doc.editor.CurrentFilename.Length > 0)
				Text = "PHPNotepad - " + doc.editor.CurrentFilename;
			else
				Text = "PHPNotepad - Untitled";
			if (tabbed_editing)
				tab_control.SelectedTab.Text = DocumentName(doc);
		}

		private void UpdateStatusBar()
		{
			SyntaxBox_Control editor = CurrentDocument.editor;
			status_bar.Text = "Line " + (editor.GetCursorLine() + 1) + ", Col " + (editor.GetCursorCharacter() + 1);
		}

		/// <summary>
		/// Applies the settings to every open editor, its Find and Replace dialogs, and the status
		/// bar.
		/// </summary>
		private void ApplySettings()
		{
			foreach (Document doc in documents)
				ApplySettings(doc);
			status_bar.Visible = (bool)config_manager.GetValue("options_statusbar");
		}

		private void ApplySettings(Document doc)
		{
			ConfigurationManager cm = config_manager;
			SyntaxBox_Control editor = doc.editor;
			editor.DisplayLineNumbers = (bool)cm.GetValue("options_line_numbering");
			editor.DisplaySyntaxHighlighting = (bool)cm.GetValue("options_syntax_highlighting");
			editor.PerformCodeCompletion = (bool)cm.GetValue("options_code_completion");
			editor.PerformNewlineAutoTab = (bool)cm.GetValue("options_newline_autotab");
			editor.PerformQuoteAutocompletion = (bool)cm.GetValue("options_quote_autocomplete");
			editor.DisplayCursorBlink = (bool)cm.GetValue("options_cursor_blink");
			editor.AcceptDragAndDrop = (bool)cm.GetValue("options_drag_and_drop");
			editor.EnableMouseOverTips = (bool)cm.GetValue("options_mouseover_tips");
			editor.DisplayPageWidth = (bool)cm.GetValue("options_draw_page_width");
			editor.PageWidth = (int)cm.GetValue("options_page_width");
			// The font and tab width come before the colours, whose setters highlight the text
			// again for the new tab layout.
			editor.DisplayFont = GetFont("options_font");
			editor.TabWidth = (int)cm.GetValue("options_tab_size");
			editor.SyntaxHighlight_Page_Width = (Color)cm.GetValue("options_page_width_color");
			editor.SyntaxHighlight_Text = (Color)cm.GetValue("options_syntax_highlight_text");
			editor.SyntaxHighlight_Comment = (Color)cm.GetValue("options_syntax_highlight_comment");
			editor.SyntaxHighlight_Keyword = (Color)cm.GetValue("options_syntax_highlight_keyword");
			editor.SyntaxHighlight_String = (Color)cm.GetValue("options_syntax_highlight_string");
			editor.SyntaxHighlight_Variable = (Color)cm.GetValue("options_syntax_highlight_variable");
			editor.SyntaxHighlight_Class_Variable = (Color)cm.GetValue("options_syntax_highlight_class_variable");
			editor.SyntaxHighlight_PHPTag = (Color)cm.GetValue("options_syntax_highlight_phptag");
			editor.SyntaxHighlight_Number = (Color)cm.GetValue("options_syntax_highlight_number");
			editor.SyntaxHighlight_Constant = (Color)cm.GetValue("options_syntax_highlight_constant");
			editor.SyntaxHighlight_Background = (Color)cm.GetValue("options_syntax_highlight_background");
			editor.SyntaxHighlight_Current_Line = (Color)cm.GetValue("options_syntax_highlight_current_line");
			editor.SyntaxHighlight_Linenumber_Text = (Color)cm.GetValue("options_syntax_highlight_linenumber_text");
			editor.SyntaxHighlight_Linenumber_Background = (Color)cm.GetValue("options_syntax_highlight_linenumber_bg");
			editor.PrintFont = GetFont("options_print_font");
			editor.Print_LineNumbers = (bool)cm.GetValue("options_print_line_numbers");
			editor.Print_WordWrap = (bool)cm.GetValue("options_print_word_wrap");
			doc.find_form.FadeForm = (bool)cm.GetValue("options_find_inactive_fade");
			doc.find_form.FadeAmount = (float)cm.GetValue("options_find_inactive_fade_amount");
			doc.replace_form.FadeForm = doc.find_form.FadeForm;
			doc.replace_form.FadeAmount = doc.find_form.FadeAmount;
		}

		/// <summary>
		/// Builds the font stored under prefix + "_name", "_size", "_bold" and "_italic".
		/// </summary>
		private Font GetFont(string prefix)
		{
			FontStyle style = FontStyle.Regular;
			if ((bool)config_manager.GetValue(prefix + "_bold"))
				style |= FontStyle.Bold;
			if ((bool)config_manager.GetValue(prefix + "_italic"))
				style |= FontStyle.Italic;
			return new Font((string)config_manager.GetValue(prefix + "_name"), (float)config_manager.GetValue(prefix + "_size"), style);
		}

		/// <summary>
		/// Saves a copy of every open document beside the program, for the crash handler.
		/// </summary>
		public void CrashSaver()
		{
			for (int i = 0; i < documents.Count; i++)
			{
				Document doc = (Document)documents[i];
				WriteFile(Path.Combine(Application.StartupPath, "crash" + (i + 1) + "_" + DocumentName(doc)), doc.editor.GetText());
			}
		}

		/// <summary>
		/// Opens the files a second start handed over, then tells the user about open files that
		/// another program changed.
		/// </summary>
		private void check_timer_Tick(object sender, System.EventArgs e)
		{
			if (asking_reload)
				return;
			if (tabbed_editing && File.Exists(handover_file))
			{
				string[] files = File.ReadAllLines(handover_file);
				File.Delete(handover_file);
				foreach (string file in files)
					if (file.Length > 0)
						OpenFile(file);
				Activate();
			}
			if (!(bool)config_manager.GetValue("options_external_modification_check"))
				return;
			foreach (Document doc in documents)
			{
				string file = doc.editor.CurrentFilename;
				if (file.Length == 0 || !File.Exists(file) || File.GetLastWriteTime(file) == doc.file_time)
					continue;
				// The new time is kept before asking, so "No" is not asked again for this change.
				doc.file_time = File.GetLastWriteTime(file);
				asking_reload = true;
				DialogResult result = MessageBox.Show(file + "\n\nThis file has been modified by another program.\nDo you want to reload it?", "PHPNotepad", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				asking_reload = false;
				if (result == DialogResult.Yes)
					LoadDocument(doc, file, File.ReadAllText(file, Encoding.UTF8));
			}
		}

		private void editor_SelectionChanged(object sender, System.EventArgs e)
		{
			UpdateStatusBar();
		}

		private void tab_control_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (tab_control.SelectedTab == null)
				return;
			UpdateTitle();
			UpdateStatusBar();
			ActiveControl = CurrentDocument.editor;
		}

		private void PHPNotepadForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			check_timer.Stop();
			foreach (Document doc in documents)
			{
				if (!AskToSave(doc))
				{
					e.Cancel = true;
					check_timer.Start();
					return;
				}
			}
		}

		/// <summary>
		/// Gives the current editor the keyboard back after a dialog or a new tab. The editors'
		/// Shift and Ctrl state is reset, as the key-up went elsewhere, and the editor takes the
		/// focus, which Mono leaves elsewhere after a dialog.
		/// </summary>
		private void ReturnToEditor()
		{
			foreach (Document doc in documents)
				doc.editor.ResetStatus();
			CurrentDocument.editor.Focus();
		}

		private void menu_file_new_Click(object sender, System.EventArgs e)
		{
			if (tabbed_editing)
				AddDocument();
			else if (AskToSave(CurrentDocument))
				ResetDocument(CurrentDocument);
			ReturnToEditor();
		}

		private void menu_file_open_Click(object sender, System.EventArgs e)
		{
			if ((tabbed_editing || AskToSave(CurrentDocument)) && open_dialog.ShowDialog(this) == DialogResult.OK)
				OpenFile(open_dialog.FileName);
			ReturnToEditor();
		}

		private void menu_file_save_Click(object sender, System.EventArgs e)
		{
			Save(CurrentDocument);
			ReturnToEditor();
		}

		private void menu_file_saveas_Click(object sender, System.EventArgs e)
		{
			SaveAs(CurrentDocument);
			ReturnToEditor();
		}

		/// <summary>
		/// Closes the current tab; closing the last one leaves a new empty tab. Without tabs, the
		/// document becomes empty and untitled.
		/// </summary>
		private void menu_file_close_Click(object sender, System.EventArgs e)
		{
			Document doc = CurrentDocument;
			bool close = AskToSave(doc);
			ReturnToEditor();
			if (!close)
				return;
			if (!tabbed_editing)
			{
				ResetDocument(doc);
				return;
			}
			TabPage page = tab_control.SelectedTab;
			// Another tab is selected before this one is removed: the one beside it, or a new one
			// when it is the only tab.
			if (tab_control.TabCount == 1)
				AddDocument();
			else if (tab_control.SelectedIndex > 0)
				tab_control.SelectedIndex--;
			else
				tab_control.SelectedIndex = 1;
			documents.Remove(doc);
			tab_control.TabPages.Remove(page);
			// Disposing the page disposes its editor, which ends the editor's threads.
			page.Dispose();
			doc.find_form.Dispose();
			doc.replace_form.Dispose();
		}

		private void menu_file_pagesetup_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.ShowPageSetup();
			ReturnToEditor();
		}

		private void menu_file_printpreview_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.PrintPreview();
			ReturnToEditor();
		}

		private void menu_file_print_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.Print();
			ReturnToEditor();
		}

		private void menu_file_exit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menu_edit_undo_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.PerformUndo();
		}

		private void menu_edit_redo_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.PerformRedo();
		}

		private void menu_edit_cut_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.CutSelected();
		}

		private void menu_edit_copy_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.CopySelected();
		}

		private void menu_edit_paste_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.Paste();
		}

		private void menu_edit_delete_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.DeleteText();
		}

		private void menu_edit_selectall_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.SelectAll();
		}

		private void menu_edit_find_Click(object sender, System.EventArgs e)
		{
			// The dialog takes the Ctrl key-up, so the editor's key state is reset first.
			CurrentDocument.editor.ResetStatus();
			CurrentDocument.find_form.Show();
		}

		private void menu_edit_findnext_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.find_form.findnext();
		}

		private void menu_edit_replace_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.ResetStatus();
			CurrentDocument.replace_form.Show();
		}

		/// <summary>
		/// Moves the cursor to the line number the user gives; any other answer does nothing.
		/// </summary>
		private void menu_edit_goto_Click(object sender, System.EventArgs e)
		{
			SyntaxBox_Control editor = CurrentDocument.editor;
			editor.ResetStatus();
			int line;
			if (int.TryParse(Microsoft.VisualBasic.Interaction.InputBox("Line number:", "Go To Line", "", -1, -1), out line))
				editor.GoToLine(line - 1);
			ReturnToEditor();
		}

		private void menu_tools_options_Click(object sender, System.EventArgs e)
		{
			CurrentDocument.editor.ResetStatus();
			OptionsForm options = new OptionsForm(config_manager);
			if (options.ShowDialog(this) == DialogResult.OK)
				ApplySettings();
			else
				// Colours and fonts picked before Cancel are already in memory; they are dropped.
				config_manager.LoadFromFile();
			options.Dispose();
			ReturnToEditor();
		}
	}
}
