/*
 * A modal options dialog that shows the editor's settings from a ConfigurationManager, lets the
 * user change them, and writes them back when OK is clicked. The constructor reloads the stored
 * settings and fills every control through LoadFromConfigManager. Only ok_button_Click calls
 * SaveToFile. The color swatches, the two font buttons and the Defaults button write into
 * config_manager right away, before OK is pressed. The File Association tab does not use
 * config_manager: it reads and edits the Windows registry under HKEY_CLASSES_ROOT directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PHPNotepad
{
	public class OptionsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Owns option_tips, which is created with this container, so Dispose releases the tooltips
		/// together with it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.CheckBox syntaxhighlight_checkbox;
		private System.Windows.Forms.CheckBox autotab_checkbox;
		/// <summary>
		/// Each shpanel_ panel is a 16x16 color swatch. Its BackColor shows the configured color,
		/// and clicking it opens PickColor for one config key.
		/// </summary>
		private System.Windows.Forms.Panel shpanel_text;
		private System.Windows.Forms.Panel shpanel_comments;
		private System.Windows.Forms.Panel shpanel_keywords;
		private System.Windows.Forms.Panel shpanel_strings;
		private System.Windows.Forms.Panel shpanel_variables;
		private System.Windows.Forms.Panel shpanel_class_variables;
		private System.Windows.Forms.Panel shpanel_phptag;
		private System.Windows.Forms.Panel shpanel_numbers;
		private System.Windows.Forms.Panel shpanel_bgcolor;
		private System.Windows.Forms.Panel shpanel_constants;
		private System.Windows.Forms.Panel shpanel_linenumber_text;
		private System.Windows.Forms.Panel shpanel_linenumber_background;
		private System.Windows.Forms.Button button_defaults;
		private System.Windows.Forms.Panel shpanel_current_line;
		private System.Windows.Forms.CheckBox dragdrop_checkbox;
		private System.Windows.Forms.TabPage tab_general;
		private System.Windows.Forms.TabPage tab_colors;
		private System.Windows.Forms.TabControl tab_options;
		private System.Windows.Forms.GroupBox colors_groupbox;
		private System.Windows.Forms.ToolTip option_tips;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label_current_line;
		private System.Windows.Forms.Label label_line_number_bg;
		private System.Windows.Forms.Label label_line_number_text;
		private System.Windows.Forms.Label label_constants;
		private System.Windows.Forms.Label label_background;
		private System.Windows.Forms.Label label_numbers;
		private System.Windows.Forms.Label label_php_tags;
		private System.Windows.Forms.Label label_class_variables;
		private System.Windows.Forms.Label label_variables;
		private System.Windows.Forms.Label label_strings;
		private System.Windows.Forms.Label label_keywords;
		private System.Windows.Forms.Label label_comments;
		private System.Windows.Forms.Label label_text;
		/// <summary>
		/// The three format radios map to the stored strings "win", "uni" and "mac" in both
		/// LoadFromConfigManager and ok_button_Click.
		/// </summary>
		private System.Windows.Forms.RadioButton format_win_radio;
		private System.Windows.Forms.RadioButton format_uni_radio;
		private System.Windows.Forms.RadioButton format_mac_radio;
		private System.Windows.Forms.TabPage tab_display;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox caretblink_checkbox;
		private System.Windows.Forms.CheckBox linenumbers_checkbox;
		/// <summary>
		/// Holds one digit. Its TextChanged handler rewrites any entry to the range 1..8.
		/// </summary>
		private System.Windows.Forms.TextBox tabsize_textbox;
		private System.Windows.Forms.CheckBox fadefind_checkbox;
		/// <summary>
		/// Designer range is 10..100 and maps to a stored fade amount of 0.10..1.00.
		/// </summary>
		private System.Windows.Forms.TrackBar fadeamount_trackbar;
		private System.Windows.Forms.CheckBox statusbar_checkbox;
		private System.Windows.Forms.CheckBox external_mod_checkbox;
		private System.Windows.Forms.GroupBox basic_colors_groupbox;
		private System.Windows.Forms.CheckBox completion_checkbox;
		private System.Windows.Forms.CheckBox quotecomplete_checkbox;
		private System.Windows.Forms.Button font_button;
		private System.Windows.Forms.TabPage tab_association;
		private System.Windows.Forms.GroupBox groupBox3;
		/// <summary>
		/// The four assoc_ boxes mirror the registry, not config_manager. Toggling one changes the
		/// registry at once.
		/// </summary>
		private System.Windows.Forms.CheckBox assoc_php;
		private System.Windows.Forms.CheckBox assoc_php3;
		private System.Windows.Forms.CheckBox assoc_php4;
		private System.Windows.Forms.CheckBox assoc_phtml;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Panel shpanel_page_width_line;
		private System.Windows.Forms.Label label_page_width_line;
		private System.Windows.Forms.CheckBox pagewidth_checkbox;
		private System.Windows.Forms.Label tab_width_label;
		private System.Windows.Forms.TextBox page_width_textbox;
		private System.Windows.Forms.Label page_width_label;
		private System.Windows.Forms.TabPage tab_printing;
		private System.Windows.Forms.GroupBox print_groupbox;
		private System.Windows.Forms.Button print_font_button;
		private System.Windows.Forms.CheckBox print_wrap_checkbox;
		private System.Windows.Forms.CheckBox print_numbers_checkbox;
		/// <summary>
		/// Changing this box after loading shows a restart notice.
		/// </summary>
		private System.Windows.Forms.CheckBox tabbed_editing;
		private System.Windows.Forms.CheckBox mouseovertips_checkbox;
		
		/// <summary>
		/// InitializeComponent must run first so the controls exist before they are filled.
		/// Settings are reloaded from file and pushed into the controls, then the association boxes
		/// are set from the registry. loading is cleared last, so the tabbed_editing handler stays
		/// silent while the initial values are assigned.
		/// </summary>
		public OptionsForm(ConfigurationManager cm)
		{
			InitializeComponent();

			config_manager = cm;
			config_manager.LoadFromFile();

			LoadFromConfigManager();

			// Setting a box to true raises its CheckedChanged event, but the handler sees the type
			// is already associated and writes nothing. A box left false raises no event at all.
			assoc_php.Checked = is_file_type_associated("php");
			assoc_php3.Checked = is_file_type_associated("php3");
			assoc_php4.Checked = is_file_type_associated("php4");
			assoc_phtml.Checked = is_file_type_associated("phtml");

			loading = false;
		}

		/// <summary>
		/// Copies every setting from config_manager into the controls. Each GetValue result is
		/// unboxed with a direct cast, so a stored value of a different type (for example an int
		/// where a float is expected) throws InvalidCastException. Setting tabsize_textbox.Text and
		/// page_width_textbox.Text also fires their TextChanged handlers, which clamp the values.
		/// The Defaults button calls this again to refresh the form.
		/// </summary>
		private void LoadFromConfigManager()
		{
			// Load Checkboxes
			linenumbers_checkbox.Checked = (bool)config_manager.GetValue("options_line_numbering");
			syntaxhighlight_checkbox.Checked = (bool)config_manager.GetValue("options_syntax_highlighting");
			// A CheckBox raises CheckedChanged only when the value actually changes. If the stored
			// value equals the current one, colors_groupbox would keep a stale enabled state, so
			// the handler is called directly.
			syntaxhighlight_checkbox_CheckedChanged(null, null);
			completion_checkbox.Checked = (bool)config_manager.GetValue("options_code_completion");
			autotab_checkbox.Checked = (bool)config_manager.GetValue("options_newline_autotab");
			quotecomplete_checkbox.Checked = (bool)config_manager.GetValue("options_quote_autocomplete");
			caretblink_checkbox.Checked = (bool)config_manager.GetValue("options_cursor_blink");
			dragdrop_checkbox.Checked = (bool)config_manager.GetValue("options_drag_and_drop");
			statusbar_checkbox.Checked = (bool)config_manager.GetValue("options_statusbar");

			// Set tab size
			tabsize_textbox.Text = ((int)config_manager.GetValue("options_tab_size")).ToString();

			// Set external modification check
			external_mod_checkbox.Checked = (bool)config_manager.GetValue("options_external_modification_check");

			tabbed_editing.Checked = (bool)config_manager.GetValue("options_tabbed_editing");
			mouseovertips_checkbox.Checked = (bool)config_manager.GetValue("options_mouseover_tips");
			pagewidth_checkbox.Checked = (bool)config_manager.GetValue("options_draw_page_width");

			// Set page width
			page_width_textbox.Text = ((int)config_manager.GetValue("options_page_width")).ToString();
			shpanel_page_width_line.BackColor = (Color)config_manager.GetValue("options_page_width_color");
			// Called directly for the same reason as the syntax highlight handler: an unchanged
			// Checked value raises no event, so the page width box and label would not be updated.
			pagewidth_checkbox_CheckedChanged(null, null);

			// A string matching none of "uni", "win" or "mac" leaves every radio unchecked.
			// ok_button_Click then leaves options_file_format untouched.
			string file_format = (string)config_manager.GetValue("options_file_format");
			if (file_format == "uni")
				format_uni_radio.Checked = true;
			else if (file_format == "win")
				format_win_radio.Checked = true;
			else if (file_format == "mac")
				format_mac_radio.Checked = true;

			// Syntax Highlighting
			shpanel_text.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_text");
			shpanel_comments.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_comment");
			shpanel_keywords.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_keyword");
			shpanel_strings.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_string");
			shpanel_variables.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_variable");
			shpanel_class_variables.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_class_variable");
			shpanel_phptag.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_phptag");
			shpanel_numbers.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_number");
			shpanel_constants.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_constant");
			shpanel_bgcolor.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_background");
			shpanel_linenumber_text.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_linenumber_text");
			shpanel_linenumber_background.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_linenumber_bg");
			shpanel_current_line.BackColor = (Color)config_manager.GetValue("options_syntax_highlight_current_line");

			// Printing
			print_numbers_checkbox.Checked = (bool)config_manager.GetValue("options_print_line_numbers");
			print_wrap_checkbox.Checked = (bool)config_manager.GetValue("options_print_word_wrap");
			// The Font is built only to read its Name and rounded Size for the button caption,
			// then disposed. For example, Lucida Console at 9.75 shows as "Lucida Console, 10 ".
			Font f = new Font((string)config_manager.GetValue("options_print_font_name"), (float)config_manager.GetValue("options_print_font_size"));
			print_font_button.Text = f.Name + ", " + (int)Math.Round(f.Size) + " ";
			f.Dispose();

			Font fontt = new Font((string)config_manager.GetValue("options_font_name"), (float)config_manager.GetValue("options_font_size"));
			font_button.Text = fontt.Name + ", " + (int)Math.Round(fontt.Size) + " ";
			fontt.Dispose();

			// Fade Effect
			fadefind_checkbox.Checked = (bool)config_manager.GetValue("options_find_inactive_fade");
			// Repeats the fadefind handler's logic, because assigning an unchanged Checked value
			// would not raise the event.
			if (fadefind_checkbox.Checked == true)
			{
				fadeamount_trackbar.Enabled = true;
			}
			else
			{
				fadeamount_trackbar.Enabled = false;
			}
			// The stored fraction is scaled to the trackbar's 10..100 range, so 0.5 becomes 50. A
			// stored amount that rounds outside 10..100 makes the Value setter throw
			// ArgumentOutOfRangeException.
			fadeamount_trackbar.Value = (int)Math.Round((float)config_manager.GetValue("options_find_inactive_fade_amount") * 100);
		}

		/// <summary>
		/// Runs when the form first loads. It attaches hover text to each option control through
		/// option_tips.
		/// </summary>
		private void OptionsForm_Load(object sender, System.EventArgs e)
		{
			// Set up tooltips
			option_tips.SetToolTip(autotab_checkbox, "Automatically tabs to the current indent level when you enter a newline");
			option_tips.SetToolTip(caretblink_checkbox, "When enabled, the caret which shows the current edit position blinks");
			option_tips.SetToolTip(completion_checkbox, "Enables code completion for class variables and functions, as well as function hints");
			option_tips.SetToolTip(dragdrop_checkbox, "Enables Drag and Drop functionality for text in the edit window");
			option_tips.SetToolTip(fadeamount_trackbar, "Amount to fade the find forms while inactive");
			option_tips.SetToolTip(fadefind_checkbox, "If Enabled, the Find forms will fade when they do not have direct focus");
			option_tips.SetToolTip(font_button, "Click here to modify the font used for showing text");
			option_tips.SetToolTip(linenumbers_checkbox, "Enabling this shows the line numbers to the left of the lines");
			option_tips.SetToolTip(quotecomplete_checkbox, "Automatically adds an ending quote, bracket, and parenthesis when you type the opening character");
			option_tips.SetToolTip(statusbar_checkbox, "Enables the display of the statusbar");
			option_tips.SetToolTip(syntaxhighlight_checkbox, "Enables syntax highlighting for PHP code");
			option_tips.SetToolTip(tabsize_textbox, "The size of a full tab, in number of characters");
			option_tips.SetToolTip(mouseovertips_checkbox, "Enabling this will show information about variables and classes when the mouse hovers above them");
			
			// Page Width Tips
			option_tips.SetToolTip(pagewidth_checkbox, "Enables the display of the page width in the editor");
			// The page width swatch sits on the Colors tab but is tipped here with the other page
			// width controls.
			option_tips.SetToolTip(shpanel_page_width_line, "Click here to modify color");
			
			// External modification tip
			option_tips.SetToolTip(external_mod_checkbox, "When enabled, program will notify you if the currently open file has been modified by another program");
			
			// Tabbed Files Tip
			option_tips.SetToolTip(tabbed_editing, "When enabled, the program will allow you to open multiple files in a single instance of the application");
			
			// Format tips
			option_tips.SetToolTip(format_win_radio, "Saves files using the windows text file format");
			option_tips.SetToolTip(format_uni_radio, "Saves files using the unix text file format");
			option_tips.SetToolTip(format_mac_radio, "Saves files using the macintosh text file format");

			// Printing
			option_tips.SetToolTip(print_numbers_checkbox, "Enables the display of line numbers when printing");
			option_tips.SetToolTip(print_wrap_checkbox, "Enables word wrap on long lines when printing");
			option_tips.SetToolTip(print_font_button, "Click here to modify the font that is used when printing");

			// Syntax Highlight Tips
			option_tips.SetToolTip(shpanel_bgcolor, "Click here to modify color");
			option_tips.SetToolTip(shpanel_class_variables, "Click here to modify color");
			option_tips.SetToolTip(shpanel_comments, "Click here to modify color");
			option_tips.SetToolTip(shpanel_constants, "Click here to modify color");
			option_tips.SetToolTip(shpanel_current_line, "Click here to modify color");
			option_tips.SetToolTip(shpanel_keywords, "Click here to modify color");
			option_tips.SetToolTip(shpanel_linenumber_background, "Click here to modify color");
			option_tips.SetToolTip(shpanel_linenumber_text, "Click here to modify color");
			option_tips.SetToolTip(shpanel_numbers, "Click here to modify color");
			option_tips.SetToolTip(shpanel_phptag, "Click here to modify color");
			option_tips.SetToolTip(shpanel_strings, "Click here to modify color");
			option_tips.SetToolTip(shpanel_text, "Click here to modify color");
			option_tips.SetToolTip(shpanel_variables, "Click here to modify color");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer code. It builds the five tab pages and the OK, Cancel and Defaults buttons, and
		/// wires every event handler used below. The swatches start as Red and the trackbar at 20;
		/// the constructor overwrites both. OK and Cancel carry DialogResult values and are the
		/// form's AcceptButton and CancelButton, so Enter and Esc trigger them.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.components = new System.ComponentModel.Container();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.dragdrop_checkbox = new System.Windows.Forms.CheckBox();
			this.autotab_checkbox = new System.Windows.Forms.CheckBox();
			this.syntaxhighlight_checkbox = new System.Windows.Forms.CheckBox();
			this.label_current_line = new System.Windows.Forms.Label();
			this.shpanel_current_line = new System.Windows.Forms.Panel();
			this.label_line_number_bg = new System.Windows.Forms.Label();
			this.label_line_number_text = new System.Windows.Forms.Label();
			this.shpanel_linenumber_background = new System.Windows.Forms.Panel();
			this.shpanel_linenumber_text = new System.Windows.Forms.Panel();
			this.label_constants = new System.Windows.Forms.Label();
			this.label_background = new System.Windows.Forms.Label();
			this.shpanel_constants = new System.Windows.Forms.Panel();
			this.shpanel_bgcolor = new System.Windows.Forms.Panel();
			this.label_numbers = new System.Windows.Forms.Label();
			this.label_php_tags = new System.Windows.Forms.Label();
			this.label_class_variables = new System.Windows.Forms.Label();
			this.label_variables = new System.Windows.Forms.Label();
			this.label_strings = new System.Windows.Forms.Label();
			this.label_keywords = new System.Windows.Forms.Label();
			this.shpanel_numbers = new System.Windows.Forms.Panel();
			this.shpanel_phptag = new System.Windows.Forms.Panel();
			this.shpanel_class_variables = new System.Windows.Forms.Panel();
			this.shpanel_variables = new System.Windows.Forms.Panel();
			this.shpanel_strings = new System.Windows.Forms.Panel();
			this.shpanel_keywords = new System.Windows.Forms.Panel();
			this.shpanel_comments = new System.Windows.Forms.Panel();
			this.label_comments = new System.Windows.Forms.Label();
			this.label_text = new System.Windows.Forms.Label();
			this.shpanel_text = new System.Windows.Forms.Panel();
			this.button_defaults = new System.Windows.Forms.Button();
			this.tab_options = new System.Windows.Forms.TabControl();
			this.tab_general = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.format_win_radio = new System.Windows.Forms.RadioButton();
			this.format_mac_radio = new System.Windows.Forms.RadioButton();
			this.format_uni_radio = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.external_mod_checkbox = new System.Windows.Forms.CheckBox();
			this.fadefind_checkbox = new System.Windows.Forms.CheckBox();
			this.quotecomplete_checkbox = new System.Windows.Forms.CheckBox();
			this.completion_checkbox = new System.Windows.Forms.CheckBox();
			this.fadeamount_trackbar = new System.Windows.Forms.TrackBar();
			this.tab_colors = new System.Windows.Forms.TabPage();
			this.colors_groupbox = new System.Windows.Forms.GroupBox();
			this.basic_colors_groupbox = new System.Windows.Forms.GroupBox();
			this.label_page_width_line = new System.Windows.Forms.Label();
			this.shpanel_page_width_line = new System.Windows.Forms.Panel();
			this.tab_display = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tabbed_editing = new System.Windows.Forms.CheckBox();
			this.page_width_textbox = new System.Windows.Forms.TextBox();
			this.page_width_label = new System.Windows.Forms.Label();
			this.pagewidth_checkbox = new System.Windows.Forms.CheckBox();
			this.font_button = new System.Windows.Forms.Button();
			this.caretblink_checkbox = new System.Windows.Forms.CheckBox();
			this.linenumbers_checkbox = new System.Windows.Forms.CheckBox();
			this.tab_width_label = new System.Windows.Forms.Label();
			this.tabsize_textbox = new System.Windows.Forms.TextBox();
			this.statusbar_checkbox = new System.Windows.Forms.CheckBox();
			this.tab_printing = new System.Windows.Forms.TabPage();
			this.print_groupbox = new System.Windows.Forms.GroupBox();
			this.print_font_button = new System.Windows.Forms.Button();
			this.print_wrap_checkbox = new System.Windows.Forms.CheckBox();
			this.print_numbers_checkbox = new System.Windows.Forms.CheckBox();
			this.tab_association = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.assoc_phtml = new System.Windows.Forms.CheckBox();
			this.assoc_php4 = new System.Windows.Forms.CheckBox();
			this.assoc_php3 = new System.Windows.Forms.CheckBox();
			this.assoc_php = new System.Windows.Forms.CheckBox();
			this.option_tips = new System.Windows.Forms.ToolTip(this.components);
			this.mouseovertips_checkbox = new System.Windows.Forms.CheckBox();
			this.tab_options.SuspendLayout();
			this.tab_general.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fadeamount_trackbar)).BeginInit();
			this.tab_colors.SuspendLayout();
			this.colors_groupbox.SuspendLayout();
			this.basic_colors_groupbox.SuspendLayout();
			this.tab_display.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tab_printing.SuspendLayout();
			this.print_groupbox.SuspendLayout();
			this.tab_association.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// ok_button
			// 
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ok_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ok_button.Location = new System.Drawing.Point(56, 256);
			this.ok_button.Name = "ok_button";
			this.ok_button.TabIndex = 0;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel_button.Location = new System.Drawing.Point(136, 256);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.TabIndex = 8;
			this.cancel_button.Text = "Cancel";
			// 
			// dragdrop_checkbox
			// 
			this.dragdrop_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.dragdrop_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.dragdrop_checkbox.Location = new System.Drawing.Point(8, 16);
			this.dragdrop_checkbox.Name = "dragdrop_checkbox";
			this.dragdrop_checkbox.Size = new System.Drawing.Size(136, 24);
			this.dragdrop_checkbox.TabIndex = 12;
			this.dragdrop_checkbox.Text = "Use Drag and Drop";
			// 
			// autotab_checkbox
			// 
			this.autotab_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.autotab_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.autotab_checkbox.Location = new System.Drawing.Point(8, 40);
			this.autotab_checkbox.Name = "autotab_checkbox";
			this.autotab_checkbox.Size = new System.Drawing.Size(136, 24);
			this.autotab_checkbox.TabIndex = 4;
			this.autotab_checkbox.Text = "Newline AutoTab";
			// 
			// syntaxhighlight_checkbox
			// 
			this.syntaxhighlight_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.syntaxhighlight_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.syntaxhighlight_checkbox.Location = new System.Drawing.Point(4, 92);
			this.syntaxhighlight_checkbox.Name = "syntaxhighlight_checkbox";
			this.syntaxhighlight_checkbox.Size = new System.Drawing.Size(184, 24);
			this.syntaxhighlight_checkbox.TabIndex = 2;
			this.syntaxhighlight_checkbox.Text = "Enable Syntax Highlighting";
			this.syntaxhighlight_checkbox.CheckedChanged += new System.EventHandler(this.syntaxhighlight_checkbox_CheckedChanged);
			// 
			// label_current_line
			// 
			this.label_current_line.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_current_line.Location = new System.Drawing.Point(24, 60);
			this.label_current_line.Name = "label_current_line";
			this.label_current_line.Size = new System.Drawing.Size(96, 16);
			this.label_current_line.TabIndex = 25;
			this.label_current_line.Text = "Current Line";
			this.label_current_line.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// shpanel_current_line
			// 
			this.shpanel_current_line.BackColor = System.Drawing.Color.Red;
			this.shpanel_current_line.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_current_line.Location = new System.Drawing.Point(8, 60);
			this.shpanel_current_line.Name = "shpanel_current_line";
			this.shpanel_current_line.Size = new System.Drawing.Size(16, 16);
			this.shpanel_current_line.TabIndex = 24;
			this.shpanel_current_line.Click += new System.EventHandler(this.shpanel_current_line_Click);
			// 
			// label_line_number_bg
			// 
			this.label_line_number_bg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_line_number_bg.Location = new System.Drawing.Point(160, 40);
			this.label_line_number_bg.Name = "label_line_number_bg";
			this.label_line_number_bg.Size = new System.Drawing.Size(96, 16);
			this.label_line_number_bg.TabIndex = 23;
			this.label_line_number_bg.Text = "Line Number BG";
			this.label_line_number_bg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_line_number_text
			// 
			this.label_line_number_text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_line_number_text.Location = new System.Drawing.Point(160, 20);
			this.label_line_number_text.Name = "label_line_number_text";
			this.label_line_number_text.Size = new System.Drawing.Size(96, 16);
			this.label_line_number_text.TabIndex = 22;
			this.label_line_number_text.Text = "Line Number Text";
			this.label_line_number_text.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// shpanel_linenumber_background
			// 
			this.shpanel_linenumber_background.BackColor = System.Drawing.Color.Red;
			this.shpanel_linenumber_background.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_linenumber_background.Location = new System.Drawing.Point(144, 40);
			this.shpanel_linenumber_background.Name = "shpanel_linenumber_background";
			this.shpanel_linenumber_background.Size = new System.Drawing.Size(16, 16);
			this.shpanel_linenumber_background.TabIndex = 21;
			this.shpanel_linenumber_background.Click += new System.EventHandler(this.shpanel_linenumber_background_Click);
			// 
			// shpanel_linenumber_text
			// 
			this.shpanel_linenumber_text.BackColor = System.Drawing.Color.Red;
			this.shpanel_linenumber_text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_linenumber_text.Location = new System.Drawing.Point(144, 20);
			this.shpanel_linenumber_text.Name = "shpanel_linenumber_text";
			this.shpanel_linenumber_text.Size = new System.Drawing.Size(16, 16);
			this.shpanel_linenumber_text.TabIndex = 20;
			this.shpanel_linenumber_text.Click += new System.EventHandler(this.shpanel_linenumber_text_Click);
			// 
			// label_constants
			// 
			this.label_constants.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_constants.Location = new System.Drawing.Point(160, 80);
			this.label_constants.Name = "label_constants";
			this.label_constants.Size = new System.Drawing.Size(96, 16);
			this.label_constants.TabIndex = 19;
			this.label_constants.Text = "Constants";
			this.label_constants.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_background
			// 
			this.label_background.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_background.Location = new System.Drawing.Point(24, 40);
			this.label_background.Name = "label_background";
			this.label_background.Size = new System.Drawing.Size(96, 16);
			this.label_background.TabIndex = 18;
			this.label_background.Text = "Background";
			this.label_background.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// shpanel_constants
			// 
			this.shpanel_constants.BackColor = System.Drawing.Color.Red;
			this.shpanel_constants.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_constants.Location = new System.Drawing.Point(144, 80);
			this.shpanel_constants.Name = "shpanel_constants";
			this.shpanel_constants.Size = new System.Drawing.Size(16, 16);
			this.shpanel_constants.TabIndex = 17;
			this.shpanel_constants.Click += new System.EventHandler(this.shpanel_constants_Click);
			// 
			// shpanel_bgcolor
			// 
			this.shpanel_bgcolor.BackColor = System.Drawing.Color.Red;
			this.shpanel_bgcolor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_bgcolor.Location = new System.Drawing.Point(8, 40);
			this.shpanel_bgcolor.Name = "shpanel_bgcolor";
			this.shpanel_bgcolor.Size = new System.Drawing.Size(16, 16);
			this.shpanel_bgcolor.TabIndex = 16;
			this.shpanel_bgcolor.Click += new System.EventHandler(this.shpanel_bgcolor_Click);
			// 
			// label_numbers
			// 
			this.label_numbers.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_numbers.Location = new System.Drawing.Point(24, 40);
			this.label_numbers.Name = "label_numbers";
			this.label_numbers.Size = new System.Drawing.Size(96, 16);
			this.label_numbers.TabIndex = 15;
			this.label_numbers.Text = "Numbers";
			this.label_numbers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_php_tags
			// 
			this.label_php_tags.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_php_tags.Location = new System.Drawing.Point(24, 20);
			this.label_php_tags.Name = "label_php_tags";
			this.label_php_tags.Size = new System.Drawing.Size(96, 16);
			this.label_php_tags.TabIndex = 14;
			this.label_php_tags.Text = "PHP Tags";
			this.label_php_tags.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_class_variables
			// 
			this.label_class_variables.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_class_variables.Location = new System.Drawing.Point(160, 60);
			this.label_class_variables.Name = "label_class_variables";
			this.label_class_variables.Size = new System.Drawing.Size(96, 16);
			this.label_class_variables.TabIndex = 13;
			this.label_class_variables.Text = "Class Variables";
			this.label_class_variables.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_variables
			// 
			this.label_variables.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_variables.Location = new System.Drawing.Point(160, 40);
			this.label_variables.Name = "label_variables";
			this.label_variables.Size = new System.Drawing.Size(96, 16);
			this.label_variables.TabIndex = 12;
			this.label_variables.Text = "Variables";
			this.label_variables.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_strings
			// 
			this.label_strings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_strings.Location = new System.Drawing.Point(24, 80);
			this.label_strings.Name = "label_strings";
			this.label_strings.Size = new System.Drawing.Size(96, 16);
			this.label_strings.TabIndex = 11;
			this.label_strings.Text = "Strings";
			this.label_strings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_keywords
			// 
			this.label_keywords.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_keywords.Location = new System.Drawing.Point(24, 60);
			this.label_keywords.Name = "label_keywords";
			this.label_keywords.Size = new System.Drawing.Size(96, 16);
			this.label_keywords.TabIndex = 10;
			this.label_keywords.Text = "Keywords";
			this.label_keywords.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// shpanel_numbers
			// 
			this.shpanel_numbers.BackColor = System.Drawing.Color.Red;
			this.shpanel_numbers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_numbers.Location = new System.Drawing.Point(8, 40);
			this.shpanel_numbers.Name = "shpanel_numbers";
			this.shpanel_numbers.Size = new System.Drawing.Size(16, 16);
			this.shpanel_numbers.TabIndex = 9;
			this.shpanel_numbers.Click += new System.EventHandler(this.shpanel_numbers_Click);
			// 
			// shpanel_phptag
			// 
			this.shpanel_phptag.BackColor = System.Drawing.Color.Red;
			this.shpanel_phptag.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_phptag.Location = new System.Drawing.Point(8, 20);
			this.shpanel_phptag.Name = "shpanel_phptag";
			this.shpanel_phptag.Size = new System.Drawing.Size(16, 16);
			this.shpanel_phptag.TabIndex = 8;
			this.shpanel_phptag.Click += new System.EventHandler(this.shpanel_phptag_Click);
			// 
			// shpanel_class_variables
			// 
			this.shpanel_class_variables.BackColor = System.Drawing.Color.Red;
			this.shpanel_class_variables.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_class_variables.Location = new System.Drawing.Point(144, 60);
			this.shpanel_class_variables.Name = "shpanel_class_variables";
			this.shpanel_class_variables.Size = new System.Drawing.Size(16, 16);
			this.shpanel_class_variables.TabIndex = 7;
			this.shpanel_class_variables.Click += new System.EventHandler(this.shpanel_class_variables_Click);
			// 
			// shpanel_variables
			// 
			this.shpanel_variables.BackColor = System.Drawing.Color.Red;
			this.shpanel_variables.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_variables.Location = new System.Drawing.Point(144, 40);
			this.shpanel_variables.Name = "shpanel_variables";
			this.shpanel_variables.Size = new System.Drawing.Size(16, 16);
			this.shpanel_variables.TabIndex = 6;
			this.shpanel_variables.Click += new System.EventHandler(this.shpanel_variables_Click);
			// 
			// shpanel_strings
			// 
			this.shpanel_strings.BackColor = System.Drawing.Color.Red;
			this.shpanel_strings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_strings.Location = new System.Drawing.Point(8, 80);
			this.shpanel_strings.Name = "shpanel_strings";
			this.shpanel_strings.Size = new System.Drawing.Size(16, 16);
			this.shpanel_strings.TabIndex = 5;
			this.shpanel_strings.Click += new System.EventHandler(this.shpanel_strings_Click);
			// 
			// shpanel_keywords
			// 
			this.shpanel_keywords.BackColor = System.Drawing.Color.Red;
			this.shpanel_keywords.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_keywords.Location = new System.Drawing.Point(8, 60);
			this.shpanel_keywords.Name = "shpanel_keywords";
			this.shpanel_keywords.Size = new System.Drawing.Size(16, 16);
			this.shpanel_keywords.TabIndex = 4;
			this.shpanel_keywords.Click += new System.EventHandler(this.shpanel_keywords_Click);
			// 
			// shpanel_comments
			// 
			this.shpanel_comments.BackColor = System.Drawing.Color.Red;
			this.shpanel_comments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_comments.Location = new System.Drawing.Point(144, 20);
			this.shpanel_comments.Name = "shpanel_comments";
			this.shpanel_comments.Size = new System.Drawing.Size(16, 16);
			this.shpanel_comments.TabIndex = 3;
			this.shpanel_comments.Click += new System.EventHandler(this.shpanel_comments_Click);
			// 
			// label_comments
			// 
			this.label_comments.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_comments.Location = new System.Drawing.Point(160, 20);
			this.label_comments.Name = "label_comments";
			this.label_comments.Size = new System.Drawing.Size(96, 16);
			this.label_comments.TabIndex = 2;
			this.label_comments.Text = "Comments";
			this.label_comments.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_text
			// 
			this.label_text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_text.Location = new System.Drawing.Point(24, 20);
			this.label_text.Name = "label_text";
			this.label_text.Size = new System.Drawing.Size(96, 16);
			this.label_text.TabIndex = 1;
			this.label_text.Text = "Text";
			this.label_text.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// shpanel_text
			// 
			this.shpanel_text.BackColor = System.Drawing.Color.Red;
			this.shpanel_text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_text.Location = new System.Drawing.Point(8, 20);
			this.shpanel_text.Name = "shpanel_text";
			this.shpanel_text.Size = new System.Drawing.Size(16, 16);
			this.shpanel_text.TabIndex = 0;
			this.shpanel_text.Click += new System.EventHandler(this.shpanel_text_Click);
			// 
			// button_defaults
			// 
			this.button_defaults.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_defaults.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_defaults.Location = new System.Drawing.Point(216, 256);
			this.button_defaults.Name = "button_defaults";
			this.button_defaults.TabIndex = 9;
			this.button_defaults.Text = "Defaults";
			this.button_defaults.Click += new System.EventHandler(this.button_defaults_Click);
			// 
			// tab_options
			// 
			this.tab_options.Controls.Add(this.tab_general);
			this.tab_options.Controls.Add(this.tab_colors);
			this.tab_options.Controls.Add(this.tab_display);
			this.tab_options.Controls.Add(this.tab_printing);
			this.tab_options.Controls.Add(this.tab_association);
			this.tab_options.ItemSize = new System.Drawing.Size(49, 18);
			this.tab_options.Location = new System.Drawing.Point(4, 4);
			this.tab_options.Multiline = true;
			this.tab_options.Name = "tab_options";
			this.tab_options.SelectedIndex = 0;
			this.tab_options.Size = new System.Drawing.Size(292, 248);
			this.tab_options.TabIndex = 10;
			// 
			// tab_general
			// 
			this.tab_general.Controls.Add(this.groupBox4);
			this.tab_general.Controls.Add(this.groupBox2);
			this.tab_general.Location = new System.Drawing.Point(4, 22);
			this.tab_general.Name = "tab_general";
			this.tab_general.Size = new System.Drawing.Size(284, 222);
			this.tab_general.TabIndex = 0;
			this.tab_general.Text = "General";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.format_win_radio);
			this.groupBox4.Controls.Add(this.format_mac_radio);
			this.groupBox4.Controls.Add(this.format_uni_radio);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Location = new System.Drawing.Point(4, 176);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(276, 40);
			this.groupBox4.TabIndex = 15;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "File Save Format";
			// 
			// format_win_radio
			// 
			this.format_win_radio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.format_win_radio.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.format_win_radio.Location = new System.Drawing.Point(8, 12);
			this.format_win_radio.Name = "format_win_radio";
			this.format_win_radio.Size = new System.Drawing.Size(76, 24);
			this.format_win_radio.TabIndex = 15;
			this.format_win_radio.Text = "Windows";
			this.format_win_radio.CheckedChanged += new System.EventHandler(this.format_win_radio_CheckedChanged);
			// 
			// format_mac_radio
			// 
			this.format_mac_radio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.format_mac_radio.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.format_mac_radio.Location = new System.Drawing.Point(188, 12);
			this.format_mac_radio.Name = "format_mac_radio";
			this.format_mac_radio.Size = new System.Drawing.Size(76, 24);
			this.format_mac_radio.TabIndex = 17;
			this.format_mac_radio.Text = "Macintosh";
			this.format_mac_radio.CheckedChanged += new System.EventHandler(this.format_mac_radio_CheckedChanged);
			// 
			// format_uni_radio
			// 
			this.format_uni_radio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.format_uni_radio.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.format_uni_radio.Location = new System.Drawing.Point(112, 12);
			this.format_uni_radio.Name = "format_uni_radio";
			this.format_uni_radio.Size = new System.Drawing.Size(48, 24);
			this.format_uni_radio.TabIndex = 16;
			this.format_uni_radio.Text = "Unix";
			this.format_uni_radio.CheckedChanged += new System.EventHandler(this.format_uni_radio_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.external_mod_checkbox);
			this.groupBox2.Controls.Add(this.fadefind_checkbox);
			this.groupBox2.Controls.Add(this.quotecomplete_checkbox);
			this.groupBox2.Controls.Add(this.completion_checkbox);
			this.groupBox2.Controls.Add(this.autotab_checkbox);
			this.groupBox2.Controls.Add(this.dragdrop_checkbox);
			this.groupBox2.Controls.Add(this.fadeamount_trackbar);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(4, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(276, 164);
			this.groupBox2.TabIndex = 14;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Editor Options";
			// 
			// external_mod_checkbox
			// 
			this.external_mod_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.external_mod_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.external_mod_checkbox.Location = new System.Drawing.Point(8, 136);
			this.external_mod_checkbox.Name = "external_mod_checkbox";
			this.external_mod_checkbox.Size = new System.Drawing.Size(182, 24);
			this.external_mod_checkbox.TabIndex = 22;
			this.external_mod_checkbox.Text = "Warn on External File Modification";
			// 
			// fadefind_checkbox
			// 
			this.fadefind_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.fadefind_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.fadefind_checkbox.Location = new System.Drawing.Point(8, 64);
			this.fadefind_checkbox.Name = "fadefind_checkbox";
			this.fadefind_checkbox.Size = new System.Drawing.Size(140, 24);
			this.fadefind_checkbox.TabIndex = 19;
			this.fadefind_checkbox.Text = "Fade Find when Inactive";
			this.fadefind_checkbox.CheckedChanged += new System.EventHandler(this.fadefind_checkbox_CheckedChanged);
			// 
			// quotecomplete_checkbox
			// 
			this.quotecomplete_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.quotecomplete_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.quotecomplete_checkbox.Location = new System.Drawing.Point(8, 112);
			this.quotecomplete_checkbox.Name = "quotecomplete_checkbox";
			this.quotecomplete_checkbox.Size = new System.Drawing.Size(140, 24);
			this.quotecomplete_checkbox.TabIndex = 24;
			this.quotecomplete_checkbox.Text = "Quote Auto Complete";
			// 
			// completion_checkbox
			// 
			this.completion_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.completion_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.completion_checkbox.Location = new System.Drawing.Point(8, 88);
			this.completion_checkbox.Name = "completion_checkbox";
			this.completion_checkbox.Size = new System.Drawing.Size(140, 24);
			this.completion_checkbox.TabIndex = 15;
			this.completion_checkbox.Text = "Enable Code Completion";
			// 
			// fadeamount_trackbar
			// 
			this.fadeamount_trackbar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.fadeamount_trackbar.Location = new System.Drawing.Point(144, 64);
			this.fadeamount_trackbar.Maximum = 100;
			this.fadeamount_trackbar.Minimum = 10;
			this.fadeamount_trackbar.Name = "fadeamount_trackbar";
			this.fadeamount_trackbar.Size = new System.Drawing.Size(128, 40);
			this.fadeamount_trackbar.TabIndex = 20;
			this.fadeamount_trackbar.TickFrequency = 5;
			this.fadeamount_trackbar.Value = 20;
			// 
			// tab_colors
			// 
			this.tab_colors.Controls.Add(this.colors_groupbox);
			this.tab_colors.Controls.Add(this.basic_colors_groupbox);
			this.tab_colors.Controls.Add(this.syntaxhighlight_checkbox);
			this.tab_colors.Location = new System.Drawing.Point(4, 22);
			this.tab_colors.Name = "tab_colors";
			this.tab_colors.Size = new System.Drawing.Size(284, 222);
			this.tab_colors.TabIndex = 1;
			this.tab_colors.Text = "Colors";
			// 
			// colors_groupbox
			// 
			this.colors_groupbox.Controls.Add(this.label_keywords);
			this.colors_groupbox.Controls.Add(this.label_numbers);
			this.colors_groupbox.Controls.Add(this.label_comments);
			this.colors_groupbox.Controls.Add(this.shpanel_class_variables);
			this.colors_groupbox.Controls.Add(this.label_strings);
			this.colors_groupbox.Controls.Add(this.shpanel_constants);
			this.colors_groupbox.Controls.Add(this.shpanel_variables);
			this.colors_groupbox.Controls.Add(this.label_php_tags);
			this.colors_groupbox.Controls.Add(this.label_class_variables);
			this.colors_groupbox.Controls.Add(this.label_variables);
			this.colors_groupbox.Controls.Add(this.shpanel_comments);
			this.colors_groupbox.Controls.Add(this.label_constants);
			this.colors_groupbox.Controls.Add(this.shpanel_numbers);
			this.colors_groupbox.Controls.Add(this.shpanel_strings);
			this.colors_groupbox.Controls.Add(this.shpanel_keywords);
			this.colors_groupbox.Controls.Add(this.shpanel_phptag);
			this.colors_groupbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.colors_groupbox.Location = new System.Drawing.Point(4, 112);
			this.colors_groupbox.Name = "colors_groupbox";
			this.colors_groupbox.Size = new System.Drawing.Size(276, 104);
			this.colors_groupbox.TabIndex = 26;
			this.colors_groupbox.TabStop = false;
			this.colors_groupbox.Text = "Highlight Colors";
			// 
			// basic_colors_groupbox
			// 
			this.basic_colors_groupbox.Controls.Add(this.label_page_width_line);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_page_width_line);
			this.basic_colors_groupbox.Controls.Add(this.label_background);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_text);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_bgcolor);
			this.basic_colors_groupbox.Controls.Add(this.label_text);
			this.basic_colors_groupbox.Controls.Add(this.label_current_line);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_current_line);
			this.basic_colors_groupbox.Controls.Add(this.label_line_number_bg);
			this.basic_colors_groupbox.Controls.Add(this.label_line_number_text);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_linenumber_background);
			this.basic_colors_groupbox.Controls.Add(this.shpanel_linenumber_text);
			this.basic_colors_groupbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.basic_colors_groupbox.Location = new System.Drawing.Point(4, 4);
			this.basic_colors_groupbox.Name = "basic_colors_groupbox";
			this.basic_colors_groupbox.Size = new System.Drawing.Size(276, 84);
			this.basic_colors_groupbox.TabIndex = 26;
			this.basic_colors_groupbox.TabStop = false;
			this.basic_colors_groupbox.Text = "Basic Colors";
			// 
			// label_page_width_line
			// 
			this.label_page_width_line.Location = new System.Drawing.Point(160, 60);
			this.label_page_width_line.Name = "label_page_width_line";
			this.label_page_width_line.Size = new System.Drawing.Size(96, 16);
			this.label_page_width_line.TabIndex = 27;
			this.label_page_width_line.Text = "Page Width Line";
			// 
			// shpanel_page_width_line
			// 
			this.shpanel_page_width_line.BackColor = System.Drawing.Color.Red;
			this.shpanel_page_width_line.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.shpanel_page_width_line.Location = new System.Drawing.Point(144, 60);
			this.shpanel_page_width_line.Name = "shpanel_page_width_line";
			this.shpanel_page_width_line.Size = new System.Drawing.Size(16, 16);
			this.shpanel_page_width_line.TabIndex = 26;
			this.shpanel_page_width_line.Click += new System.EventHandler(this.shpanel_page_width_line_Click);
			// 
			// tab_display
			// 
			this.tab_display.Controls.Add(this.groupBox1);
			this.tab_display.Location = new System.Drawing.Point(4, 22);
			this.tab_display.Name = "tab_display";
			this.tab_display.Size = new System.Drawing.Size(284, 222);
			this.tab_display.TabIndex = 3;
			this.tab_display.Text = "Display";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.mouseovertips_checkbox);
			this.groupBox1.Controls.Add(this.tabbed_editing);
			this.groupBox1.Controls.Add(this.page_width_textbox);
			this.groupBox1.Controls.Add(this.page_width_label);
			this.groupBox1.Controls.Add(this.pagewidth_checkbox);
			this.groupBox1.Controls.Add(this.font_button);
			this.groupBox1.Controls.Add(this.caretblink_checkbox);
			this.groupBox1.Controls.Add(this.linenumbers_checkbox);
			this.groupBox1.Controls.Add(this.tab_width_label);
			this.groupBox1.Controls.Add(this.tabsize_textbox);
			this.groupBox1.Controls.Add(this.statusbar_checkbox);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(4, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(276, 212);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Display Preferences";
			// 
			// tabbed_editing
			// 
			this.tabbed_editing.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.tabbed_editing.Location = new System.Drawing.Point(8, 16);
			this.tabbed_editing.Name = "tabbed_editing";
			this.tabbed_editing.Size = new System.Drawing.Size(136, 24);
			this.tabbed_editing.TabIndex = 26;
			this.tabbed_editing.Text = "Use Tabbed Editing";
			this.tabbed_editing.CheckedChanged += new System.EventHandler(this.tabbed_editing_CheckedChanged);
			// 
			// page_width_textbox
			// 
			this.page_width_textbox.Location = new System.Drawing.Point(116, 160);
			this.page_width_textbox.Name = "page_width_textbox";
			this.page_width_textbox.Size = new System.Drawing.Size(28, 20);
			this.page_width_textbox.TabIndex = 24;
			this.page_width_textbox.Text = "120";
			this.page_width_textbox.TextChanged += new System.EventHandler(this.page_width_textbox_TextChanged);
			// 
			// page_width_label
			// 
			this.page_width_label.Location = new System.Drawing.Point(144, 164);
			this.page_width_label.Name = "page_width_label";
			this.page_width_label.Size = new System.Drawing.Size(64, 16);
			this.page_width_label.TabIndex = 25;
			this.page_width_label.Text = "Characters";
			// 
			// pagewidth_checkbox
			// 
			this.pagewidth_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pagewidth_checkbox.Location = new System.Drawing.Point(8, 160);
			this.pagewidth_checkbox.Name = "pagewidth_checkbox";
			this.pagewidth_checkbox.TabIndex = 23;
			this.pagewidth_checkbox.Text = "Page Width Line";
			this.pagewidth_checkbox.CheckedChanged += new System.EventHandler(this.pagewidth_checkbox_CheckedChanged);
			// 
			// font_button
			// 
			this.font_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.font_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.font_button.Location = new System.Drawing.Point(4, 184);
			this.font_button.Name = "font_button";
			this.font_button.Size = new System.Drawing.Size(264, 23);
			this.font_button.TabIndex = 22;
			this.font_button.Text = "Display Font";
			this.font_button.Click += new System.EventHandler(this.font_button_Click);
			// 
			// caretblink_checkbox
			// 
			this.caretblink_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.caretblink_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.caretblink_checkbox.Location = new System.Drawing.Point(8, 40);
			this.caretblink_checkbox.Name = "caretblink_checkbox";
			this.caretblink_checkbox.Size = new System.Drawing.Size(136, 24);
			this.caretblink_checkbox.TabIndex = 5;
			this.caretblink_checkbox.Text = "Caret Blink";
			// 
			// linenumbers_checkbox
			// 
			this.linenumbers_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.linenumbers_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linenumbers_checkbox.Location = new System.Drawing.Point(8, 64);
			this.linenumbers_checkbox.Name = "linenumbers_checkbox";
			this.linenumbers_checkbox.Size = new System.Drawing.Size(136, 24);
			this.linenumbers_checkbox.TabIndex = 1;
			this.linenumbers_checkbox.Text = "Line Numbering";
			// 
			// tab_width_label
			// 
			this.tab_width_label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tab_width_label.Location = new System.Drawing.Point(20, 136);
			this.tab_width_label.Name = "tab_width_label";
			this.tab_width_label.Size = new System.Drawing.Size(124, 24);
			this.tab_width_label.TabIndex = 0;
			this.tab_width_label.Text = "Tab Width";
			this.tab_width_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabsize_textbox
			// 
			this.tabsize_textbox.Location = new System.Drawing.Point(8, 136);
			this.tabsize_textbox.Name = "tabsize_textbox";
			this.tabsize_textbox.Size = new System.Drawing.Size(12, 20);
			this.tabsize_textbox.TabIndex = 6;
			this.tabsize_textbox.Text = "8";
			this.tabsize_textbox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabsize_textbox_MouseDown);
			this.tabsize_textbox.TextChanged += new System.EventHandler(this.tabsize_textbox_TextChanged);
			// 
			// statusbar_checkbox
			// 
			this.statusbar_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.statusbar_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.statusbar_checkbox.Location = new System.Drawing.Point(8, 88);
			this.statusbar_checkbox.Name = "statusbar_checkbox";
			this.statusbar_checkbox.Size = new System.Drawing.Size(136, 24);
			this.statusbar_checkbox.TabIndex = 21;
			this.statusbar_checkbox.Text = "Show Status Bar";
			// 
			// tab_printing
			// 
			this.tab_printing.Controls.Add(this.print_groupbox);
			this.tab_printing.Location = new System.Drawing.Point(4, 22);
			this.tab_printing.Name = "tab_printing";
			this.tab_printing.Size = new System.Drawing.Size(284, 222);
			this.tab_printing.TabIndex = 5;
			this.tab_printing.Text = "Printing";
			// 
			// print_groupbox
			// 
			this.print_groupbox.Controls.Add(this.print_font_button);
			this.print_groupbox.Controls.Add(this.print_wrap_checkbox);
			this.print_groupbox.Controls.Add(this.print_numbers_checkbox);
			this.print_groupbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.print_groupbox.Location = new System.Drawing.Point(4, 4);
			this.print_groupbox.Name = "print_groupbox";
			this.print_groupbox.Size = new System.Drawing.Size(276, 212);
			this.print_groupbox.TabIndex = 2;
			this.print_groupbox.TabStop = false;
			this.print_groupbox.Text = "Printing Preferences";
			// 
			// print_font_button
			// 
			this.print_font_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.print_font_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.print_font_button.Location = new System.Drawing.Point(8, 64);
			this.print_font_button.Name = "print_font_button";
			this.print_font_button.Size = new System.Drawing.Size(260, 23);
			this.print_font_button.TabIndex = 2;
			this.print_font_button.Text = "Print Font";
			this.print_font_button.Click += new System.EventHandler(this.print_font_button_Click);
			// 
			// print_wrap_checkbox
			// 
			this.print_wrap_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.print_wrap_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.print_wrap_checkbox.Location = new System.Drawing.Point(8, 40);
			this.print_wrap_checkbox.Name = "print_wrap_checkbox";
			this.print_wrap_checkbox.Size = new System.Drawing.Size(132, 24);
			this.print_wrap_checkbox.TabIndex = 1;
			this.print_wrap_checkbox.Text = "Enable Word Wrap";
			// 
			// print_numbers_checkbox
			// 
			this.print_numbers_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.print_numbers_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.print_numbers_checkbox.Location = new System.Drawing.Point(8, 16);
			this.print_numbers_checkbox.Name = "print_numbers_checkbox";
			this.print_numbers_checkbox.Size = new System.Drawing.Size(132, 24);
			this.print_numbers_checkbox.TabIndex = 0;
			this.print_numbers_checkbox.Text = "Show Line Numbers";
			// 
			// tab_association
			// 
			this.tab_association.Controls.Add(this.groupBox3);
			this.tab_association.Location = new System.Drawing.Point(4, 22);
			this.tab_association.Name = "tab_association";
			this.tab_association.Size = new System.Drawing.Size(284, 222);
			this.tab_association.TabIndex = 4;
			this.tab_association.Text = "File Association";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.assoc_phtml);
			this.groupBox3.Controls.Add(this.assoc_php4);
			this.groupBox3.Controls.Add(this.assoc_php3);
			this.groupBox3.Controls.Add(this.assoc_php);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(4, 4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(276, 212);
			this.groupBox3.TabIndex = 15;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "File Type Associations";
			// 
			// assoc_phtml
			// 
			this.assoc_phtml.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.assoc_phtml.Location = new System.Drawing.Point(8, 88);
			this.assoc_phtml.Name = "assoc_phtml";
			this.assoc_phtml.Size = new System.Drawing.Size(204, 24);
			this.assoc_phtml.TabIndex = 3;
			this.assoc_phtml.Text = "Associate PHPNotepad with *.phtml";
			this.assoc_phtml.CheckedChanged += new System.EventHandler(this.assoc_phtml_CheckedChanged);
			// 
			// assoc_php4
			// 
			this.assoc_php4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.assoc_php4.Location = new System.Drawing.Point(8, 64);
			this.assoc_php4.Name = "assoc_php4";
			this.assoc_php4.Size = new System.Drawing.Size(200, 24);
			this.assoc_php4.TabIndex = 2;
			this.assoc_php4.Text = "Associate PHPNotepad with *.php4";
			this.assoc_php4.CheckedChanged += new System.EventHandler(this.assoc_php4_CheckedChanged);
			// 
			// assoc_php3
			// 
			this.assoc_php3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.assoc_php3.Location = new System.Drawing.Point(8, 40);
			this.assoc_php3.Name = "assoc_php3";
			this.assoc_php3.Size = new System.Drawing.Size(200, 24);
			this.assoc_php3.TabIndex = 1;
			this.assoc_php3.Text = "Associate PHPNotepad with *.php3";
			this.assoc_php3.CheckedChanged += new System.EventHandler(this.assoc_php3_CheckedChanged);
			// 
			// assoc_php
			// 
			this.assoc_php.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.assoc_php.Location = new System.Drawing.Point(8, 16);
			this.assoc_php.Name = "assoc_php";
			this.assoc_php.Size = new System.Drawing.Size(200, 24);
			this.assoc_php.TabIndex = 0;
			this.assoc_php.Text = "Associate PHPNotepad with *.php";
			this.assoc_php.CheckedChanged += new System.EventHandler(this.assoc_php_CheckedChanged);
			// 
			// mouseovertips_checkbox
			// 
			this.mouseovertips_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mouseovertips_checkbox.Location = new System.Drawing.Point(8, 112);
			this.mouseovertips_checkbox.Name = "mouseovertips_checkbox";
			this.mouseovertips_checkbox.Size = new System.Drawing.Size(148, 24);
			this.mouseovertips_checkbox.TabIndex = 27;
			this.mouseovertips_checkbox.Text = "Show Mouse-Over Tips";
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.ok_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(298, 281);
			this.Controls.Add(this.tab_options);
			this.Controls.Add(this.button_defaults);
			this.Controls.Add(this.cancel_button);
			this.Controls.Add(this.ok_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PHPNotepad Options";
			this.Load += new System.EventHandler(this.OptionsForm_Load);
			this.tab_options.ResumeLayout(false);
			this.tab_general.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fadeamount_trackbar)).EndInit();
			this.tab_colors.ResumeLayout(false);
			this.colors_groupbox.ResumeLayout(false);
			this.basic_colors_groupbox.ResumeLayout(false);
			this.tab_display.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tab_printing.ResumeLayout(false);
			this.print_groupbox.ResumeLayout(false);
			this.tab_association.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Parses the tab size box and clamps the result to 1..8. Input that Convert.ToInt32
		/// rejects (empty or non-numeric) is caught, so the value stays at 1. Examples: "12"
		/// becomes 8, "0" becomes 1, "abc" becomes 1.
		/// </summary>
		private int GetTabSize()
		{
			int tabsize = 1;

			try
			{
				tabsize = System.Convert.ToInt32(tabsize_textbox.Text);
			}
			catch
			{
			}

			if (tabsize < 1)
				tabsize = 1;

			if (tabsize > 8)
				tabsize = 8;

			return tabsize;
		}

		/// <summary>
		/// Same pattern as GetTabSize, but the fallback is 80 and the range is 1..999. Examples: ""
		/// becomes 80, "1200" becomes 999, "-5" becomes 1.
		/// </summary>
		private int GetPageWidth()
		{
			int pagewidth = 80;

			try
			{
				pagewidth = System.Convert.ToInt32(page_width_textbox.Text);
			}
			catch
			{
			}

			if (pagewidth < 1)
				pagewidth = 1;

			if (pagewidth > 999)
				pagewidth = 999;

			return pagewidth;
		}

		/// <summary>
		/// Rewrites the box with the clamped value on every edit. Typing "9" turns into "8", and
		/// clearing the box turns into "1".
		/// </summary>
		private void tabsize_textbox_TextChanged(object sender, System.EventArgs e)
		{
			int tabsize = GetTabSize();
			tabsize_textbox.Text = tabsize.ToString();
		}

		/// <summary>
		/// Rewrites the box only when the clamped text differs, so normal typing is not disturbed.
		/// After a rewrite the text is selected, so the next keystroke replaces it. Example:
		/// clearing the box gives "80", selected.
		/// </summary>
		private void page_width_textbox_TextChanged(object sender, System.EventArgs e)
		{
			int pagewidth = GetPageWidth();
			if (page_width_textbox.Text != pagewidth.ToString())
			{
				page_width_textbox.Text = pagewidth.ToString();
				page_width_textbox.SelectAll();
			}
		}

		/// <summary>
		/// Copies every control back into config_manager and persists everything with SaveToFile,
		/// including colors and fonts already changed during the session.
		/// </summary>
		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// Set Checkboxes
			config_manager.SetValue("options_line_numbering", linenumbers_checkbox.Checked);
			config_manager.SetValue("options_syntax_highlighting", syntaxhighlight_checkbox.Checked);
			config_manager.SetValue("options_code_completion", completion_checkbox.Checked);
			config_manager.SetValue("options_newline_autotab", autotab_checkbox.Checked);
			config_manager.SetValue("options_quote_autocomplete", quotecomplete_checkbox.Checked);
			config_manager.SetValue("options_cursor_blink", caretblink_checkbox.Checked);
			config_manager.SetValue("options_drag_and_drop", dragdrop_checkbox.Checked);
			config_manager.SetValue("options_find_inactive_fade", fadefind_checkbox.Checked);
			// Converts the trackbar back to a fraction, so 50 becomes 0.5. This is the inverse of
			// the scaling in LoadFromConfigManager.
			config_manager.SetValue("options_find_inactive_fade_amount", fadeamount_trackbar.Value / 100.0f);
			config_manager.SetValue("options_statusbar", statusbar_checkbox.Checked);

			// Set tab size
			config_manager.SetValue("options_tab_size", GetTabSize());

			// Set external modification check
			config_manager.SetValue("options_external_modification_check", external_mod_checkbox.Checked);

			// Set tabbed Editing
			config_manager.SetValue("options_tabbed_editing", tabbed_editing.Checked);
			
			// Set mouse-over tips
			config_manager.SetValue("options_mouseover_tips", mouseovertips_checkbox.Checked);
			
			// Page Width
			config_manager.SetValue("options_draw_page_width", pagewidth_checkbox.Checked);
			// The value is clamped again here, so the stored width is always in 1..999 even if the
			// text was never rewritten.
			config_manager.SetValue("options_page_width", GetPageWidth());

			// Printing
			config_manager.SetValue("options_print_line_numbers", print_numbers_checkbox.Checked);
			config_manager.SetValue("options_print_word_wrap", print_wrap_checkbox.Checked);
			// If no radio is checked, none of the three branches runs and the stored format keeps
			// its previous value.
			if (format_uni_radio.Checked)
				config_manager.SetValue("options_file_format", "uni");
			else if (format_win_radio.Checked)
				config_manager.SetValue("options_file_format", "win");
			else if (format_mac_radio.Checked)
				config_manager.SetValue("options_file_format", "mac");

			// Save to file
			config_manager.SaveToFile();
			this.Close();
		}

		/// <summary>
		/// Opens a ColorDialog preset with the color stored under color_name, not the panel's
		/// current color. On OK the new color goes straight into config_manager and onto the
		/// swatch; on Cancel both stay unchanged. The dialog is disposed on either path.
		/// </summary>
		private void PickColor(System.Windows.Forms.Panel selected_panel, string color_name)
		{
			Color current_color = (Color)config_manager.GetValue(color_name);

			ColorDialog dlg = new ColorDialog();
			dlg.AllowFullOpen = true;
			dlg.AnyColor = true;
			dlg.Color = current_color;
			dlg.FullOpen = true;
			dlg.SolidColorOnly = false;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				config_manager.SetValue(color_name, dlg.Color);
				selected_panel.BackColor = dlg.Color;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Each swatch handler from here down passes its own panel and config key to PickColor. The
		/// keys must match the ones read in LoadFromConfigManager and reset in
		/// button_defaults_Click.
		/// </summary>
		private void shpanel_text_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_text, "options_syntax_highlight_text");
		}

		private void shpanel_comments_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_comments, "options_syntax_highlight_comment");
		}

		private void shpanel_keywords_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_keywords, "options_syntax_highlight_keyword");
		}

		private void shpanel_strings_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_strings, "options_syntax_highlight_string");
		}

		private void shpanel_variables_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_variables, "options_syntax_highlight_variable");
		}

		private void shpanel_class_variables_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_class_variables, "options_syntax_highlight_class_variable");
		}

		private void shpanel_phptag_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_phptag, "options_syntax_highlight_phptag");
		}

		private void shpanel_numbers_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_numbers, "options_syntax_highlight_number");
		}

		private void shpanel_bgcolor_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_bgcolor, "options_syntax_highlight_background");
		}

		private void shpanel_constants_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_constants, "options_syntax_highlight_constant");
		}

		private void shpanel_linenumber_text_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_linenumber_text, "options_syntax_highlight_linenumber_text");
		}

		private void shpanel_linenumber_background_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_linenumber_background, "options_syntax_highlight_linenumber_bg");
		}

		private void shpanel_current_line_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_current_line, "options_syntax_highlight_current_line");
		}

		private void shpanel_page_width_line_Click(object sender, System.EventArgs e)
		{
			PickColor(shpanel_page_width_line, "options_page_width_color");
		}

		private void button_defaults_Click(object sender, System.EventArgs e)
		{
			// Button2 (Cancel) is the default, so pressing Enter on the prompt does not reset
			// anything.
			DialogResult result = MessageBox.Show(
				"Are you sure you want to restore default settings?",
				"Restore Default Settings",
				MessageBoxButtons.OKCancel,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2);

			if (result == DialogResult.OK)
			{
				// Writes a full set of default values into config_manager. They reach the file
				// only if the user then clicks OK. Registry file associations are not touched.
				config_manager.SetValue("options_line_numbering", true);
				config_manager.SetValue("options_syntax_highlighting", true);
				config_manager.SetValue("options_code_completion", true);
				config_manager.SetValue("options_newline_autotab", true);
				config_manager.SetValue("options_quote_autocomplete", false);
				config_manager.SetValue("options_cursor_blink", true);
				config_manager.SetValue("options_drag_and_drop", true);
				config_manager.SetValue("options_statusbar", true);
				config_manager.SetValue("options_tab_size", 8);
				config_manager.SetValue("options_external_modification_check", true);
				config_manager.SetValue("options_tabbed_editing", true);
				config_manager.SetValue("options_mouseover_tips", true);
				config_manager.SetValue("options_draw_page_width", false);
				config_manager.SetValue("options_page_width", 80);
				config_manager.SetValue("options_page_width_color", Color.LightGray);
				config_manager.SetValue("options_file_format", "win");
				config_manager.SetValue("options_syntax_highlight_text", Color.Black);
				config_manager.SetValue("options_syntax_highlight_comment", Color.Green);
				config_manager.SetValue("options_syntax_highlight_keyword", Color.Blue);
				config_manager.SetValue("options_syntax_highlight_string", Color.Gray);
				config_manager.SetValue("options_syntax_highlight_variable", Color.Brown);
				config_manager.SetValue("options_syntax_highlight_class_variable", Color.CadetBlue);
				config_manager.SetValue("options_syntax_highlight_phptag", Color.Red);
				config_manager.SetValue("options_syntax_highlight_number", Color.Red);
				config_manager.SetValue("options_syntax_highlight_background", Color.White);
				config_manager.SetValue("options_syntax_highlight_constant", Color.DarkGoldenrod);
				config_manager.SetValue("options_syntax_highlight_linenumber_text", Color.Black);
				config_manager.SetValue("options_syntax_highlight_linenumber_bg", Color.LightGray);
				config_manager.SetValue("options_syntax_highlight_current_line", Color.White);
				config_manager.SetValue("options_print_line_numbers", true);
				config_manager.SetValue("options_print_word_wrap", true);
				// The font name, size, bold and italic keys are reset together, because the font
				// dialogs read all four.
				config_manager.SetValue("options_print_font_name", "Lucida Console");
				config_manager.SetValue("options_print_font_size", 9.75f);
				config_manager.SetValue("options_print_font_bold", false);
				config_manager.SetValue("options_print_font_italic", false);
				config_manager.SetValue("options_font_name", "Lucida Console");
				config_manager.SetValue("options_font_size", 9.75f);
				config_manager.SetValue("options_font_bold", false);
				config_manager.SetValue("options_font_italic", false);
				config_manager.SetValue("options_find_inactive_fade", true);
				// Maps to trackbar position 50 when the controls are reloaded.
				config_manager.SetValue("options_find_inactive_fade_amount", 0.5f);
				// Refreshes every control from the new values. Because loading is already false, a
				// change to tabbed_editing shows the restart notice.
				LoadFromConfigManager();
			}
		}

		/// <summary>
		/// Builds the current display font from the stored name, size, bold and italic flags, and
		/// uses it as the dialog's initial selection.
		/// </summary>
		private void font_button_Click(object sender, System.EventArgs e)
		{
			FontStyle style = FontStyle.Regular;
			if ((bool)config_manager.GetValue("options_font_bold"))
				style |= FontStyle.Bold;

			if ((bool)config_manager.GetValue("options_font_italic"))
				style |= FontStyle.Italic;

			Font font = new Font((string)config_manager.GetValue("options_font_name"), (float)config_manager.GetValue("options_font_size"), style);

			FontDialog dlg = new FontDialog();
			dlg.Font = font;
			dlg.AllowScriptChange = false;
			dlg.ShowEffects = false;
			// Only fixed-pitch fonts are offered, and vector and vertical fonts are excluded.
			dlg.FixedPitchOnly = true;
			dlg.FontMustExist = true;
			dlg.AllowSimulations = true;
			dlg.AllowVectorFonts = false;
			dlg.AllowVerticalFonts = false;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// All four font keys are written as soon as the dialog returns OK, before the
				// options form itself is accepted.
				config_manager.SetValue("options_font_name", dlg.Font.Name);
				config_manager.SetValue("options_font_size", dlg.Font.Size);
				config_manager.SetValue("options_font_bold", dlg.Font.Bold);
				config_manager.SetValue("options_font_italic", dlg.Font.Italic);
				font_button.Text = dlg.Font.Name + ", " + (int)Math.Round(dlg.Font.Size) + " ";
			}
			// Both the dialog and the temporary preset font are disposed on either outcome.
			dlg.Dispose();
			font.Dispose();
		}

		/// <summary>
		/// The fade amount can be changed only while fading is enabled.
		/// </summary>
		private void fadefind_checkbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (fadefind_checkbox.Checked == true)
			{
				fadeamount_trackbar.Enabled = true;
			}
			else
			{
				fadeamount_trackbar.Enabled = false;
			}
		}

		/// <summary>
		/// Clicking the tab size box selects its single digit, so typing replaces it instead of
		/// adding a second character.
		/// </summary>
		private void tabsize_textbox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			tabsize_textbox.Select();
			tabsize_textbox.SelectAll();
		}

		/// <summary>
		/// Greys out the highlight color swatches while syntax highlighting is off. The Basic
		/// Colors group stays editable.
		/// </summary>
		private void syntaxhighlight_checkbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (syntaxhighlight_checkbox.Checked == true)
			{
				colors_groupbox.Enabled = true;
			}
			else
			{
				colors_groupbox.Enabled = false;
			}
		}

		/// <summary>
		/// loading suppresses the notice while the constructor assigns the initial value.
		/// </summary>
		private void tabbed_editing_CheckedChanged(object sender, System.EventArgs e)
		{
			if (loading == true)
				return;

			System.Windows.Forms.MessageBox.Show("You need to restart PHPNotepad for this change to take effect.");
		}

		/// <summary>
		/// The width box and its label are usable only while the page width line is enabled.
		/// </summary>
		private void pagewidth_checkbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (pagewidth_checkbox.Checked == true)
			{
				page_width_textbox.Enabled = true;
				page_width_label.Enabled = true;
			}
			else
			{
				page_width_textbox.Enabled = false;
				page_width_label.Enabled = false;
			}
		}

		/// <summary>
		/// Supplied by the caller. Every handler reads from and writes to this same instance.
		/// </summary>
		private ConfigurationManager config_manager;
		/// <summary>
		/// True until the end of the constructor.
		/// </summary>
		private bool loading = true;

		/// <summary>
		/// Each format radio handler clears the other two when it becomes checked, so at most one
		/// format is selected.
		/// </summary>
		private void format_win_radio_CheckedChanged(object sender, System.EventArgs e)
		{
			if (format_win_radio.Checked == true)
			{
				format_uni_radio.Checked = false;
				format_mac_radio.Checked = false;
			}
		}

		private void format_uni_radio_CheckedChanged(object sender, System.EventArgs e)
		{
			if (format_uni_radio.Checked == true)
			{
				format_win_radio.Checked = false;
				format_mac_radio.Checked = false;
			}
		}

		private void format_mac_radio_CheckedChanged(object sender, System.EventArgs e)
		{
			if (format_mac_radio.Checked == true)
			{
				format_win_radio.Checked = false;
				format_uni_radio.Checked = false;
			}
		}

		/// <summary>
		/// Same flow as font_button_Click, but for the print font keys. It does not set the
		/// simulation, vector or vertical font options. Its caption has no trailing space.
		/// </summary>
		private void print_font_button_Click(object sender, System.EventArgs e)
		{
			FontStyle style = FontStyle.Regular;
			if ((bool)config_manager.GetValue("options_print_font_bold"))
				style |= FontStyle.Bold;

			if ((bool)config_manager.GetValue("options_print_font_italic"))
				style |= FontStyle.Italic;

			Font font = new Font((string)config_manager.GetValue("options_print_font_name"), (float)config_manager.GetValue("options_print_font_size"), style);

			FontDialog dlg = new FontDialog();
			dlg.Font = font;
			dlg.AllowScriptChange = false;
			dlg.ShowEffects = false;
			dlg.FixedPitchOnly = true;
			dlg.FontMustExist = true;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				config_manager.SetValue("options_print_font_name", dlg.Font.Name);
				config_manager.SetValue("options_print_font_size", dlg.Font.Size);
				config_manager.SetValue("options_print_font_bold", dlg.Font.Bold);
				config_manager.SetValue("options_print_font_italic", dlg.Font.Italic);
				print_font_button.Text = dlg.Font.Name + ", " + (int)Math.Round(dlg.Font.Size);
			}
			dlg.Dispose();
			font.Dispose();
		}

		/// <summary>
		/// This follows the extension key's default value to a class name, then reads that class's
		/// shell\open\command. The type counts as associated only if that command exactly matches
		/// this executable's quoted path followed by "%1". A missing key along the chain gives null,
		/// so the result is false. Each key opened here is closed again.
		/// </summary>
		private bool is_file_type_associated(string extension)
		{
			// Any registry exception is swallowed, and the method then reports not associated.
			try
			{
				Microsoft.Win32.RegistryKey classs_root = Microsoft.Win32.Registry.ClassesRoot;
				Microsoft.Win32.RegistryKey associated_register = classs_root.OpenSubKey("." + extension);
				if (associated_register != null)
				{
					// GetValue("") reads the key's default (unnamed) value, which names the file
					// class for the extension.
					string keyValue = (string)associated_register.GetValue("");
					associated_register.Close();
					if (keyValue != null && keyValue.Length > 0)
					{
						Microsoft.Win32.RegistryKey openMethod = classs_root.OpenSubKey(keyValue + "\\shell\\open\\command");
						if (openMethod != null)
						{
							string path = (string)openMethod.GetValue("");
							openMethod.Close();
							// Exact string match: the command must be the quoted path of
							// PHPNotepad.exe in the startup folder, followed by a space and "%1"
							// in quotes. A command registered with different quoting or another
							// path reads as not associated.
							if (path == "\"" + Application.StartupPath + "\\PHPNotepad.exe\" \"%1\"")
								return true;
						}
					}
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Registers the extension under HKEY_CLASSES_ROOT with a class named after it, plus an
		/// open command and an icon that point at this executable. The command string is the same
		/// one is_file_type_associated compares against. Any failure, such as lacking write access
		/// to the registry, is reported in a message box instead of being thrown.
		/// </summary>
		private void associate_file_type(string extension, string description)
		{
			try
			{
			// For "php", the class name is "php_file" and the key created is ".php". Because
			// extension is reassigned, the success message reads "*.php".
			string description_name = extension + "_file";
			extension = "." + extension;

			Microsoft.Win32.RegistryKey classs_root = Microsoft.Win32.Registry.ClassesRoot;

			// Create extension key
			Microsoft.Win32.RegistryKey register1_1 = classs_root.CreateSubKey(extension);
			// Points the extension at the class through the key's default value.
			register1_1.SetValue("", description_name);
			register1_1.Close();

			// Create description key with its open command
			Microsoft.Win32.RegistryKey register1_2 = classs_root.CreateSubKey(description_name);
			register1_2.SetValue("", description);
			register1_2.Close();
			// A subkey path opens or creates the keys along it with a single handle.
			Microsoft.Win32.RegistryKey register1_3 = classs_root.CreateSubKey(description_name + "\\shell\\open");
			register1_3.SetValue("", "&Open");
			register1_3.Close();
			// The shell replaces "%1" with the path of the file being opened.
			Microsoft.Win32.RegistryKey register1_4 = classs_root.CreateSubKey(description_name + "\\shell\\open\\command");
			register1_4.SetValue("", "\"" + Application.StartupPath + "\\PHPNotepad.exe\" \"%1\"");
			register1_4.Close();
			// OpenSubKey returns a read-only key unless writable is true. The key already exists
			// from the shell\open creation above. Setting its default value to "open" makes that
			// verb the default action.
			Microsoft.Win32.RegistryKey register1_5 = classs_root.OpenSubKey(description_name + "\\shell", true);
			register1_5.SetValue("", "open");
			register1_5.Close();


			// Set the icon, the default value of the DefaultIcon subkey
			Microsoft.Win32.RegistryKey register3 = classs_root.CreateSubKey(description_name + "\\DefaultIcon");
			// A bare executable path makes the shell use the executable's first icon.
			register3.SetValue("", "\"" + Application.StartupPath + "\\PHPNotepad.exe\"");
			register3.Close();

			MessageBox.Show("Successfully associated *" + extension + " with PHPNotepad!", "File Associated", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch
			{
				// extension already carries its leading dot here unless the failure happened
				// before the reassignment.
				MessageBox.Show("Could not associate *" + extension + " with PHPNotepad!", "An Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Information);				
			}
		}

		/// <summary>
		/// Deletes the extension key and the extension_file class tree. This happens only while the
		/// registry command still points at this executable, so associations made by other programs
		/// are left alone.
		/// </summary>
		private void unassociate_file_type(string extension)
		{
			try
			{
				if (is_file_type_associated(extension))
				{
					string description_name = extension + "_file";
					Microsoft.Win32.RegistryKey classs_root = Microsoft.Win32.Registry.ClassesRoot;

					// Delete extension key
					classs_root.DeleteSubKeyTree("." + extension);

					// Delete description key
					classs_root.DeleteSubKeyTree(description_name);

					MessageBox.Show("Successfully un-associated *." + extension + " with PHPNotepad!", "File Unassociated", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch
			{
				MessageBox.Show("Could not unassociate *." + extension + " with PHPNotepad!", "An Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Information);				
			}
		}

		/// <summary>
		/// Checking a box associates the type only if it is not already associated, which keeps the
		/// constructor's initial assignment from rewriting the registry. Unchecking always calls
		/// unassociate_file_type, which checks again itself. The other three association handlers
		/// follow the same pattern.
		/// </summary>
		private void assoc_php_CheckedChanged(object sender, System.EventArgs e)
		{
			if (assoc_php.Checked == true && is_file_type_associated("php") == false)
				associate_file_type("php", "PHP File");
			else if (assoc_php.Checked == false)
				unassociate_file_type("php");
		}

		private void assoc_php3_CheckedChanged(object sender, System.EventArgs e)
		{
			if (assoc_php3.Checked == true && is_file_type_associated("php3") == false)
				associate_file_type("php3", "PHP File");
			else if (assoc_php3.Checked == false)
				unassociate_file_type("php3");
		}

		private void assoc_php4_CheckedChanged(object sender, System.EventArgs e)
		{
			if (assoc_php4.Checked == true && is_file_type_associated("php4") == false)
				associate_file_type("php4", "PHP File");
			else if (assoc_php4.Checked == false)
				unassociate_file_type("php4");
		}

		private void assoc_phtml_CheckedChanged(object sender, System.EventArgs e)
		{
			if (assoc_phtml.Checked == true && is_file_type_associated("phtml") == false)
				associate_file_type("phtml", "PHP File");
			else if (assoc_phtml.Checked == false)
				unassociate_file_type("phtml");
		}
	}
}
