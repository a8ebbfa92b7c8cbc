using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace PHPNotepad
{
	/// <summary>
	/// The SyntaxBox control shows a text area that is intended for editing code in a wide variety of programming languages.
	/// This control also includes syntax highlighting and code completion (only for PHP code so far).
	/// </summary>
	public class SyntaxBox_Control : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// The default font used to display text
		/// </summary>
		public Font text_font = new Font("Lucida Console", 9.75f);
		
		/// <summary>
		/// The default font used to display tips and hints
		/// </summary>
		public Font tooltip_font = new Font("Verdana", 8f);
		
		/// <summary>
		/// The text in this box
		/// </summary>
		private string hText = "";
		/// <summary>
		/// An array of the text in this box split by newlines. This is used to generate the line numbers and hopefully to make the
		/// drawing algorithm faster.
		/// </summary>
		private string[] hText_lines = new string[1] { "" };
		/// <summary>
		/// The text in this box where the tabs have been replaced with spaces.
		/// </summary>
		private string hText_spaces = "";
		/// <summary>
		/// An array of the text in this box where tabs have been replaced with spaces. This is used to make the drawing algorithm
		/// faster.
		/// </summary>
		private string[] hText_space_lines = new string[1] { "" };
		
		private ArrayList colorcode_a = new ArrayList();
		/// <summary>
		/// A hashtable of colors to draw the text. These colors are indexed by character index.
		/// </summary>
		private Hashtable colorcodes = new Hashtable();
		
		/// <summary>
		/// The tab width in characters
		/// </summary>
		private int tab_width = 8;
		/// <summary>
		/// The right margin page width
		/// </summary>
		private int page_width = 80;
		
		private float line_number_col_width = 0;
		/// <summary>
		/// The floating point number for the current space that should be reserved between the right margin of the line numbers and
		/// the first character in the textbox
		/// </summary>
		private float line_number_margin = 2;
		
		private bool display_line_numbers = true;
		/// <summary>
		/// Whether or not to display line numbers in the control
		/// </summary>
		public bool DisplayLineNumbers
		{
			get { return display_line_numbers; }
			set
			{
				display_line_numbers = value;
				UpdateScrollbars();
				Invalidate();
			}
		}
		
		private bool display_syntax_highlighting = true;
		/// <summary>
		/// Whether or not to display syntax highlighting in the control
		/// </summary>
		public bool DisplaySyntaxHighlighting
		{
			get { return display_syntax_highlighting; }
			set
			{
				display_syntax_highlighting = value;
				InitializePaintTools();
				HighlightCode();
				Invalidate();
			}
		}
		
		private bool display_cursor_blink = true;
		/// <summary>
		/// Whether or not to blink the cursor to improve visiblity
		/// </summary>
		public bool DisplayCursorBlink
		{
			get { return display_cursor_blink; }
			set
			{
				display_cursor_blink = value;
				Invalidate();
			}
		}
		
		private bool newline_autotab = true;
		/// <summary>
		/// Whether or not to automatically tab text during the code entry process
		/// </summary>
		public bool PerformNewlineAutoTab
		{
			get { return newline_autotab; }
			set
			{
				newline_autotab = value;
				Invalidate();
			}
		}
		
		private bool autocomplete_quotes = true;
		/// <summary>
		/// Whether or not to autocomplete things such as ', ", (, [, and {
		/// </summary>
		public bool PerformQuoteAutocompletion
		{
			get { return autocomplete_quotes; }
			set
			{
				autocomplete_quotes = value;
				Invalidate();
			}
		}
		
		private bool code_completion = true;
		
		/// <summary>
		/// The hashtable of classes and their "functions" and "variables", indexed by the classname
		/// </summary>
		private Hashtable completion_classes = new Hashtable();
		/// <summary>
		/// An array of constants which will alse be highlighted and autocompleted
		/// </summary>
		private ArrayList completion_constants = new ArrayList();
		/// <summary>
		/// An array of files that are already included by PHP. This array is used as a reference to avoid infinite includes.
		/// </summary>
		private ArrayList included_files = new ArrayList();
		/// <summary>
		/// The array of keywords for PHP based on the keywords.list file. With this, keywords will also be highlighted and
		/// autocompleted. If you have a different language in mind, just swap out the keyword file and change this to load the file
		/// properly.
		/// </summary>
		private ArrayList keywords = new ArrayList();
		
		private bool draw_page_width = true;
		/// <summary>
		/// Whether or not to draw the right margin page width
		/// </summary>
		public bool DisplayPageWidth
		{
			get { return draw_page_width; }
			set
			{
				draw_page_width = value;
				Invalidate();
			}
		}
		///<summary>
		///Whether or not to provide design-time mouse-hovering over known functions or variables
		///</summary>
		private bool mouse_over_tips = true;
		/// <summary>
		/// Whether or not to show tips for variables and functions when the mouse hovers over them
		/// </summary>
		public bool EnableMouseOverTips
		{
			get { return mouse_over_tips; }
			set
			{
				mouse_over_tips = value;
			}
		}
		
		/// <summary>
		/// The array of undo objects in order from first operation first to last operation last
		/// </summary>
		private ArrayList undo_list = new ArrayList();
		/// <summary>
		/// The array of redo objects in order from first operation first to last operation last
		/// </summary>
		private ArrayList redo_list = new ArrayList();
		/// <summary>
		/// Characters that are considered special in the buffer.
		/// </summary>
		private char[] special = new char[] { '\n', '\t', ' ', ';', '$', '{', '}', '[', ']', '(', ')' };
		
		/// <summary>
		/// Raised when the start of the selection changes
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged;
		
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}
		
		private int selection_start = 0;
		/// <summary>
		/// The starting place for selected text
		/// </summary>
		public int SelectionStart
		{
			get { return selection_start; }
			set
			{
				int last_selection_start_value = selection_start;
				selection_start = value;
				// Out-of-range values are clamped to the text. SelectionChanged is raised only
				// when the value actually changed.
				if (selection_start < 0)
					selection_start = 0;
				if (selection_start > hText.Length)
					selection_start = hText.Length;
				if (last_selection_start_value != selection_start)
					OnSelectionChanged(new EventArgs());
			}
		}
		
		private int selection_length = 0;
		/// <summary>
		/// The length of selected text. If negative, then the selection backs up.
		/// </summary>
		public int SelectionLength
		{
			get { return selection_length; }
			set { selection_length = value; }
		}
		
		private float selection_column = 0;
		private float shift_selection_column = 0;
		private bool lmb_select_text = false;
		private bool lmb_select_line = false;
		
		private bool blink_state = false;
		private DateTime last_blink_time = DateTime.Now;
		
		private Thread blinker_thread = null;
		
		/// <summary>
		/// The window handle for the form containing the SyntaxBox control. This allows the focus for the Shift and ctrl keys to
		/// work, because these are detected through external DLL calls instead of the default windows input method.
		/// </summary>
		private int main_handle = 0;
		private bool shift_is_down = false;
		private bool ctrl_is_down = false;
		/// <summary>
		/// When double-clicking, we still have LMB mouse-up events, which is annoying
		/// </summary>
		private bool did_dbl_click = false;
		
		/// <summary>
		/// Repaints only a 2 px strip at the cursor every 500 ms. It polls once a second while the
		/// cursor line is off-screen or the window is not in front. The toggle itself happens in
		/// OnPaint.
		/// </summary>
		public void blinker()
		{
			Thread.Sleep(500);
			// blinker thread will be killed when this form control's dispose method is called, so this is safe
			while (Thread.CurrentThread.IsAlive)
			{
				if (GetForegroundWindow() != main_handle || display_cursor_blink == false)
				{
					// this textbox is not focused... it doesn't matter if the cursor blinks or not
					if (blink_state == false)
					{
						Thread.Sleep(1000);
						continue;
					}
				}
				// The text, the cursor and the scrollbars change on the UI thread, so they are read
				// there. An editor without a window (a tab not shown yet) has nothing to repaint, and
				// a call still queued when the editor is closed finds it disposed.
				bool visible = false;
				if (IsHandleCreated)
					Invoke(new MethodInvoker(delegate
				{
					if (IsDisposed)
						return;
					int cur_line = GetCursorLine();
					visible = LineIsVisible(cur_line);
					if (visible && display_cursor_blink == true)
					{
						string text = GetLine(cur_line);
						string section = text.Substring(0, GetCursorCharacter());
						float x = GetFontWidth(section);
						x -= hScrollbar.Value * GetFontWidth();
						if (x >= 0 && x <= Width)
							Invalidate(new Rectangle((int)(line_number_col_width + x),
													 (cur_line - vScrollbar.Value) * text_font.Height,
													 2,
													 text_font.Height)
									   );
					}
				}));
				if (visible)
					Thread.Sleep(500);	// 500 milliseconds, wait and blink
				else
					Thread.Sleep(1000);		// check if the line is visible every second
			}
		}
		
		/// <summary>
		/// Whether or not a mouse-over tip is visible
		/// </summary>
		private bool show_minfo_tip = false;
		/// <summary>
		/// The text to include in the mouse-over tip
		/// </summary>
		private string minfo_tip = "";
		/// <summary>
		/// The character index that the mouse-over tip starts pointing to
		/// </summary>
		private int minfo_starts_at = 0;
		/// <summary>
		/// The character index that the mouse-over tip ends pointing to
		/// </summary>
		private int minfo_finish_at = 0;
		/// <summary>
		/// Whether or not the context menu is currently shown
		/// </summary>
		private bool context_menu_visible = false;
		
		private void HideMinfoTip()
		{
			if (show_minfo_tip == true)
			{
				show_minfo_tip = false;
				minfo_tip = "";
				Invalidate();
			}
		}
		
		private DateTime last_mouse_move = DateTime.Now;
		private Thread mouse_info_thread = null;
		private int minfo_show_at = 0;
		/// <summary>
		/// Polls the mouse every 50 ms on its own thread. A tip is looked up only after 200 ms
		/// without mouse movement, and only while the host window is in front.
		/// </summary>
		public void mouse_info_func()
		{
			// this is so that a splash screen can appear... non-splashscreen versions don't need this, but it doesn't hurt
			Thread.Sleep(500);
			// this thread is terminated through Dispose(), so this will always be false
			// note: we have to handle this in a different thread, because drawing in this thread apparently makes the dlls
			// invalidate the form window handle
			while (Thread.CurrentThread.IsAlive)
			{
				if (GetForegroundWindow() != main_handle || mouse_over_tips == false)
				{
					// this textbox is not focused or does not have mouse-over tips enabled
					Thread.Sleep(1000);
					HideMinfoTip();
				}
				else
				{
					bool old_show_minfo_tip = show_minfo_tip;
					string old_minfo_tip = minfo_tip;
					
					POINTAPI point = new POINTAPI();
					GetCursorPos(ref point);
					Point cpoint = PointToClient(new Point(point.x, point.y));
					
					if ((DateTime.Now - last_mouse_move).TotalMilliseconds > 200)
					{	// only show mouse-over tips after 200 milliseconds of not moving the mouse
						// basically... this works in 4 stages:
						/*	get the character index of where the mouse pointer is
						 * 	get the relative character index of where the mouse pointer is
						 * 	get the exact portion of the string by examining the characters around this relative ccharacter index
						 * 	check the hashtables for all known "classes", construct functions and variables to see if the selected
						 * 		string matches anything we saw in the code
						 * Pretty lengthy, but it does perform them rather quickly :)
						 */
						
						if (PointIsOverText(cpoint.X, cpoint.Y))
						{
							int i = PointToCharacterIndex(cpoint.X, cpoint.Y);
							int line_num = PointToLineNumber(cpoint.X, cpoint.Y);
							int line_start_i = GetLineStartIndex(line_num);
							int line_char_i = PointToRelativeCharacterIndex(cpoint.X, cpoint.Y);
							string line = GetLine(line_num);
							
							// quick return :)
							if (i >= minfo_starts_at && i <= minfo_finish_at && show_minfo_tip == false) {
								HideMinfoTip();
								Thread.Sleep(50);
								continue;
							}
							
							if (middle_mouse_mode)
							{
								HideMinfoTip();
								Thread.Sleep(50);
								continue;
							}
							
							if (context_menu_visible)
							{
								HideMinfoTip();
								Thread.Sleep(50);
								continue;
							}
							
							if (line.Length > 0) {
								if (line_char_i >= 0 && line_char_i < line.Length)
								{	/*	evil text-parsing
									 *	essentially, it searches for alphanumeric characters and underscores around the position
									 *	the mouse is currently at to figure out exactly what text the mouse hovers over. once
									 *	we get the text the mouse is hovering over, then we perform some checks to see if it's
									 *	a known variable, "class" or constant. this code was written thanks to regular expressions... regular expressions rock
									 */
									
									try {
										int string_start = line_char_i;
										string_start = line_char_i;
										
										// search up
										for (; string_start >= 0; string_start--)
										{
											char c = line[string_start];
											if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') ||
													(c >= 'a' && c <= 'z') || (c == '_')) {}
											else {
												if (string_start < line_char_i)
													string_start++;
												break;
											}
										}
										
										int string_end = line_char_i;
										string_end = line_char_i;
										
										// search down
										for (; string_end < line.Length; string_end++)
										{
											char c = line[string_end];
											if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') ||
													(c >= 'a' && c <= 'z') || (c == '_')) {}
											else
												break;
										}
										
										if (string_start < 0) string_start = 0;
										if (string_end > line.Length) string_end = line.Length;
										
										if (string_end > string_start)
										{
											char cbefore = ' ';
											char cafter = ' ';
											if (string_start > 0)
												cbefore = line[string_start - 1];
											if (string_end < line.Length)
												cafter = line[string_end];
											
											string str = line.Substring(string_start, string_end - string_start);
											
											// A word after "->" is a member. The object's class is
											// found from "$this" (the last "class X" before the
											// cursor) or from a "$var = new X" assignment.
											if (cbefore == '>')
											{
												bool handled = false;
												
												// begin content in this if statement borrowed from the completion algorithm in PerformKeyPress
												int compl_class_start = string_start - 2;
												if (compl_class_start > 1 && line[compl_class_start] == '-')
												{
													// get the class name specified
													compl_class_start--;
													for (; compl_class_start > 0; compl_class_start--)
													{
														char c = line[compl_class_start];
														if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') ||
																(c >= 'a' && c <= 'z') || (c == '_')) {}
														else
															break;
													}
													
													string current = line.Substring(compl_class_start + 1, string_start - compl_class_start - 3);
													string found_class = "";
													// "this" is special, it refers to any classname... which isn't stated explicitly, so we need to find it
													if (current == "this") {
														Regex class_re = new Regex("class([ \t\n]+)([A-Za-z0-9_]+)",
																				   RegexOptions.Compiled);
														MatchCollection mc = class_re.Matches(hText.Substring(0, i));
														if (mc.Count > 0)
															found_class = class_re.Replace(mc[mc.Count - 1].Value, "$2");
													}
													else {
														// we have: $(var) = new (classname)()
														Regex constructor_re = new Regex(current + "([ \t\n]*)=([ \t\n]*)new([ \t\n]+)([A-Za-z0-9_]+)",
																						 RegexOptions.Compiled);
														if (constructor_re.IsMatch(hText))
														{
															Match mm = constructor_re.Match(hText);
															found_class = constructor_re.Replace(mm.Value, "$4");
														}
														else
														{	// search all the included files
															for (int index = 0; index < included_files.Count; index++)
															{
																string include_file = (string)included_files[index];
																byte[] buf;
																// A file that was deleted or locked since it was parsed is skipped.
																try {
																	using (FileStream incSR = File.Open(include_file, FileMode.Open,
																	                                    FileAccess.Read, FileShare.Read)) {
																		buf = new byte[incSR.Length];
																		incSR.Read(buf, 0, (int)incSR.Length);
																	}
																} catch (IOException) {
																	continue;
																}
																string contents = System.Text.Encoding.UTF8.GetString(buf);
																// normalize the newlines
																contents = contents.Replace("\r\n", "\n");
																contents = contents.Replace("\r", "\n");
																contents = GetPureCode(contents);
																
																if (constructor_re.IsMatch(contents))
																{
																	Match mm = constructor_re.Match(contents);
																	found_class = constructor_re.Replace(mm.Value, "$4");
																	break;
																}
															}
														}
													}
													
													if (found_class.Length > 0)
													{
														if (completion_classes.ContainsKey(found_class))
														{
															Hashtable ht_class = (Hashtable)completion_classes[found_class];
															if (ht_class.Contains(str))
															{
																show_minfo_tip = true;
																minfo_tip = found_class + "->" + (string)ht_class[str];
																handled = true;
															}
														}
														else
														{
															// class is in another file included that wasn't included
															// in the first file
															show_minfo_tip = true;
															minfo_tip = found_class + "->" + str + " (no hint available)";
															handled = true;
														}
													}
												}
												
												if (handled == false) {
													// we didn't find a hint...
													HideMinfoTip();
												}
											}
											else if (cbefore == '$')
											{
												// we have ourselves some variable here...
												string mtip = "mixed type";
												if (cafter == '[')
													mtip = "array type";
												
												string found_class = "";
												if (str == "this")
												{
													// "this" is special, it refers to the CURRENT class... which isn't stated explicitly, so we need to find it
													Regex class_re = new Regex("class([ \t\n]+)([A-Za-z0-9_]+)",
																			   RegexOptions.Compiled);
													MatchCollection mc = class_re.Matches(hText.Substring(0, i));
													if (mc.Count > 0)
														found_class = class_re.Replace(mc[mc.Count - 1].Value, "$2");
												}
												else {
													// we have: $(var) = new (classname)();
													Regex constructor_re = new Regex(str + "([ \t\n]*)=([ \t\n]*)new([ \t\n]+)([A-Za-z0-9_]+)",
																					 RegexOptions.Compiled);
													if (constructor_re.IsMatch(hText))
													{
														Match mm = constructor_re.Match(hText);
														found_class = constructor_re.Replace(mm.Value, "$4");
													}
													else
													{	// search all the included files
														for (int index = 0; index < included_files.Count; index++)
														{
															string include_file = (string)included_files[index];
															byte[] buf;
															// A file that was deleted or locked since it was parsed is skipped.
															try {
																using (FileStream incSR = File.Open(include_file, FileMode.Open,
																                                    FileAccess.Read, FileShare.Read)) {
																	buf = new byte[incSR.Length];
																	incSR.Read(buf, 0, (int)incSR.Length);
																}
															} catch (IOException) {
																continue;
															}
															string contents = System.Text.Encoding.UTF8.GetString(buf);
															// normalize the newlines
															contents = contents.Replace("\r\n", "\n");
															contents = contents.Replace("\r", "\n");
															contents = GetPureCode(contents);
															
															if (constructor_re.IsMatch(contents))
															{
																Match mm = constructor_re.Match(contents);
																found_class = constructor_re.Replace(mm.Value, "$4");
																break;
															}
														}
													}
												}
												if (found_class.Length > 0)
													mtip = "class " + found_class;
												
												show_minfo_tip = true;
												minfo_tip = "$" + str + " - " + mtip;
											}
											else if (completion_constants.Contains(str))
											{
												show_minfo_tip = true;
												minfo_tip = "constant " + str;
											}
											else if (keywords.Contains(str))
											{
												// don't show anything for keywords
												HideMinfoTip();
											}
											else
											{	// figure out if this is a function in the global or main worlds...
												// we can examine "global" or "main" to figure this out
												bool found = false;
												// first, check "global"
												if (completion_classes.ContainsKey("global"))
												{	// every PHP function is in this hashtable... :D
													Hashtable ht_class = (Hashtable)completion_classes["global"];
													if (ht_class.Contains(str) && ((string)ht_class[str]).StartsWith("var ") == false)
													{	// it's sure a valid function...
														show_minfo_tip = true;
														minfo_tip = (string)ht_class[str];
														found = true;
													}
												}
												// second, perform the same check in the "main" world
												if (completion_classes.ContainsKey("main"))
												{
													Hashtable ht_class = (Hashtable)completion_classes["main"];
													if (ht_class.Contains(str) && ((string)ht_class[str]).StartsWith("var ") == false)
													{
														show_minfo_tip = true;
														minfo_tip = (string)ht_class[str];
														found = true;
													}
												}
												if (found == false) {
													// damn!
													HideMinfoTip();
												}
											}
											
											// Repaints only when the tip text or its visibility
											// changed, to avoid redrawing every 50 ms.
											if (minfo_tip != old_minfo_tip || old_show_minfo_tip == false)
											{
												minfo_starts_at = line_start_i + string_start;
												minfo_finish_at = line_start_i + string_end;
												minfo_show_at = i;
												Invalidate();
											}
										}
										else
											HideMinfoTip();
									}
									catch (Exception ex) {
										MessageBox.Show("ERRRR, BLAH\n" + ex.ToString());
										HideMinfoTip();
									}
								}
								else
									HideMinfoTip();
							}
							else
								HideMinfoTip();
						}
						else
							HideMinfoTip();
					}
					
					Thread.Sleep(50);
				}
			}
		}
		
		[DllImport("user32.dll")]
		private static extern int GetForegroundWindow();
		
		/// <summary>
		/// Resets the keyboard such that compatibility with the main form works...
		/// Always call this when the main form's focus does not change... such as on a Find/Replace Dialog, Options Dialog, etc below
		/// </summary>
		public void ResetStatus()
		{
			shift_is_down = false;
			ctrl_is_down = false;	// refresh this too, but it probably won't work all the time... in any case, for external dialogs that do not have to do with the main form, but within the file that uses this form, this will work
			if (middle_mouse_mode)
				StopMiddleMouseThread();
		}
		
		/// <summary>
		/// The search text to find
		/// </summary>
		public string search_string = "";
		
		/// <summary>
		/// Whether or not to match case when searching
		/// </summary>
		public bool search_match_case = false;
		
		private bool last_search_was_next = true;
		
		/// <summary>
		/// The current index to search at.
		/// <see cref="FindNext"/> <see cref="FindPrevious"/> <see cref="PrepareFind"/>
		/// </summary>
		public int search_index = 0;
		
		private bool highlighting = false;
		
		private Color highlight_text = Color.Black;
		/// <summary>
		/// The color to use for regular text in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Text
		{
			get { return highlight_text; }
			set
			{
				highlight_text = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_comment = Color.Green;
		/// <summary>
		/// The color to use for comments in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Comment
		{
			get { return highlight_comment; }
			set
			{
				highlight_comment = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_keyword = Color.Blue;
		/// <summary>
		/// The color to use for keywords in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Keyword
		{
			get { return highlight_keyword; }
			set
			{
				highlight_keyword = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_string = Color.Gray;
		/// <summary>
		/// The color to use for strings in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_String
		{
			get { return highlight_string; }
			set
			{
				highlight_string = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_variable = Color.Brown;
		/// <summary>
		/// The color to use for variables in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Variable
		{
			get { return highlight_variable; }
			set
			{
				highlight_variable = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_class_variable = Color.CadetBlue;
		/// <summary>
		/// The color to use for class variables in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Class_Variable
		{
			get { return highlight_class_variable; }
			set
			{
				highlight_class_variable = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_phptag = Color.Red;
		/// <summary>
		/// The color to use for php tags in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_PHPTag
		{
			get { return highlight_phptag; }
			set
			{
				highlight_phptag = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_number = Color.Red;
		/// <summary>
		/// The color to use for numbers in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Number
		{
			get { return highlight_number; }
			set
			{
				highlight_number = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_constant = Color.DarkGoldenrod;
		/// <summary>
		/// The color to use for constants in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Constant
		{
			get { return highlight_constant; }
			set
			{
				highlight_constant = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_background = Color.White;
		/// <summary>
		/// The color to use for the source background in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Background
		{
			get { return highlight_background; }
			set
			{
				highlight_background = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_current_line = Color.White;
		/// <summary>
		/// The color to use for the current line the cursor is in in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Current_Line
		{
			get { return highlight_current_line; }
			set
			{
				highlight_current_line = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_linenumber_text = Color.Black;
		/// <summary>
		/// The color to use for the line numbers in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Linenumber_Text
		{
			get { return highlight_linenumber_text; }
			set
			{
				highlight_linenumber_text = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_linenumber_bg = Color.LightGray;
		/// <summary>
		/// The color to use for the line number background in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Linenumber_Background
		{
			get { return highlight_linenumber_bg; }
			set
			{
				highlight_linenumber_bg = value;
				InitializePaintTools();
				HighlightCode();
			}
		}
		
		private Color highlight_pagewidth = Color.LightGray;
		/// <summary>
		/// The color to use for the right margin page width bar in syntax highlighting
		/// </summary>
		public Color SyntaxHighlight_Page_Width
		{
			get { return highlight_pagewidth; }
			set
			{
				highlight_pagewidth = value;
				InitializePaintTools();
				Invalidate();
			}
		}
		
		/// <summary>
		/// Constructor for the SyntaxBox_Control control.
		/// </summary>
		/// <param name="main_handle">A reference to the main window handle (of the form which uses this control) which is needed to activate keyboard hotkeys, such as Shift, ctrl, etc, since this class does not have that functionality since it is not the main UI form in the app.</param>
		public SyntaxBox_Control(int main_handle)
		{
			GenerateStringFormat();
			
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.CacheText, true);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.Opaque, true);
	
			InitializePaintTools();
		
			this.main_handle = main_handle;
			
			blinker_thread = new Thread(new ThreadStart(blinker));
			blinker_thread.Start();
			
			mouse_info_thread = new Thread(new ThreadStart(mouse_info_func));
			mouse_info_thread.Start();
			
			LoadCompletionResources();
			
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The worker threads read these fields, so they are aborted before the fields are
			// nulled.
			DestroyPaintTools();
			
			if (mouse_info_thread != null)
				mouse_info_thread.Abort();
			
			if (blinker_thread != null)
				blinker_thread.Abort();

			if (middle_mouse_thread != null)
				middle_mouse_thread.Abort();
			
			hText = null;
			hText_spaces = null;
			hText_lines = null;
			hText_space_lines = null;
			included_files.Clear();
			included_files = null;
			completion_classes.Clear();
			completion_classes = null;
			completion_constants.Clear();
			completion_constants = null;
			completion_last_class = null;
			keywords.Clear();
			keywords = null;
			redo_list.Clear();
			redo_list = null;
			sformat.Dispose();
			sformat = null;
			undo_list.Clear();
			undo_list = null;
			colorcode_a.Clear();
			colorcode_a = null;
			colorcodes.Clear();
			colorcodes = null;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private VScrollBar vScrollbar;
		private HScrollBar hScrollbar;

		private ContextMenu contextMenu1;
		private MenuItem context_undo;
		private MenuItem context_redo;
		private MenuItem context_seperator0;
		private MenuItem context_cut;
		private MenuItem context_copy;
		private MenuItem context_paste;
		private MenuItem context_delete;
		private MenuItem context_seperator1;
		private MenuItem context_selectall;

		private CompletionListBox completion_box;
		private PrintPreviewDialog ppd;
		private StringFormat sformat;
		
		/// <summary>
		/// The date of the last Scroll event that caused an Invalidate() to occur
		/// </summary>
		private DateTime last_date = DateTime.Now;

		private PrintDialog print_dialog;
		private System.Drawing.Printing.PrintDocument print_document;
		private PageSetupDialog print_setup_dialog;
		
		/// <summary>
		/// The font used when printing
		/// </summary>
		public Font print_font = new Font("Lucida Console", 9.75f);
		
		/// <summary>
		/// Last completed line in the printed output
		/// </summary>
		private int print_last_completed_line = 0;
		/// <summary>
		/// Partial Line data in the printed output
		/// </summary>
		private string print_partial_line_data = "";
		/// <summary>
		/// Last character index completed in printed partial line
		/// </summary>
		private int print_partial_line_idx = 0;
		/// <summary>
		/// The current page being displayed...
		/// </summary>
		private int print_current_page = 0;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.vScrollbar = new System.Windows.Forms.VScrollBar();
			this.hScrollbar = new System.Windows.Forms.HScrollBar();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.context_undo = new System.Windows.Forms.MenuItem();
			this.context_redo = new System.Windows.Forms.MenuItem();
			this.context_seperator0 = new System.Windows.Forms.MenuItem();
			this.context_cut = new System.Windows.Forms.MenuItem();
			this.context_copy = new System.Windows.Forms.MenuItem();
			this.context_paste = new System.Windows.Forms.MenuItem();
			this.context_delete = new System.Windows.Forms.MenuItem();
			this.context_seperator1 = new System.Windows.Forms.MenuItem();
			this.context_selectall = new System.Windows.Forms.MenuItem();
			this.completion_box = new CompletionListBox();
			this.print_dialog = new System.Windows.Forms.PrintDialog();
			this.print_document = new System.Drawing.Printing.PrintDocument();
			this.print_setup_dialog = new System.Windows.Forms.PageSetupDialog();
			this.SuspendLayout();
			// 
			// vScrollbar
			// 
			this.vScrollbar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.vScrollbar.LargeChange = 50;
			this.vScrollbar.Location = new System.Drawing.Point(464, 0);
			this.vScrollbar.Name = "vScrollbar";
			this.vScrollbar.Size = new System.Drawing.Size(17, 360);
			this.vScrollbar.TabIndex = 0;
			this.vScrollbar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollbar_Scroll);
			// 
			// hScrollbar
			// 
			this.hScrollbar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.hScrollbar.Location = new System.Drawing.Point(0, 360);
			this.hScrollbar.Maximum = 10;
			this.hScrollbar.Name = "hScrollbar";
			this.hScrollbar.Size = new System.Drawing.Size(464, 17);
			this.hScrollbar.TabIndex = 1;
			this.hScrollbar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollbar_Scroll);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.context_undo,
			this.context_redo,
			this.context_seperator0,
			this.context_cut,
			this.context_copy,
			this.context_paste,
			this.context_delete,
			this.context_seperator1,
			this.context_selectall});
			this.contextMenu1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// context_undo
			// 
			this.context_undo.Index = 0;
			this.context_undo.Text = "Undo";
			this.context_undo.Click += new System.EventHandler(this.context_undo_Click);
			// 
			// context_redo
			// 
			this.context_redo.Index = 1;
			this.context_redo.Text = "Redo";
			this.context_redo.Click += new System.EventHandler(this.context_redo_Click);
			// 
			// context_seperator0
			// 
			this.context_seperator0.Index = 2;
			this.context_seperator0.Text = "-";
			// 
			// context_cut
			// 
			this.context_cut.Index = 3;
			this.context_cut.Text = "Cut";
			this.context_cut.Click += new System.EventHandler(this.context_cut_Click);
			// 
			// context_copy
			// 
			this.context_copy.Index = 4;
			this.context_copy.Text = "Copy";
			this.context_copy.Click += new System.EventHandler(this.context_copy_Click);
			// 
			// context_paste
			// 
			this.context_paste.Index = 5;
			this.context_paste.Text = "Paste";
			this.context_paste.Click += new System.EventHandler(this.context_paste_Click);
			// 
			// context_delete
			// 
			this.context_delete.Index = 6;
			this.context_delete.Text = "Delete";
			this.context_delete.Click += new System.EventHandler(this.context_delete_Click);
			// 
			// context_seperator1
			// 
			this.context_seperator1.Index = 7;
			this.context_seperator1.Text = "-";
			// 
			// context_selectall
			// 
			this.context_selectall.Index = 8;
			this.context_selectall.Text = "Select All";
			this.context_selectall.Click += new System.EventHandler(this.context_selectall_Click);
			// 
			// completion_box
			// 
			this.completion_box.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.completion_box.Location = new System.Drawing.Point(148, 108);
			this.completion_box.Name = "completion_box";
			this.completion_box.ScrollAlwaysVisible = true;
			this.completion_box.Size = new System.Drawing.Size(176, 106);
			this.completion_box.TabIndex = 2;
			this.completion_box.TabStop = false;
			this.completion_box.UseTabStops = false;
			this.completion_box.Visible = false;
			this.completion_box.KeyDown += new System.Windows.Forms.KeyEventHandler(this.completion_box_KeyDown);
			this.completion_box.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.completion_box_KeyPress);
			this.completion_box.DoubleClick += new System.EventHandler(this.completion_box_DoubleClick);
			this.completion_box.KeyUp += new System.Windows.Forms.KeyEventHandler(this.completion_box_KeyUp);
			// 
			// print_dialog
			// 
			this.print_dialog.AllowSomePages = true;
			this.print_dialog.Document = this.print_document;
			// 
			// print_document
			// 
			this.print_document.DocumentName = "PHPNotepad Document";
			this.print_document.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.print_document_BeginPrint);
			this.print_document.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.print_document_PrintPage);
			// 
			// print_setup_dialog
			// 
			this.print_setup_dialog.Document = this.print_document;
			// 
			// SyntaxBox_Control
			// 
			this.AllowDrop = true;		// new textbox control allows you to drag and drop selections within text or into text
			this.Controls.Add(this.completion_box);
			this.Controls.Add(this.hScrollbar);
			this.Controls.Add(this.vScrollbar);
			this.Name = "SyntaxBox_Control";
			this.Size = new System.Drawing.Size(465, 361);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Various Stuff
		/// <summary>
		/// Tab stops are tab_width widths of "m", 64 of them. Must be rebuilt whenever the font or
		/// tab width changes, or tabs will not line up with the space-expanded text used for
		/// colouring.
		/// </summary>
		private void GenerateStringFormat()
		{
			if (sformat != null) {
				sformat.Dispose();
				sformat = null;
			}
			sformat = (StringFormat)StringFormat.GenericTypographic.Clone();
			sformat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			sformat.Trimming = StringTrimming.None;
			float[] tabstops = new float[64];
			for (int i = 0; i < 64; i++)
				tabstops[i] = GetFontWidth() * tab_width;
			sformat.SetTabStops(0, tabstops);
		}
		
		/// <summary>
		/// Counts how many tabs the specified line has at the beginning
		/// </summary>
		/// <param name="line_num">The line number count tabs for</param>
		/// <returns>The number of tabs</returns>
		private int numPretabs(int line_num)
		{
			string line = GetLine(line_num);
			int count = 0;
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '\t')
					count++;
				else
					break;
			}
			return count;
		}

		/// <summary>
		/// Algorithm calculates how many tabs should be placed after a tab. It uses code completion resources to figure out
		/// how many opening brackets "{" there are, directly before this tab, and for "if",
		/// "while", "for", "else", and "do" statements if they directly exist before a tab without any "{" intervening.
		/// This algorithm is fairly good, except that it doesn't work well when you leave a "{" at the end of a line to start
		/// work on the next line
		/// </summary>
		/// <param name="char_index">Index of the first character in the current C-style code block.</param>
		/// <returns>The number of tabs to perform after a tab press.</returns>
		private int findPreviousTabDepth(int char_index)
		{
			int result = 0;
			int bonus = 0;	// if the last line didn't have an "{", but started a loop/conditional, then give the next one a bonus
			int brackets = 0;	// used to track number of "{"'s
			
			int cur_line = GetLineNumFromCharacterIndex(char_index);
			int line_start = GetLineStartIndex(cur_line);
			int line_pos = char_index - line_start;
			
			for (int line_num = cur_line;
				 line_num >= 0;
			     line_num--)
			{
				string line;
				string find;
				if (line_num == cur_line)
				{	// special case... first pass means we need to find all characters before SelectionStart in the line
					line = GetLine(line_num);
					// On the current line only text up to and including the cursor counts, so a
					// '{' after the cursor is ignored.
					if (line_pos < line.Length)
						find = line.Substring(0, line_pos + 1);
					else
						find = line.Substring(0, line_pos);
				}
				else
				{
					line = GetLine(line_num);
					find = line;
				}
				
				string line_trimmed = find.Trim();	// trim whitespace
				if (find.IndexOf("{") >= 0)
					brackets--;
				else if (find.IndexOf("}") >= 0)
					brackets++;
				else
				{
					if (line_num == cur_line && brackets == 0) {
						// check first characters for "if", "while", "for", "else", and "do"
						if (line_trimmed.StartsWith("if"))
						{
							brackets = 0;
							bonus = 1;
						}
						else if (line_trimmed.StartsWith("for"))
						{
							brackets = 0;
							bonus = 1;
						}
						else if (line_trimmed.StartsWith("while"))
						{
							brackets = 0;
							bonus = 1;
						}
						else if (line_trimmed.StartsWith("do"))
						{
							brackets = 0;
							bonus = 1;
						}
						else if (line_trimmed.StartsWith("else"))
						{
							brackets = 0;
							bonus = 1;
						}
					}
				}
				if (brackets <= 0)
				{
					result = 0;
					for (int index = 0; index < line.Length; index++)
					{
						if (line[index] == '\t')
							result++;
						else
							break;
					}
					result += bonus;
					break;
				}
			}
			
			return result;
		}
		
		/*
		 * Pens, Fonts, Brushes, Colors
		 */
		
		private SolidBrush text_brush = null;
		private SolidBrush text_bg_brush = null;
		private SolidBrush line_number_brush = null;
		private SolidBrush bg_brush = null;
		private SolidBrush cur_line_brush = null;
		private SolidBrush LNBG_brush = null;
		private SolidBrush s_info = null;
		private SolidBrush info_bg_brush = null;
		private SolidBrush corner = null;
		private Pen ln_pen = null;
		private Pen drag_pen = null;
		private Pen line_pen = null;
		private Pen s_pen = null;
		private Pen page_width_pen = null;
		
		private void InitializePaintTools()
		{
			DestroyPaintTools();
			text_brush = new SolidBrush(highlight_text);
			text_bg_brush = new SolidBrush(SystemColors.Highlight);
			line_number_brush = new SolidBrush(highlight_linenumber_text);
			bg_brush = new SolidBrush(highlight_background);
			cur_line_brush = new SolidBrush(highlight_current_line);
			LNBG_brush = new SolidBrush(highlight_linenumber_bg);
			s_info = new SolidBrush(SystemColors.Info);
			info_bg_brush = new SolidBrush(SystemColors.InfoText);
			corner = new SolidBrush(SystemColors.Control);
			ln_pen = new Pen(highlight_linenumber_text);
			drag_pen = new Pen(highlight_text, 1f);
			line_pen = new Pen(highlight_text, 2f);
			s_pen = new Pen(highlight_text);
			page_width_pen = new Pen(highlight_pagewidth, 1f);
		}
		
		private void DestroyPaintTools()
		{
			if (text_brush != null)
			{
				text_brush.Dispose();
				text_brush = null;
			}
			
			if (text_bg_brush != null)
			{
				text_bg_brush.Dispose();
				text_bg_brush = null;
			}
			
			if (line_number_brush != null)
			{
				line_number_brush.Dispose();
				line_number_brush = null;
			}
			
			if (bg_brush != null)
			{
				bg_brush.Dispose();
				bg_brush = null;
			}
			
			if (cur_line_brush != null)
			{
				cur_line_brush.Dispose();
				cur_line_brush = null;
			}
			
			if (LNBG_brush != null)
			{
				LNBG_brush.Dispose();
				LNBG_brush = null;
			}
			
			if (s_info != null)
			{
				s_info.Dispose();
				s_info = null;
			}
			
			if (info_bg_brush != null)
			{
				info_bg_brush.Dispose();
				info_bg_brush = null;
			}
			
			if (corner != null)
			{
				corner.Dispose();
				corner = null;
			}
			
			if (ln_pen != null)
			{
				ln_pen.Dispose();
				ln_pen = null;
			}
			
			if (drag_pen != null)
			{
				drag_pen.Dispose();
				drag_pen = null;
			}
			
			if (line_pen != null)
			{
				line_pen.Dispose();
				line_pen = null;
			}
			
			if (s_pen != null)
			{
				s_pen.Dispose();
				s_pen = null;
			}
			
			if (page_width_pen != null)
			{
				page_width_pen.Dispose();
				page_width_pen = null;
			}
		}
		#endregion
		#region Drawing Methods
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaintBackground(e);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			
			float fWidth = GetFontWidth(g);
			float fHeight = text_font.Height;
			int NumCharLines = NumCharacterDisplayLines();
			int numlines = NumLines();
			string numlinesstr = numlines.ToString();
			int cur_line = GetCursorLine();
			
			if (DisplayLineNumbers)
				line_number_col_width = (numlinesstr.Length + 1) * fWidth;
			else
				line_number_col_width = 0;
			g.Clear(highlight_background);
			if (draw_page_width && page_width > hScrollbar.Value)
				g.DrawLine(page_width_pen, line_number_col_width + (float)page_width * fWidth - hScrollbar.Value * fWidth, 0,
						   line_number_col_width + (float)page_width * fWidth - hScrollbar.Value * fWidth, Height);
			
			// put valid code in the selection
			int dif;
			// Pulls a selection that points past the end of the text back inside it. The length is
			// adjusted so the far end stays put.
			if (SelectionStart > hText.Length)
			{
				dif = SelectionStart - hText.Length;
				SelectionStart = hText.Length;
				SelectionLength = SelectionLength + dif;
				UpdateSelectionColumn();
			}
			
			float x;
			string temp;
			int pos;
			int textlen;
			int fstart;
			int fend;
			int fstartline;
			int fendline;
			
			fstart = 0;
			fend = 0;
			if (SelectionLength < 0) {
				fstart = SelectionStart + SelectionLength;
				fend = SelectionStart;
			}
			else {
				fstart = SelectionStart;
				fend = SelectionStart + SelectionLength;
			}
			fstartline = GetLineNumFromCharacterIndex(fstart);
			fendline = GetLineNumFromCharacterIndex(fend);
			
			int desig_start = vScrollbar.Value;
			int desig_end = vScrollbar.Value + NumCharLines;
			if (desig_end > numlines - 1)
				desig_end = numlines - 1;
			// performs reasonably quick rendering, if all we have is unistyled text
			pos = GetLineStartIndex(desig_start);
			// spos2 walks hText_spaces in step with the colour keys. pos walks hText for selection
			// math. The two differ on any line that has tabs.
			int spos2 = GetLineStartIndex(ref hText_spaces, desig_start);
			
			// this algorithm works by finding where all the colors are set, iterating through that list
			int last_color_set = -1;
			int last_color_set_i = 0;
			int last_color_set_c = colorcode_a.Count;
			bool more_colors = false;
			int i;
			if (last_color_set_c > 0 && DisplaySyntaxHighlighting == true)
			{
				// skip over all colors that we don't need...
				more_colors = true;
			}
			
			// Skips colour keys that lie before the first visible line. It keeps the last skipped
			// key's colour as the brush colour, so a string or comment that starts off-screen is
			// drawn in the right colour.
			if (more_colors)
			{
				while (more_colors)
				{
					if (last_color_set_i < last_color_set_c)
					{
						i = (int)colorcode_a[last_color_set_i];
						if (i >= spos2)
							break;
						else
							last_color_set = i;
						last_color_set_i++;
					}
					else
						more_colors = false;
				}
				if (last_color_set_i > 0)
					text_brush.Color = (Color)colorcodes[last_color_set];
				if (last_color_set_i < last_color_set_c)
					last_color_set = (int)colorcode_a[last_color_set_i];
				else
					more_colors = false;
			}
			
			float fpos = 0;
			float fpos2 = 0;

			int wstart, wend;
			
			textlen = 0;
			
			for (int line_num = desig_start; line_num <= desig_end; line_num++)
			{
				string buffer = hText_lines[line_num];
				string space_no_tabs = hText_space_lines[line_num];
				int space_no_tabs_len = space_no_tabs.Length;
				textlen = buffer.Length + 1;
				fpos2 = line_number_col_width - hScrollbar.Value * fWidth;
				
				if (line_num == cur_line)
				{
					int dsl = cur_line - vScrollbar.Value;
					g.FillRectangle(cur_line_brush, line_number_col_width, dsl * fHeight, Width, fHeight);
					if (draw_page_width && page_width > hScrollbar.Value)
						g.DrawLine(page_width_pen, line_number_col_width + (float)page_width * fWidth - hScrollbar.Value * fWidth, dsl * fHeight,
								   line_number_col_width + (float)page_width * fWidth - hScrollbar.Value * fWidth, dsl * fHeight + fHeight);
				}
				if (line_num >= fstartline && line_num <= fendline && SelectionLength != 0)
				{
					wstart = line_num - vScrollbar.Value;
					float sel_top = wstart * fHeight;
					if (textlen > 1) {
						wend = pos + buffer.Length;
						
						// put correct "prefix" nonhighlighted chars
						wstart = fstart - pos;
						if (wstart < 0) wstart = 0;
						
						// calculate "inner" characters that are highlighted
						dif = wend - pos + fend - wend - wstart;
						if (dif > wend - pos - wstart)
							dif = wend - pos - wstart;
						
						temp = buffer.Substring(0, wstart + dif);
						x = GetFontWidth(g, temp);
						
						float tx = 0;
						if (wstart > 0)
							tx = GetFontWidth(g, buffer.Substring(0, wstart));
						
						x = x - tx;
						
						// A selection that continues onto the next line shows one extra char width
						// for the line break.
						if (wstart + dif == textlen - 1 && line_num < fendline)
							x += fWidth;
						
						g.FillRectangle(text_bg_brush, line_number_col_width + tx - hScrollbar.Value * fWidth, sel_top, x, fHeight);
					} else if (pos != fend) {
						g.FillRectangle(text_bg_brush, line_number_col_width - hScrollbar.Value * fWidth, sel_top, fWidth, fHeight);
					}
				}

				// Draws a line in slices, one slice per colour key that falls inside it. When no
				// key falls inside, the whole line is drawn in the current brush colour.
				if (more_colors && spos2 + space_no_tabs_len > last_color_set && space_no_tabs_len > 0)
				{
					int new_space_no_tabs_start = 0;
					bool skip_printing = false;
					while (more_colors && (spos2 - new_space_no_tabs_start + space_no_tabs_len > last_color_set &&
					       new_space_no_tabs_start < space_no_tabs_len))
					{
						int spsl = last_color_set - spos2;
						if (spsl > 0)
							temp = space_no_tabs.Substring(new_space_no_tabs_start, spsl);
						else
							temp = "";
						if (skip_printing == false)
						{
							float pt_x = temp.Length * fWidth;
							float abox = fpos2;
							float bbox = fpos2 + pt_x;
							// Once a slice starts past the right edge, the rest of the line is not
							// drawn. The colour keys are still consumed, so the next line starts
							// with the right colour.
							if (abox >= this.Width)
								skip_printing = true;
							else if (bbox > 0)
								g.DrawString(temp, text_font, text_brush, fpos2, fpos, sformat);
							
							fpos2 += pt_x;
						}
						new_space_no_tabs_start += temp.Length;
						spos2 += temp.Length;

						text_brush.Color = (Color)colorcodes[last_color_set];
						if (last_color_set_c > last_color_set_i + 1)
						{
							last_color_set = (int)colorcode_a[last_color_set_i = last_color_set_i + 1];
						}
						else
							more_colors = false;
					}
					
					if (new_space_no_tabs_start < space_no_tabs_len)
					{
						temp = space_no_tabs.Substring(new_space_no_tabs_start);
						if (skip_printing == false)
							g.DrawString(temp, text_font, text_brush, fpos2, fpos, sformat);
						spos2 += temp.Length;
					}
				}
				else
				{
					spos2 += space_no_tabs_len;
					g.DrawString(space_no_tabs, text_font, text_brush, fpos2, fpos, sformat);
				}
				
				// Accounts for the '\n' that split removed from each line. Without it spos2 drifts
				// one index per line.
				spos2++;
				fpos += fHeight;
				pos += textlen;
			}
			
			int draw_start;
			int draw_end;
			if (DisplayLineNumbers)
			{
				// draw the line number background / seperator
				g.FillRectangle(LNBG_brush, 0, 0, line_number_col_width - line_number_margin, Height);
				g.DrawLine(ln_pen, line_number_col_width - line_number_margin, 0, line_number_col_width - line_number_margin, Height);
				
				// go down the line numbers
				fpos = 0;
				draw_start = vScrollbar.Value + 1;
				draw_end = vScrollbar.Value + NumCharLines;
				if (draw_end > numlines)
					draw_end = numlines;
				
				for (i = draw_start; i <= draw_end; i++)
				{
					g.DrawString(i.ToString().PadLeft(numlinesstr.Length, '0'), text_font, line_number_brush, 0, fpos);
					fpos += fHeight;
				}
			}
			
			if (in_drag)
			{
				int ln = GetLineNumFromCharacterIndex(current_drag_index);
				if (ln >= vScrollbar.Value && ln < vScrollbar.Value + NumCharLines)
				{
					int lf = ln - vScrollbar.Value;	// local ln, but one relative to the vertical scroll position
					
					int start = current_drag_index - GetLineStartIndex(ln);
					string w = "";
					x = 0;
					
					if (start > 0)
					{
						w = hText_lines[ln].Substring(0, start);
						x = GetFontWidth(g, w);
					}
					
					x -= hScrollbar.Value * fWidth;
					
					if (x >= 0 && x <= Width)
					{		
						g.DrawRectangle(drag_pen, line_number_col_width + x, lf * fHeight, 3, fHeight);
					}
				}
				
			}
			else if (GetForegroundWindow() == main_handle && cur_line >= vScrollbar.Value &&
					 cur_line < vScrollbar.Value + NumCharLines)
			{
				// draw the cursor
				int lf = cur_line - vScrollbar.Value;	// local cur_line, but one relative to the vertical scroll position
				
				string s = hText_lines[cur_line].Substring(0, GetCursorCharacter());
				float x2 = GetFontWidth(g, s);
				x2 -= hScrollbar.Value * fWidth;
				
				if (x2 >= 0 && x2 <= Width)
				{
					if (blink_state == false || display_cursor_blink == false)
						g.DrawLine(line_pen, line_number_col_width + x2, lf * fHeight, line_number_col_width + x2, lf * fHeight + fHeight);
					TimeSpan ts = DateTime.Now - last_blink_time;
					// blink_state flips at most every 400 ms, and only on paints where the cursor
					// is visible.
					if (ts.TotalMilliseconds > 400)
					{
						blink_state = blink_state == true ? false : true;
						last_blink_time = DateTime.Now;
					}
				}
			}
			
			Rectangle rect = new Rectangle();
			if (hint_is_visible == true)
			{
				int i_line_num = GetLineNumFromCharacterIndex(hint_show_at);
				if (i_line_num >= vScrollbar.Value && i_line_num < vScrollbar.Value + NumCharLines)
				{
					int char_index = hint_show_at;
					int line_num = i_line_num - vScrollbar.Value;
					temp = hText_lines[i_line_num].Substring(0, char_index - GetLineStartIndex(i_line_num));
					x = GetFontWidth(g, temp);
					x -= hScrollbar.Value * fWidth;
					SizeF sz = g.MeasureString(hint_text, tooltip_font, int.MaxValue, sformat);
					line_num++;
					rect.X = (int)(line_number_col_width + x);
					rect.Y = (int)(line_num * fHeight - hint_border_size);
					rect.Width = (int)(sz.Width + hint_border_size * 2);
					rect.Height = (int)(sz.Height + hint_border_size * 2);
					if (rect.X < line_number_col_width)
						rect.X = (int)line_number_col_width;
					if (rect.Y < 0)
						rect.Y = 0;
					if (rect.X + rect.Width > Width - vScrollbar.Width)
						rect.X = Width - vScrollbar.Width - rect.Width - 5;
					if (rect.X < 0)
						rect.X = 0;
					if (rect.Y + rect.Height > Height - hScrollbar.Height)
						rect.Y = Height - hScrollbar.Height - rect.Height - 5;
					if (rect.Y < 0)
						rect.Y = 0;
					
					g.FillRectangle(s_info, rect);
					g.DrawRectangle(s_pen, rect);
					g.DrawString(hint_text, tooltip_font, info_bg_brush, rect.X + hint_border_size, rect.Y + hint_border_size, sformat);
				}
			}
			if (show_minfo_tip == true)
			{
				int i_line_num = GetLineNumFromCharacterIndex(minfo_show_at);
				if (i_line_num >= vScrollbar.Value && i_line_num < vScrollbar.Value + NumCharLines)
				{
					int char_index = minfo_show_at;
					int line_num = i_line_num - vScrollbar.Value;
					temp = hText_lines[i_line_num].Substring(0, char_index - GetLineStartIndex(i_line_num));
					x = GetFontWidth(g, temp);
					x -= hScrollbar.Value * fWidth;
					SizeF sz = g.MeasureString(minfo_tip, tooltip_font, int.MaxValue, sformat);
					line_num++;
					rect.X = (int)(line_number_col_width + x);
					rect.Y = (int)(line_num * fHeight - hint_border_size);
					rect.Width = (int)(sz.Width + hint_border_size * 2);
					rect.Height = (int)(sz.Height + hint_border_size * 2);
					if (rect.X < line_number_col_width)
						rect.X = (int)line_number_col_width;
					if (rect.Y < 0)
						rect.Y = 0;
					if (rect.X + rect.Width > Width - vScrollbar.Width)
						rect.X = Width - vScrollbar.Width - rect.Width - 5;
					if (rect.X < 0)
						rect.X = 0;
					if (rect.Y + rect.Height > Height - hScrollbar.Height)
						rect.Y = Height - hScrollbar.Height - rect.Height - 5;
					if (rect.Y < 0)
						rect.Y = 0;
					
					g.FillRectangle(s_info, rect);
					g.DrawRectangle(s_pen, rect);
					g.DrawString(minfo_tip, tooltip_font, info_bg_brush, rect.X + hint_border_size, rect.Y + hint_border_size, sformat);
				}
			}
			
			if (middle_mouse_mode)
			{
				Point pt_middle = this.PointToClient(new Point(middle_mouse_sx, middle_mouse_sy));
				
				Cursors.NoMove2D.Draw(g,
					new Rectangle(pt_middle.X - Cursors.NoMove2D.Size.Width / 2, pt_middle.Y - Cursors.NoMove2D.Size.Height / 2,
					              Cursors.NoMove2D.Size.Width, Cursors.NoMove2D.Size.Height));
			}
			
			g.FillRectangle(corner, Width - vScrollbar.Width, Height - hScrollbar.Height, vScrollbar.Width, hScrollbar.Height);
		}
		#endregion
		#region Scrolling & Drawing Resizing
		protected override void OnResize(System.EventArgs e) {
			this.hScrollbar.Top = this.Height - this.hScrollbar.Height;
			this.vScrollbar.Left = this.Width - this.vScrollbar.Width;
			this.hScrollbar.Width = this.Width - this.vScrollbar.Width;
			this.vScrollbar.Height = this.Height - this.hScrollbar.Height;
			
			UpdateScrollbars();
			Invalidate();
		}
		#endregion
		
		private bool middle_mouse_mode = false;
		private int middle_mouse_sx = 0, middle_mouse_sy = 0, middle_mouse_lx = 0, middle_mouse_ly = 0;
		
		/// <summary>
		/// Runs until aborted. Within 16 px of the anchor point it does not scroll. Beyond that,
		/// speed doubles every 60 px vertically and every 30 px horizontally, once per 25 ms tick.
		/// For example, 130 px down gives 2^2 = 4 lines per tick.
		/// </summary>
		private void MiddleMouseThread()
		{
			POINTAPI mpoint = new POINTAPI();
			while (true)
			{
				GetCursorPos(ref mpoint);
				int dx = mpoint.x - middle_mouse_sx;
				int dy = mpoint.y - middle_mouse_sy;
				int neg_x = 0;
				if (dx > 16)
					neg_x = 1;
				else if (dx < -16)
					neg_x = -1;
				int neg_y = 0;
				if (dy > 16)
					neg_y = 1;
				else if (dy < -16)
					neg_y = -1;
				dx = Math.Abs(dx);
				dy = Math.Abs(dy);
				// Horizontal speed is capped by clamping the distance to 100 px, which gives at
				// most 2^3 = 8 columns per tick. Vertical speed has no cap.
				if (dx > 100)
					dx = 100;
				int speed_y = (int)(Math.Pow(2, dy / 60) * neg_y);
				int speed_x = (int)(Math.Pow(2, dx / 30) * neg_x);
				// The scrollbars belong to the UI thread, so the scrolling is done there.
				if (speed_y != 0 || speed_x != 0)
					Invoke(new MethodInvoker(delegate { Scroll(speed_y, speed_x); }));
				Thread.Sleep(25);
			}
		}
		
		private Thread middle_mouse_thread = null;
		/// <summary>
		/// Every key press, click or wheel event while panning ends up here. The cursor is
		/// refreshed only if the control is still focused and not being disposed.
		/// </summary>
		private void StopMiddleMouseThread()
		{
			middle_mouse_mode = false;
			if (middle_mouse_thread != null)
				if (middle_mouse_thread.IsAlive)
					middle_mouse_thread.Abort();
			if (Disposing == false)
				if (this.Focused == true)
				{
					POINTAPI mpoint = new POINTAPI();
					GetCursorPos(ref mpoint);
					Point pt = this.PointToClient(new Point(mpoint.x, mpoint.y));
					UpdateMouseCursor(pt.X, pt.Y);
					Invalidate();
				}
		}
		
		private void UpdateMouseCursor(int x, int y)
		{
			if (middle_mouse_mode == true)
			{
				POINTAPI mpoint = new POINTAPI();
				GetCursorPos(ref mpoint);
				int dx = mpoint.x - middle_mouse_sx;
				int dy = mpoint.y - middle_mouse_sy;
				int neg_x = 0;
				if (dx > 16)
					neg_x = 1;
				else if (dx < -16)
					neg_x = -1;
				int neg_y = 0;
				if (dy > 16)
					neg_y = 1;
				else if (dy < -16)
					neg_y = -1;
				if (neg_x > 0)
				{
					if (neg_y > 0)
						this.Cursor = Cursors.PanSE;
					else if (neg_y < 0)
						this.Cursor = Cursors.PanNE;
					else
						this.Cursor = Cursors.PanEast;
				}
				else if (neg_x < 0)
				{
					if (neg_y > 0)
						this.Cursor = Cursors.PanSW;
					else if (neg_y < 0)
						this.Cursor = Cursors.PanNW;
					else
						this.Cursor = Cursors.PanWest;
				}
				else
				{
					if (neg_y > 0)
						this.Cursor = Cursors.PanSouth;
					else if (neg_y < 0)
						this.Cursor = Cursors.PanNorth;
					else
						this.Cursor = Cursors.NoMove2D;
				}
			}
			else if (PointIsOverText(x, y) || lmb_select_text)
			{
				this.Cursor = Cursors.IBeam;
			}
			else if (PointIsOverLineNumbers(x, y) || lmb_select_line)
			{
				if (lmb_select_text == false)
					this.Cursor = Cursors.Hand;
			}
			else {
				this.Cursor = Cursors.Default;
			}
		}

		#region Mouse Methods
		protected override void OnMouseWheel(MouseEventArgs e)
		{	
			HideMinfoTip();
			if (middle_mouse_mode)
			{
				StopMiddleMouseThread();
				return;
			}
			
			if (completion_box.Visible)
			{	// first condition: scroll through items in completion box
				int direction = (-1 * e.Delta) / 40;
				if (direction < 0)
				{
					// scroll up
					int idx = completion_box.SelectedIndex;
					if (idx - 1 >= 0)
						completion_box.SelectedIndex = idx - 1;
				}
				else
				{
					// scroll down
					int max_idx = completion_box.Items.Count - 1;
					int idx = completion_box.SelectedIndex;
					if (idx + 1 <= max_idx)
						completion_box.SelectedIndex = idx + 1;
				}
				return;
			} else if (e.X > line_number_col_width && e.X > 0 && e.X < Width - vScrollbar.Width) {
				// regular mouse scrolling works like a charm
				ScrollVertical((-1 * e.Delta) / 40);
			}
		}
		
		private int last_lmb_x = 0;
		private int last_lmb_y = 0;
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A click gives the editor the keyboard, also after a dialog had it.
			Focus();
			HideMinfoTip();
			HideAllHints();
			last_lmb_x = -1;
			last_lmb_y = -1;
			
			if (middle_mouse_mode)
			{	// middle mouse button kills this
				StopMiddleMouseThread();
				return;
			}
			
			if (e.Button == MouseButtons.Left)
			{
				last_lmb_x = e.X;
				last_lmb_y = e.Y;
				if (PointIsOverText(e.X, e.Y))
				{
					int ci = PointToCharacterIndex(e.X, e.Y);
					int fs = 0;
					int fst = 0;
					if (SelectionLength < 0)
					{
						fst = SelectionStart;
						fs = fst + SelectionLength;
					}
					else
					{
						fs = SelectionStart;
						fst = fs + SelectionLength;
					}
					// A click inside a selection may start a drag. The cursor is placed on
					// mouse-up instead, in case no drag follows.
					if (AllowDrop == true)
					{	// quick tangent... allow something to be drag+dropped
						if (fst - fs > 0 && ci >= fs && ci <= fst)
						{	// user's mouse is over a selection, and we can drag drop this selection
							drag_click_at = ci;
							return;		// don't select anything
						}
					}
					
					if (shift_is_down == true)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						SelectionStart = ci;
						SelectionLength = prevstart - SelectionStart + prevlen;
					}
					else {
						SelectionStart = ci;
						SelectionLength = 0;
					}
					UpdateSelectionColumn();
					lmb_select_text = true;
					ShowCursor();
					int prevvs = vScrollbar.Value;
					int prevhs = hScrollbar.Value;
					ScrollToCursor();
					if (vScrollbar.Value != prevvs || hScrollbar.Value != prevhs)
					{	// if these are valid characters, then we have scrolled the thing a bit
						// so cancel out any text selection as it will run all over the place
						lmb_select_text = false;
					}
					Invalidate();
				}
				else if (DisplayLineNumbers && PointIsOverLineNumbers(e.X, e.Y))
				{
					if (shift_is_down == true)
					{		
						int li = PointToLineNumber(e.X, e.Y);
						if (li >= 0)
						{
							int fs = 0;
							int fst = 0;
							if (SelectionLength < 0)
							{
								fst = SelectionStart + SelectionLength;
								fs = SelectionStart;
							}
							else
							{
								fst = SelectionStart;
								fs = SelectionStart + SelectionLength;
							}
							int prevstart = SelectionStart;
							int prevlen = SelectionLength;
							
							// these ifs look like overkill but they deal with some **EXTREMELY** nasty edge cases and boundaries
							if (fst == SelectionStart)
							{
								if (li < GetLineNumFromCharacterIndex(fs))
									SelectionStart = GetLineStartIndex(li);
								else if (li < GetLineNumFromCharacterIndex(fst))
									SelectionStart = GetLineStartIndex(li);
								else
									SelectionStart = GetLineStartIndex(li);
							}
							else
							{
								if (li >= GetLineNumFromCharacterIndex(fs))
									SelectionStart = GetLineStartIndex(li + 1);
								else if (li >= GetLineNumFromCharacterIndex(fst))
									SelectionStart = GetLineStartIndex(li + 1);
								else
									SelectionStart = GetLineStartIndex(li);
							}
							SelectionLength = prevstart - SelectionStart + prevlen;
							UpdateSelectionColumn();
							lmb_select_line = true;
						}
					}
					else {
						int li2 = PointToLineNumber(e.X, e.Y);
						if (li2 >= 0)
						{
							// A click on a line number selects the whole line backwards, leaving
							// the cursor at its start.
							SelectionStart = GetLineStartIndex(li2) + GetLineLength(li2);
							SelectionLength = -1 * GetLineLength(li2);
							UpdateSelectionColumn();
							lmb_select_line = true;
						}
					}
					ShowCursor();
					Invalidate();
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				if (PointIsOverText(e.X, e.Y))
				{
					context_menu_visible = true;
					HideMinfoTip();
					contextMenu1.Show(this, new Point(e.X, e.Y));
					context_menu_visible = false;
				}
			}
			else if (e.Button == MouseButtons.Middle)
			{
				if (PointIsOverText(e.X, e.Y))
				{	// SETUP MIDDLE MOUSE WANT
					middle_mouse_mode = true;
					POINTAPI point = new POINTAPI();
					GetCursorPos(ref point);
					middle_mouse_sx = point.x;
					middle_mouse_sy = point.y;
					UpdateMouseCursor(e.X, e.Y);
					middle_mouse_thread = new Thread(new ThreadStart(MiddleMouseThread));
					middle_mouse_thread.Start();
					Invalidate();
				}
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Skips the mouse-up that ends a double-click, so the word selection survives.
			if (did_dbl_click)
			{
				did_dbl_click = false;
				return;
			}
			if (middle_mouse_mode)
				return;
			base.OnMouseUp(e);
			
			if (e.Button == MouseButtons.Left)
			{
				if (drag_click_at >= 0)
				{
					int prevstart = SelectionStart;
					int prevlen = SelectionLength;
					
					if (shift_is_down == true)
					{
						SelectionStart = drag_click_at;
						SelectionLength = prevstart - SelectionStart + prevlen;
					}
					else {
						SelectionStart = drag_click_at;
						SelectionLength = 0;
					}
					UpdateSelectionColumn();
					lmb_select_text = true;
					ShowCursor();
					int prevvs = vScrollbar.Value;
					int prevhs = hScrollbar.Value;
					ScrollToCursor();
					if (vScrollbar.Value != prevvs || hScrollbar.Value != prevhs)
					{	// if these are valid characters, then we have scrolled the thing a bit
						// so cancel out any text selection as it will run all over the place
						lmb_select_text = false;
					}
					Invalidate();
					
					drag_click_at = -1;
					return;
				}
				
				if (lmb_select_text)
				{
					int prevstart = SelectionStart;
					int prevlen = SelectionLength;
					SelectionStart = PointToCharacterIndex(e.X, e.Y);
					SelectionLength = prevstart - SelectionStart + prevlen;
					UpdateSelectionColumn();
					lmb_select_text = false;
					ShowCursor();
					Invalidate();
				}
				else if (lmb_select_line)
				{
					int li = PointToLineNumber(e.X, e.Y);
					if (li >= 0)
					{
						int fs = 0;
						int fst = 0;
						if (SelectionLength < 0)
						{
							fs = SelectionStart + SelectionLength;
							fst = SelectionStart;
						}
						else
						{
							fs = SelectionStart;
							fst = SelectionStart + SelectionLength;
						}
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						
						// these ifs look like overkill but they deal with some **EXTREMELY** nasty edge cases and boundaries
						if (fs == SelectionStart)
						{
							if (li < GetLineNumFromCharacterIndex(fst))
								SelectionStart = GetLineStartIndex(li);
							else if (li < GetLineNumFromCharacterIndex(fs))
								SelectionStart = GetLineStartIndex(li);
							else
								SelectionStart = GetLineStartIndex(li);
						}
						else
						{
							if (li >= GetLineNumFromCharacterIndex(fst))
								SelectionStart = GetLineStartIndex(li + 1);
							else if (li >= GetLineNumFromCharacterIndex(fs))
								SelectionStart = GetLineStartIndex(li + 1);
							else
								SelectionStart = GetLineStartIndex(li);
						}
						SelectionLength = prevstart - SelectionStart + prevlen;
						UpdateSelectionColumn();
					}
					lmb_select_line = false;
					ShowCursor();
					Invalidate();
				}
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			
			last_mouse_move = DateTime.Now;
			
			if (show_minfo_tip == true)
			{
				int i = PointToCharacterIndex(e.X, e.Y);
				if (i > minfo_finish_at || i < minfo_starts_at)
				{
					minfo_starts_at = 0;
					minfo_finish_at = 0;
					HideMinfoTip();
				}
			}
			UpdateMouseCursor(e.X, e.Y);
			
			if (middle_mouse_mode)
			{
				middle_mouse_lx = e.X;
				middle_mouse_ly = e.Y;
				return;
			}
			
			if (e.Button == MouseButtons.Left)
			{
				if (drag_click_at >= 0)
				{
					int fs = 0;
					int fst = 0;
					if (SelectionLength < 0)
					{
						fs = SelectionStart + SelectionLength;
						fst = SelectionStart;
					}
					else
					{
						fs = SelectionStart;
						fst = SelectionStart + SelectionLength;
					}
					// DO A CUSTOM DRAG + DROP!
					this.is_local_drag = true;
					// DoDragDrop blocks until the drop ends. A drop back into this control moves
					// the text. A drop elsewhere removes it here.
					DragDropEffects dde = DoDragDrop(hText.Substring(fs, fst - fs), DragDropEffects.Move);
					
					if (dde == DragDropEffects.Move)
					{
						if (was_local_drag)
						{
							// move the text from our position to the new position
							MoveText(fs, (fst - fs), drag_added_at);
							was_local_drag = false;
						}
						else
						{
							// remove the selected text
							RemoveText(fs, fst - fs);
						}
					}
					
					drag_click_at = -1;
					return;
				}

				if (lmb_select_text)
				{
					// these if's live on the edge
					if (e.Y > Height - hScrollbar.Height - text_font.Height)
					{
						ScrollVertical(3);
					}
					if (e.Y < 0)
					{
						ScrollVertical(-3);
					}
					if (e.X > Width - vScrollbar.Width - GetFontWidth())
					{
						ScrollHorizontal(3);
					}
					if (e.X < line_number_col_width + GetFontWidth())
					{
						ScrollHorizontal(-3);
					}
					int prevstart = SelectionStart;
					int prevlen = SelectionLength;
					SelectionStart = PointToCharacterIndex(e.X, e.Y);
					SelectionLength = prevstart - SelectionStart + prevlen;
					UpdateSelectionColumn();
					ShowCursor();
					Invalidate();
				}
				else if (lmb_select_line)
				{
					// these if's live on the edge
					if (e.Y > Height - hScrollbar.Height - text_font.Height)
					{
						ScrollVertical(3);
					}
					if (e.Y < text_font.Height)
					{
						ScrollVertical(-3);
					}
					int li = PointToLineNumber(e.X, e.Y);
					if (li >= 0)
					{
						int fs = 0;
						int fst = 0;
						if (SelectionLength < 0)
						{
							fs = SelectionStart + SelectionLength;
							fst = SelectionStart;
						}
						else
						{
							fs = SelectionStart;
							fst = SelectionStart + SelectionLength;
						}
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						
						// these ifs look like overkill but they deal with some **EXTREMELY** nasty edge cases and boundaries
						if (fs == SelectionStart)
						{
							if (li < GetLineNumFromCharacterIndex(fst))
								SelectionStart = GetLineStartIndex(li);
							else if (li < GetLineNumFromCharacterIndex(fs))
								SelectionStart = GetLineStartIndex(li);
							else
								SelectionStart = GetLineStartIndex(li);
						}
						else
						{
							if (li >= GetLineNumFromCharacterIndex(fst))
								SelectionStart = GetLineStartIndex(li + 1);
							else if (li >= GetLineNumFromCharacterIndex(fs))
								SelectionStart = GetLineStartIndex(li + 1);
							else
								SelectionStart = GetLineStartIndex(li);
						}
						SelectionLength = prevstart - SelectionStart + prevlen;
						UpdateSelectionColumn();
					}
					ShowCursor();
					Invalidate();
				}
			}
		}
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			did_dbl_click = true;
			HideMinfoTip();
			
			if (last_lmb_x >= 0 && last_lmb_y >= 0)
			{
				int ci = PointToCharacterIndex(last_lmb_x, last_lmb_y);
				int li = GetLineNumFromCharacterIndex(ci);
				string line = GetLine(li) + "\n";
				int relci = PointToRelativeCharacterIndex(last_lmb_x, last_lmb_y);
				int dif_start = -1;
				int dif_end = -1;
				
				char[] word_splitters = new char[] { '\n', '\t', ' ', '{', '}', '(', ')', '.', '+', '\'', '"', '[', ']',
												 '<', '>', '/', '\\', ':', ';', '-', '=', '~' };
				
				bool is_special = false;
				
				bool is_space = false;
	
				if (relci >= 0)
				{
					for (int i = 0; i < word_splitters.Length; i++)
						if (line[relci] == word_splitters[i])
							is_space = true;
				}
				else
					is_space = true;
				
				if (is_space == false)
				{
					for (int i = 0; i < line.Length; i++)
					{
						if (is_special && i > relci)
							break;
						is_special = false;
						
						char c;
						for (int j = 0; j < word_splitters.Length; j++)
						{
							c = word_splitters[j];
							if (line[i] == c)
							{
								if (i > dif_end)
								{
									if (dif_end >= 0)
										dif_start = dif_end + 1;
									else if (i < 1)
										dif_start = i + 1;
									dif_end = i;
								}
								is_special = true;
								break;
							}
						}
					}
				}
				
				if (dif_start < 0)
					dif_start = 0;
				if (dif_end < 0)
					dif_end = 0;
				
				// Selects the word between the nearest separators around the click, backwards,
				// with the cursor at the word start. On a separator or empty area, one character
				// or the line's tail is selected instead.
				if (dif_end - dif_start > 0)
				{
					SelectionStart = GetLineStartIndex(li) + dif_end;
					SelectionLength = dif_start - dif_end;
				}
				else
				{
					if (relci >= 0)
					{	// go to empty area to the right of character
						SelectionStart = GetLineStartIndex(li) + relci + 1;
						SelectionLength = -1;
					}
					else
					{
						SelectionStart = GetLineStartIndex(li) + line.Length - 1;
						SelectionLength = -1 * line.Length + 1;
					}
				}
				
				UpdateSelectionColumn();
				ShowCursor();
				Invalidate();
			}
		}
		
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
			HideMinfoTip();
		}

		protected override void OnMouseLeave(System.EventArgs e) {
			base.OnMouseLeave(e);
			this.Cursor = Cursors.Default;
			
			// hide mouse info tip
			HideMinfoTip();
		}
		
		private bool PointIsOverLineNumbers(int x, int y)
		{
			if (x >= 0 && x <= line_number_col_width - line_number_margin && y >= 0 && y < Height - hScrollbar.Height)
				return true;
			return false;
		}

		private bool PointIsOverText(int x, int y) {
			if (x > line_number_col_width && x < Width - vScrollbar.Width && y >= 0 && y < Height - hScrollbar.Height)
				return true;
			return false;
		}
		
		private int PointToLineNumber(int x, int y) {
			
			int calc_y = y / text_font.Height;
			int li = calc_y + vScrollbar.Value;

			if (li > NumLines() - 1)
				li = NumLines() - 1;
			
			return li;
		}
		
		/// <summary>
		/// Converts a point (in unscrolled coordinates) to a character index within hText property. If the window is scrolled, the
		/// return value is unscrolled and needs to be properly scrolled **if** you intend to use it for drawing.
		/// </summary>
		/// <param name="x">Horizontal coordinate of the point to convert to character index.</param>
		/// <param name="y">Vertical coordinate of the point to convert to character index.</param>
		/// <returns>An unscrolled index within hText.</returns>
		private int PointToCharacterIndex(int x, int y) {			
			
			if (x < line_number_col_width)
				x = (int)line_number_col_width;
			if (x > Width - vScrollbar.Width)
				x = Width - vScrollbar.Width;
			if (y < 0)
				y = 0;
			if (y > Height - hScrollbar.Height)
				y = Height - hScrollbar.Height;
			
			x = x - (int)line_number_col_width;
			x = x + (int)(hScrollbar.Value * GetFontWidth());
			int calc_y = y / text_font.Height;
			int li = calc_y + vScrollbar.Value;
			
			if (li > NumLines() - 1)
				li = NumLines() - 1;
			
			// find the specific horizontal position
			Graphics g = this.CreateGraphics();
			string line = GetLine(li);
			int column = 0;
			// Finds the longest prefix that fits left of x by measuring from the full line
			// downward. This handles tabs and proportional fonts, at the cost of one measurement
			// per character.
			for (int i = line.Length; i >= 0; i--)
			{
				SizeF sz = g.MeasureString(line.Substring(0, i), text_font, int.MaxValue, sformat);
				if (x >= sz.Width)
				{
					column = i;
					if (i >= line.Length)
						break;
					// this mechanism provides some smooth behavior, so that if the cursor is too close to the char before, then
					// the string will be incremented past the cursor, since the user likely meant the cursor to over there or
					// had not exact target acquisition anyway
					float dif = (float)(x - sz.Width);
					float abox = 0;
					if (line[column] == '\t')
						abox = GetFontWidth(line.Substring(0, i+1)) - GetFontWidth(line.Substring(0, i));
					else
						abox = GetFontWidth(line[column].ToString());
					// Clicks past the middle of a character place the cursor after it. A tab's
					// width is measured in place, because it depends on its column.
					if (dif > (float)abox / 2)
						column++;
					break;
				}
			}
			
			g.Dispose();
			int ari = GetLineStartIndex(li) + column;
			return ari;
		}
		
		/// <summary>
		/// Converts a point (in unscrolled coordinates) to a relative character index within the current line.
		/// If the window is scrolled, the relative index needs to be compensated for scrolling when used.
		/// </summary>
		/// <param name="x">Horizontal coordinate of the point to convert to a relative character index.</param>
		/// <param name="y">Vertical coordinate of the point to convert to a relative character index.</param>
		/// <returns>An unscrolled relative character index within the current line, or -1 if the mouse is not over any characters
		/// in the given line.</returns>
		private int PointToRelativeCharacterIndex(int x, int y) {			
			
			if (x < line_number_col_width)
				x = (int)line_number_col_width;
			if (x > Width - vScrollbar.Width)
				x = Width - vScrollbar.Width;
			if (y < 0)
				y = 0;
			if (y > Height - hScrollbar.Height)
				y = Height - hScrollbar.Height;
			
			x = x - (int)line_number_col_width;
			x = x + (int)(hScrollbar.Value * GetFontWidth());
			int calc_y = y / text_font.Height;
			int li = calc_y + vScrollbar.Value;

			if (li > NumLines() - 1)
				li = NumLines() - 1;
			
			// find the specific horizontal position
			Graphics g = this.CreateGraphics();
			string line = GetLine(li);
			SizeF sz = g.MeasureString(line, text_font, int.MaxValue, sformat);
			// Returns -1 when the point is right of the line's end. Hover and double-click rely on
			// this to ignore empty space.
			if (x > sz.Width)
			{
				g.Dispose();
				return -1;
			}
			
			int column = 0;
			for (int i = line.Length; i >= 0; i--)
			{
				sz = g.MeasureString(line.Substring(0, i), text_font, int.MaxValue, sformat);
				if (x >= sz.Width)
				{
					column = i;
					break;
				}
			}
			g.Dispose();

			return column;
		}
		
		private int PointToCharacterIndex(Point p) {
			return PointToCharacterIndex(p.X, p.Y);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Handled)
				return;
			HideMinfoTip();
			
			if (middle_mouse_mode)
			{
				if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.LineFeed ||
				    e.KeyCode == Keys.Tab || e.KeyCode == Keys.Back ||
				    e.KeyCode == Keys.Delete || (e.KeyCode == Keys.Up ||   e.KeyCode == Keys.Down ||
				    e.KeyCode == Keys.Left || e.KeyCode == Keys.Right) ||
				    (e.KeyCode == Keys.PageDown || e.KeyCode == Keys.PageUp) ||
				    (e.KeyCode == Keys.Home || e.KeyCode == Keys.End) || e.KeyCode == Keys.ShiftKey ||
				    e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.Escape
				    )
				{
					StopMiddleMouseThread();
					return;
				}
			}
			
			switch (e.KeyCode)
			{
				case Keys.Enter:
				case Keys.LineFeed:
					if (completion_box.Visible)
					{
						CompleteClassHint();
					}
					else
					{
						int depth = 0;
						if (newline_autotab)
						{
							int fs = 0;
							if (SelectionLength < 0)
								fs = SelectionStart + SelectionLength;
							else
								fs = SelectionStart;
							depth = findPreviousTabDepth(fs);
							
							string line = GetLine(GetCursorLine());
							int i;
							// Tabs already to the right of the cursor are subtracted, so pressing
							// Enter inside an indent does not double it.
							for (i = GetCursorCharacter(); i < line.Length; i++)
							{
								if (line[i] != '\t')
									break;
								else
									depth--;
							}
							
							int cidx = GetCursorCharacter();
							if (cidx > 0)
							{
								cidx--;
								if (cidx < line.Length)
									if (line[cidx] == '{')
									{
										depth++;
										if (cidx + 1 < line.Length)
											if (line[cidx + 1] == '}')
												depth--;
									}
							}
						}
						if (depth > 0)
							TypeText("\n" + "\t".PadLeft(depth, '\t'));
						else
							TypeText("\n");
					}
					e.Handled = true;
				break;
				
				case Keys.Tab:		// this was a bitch to implement, since Tab is located in the Handled special keys
					if (completion_box.Visible)
					{
						CompleteClassHint();
					}
					else
					{
						int fstart = 0;
						int fend = 0;
						bool back = true;
						
						if (SelectionLength < 0) {
							back = false;	// if the text is backwards, we need to select the remaining text
							fstart = SelectionStart + SelectionLength;
							fend = SelectionStart;
						}
						else {
							back = true;
							fstart = SelectionStart;
							fend = SelectionStart + SelectionLength;
						}
						int startline = GetLineNumFromCharacterIndex(fstart);
						int endline = GetLineNumFromCharacterIndex(fend);
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						string selstr = GetSelectedText();
						int newlinesa = -1;
						if (selstr.IndexOf("\n") >= 0)
						{
							// user is typing a tab (or deleting one) while a multiline selection is made
							int newlines = 0;
							
							if ((int)e.Modifiers == (int)Keys.Shift)
							{
								// backspace
								if (fstart == GetLineStartIndex(startline) && selstr[0] == '\t')
								{
									selstr = selstr.Substring(1);
									newlines--;
								}
								
								// Shift+Tab removes one leading tab per selected line. Tab adds
								// one. newlines counts the net change so the selection can be
								// widened or narrowed to keep covering the same lines.
								while ((newlinesa = selstr.IndexOf("\n", newlinesa + 1)) >= 0)
									if (newlinesa + 1 < selstr.Length && selstr[newlinesa + 1] == '\t')
									{
										selstr = selstr.Substring(0, newlinesa + 1) + selstr.Substring(newlinesa + 2);
										newlines--;
									}
							}
							else {
								// tab key
								if (fstart == GetLineStartIndex(startline))
								{
									selstr = "\t" + selstr;
									newlines++;
								}
								
								while ((newlinesa = selstr.IndexOf("\n", newlinesa + 1)) >= 0)
								{
									if (newlinesa + 1 < selstr.Length)
									{
										selstr = selstr.Substring(0, newlinesa + 1) + "\t" + selstr.Substring(newlinesa + 1);
										newlines++;
									}
								}
							}
							
							TypeText(selstr);
							if (newlines != 0)
							{	// compensate the SelectionStart and SelectionLength because we added a character (or removed)
								// For a forward selection only the length changes. For a backward
								// selection the anchor at SelectionStart moves too.
								if (back == true)
								{	// tampering with forwards text...
									prevlen = prevlen + newlines;
								}
								else {
									// tampering with backwards text...
									prevstart = prevstart + newlines;
									prevlen = prevlen - newlines;
								}
								SelectionStart = prevstart;
								SelectionLength = prevlen;
							}
						}
						else
							TypeText("\t");
					}
					e.Handled = true;
				break;
				
				case Keys.Back:
					BackspaceText();
					if (completion_box.Visible)
					{
						if (SelectionStart < completion_show_at)
							HideClassCompletion();
					}
					else if (hint_is_visible)
					{
						// Hides the call tip once backspacing reaches into the function name it
						// belongs to.
						int space_i = hint_text.IndexOf(" ");
						int open_i = hint_text.IndexOf("(");
						string cname = hint_text.Substring(space_i, open_i - space_i);
						if (SelectionStart < hint_show_at + cname.Length)
							HideHint();
					}
					e.Handled = true;
				break;
				
				case Keys.Delete:
					DeleteText();
					HideAllHints();
					e.Handled = true;
				break;
				
				case Keys.Up:
					if (completion_box.Visible == true && ctrl_is_down == false)
					{
						int idx = completion_box.SelectedIndex;
						if (idx - 1 >= 0)
							completion_box.SelectedIndex = idx - 1;
					}
					else if (completion_box.Visible == true && ctrl_is_down == true)
					{
						ScrollVertical(-1);		//  -1 line
						UpdateCompletionBoxPosition();
					}
					
					else if ((int)e.Modifiers == (int)Keys.Shift)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						MoveCursorUp();
						SelectionLength = (prevstart - SelectionStart) + prevlen;
					}
					else if ((int)e.Modifiers == (int)Keys.Control)
					{
						ScrollVertical(-1);
					}
					else
						MoveCursorUp();
					e.Handled = true;
				break;
				
				case Keys.Down:
					if (completion_box.Visible == true && ctrl_is_down == false)
					{
						int max_idx = completion_box.Items.Count - 1;
						int idx = completion_box.SelectedIndex;
						if (idx + 1 <= max_idx)
							completion_box.SelectedIndex = idx + 1;
					}
					else if (completion_box.Visible == true && ctrl_is_down == true)
					{
						ScrollVertical(1);
						UpdateCompletionBoxPosition();
					}
					else if ((int)e.Modifiers == (int)Keys.Shift)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						MoveCursorDown();
						SelectionLength = (prevstart - SelectionStart) + prevlen;
						if (SelectionStart + SelectionLength > hText.Length)
							SelectionLength -= hText.Length - SelectionStart;
					}
					else if ((int)e.Modifiers == (int)Keys.Control)
					{
						ScrollVertical(1);
					}
					else
						MoveCursorDown();
					e.Handled = true;
				break;
				
				case Keys.Left:
					if (completion_box.Visible == true && ctrl_is_down == false)
					{
						HideClassCompletion();
					}
					else if (completion_box.Visible == true && ctrl_is_down == true)
					{
						ScrollHorizontal(-1);
						UpdateCompletionBoxPosition();
					}
					else if (shift_is_down == true && ctrl_is_down == false)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						MoveCursorLeft();
						SelectionLength = prevlen - (SelectionStart - prevstart);
					}
					else if (ctrl_is_down)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						char[] terminators = new char[11] { ' ', '\t', '\n', '(', '{', ')', '}', '"', '\'', ',', '.' };
						// Ctrl+Left jumps to just after the previous terminator. If that would not
						// move the cursor, it steps back one more.
						if (SelectionStart - 2 > 0)
						{
							int idx = hText.LastIndexOfAny(terminators, SelectionStart - 1);
							if (idx >= 0)
							{
								idx++;
								if (idx >= SelectionStart - 1 && idx - 1 > 0)	// second part was compensated by following line... so undo it
									idx--;
								SelectionStart = idx;
							}
							else
								SelectionStart = 0;
						}
						else
							SelectionStart = 0;
						if (shift_is_down)
						{
							SelectionLength = prevlen - (SelectionStart - prevstart);
						}
						else
							SelectionLength = 0;
					}
					else
						MoveCursorLeft();
					e.Handled = true;
					break;
				
				case Keys.Right:
					if (completion_box.Visible == true && ctrl_is_down == false)
					{
						HideClassCompletion();
					}
					else if (completion_box.Visible == true && ctrl_is_down == true)
					{
						ScrollHorizontal(1);
						UpdateCompletionBoxPosition();
					}
					else if (shift_is_down == true && ctrl_is_down == false)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						MoveCursorRight();
						SelectionLength = prevlen - (SelectionStart - prevstart);
					}
					else if (ctrl_is_down)
					{
						int prevstart = SelectionStart;
						int prevlen = SelectionLength;
						char[] terminators = new char[11] { ' ', '\t', '\n', '(', '{', ')', '}', '"', '\'', ',', '.' };
						int idx = hText.IndexOfAny(terminators, SelectionStart);
						if (idx >= 0)
						{
							if (idx == SelectionStart && idx < hText.Length - 1)
								idx++;
							// Ctrl+Right stops after a terminator char, except a tab or newline,
							// so the cursor lands at the start of the next word.
							if (hText[idx] == ' ' || hText[idx] == '(' || hText[idx] == ')' || 
								hText[idx] == '{' || hText[idx] == '}' || hText[idx] == '"' ||
								hText[idx] == '\'' || hText[idx] == ',' || hText[idx] == '.')
								idx++;
							SelectionStart = idx;
						}
						else
							SelectionStart = hText.Length;
						if (shift_is_down)
						{
							SelectionLength = prevlen - (SelectionStart - prevstart);
						}
						else
							SelectionLength = 0;
					}
					else
						MoveCursorRight();
					e.Handled = true;
					break;
				
				case Keys.PageDown:
					for (int i = 0; i < NumCharacterDisplayLines(); i++)
						MoveCursorDown();
					ScrollVertical(NumCharacterDisplayLines());
					e.Handled = true;
					break;
					
				case Keys.PageUp:
					for (int i = 0; i < NumCharacterDisplayLines(); i++)
						MoveCursorUp();
					ScrollVertical(-1 * NumCharacterDisplayLines());
					e.Handled = true;
					break;
				
				case Keys.Home:
					if (ctrl_is_down)
					{
						vScrollbar.Value = 0;
						hScrollbar.Value = 0;
						Select(0, 0);
					}
					else
						Select(GetLineStartIndex(GetCursorLine()), 0);
					e.Handled = true;
					break;
				
				case Keys.End:
					if (ctrl_is_down)
					{
						// Ctrl+End scrolls to the highest reachable scroll value.
						vScrollbar.Value = vScrollbar.Maximum - vScrollbar.LargeChange + 1;
						hScrollbar.Value = 0;
						Select(GetLineStartIndex(NumLines() - 1), 0);
					}
					else
					{
						int ln = GetCursorLine();
						Select(GetLineStartIndex(ln) + GetLineLength(ln), 0);
					}
					e.Handled = true;
					break;
					
				case Keys.ShiftKey:
				{
					shift_is_down = true;
					string line = GetLine(GetCursorLine());
					// Remembers the pixel column where Shift was pressed. Shift+Up and Shift+Down
					// keep to that column instead of drifting along line ends.
					shift_selection_column = GetFontWidth(line.Substring(0, GetCursorCharacter()));
					break;
				}
					
				case Keys.ControlKey:
					ctrl_is_down = true;
					break;
					
				case Keys.Escape:
					HideAllHints();
					e.Handled = true;
					break;
			}
			
			if (e.Handled == true)
			{
				// hide completion stuff after these happen... dunno why it has to be done here versus inside cases
				switch (e.KeyCode)
				{
					case Keys.Return:
					case Keys.LineFeed:
					case Keys.Escape:
					case Keys.Up:
					case Keys.Down:
						HideHint();
						break;
					case Keys.Left:
					case Keys.Right:
						string line = GetLine(GetCursorLine());
						int cidx = GetCursorCharacter();
						if (cidx >= line.Length)
							HideHint();
						else
						{
							char before = ' ', after = line[cidx];
							if (cidx - 1 > 0)
								before = line[cidx - 1];
							if (after == '(')
								HideHint();
							else if (before == ')')
								HideHint();
						}
						break;
				}
				
				ScrollToCursor();
				ShowCursor();
				Invalidate();
			}
			
			base.OnKeyDown(e);
		}
		
		protected override void OnKeyUp(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.ShiftKey:
					shift_is_down = false;
					break;
				case Keys.ControlKey:
					ctrl_is_down = false;
					break;
			}
			base.OnKeyUp (e);
		}

		/// <summary>
		/// Tab and the arrow keys would otherwise move focus between controls. Claiming them here
		/// delivers them to OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			bool b = true;
			
			switch (keyData)
			{
				case Keys.Tab:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Tab | Keys.Shift:
				case Keys.Left | Keys.Shift:
				case Keys.Up | Keys.Shift:
				case Keys.Right | Keys.Shift:
				case Keys.Down | Keys.Shift:
				case Keys.Left | Keys.Control:
				case Keys.Up | Keys.Control:
				case Keys.Right | Keys.Control:
				case Keys.Down | Keys.Control:
					break;
				default:
					b = base.IsInputKey(keyData);
					break;
			}
			
			return b;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.Handled)
				return;
			if (middle_mouse_mode)
			{
				StopMiddleMouseThread();
				e.Handled = true;
				return;
			}
			// Control characters are handled in OnKeyDown, so they are ignored here.
			if (e.KeyChar < 32)
				return;
			char ch = e.KeyChar;
			
			ShowCursor();
			
			string Q = e.KeyChar.ToString();
			int pretabcount = 0;
			int depth = 0;
			
			if (autocomplete_quotes)
			{
				switch (ch)
				{
					// autocomplete special strings
					case '(': Q += ")"; break;
					case '[': Q += "]"; break;
					case '\'': Q += "'"; break;
					case '"': Q += "\""; break;
					
					// Builds a three-line block: the brace, an indented middle line, and a closing
					// brace at the original indent. When the line is already indented deeper than
					// findPreviousTabDepth expects, the extra tabs are deleted first.
					case '{':
					{	// do a vstudio-style autoindent for {
						pretabcount = numPretabs(GetCursorLine()) - 1;
						depth = findPreviousTabDepth(SelectionStart);
						
						string line = GetLine(GetCursorLine());
						int i;
						for (i = 0; i < line.Length; i++)
						{
							if (line[i] != '\t')
								break;
							else
								depth--;
						}
						string un_ptc = "";
						int prevstart;
						int prevlen;
						if (depth >= 0)
						{
							if (pretabcount > 0)
								un_ptc = new string('\t', pretabcount);
						}
						else
						{
							if (pretabcount > 0)
								un_ptc = new string('\t', pretabcount);
							prevstart = SelectionStart;
							prevlen = SelectionLength;
							SelectionLength = depth;
							DeleteText();
							SelectionStart = prevstart + depth;
							SelectionLength = prevlen;
							UpdateSelectionColumn();
						}
						Q = Q + "\n" + un_ptc + "\t\n" + un_ptc + "}";
						break;
					}
				}
			}
			
			if (code_completion)
			{
				switch (ch)
				{
					case '(':
					case ' ':
					case ';':
						if (completion_box.Visible)
						{
							// Accepting a completion before the typed char goes in lets a trailing
							// '(' or ';' follow the completed name.
							CompleteClassHint();	// check this first, so that it can properly overwrite parenthesis and semicolons
						}
						break;
					
					default:
						break;
				}
			}
			
			TypeText(Q, true);
			
			if (autocomplete_quotes)
			{
				switch (ch)
				{
					// autocomplete special strings
					case '(': SelectionStart -= 1; break;
					case '[': SelectionStart -= 1; break;
					// Moves the cursor back from the end of the inserted block onto the middle
					// line. The amount must match the text built for '{' above.
					case '{': SelectionStart -= pretabcount + 3 + depth; break;
					case '\'': SelectionStart -= 1; break;
					case '"': SelectionStart -= 1; break;
				}
			}
			
			if (code_completion)
			{
				if (ch == '(')
				{	// get function-specific style tips here...
					// simply grab the first function that ends on this line (we have a list of all functions... this is fun!)
					// note: be sure to normalize all newlines before doing this! (we *should* do this)
					HideAllHints();
					// After the "()" pair is typed and the cursor stepped back, SelectionStart - 1
					// is '(' and SelectionStart - 2 is the last character of the name.
					int f_end = SelectionStart - 2;
					int f_start = -1;
					
					for (; f_end >= 0; f_end--)
					{
						char c = hText[f_end];
						if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') ||
								(c >= 'a' && c <= 'z') || (c == '_')) {}
						else
							break;
					}
					f_start = f_end + 1;
					
					ArrayList ht_array = new ArrayList();
					// A name after "->" is looked up in the class last shown by the member list.
					// Any other name is looked up in the "global" and then "main" tables.
					if (f_start >= 2 && hText[f_start - 2] == '-' && hText[f_start - 1] == '>') {
						// class member function call
						ht_array.Add(completion_last_class);
					}
					else {
						ht_array.Add("global");
						ht_array.Add("main");
					}
					
					string[] ll = (string[])ht_array.ToArray("".GetType());
					if (f_start < SelectionStart - 2)
						ShowHintFor(ll, hText.Substring(f_start, SelectionStart - 1 - f_start), f_start);
				}
				else if (ch == ')') {
					HideHint();
				}
				else if (ch == '>' || completion_box.Visible)
				{
					bool cancel_ch = false;
					if (completion_box.Visible)
					{
						if (ch >= '0' && ch <= '9')
							cancel_ch = false;
						else if (ch >= 'A' && ch <= 'Z')
							cancel_ch = false;
						else if (ch == '_')
							cancel_ch = false;
						else if (ch >= 'a' && ch <= 'z')
							cancel_ch = false;
						else
							cancel_ch = true;
					}
					else
						cancel_ch = false;
						
					
					if (cancel_ch == true)
					{
						HideAllHints();
					}
					else
					{
						char sym;
						// find the arrow
						int idx = SelectionStart - 1;
						int lidx;
						for (; idx >= 0; idx--)
						{
							sym = hText[idx];
							if (sym == '>')
								break;
						}
						if (ch == '>') lidx = idx - 2;	// compensate
						else lidx = idx - 2;
						for (; lidx >= 0; lidx--)
						{
							sym = hText[lidx];
							if ((sym >= '0' && sym <= '9') || (sym >= 'A' && sym <= 'Z') ||
									(sym >= 'a' && sym <= 'z') || (sym == '_')) {}
							else
								break;
						}
						lidx++;
						if (lidx > 0)
						{
							string classname = hText.Substring(lidx, idx - 1 - lidx);
							string found_class = "";
							if (classname == "this")
							{
								// this case is tougher... this class final name is not listed in a field of any kind, so
								// we have to find it
								Regex class_re = new Regex("class([ \t\n]+)([A-Za-z0-9_]+)",
								                           RegexOptions.Compiled);
								MatchCollection mc = class_re.Matches(hText.Substring(0, SelectionStart));
								if (mc.Count > 0)
									found_class = class_re.Replace(mc[mc.Count - 1].Value, "$2");
							}
							else
							{
								// The variable's class is taken from the first "$name = new Class"
								// found in this text. Failing that, the included files are
								// searched, and the first match wins.
								Regex constructor_re = new Regex("\\$" + classname + "([ \t\n]*)=([ \t\n]*)new([ \t\n]+)([A-Za-z0-9_]+)",
								                                 RegexOptions.Compiled);
								if (constructor_re.IsMatch(hText))
								{
									Match mm = constructor_re.Match(hText);
									found_class = constructor_re.Replace(mm.Value, "$4");
								}
								else
								{
									// the final name cannot be found in this window, search all of the included files...
									for (int i = 0; i < included_files.Count; i++)
									{
										string include_file = (string)included_files[i];
										byte[] buf;
										// A file that was deleted or locked since it was parsed is skipped.
										try {
											using (FileStream incSR = File.Open(include_file, FileMode.Open,
											                                    FileAccess.Read, FileShare.Read)) {
												buf = new byte[incSR.Length];
												incSR.Read(buf, 0, (int)incSR.Length);
											}
										} catch (IOException) {
											continue;
										}
										string contents = System.Text.Encoding.UTF8.GetString(buf);
										// normalize the newlines
										contents = contents.Replace("\r\n", "\n");
										contents = contents.Replace("\r", "\n");
										contents = GetPureCode(contents);
										if (constructor_re.IsMatch(contents))
										{
											Match mm = constructor_re.Match(contents);
											found_class = constructor_re.Replace(mm.Value, "$4");
											break;
										}
									}
								}
							}
							if (found_class.Length > 0)
							{
								ShowClassCompletion(found_class, hText.Substring(idx + 1, SelectionStart - 1 - idx), idx + 1);
							}
						}
					}
				}
			}
			
			if (newline_autotab)
			{
				string line = GetLine(GetCursorLine());
				switch (ch)
				{
					case '{':
						depth = findPreviousTabDepth(SelectionStart);
						if (depth > 0 && depth > numPretabs(GetCursorLine() - 1))
							depth--;
						int i;
						// Removes surplus tabs typed before the brace, so the brace aligns with
						// the computed depth.
						for (i = line.IndexOf("{") - 1; i >= 0; i--)
						{
							if (line[i] != '\t')
								break;
							else
								depth--;
						}
						if (depth < 0)
						{	// being here means we entered a "{" and being at the front of the line, with a tab already behind us
							int prevstart = SelectionStart;
							int prevlen = SelectionLength;
							SelectionStart -= 1;
							SelectionLength = depth;
							DeleteText();
							SelectionStart = prevstart + depth;
							SelectionLength = prevlen;
							UpdateSelectionColumn();
						}
					break;
				
					case '}':
						depth = findPreviousTabDepth(SelectionStart);
						for (i = line.IndexOf("}") - 1; i >= 0; i--)
						{
							if (line[i] != '\t')
								break;
							else
								depth--;
						}
						if (depth < 0)
						{	// being here means we entered a "}" and there already preceedes a tab... so remove the tab :D
							int prevstart = SelectionStart;
							int prevlen = SelectionLength;
							SelectionStart -= 1;
							SelectionLength = depth;
							DeleteText();
							SelectionStart = prevstart + depth;
							SelectionLength = prevlen;
							UpdateSelectionColumn();
						}
					break;
				}
			}
			
			ScrollToCursor();

			base.OnKeyPress(e);
		}
		
		#endregion
		#region Core Scrolling Methods
		private void ScrollVertical(int num_lines)
		{
			int old_val = vScrollbar.Value;
			
			// vertical scrolling code
			if (vScrollbar.Value + num_lines < 0)
				vScrollbar.Value = 0;
			else if (vScrollbar.Value + num_lines > vScrollbar.Maximum - vScrollbar.LargeChange + 1)
				vScrollbar.Value = vScrollbar.Maximum - vScrollbar.LargeChange + 1;
			else
				vScrollbar.Value += num_lines;
			
			if (old_val != vScrollbar.Value)
			{
			    ShowCursor();
			    UpdateScrollbars();
			    Invalidate();
			}
		}
		
		private void ScrollHorizontal(int num_chars)
		{
			int old_val = hScrollbar.Value;
			
			// horizontal scrolling code
			if (hScrollbar.Value + num_chars < 0)
				hScrollbar.Value = 0;
			else if (hScrollbar.Value + num_chars > hScrollbar.Maximum - hScrollbar.LargeChange + 1)
				hScrollbar.Value = hScrollbar.Maximum - hScrollbar.LargeChange + 1;
			else
				hScrollbar.Value += num_chars;
			
			if (old_val != hScrollbar.Value)
			{
			    ShowCursor();
			    UpdateScrollbars();
			    Invalidate();
			}
		}

		private void Scroll(int num_lines, int num_chars)
		{
			int old_val = vScrollbar.Value;
			
			// vertical scrolling code
			if (vScrollbar.Value + num_lines < 0)
				vScrollbar.Value = 0;
			else if (vScrollbar.Value + num_lines > vScrollbar.Maximum - vScrollbar.LargeChange + 1)
				vScrollbar.Value = vScrollbar.Maximum - vScrollbar.LargeChange + 1;
			else
				vScrollbar.Value += num_lines;
			
			int hold_val = hScrollbar.Value;
			
			// horizontal scrolling code
			if (hScrollbar.Value + num_chars < 0)
				hScrollbar.Value = 0;
			else if (hScrollbar.Value + num_chars > hScrollbar.Maximum - hScrollbar.LargeChange + 1)
				hScrollbar.Value = hScrollbar.Maximum - hScrollbar.LargeChange + 1;
			else
				hScrollbar.Value += num_chars;
			
			if (hold_val != hScrollbar.Value || old_val != vScrollbar.Value)
			{
			    ShowCursor();
			    UpdateScrollbars();
				Invalidate();
			}
		}

		private void ScrollToCursor() {
			bool draw = false;
			int NumCharDispLines = NumCharacterDisplayLines();
			int NumCharDispCol = NumCharacterDisplayColumns();
			int cur_line = GetCursorLine();
			
			if (cur_line < vScrollbar.Value) {
				vScrollbar.Value = cur_line;
				draw = true;
			} else if (cur_line >= vScrollbar.Value + NumCharDispLines) {
				vScrollbar.Value = cur_line - NumCharDispLines + 1;
				draw = true;
			}
			
			string line = GetLine(cur_line);
			// Converts the cursor's pixel offset to whole "m" widths, to compare with the
			// horizontal scroll value, which counts columns.
			int rel_chars = (int)(GetFontWidth(line.Substring(0, GetCursorCharacter())) / GetFontWidth());
			if (rel_chars < hScrollbar.Value) {
				if (rel_chars -1 >= 0)
					hScrollbar.Value = (int)rel_chars - 1;
				else
					hScrollbar.Value = (int)rel_chars;
				draw = true;
			} else if (rel_chars >= hScrollbar.Value + NumCharDispCol) {
				hScrollbar.Value = (int)rel_chars - NumCharDispCol + 1;
				draw = true;
			}
			
			if (draw)
			{
				ShowCursor();	// reset blink pattern (like the user is typing!)
				UpdateScrollbars();
			}
		}
		#endregion

		#region Low-Level Scroll Bar Control
		/// <summary>
		/// Resets the scrollbars
		/// </summary>
		private void ResetScrollbars()
		{
		    vScrollbar.Minimum  = 0;
		    vScrollbar.Maximum = 0;
		    vScrollbar.Value = 0;
		    vScrollbar.SmallChange = 1;
		    vScrollbar.LargeChange = 1;
		    
		    hScrollbar.Minimum = 0;
		    hScrollbar.Maximum = 0;
		    hScrollbar.Value = 0;
		    hScrollbar.SmallChange = 1;
		    hScrollbar.LargeChange = 1;
		}
		
		private void UpdateScrollbars() {
			int NumCharDispLines = NumCharacterDisplayLines();
			
			if (NumCharDispLines > 0)
			{
		        // vertical scrollbar parameters
			    vScrollbar.Minimum = 0;
			    vScrollbar.Maximum = hText_lines.Length - 1;
			    if (vScrollbar.Maximum < 0)
			    	vScrollbar.Maximum = 0;
			    vScrollbar.LargeChange = NumCharDispLines;
			    if (vScrollbar.LargeChange < 0)
			    	vScrollbar.LargeChange = 0;
			    vScrollbar.SmallChange = 1;
			    
			    if (NumLines() <= NumCharDispLines)
			    {
			    	vScrollbar.Value = 0;
					vScrollbar.Enabled = false;
			    }
			    else
			    	vScrollbar.Enabled = true;
			    
			    // horizontal scrollbar parameters
			    hScrollbar.Minimum = 0;
			    
			    int maxlinelen = MaxVisibleLineColumnLength() - 1;
			    // Maximum only grows here and is recomputed from the visible lines only. Scrolling
			    // to shorter lines does not shrink the scroll range.
			    if (maxlinelen > hScrollbar.Maximum)
			    	hScrollbar.Maximum = maxlinelen;
			    if (hScrollbar.Maximum < 0)
			    	hScrollbar.Maximum = 0;
			    
			    hScrollbar.LargeChange = NumCharacterDisplayColumns();
			    if (hScrollbar.LargeChange < 0)
			    	hScrollbar.LargeChange = 0;
			    hScrollbar.SmallChange = 1;
			    
			    if ((float)hScrollbar.Maximum + 1 - hScrollbar.LargeChange > 0)
			    	hScrollbar.Enabled = true;
			    else
			    {
			    	hScrollbar.Value = 0;
			    	hScrollbar.Enabled = false;
			    }
				
				ShowCursor();
			}
		}
		#endregion
		#region Scroll Bar Events
		/// <summary>
		/// Event raised while the vertical scrollbar is scrolling. Used to improve repainting refresh speed
		/// by avoiding a repaint if the user is dragging along the scrollbar...
		/// </summary>
		private void vScrollbar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateScrollbars();
			HideAllHints();
			
			// Near either end the repaint is immediate and skips the throttle.
			if (e.NewValue >= vScrollbar.Maximum - vScrollbar.LargeChange - 1 ||
			    e.NewValue <= 1)
		    {	// draw quick at the bottom of scrolling is slower than usual (why?)
				Invalidate();
				return;
			}
			
			if (e.Type == ScrollEventType.ThumbTrack)
			{
				TimeSpan ts = DateTime.Now - last_date;
				int set_ms = 16;	// how many milliseconds equals 60fps
				// While the thumb is dragged, repaints are throttled to about one per 16 ms. Small
				// moves of 2 or less always repaint.
				if (ts.TotalMilliseconds >= set_ms || (int)Math.Abs(e.NewValue - vScrollbar.Value) <= 2)
				{
					// there has to be at least 60fps lag between an Invalidate or (it stacks up) is if the
					// slider has only moved 2 using the arrow buttons
					Invalidate();
					last_date = DateTime.Now;
				}
			}
			else {
				Invalidate();
			}
		}

		private void hScrollbar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateScrollbars();
			HideAllHints();
			
			if (e.NewValue >= hScrollbar.Maximum - hScrollbar.LargeChange - 1 ||
			    e.NewValue <= 1)
		    {	// draw quick at the bottom of scrolling is slower than usual (why?)
				Invalidate();
				return;
			}
			
			if (e.Type == ScrollEventType.ThumbTrack)
			{
				TimeSpan ts = DateTime.Now - last_date;
				int set_ms = 16;	// how many milliseconds equals 60fps
				if (ts.TotalMilliseconds >= set_ms || (int)Math.Abs(e.NewValue - hScrollbar.Value) <= 2)
				{
					// there has to be at least 60fps lag between an Invalidate or (it stacks up) is if the
					// slider has only moved 2 using the arrow buttons
					Invalidate();
					last_date = DateTime.Now;
				}
			}
			else {
				Invalidate();
			}
		}
		#endregion
		#region Public Insertion and Removing (without undo)
		private void PreProcessText(ref string text)
		{
		    text = text.Replace("\r\n", "\n");
		    text = text.Replace('\r', '\n');
		}
		
		private void FinalizeHText()
		{
		    hText_lines = hText.Split("\n".ToCharArray());
		    // generate tabs replacement for highlighting
		    hText_space_lines = (string[])hText_lines.Clone();
		    for (int i = 0; i < hText_space_lines.Length; i++)
		    {
		    	int start = 0;
		    	start = hText_space_lines[i].IndexOf("\t", start);
		    	while (start >= 0)
		    	{
		    		// Pads to the next tab stop rather than adding a fixed count. With tab_width
		    		// 8, a tab at column 3 becomes 8 - 3 % 8 = 5 spaces, so the next character
		    		// lands on column 8. That matches the tab stops set in GenerateStringFormat.
		    		hText_space_lines[i] = (start - 1 >= 0 ? hText_space_lines[i].Substring(0, start) : "") +
		    		                       " ".PadLeft(tab_width - (start % tab_width), ' ') +
		    		                       (start + 1 < hText_space_lines[i].Length ? hText_space_lines[i].Substring(start + 1) : "");
		    		start = hText_space_lines[i].IndexOf("\t", start);
		    	}
		    }
		    // HighlightCode scans this joined string, so every color index is in space-expanded
		    // coordinates, not hText coordinates.
		    hText_spaces = String.Join("\n", hText_space_lines);
		}
		
		/// <summary>
		/// Sets the current text in the control
		/// </summary>
		/// <param name="text">Text to set the control's text to</param>
		public void SetText(string text)
		{
			PreProcessText(ref text);
			hText = text;
			FinalizeHText();
			ParseCodeForCompletion();
			HighlightCode();
			ClearUndoRedo();
			Select(0, 0);
			vScrollbar.Value = 0;
			hScrollbar.Value = 0;
			ResetScrollbars();
			UpdateScrollbars();
		}

		/// <summary>
		/// Inserts the specified text into the control at the specified position and enters a new undo point
		/// </summary>
		/// <param name="text">Text to insert</param>
		/// <param name="position">Position to insert at</param>
		public void InsertText(string text, int position) {
			InsertText(text, position, true);
		}
		
		/// <summary>
		/// Inserts the specified text into the control at the specified position
		/// </summary>
		/// <param name="text">Text to insert</param>
		/// <param name="position">Position to insert at</param>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void InsertText(string text, int position, bool set_undo) {
			PreProcessText(ref text);
			if (set_undo)
				SetUndoPoint(SyntaxBox_UndoType.insert, position, text, -1);
			hText = hText.Insert(position, text);
			FinalizeHText();
			HighlightCode();
			Select(position + text.Length, 0);
			UpdateScrollbars();
		}

		/// <summary>
		/// Removes the specified text from the control at the specified position and enters a new undo point
		/// </summary>
		/// <param name="position">Position to remove text from</param>
		/// <param name="length">Length of text to remove</param>
		public void RemoveText(int position, int length) {
			RemoveText(position, length, true);
		}
		
		/// <summary>
		/// Removes the specified text from the control at the specified position
		/// </summary>
		/// <param name="position">Position to remove text from</param>
		/// <param name="length">Length of text to remove</param>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void RemoveText(int position, int length, bool set_undo) {
			if (set_undo)
				SetUndoPoint(SyntaxBox_UndoType.remove, position, hText.Substring(position, length), -1);
			hText = hText.Remove(position, length);
			FinalizeHText();
			HighlightCode();
			UpdateScrollbars();
		}
		
		/// <summary>
		/// Moves text from one position to another within hText
		/// </summary>
		/// <param name="start_position">The start position of the text to move</param>
		/// <param name="length">The length of text to move</param>
		/// <param name="final_position">The new position of the text moved (post-gap removal)</param>
		public void MoveText(int start_position, int length, int final_position) {
			MoveText(start_position, length, final_position, true);
		}
		
		/// <summary>
		/// Moves text from one position to another within hText
		/// </summary>
		/// <param name="start_position">The start position of the text to move</param>
		/// <param name="length">The length of text to move</param>
		/// <param name="final_position">The new position of the text moved (post-gap removal)</param>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void MoveText(int start_position, int length, int final_position, bool set_undo) {
			// A destination inside the moved range is a no-op.
			if (final_position >= start_position && final_position <= start_position + length)
				return;
			string buffer = hText.Substring(start_position, length);
			hText = hText.Remove(start_position, length);
			// final_position is given in coordinates before the removal. For start 2, length 3,
			// final 10, the text goes in at 7 after the cut.
			if (final_position > start_position + length)
				final_position -= length;
			hText = hText.Insert(final_position, buffer);
			FinalizeHText();
			// The undo point is recorded after the move, so its text is read from the moved
			// location. The position stored is the original source.
			if (set_undo)
				SetUndoPoint(SyntaxBox_UndoType.move, start_position, hText.Substring(start_position, length),
				             final_position);
			HighlightCode();
			Select(final_position + length, 0);
			UpdateScrollbars();
		}
		#endregion
		#region Keyboard Insertion / Deletion
		/// <summary>
		/// Types the specified text. If there is a selection of text, the text is overwritten. Otherwise, the text is inserted
		/// at the cursor.
		/// </summary>
		/// <param name="text">Text to type</param>
		public void TypeText(string text) {
			TypeText(text, true);
		}
		
		/// <summary>
		/// Types the specified text. If there is a selection of text, the text is overwritten. Otherwise, the text is inserted
		/// at the cursor.
		/// </summary>
		/// <param name="text">Text to type</param>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void TypeText(string text, bool set_undo) {
			PreProcessText(ref text);
			
			if (SelectionLength != 0)
			{
				int fs = 0;
				int fst = 0;
				if (SelectionLength < 0)
				{
					fst = SelectionStart;
					fs = fst + SelectionLength;
				}
				else {
					fs = SelectionStart;
					fst = fs + SelectionLength;
				}
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.overwrite, fs, hText.Substring(fs, fst - fs), text.Length);
				hText = hText.Remove(fs, fst - fs);
				hText = hText.Insert(fs, text);
				FinalizeHText();
				
				// check to see if \n was just typed
				if (PerformCodeCompletion && text.IndexOf("\n") >= 0) {
					int li = GetLineNumFromCharacterIndex(text.IndexOf("\n") + fs);
					if (GetLine(li).Length > 0)
					{
						ParseCodeForCompletion();
					}
				}
				
				HighlightCode();
				Select(fs + text.Length, 0);
			} else {
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.insert, SelectionStart, text, -1);
				hText = hText.Insert(SelectionStart, text);
				FinalizeHText();
				
				// check to see if \n was just typed
				if (PerformCodeCompletion && text.IndexOf("\n") >= 0) {
					int li = GetLineNumFromCharacterIndex(text.IndexOf("\n") + SelectionStart);
					if (GetLine(li).Length > 0)
					{
						ParseCodeForCompletion();
					}
				}
				
				HighlightCode();
				Select(SelectionStart + text.Length, 0);
			}
			UpdateScrollbars();
		}

		/// <summary>
		/// Backspaces the selected text from the buffer or one space if there is no text selected
		/// </summary>
		public void BackspaceText() {
			BackspaceText(true);
		}
		
		/// <summary>
		/// Backspaces the selected text from the buffer or one space if there is no text selected
		/// </summary>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void BackspaceText(bool set_undo) {
			if (SelectionLength != 0)
			{
				int fs = 0;
				int fst = 0;
				if (SelectionLength < 0)
				{
					fs = SelectionStart + SelectionLength;
					fst = SelectionStart;
				} else {
					fs = SelectionStart;
					fst = SelectionStart + SelectionLength;
				}
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.remove, fs, hText.Substring(fs, fst - fs), -1);
				hText = hText.Remove(fs, fst - fs);
				FinalizeHText();
				HighlightCode();
				Select(fs, 0);
			} else if (SelectionStart > 0) {
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.remove, SelectionStart - 1, hText.Substring(SelectionStart - 1, 1), -1);
				hText = hText.Remove(SelectionStart - 1, 1);
				FinalizeHText();
				HighlightCode();
				Select(SelectionStart - 1, 0);
			}
			UpdateScrollbars();
		}
		
		/// <summary>
		/// Deletes the selected text in the buffer or one character if there is no text selected
		/// </summary>
		public void DeleteText() {
			DeleteText(true);
		}
		
		/// <summary>
		/// Deletes the selected text in the buffer or one character if there is no text selected
		/// </summary>
		/// <param name="set_undo">Whether or not to submit the operation to the undo buffer</param>
		public void DeleteText(bool set_undo) {
			if (SelectionLength != 0)
			{
				int fs = 0;
				int fst = 0;
				if (SelectionLength < 0) {
					fs = SelectionStart + SelectionLength;
					fst = SelectionStart;
				}
				else {
					fs = SelectionStart;
					fst = SelectionStart + SelectionLength;
				}
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.remove, fs, hText.Substring(fs, fst - fs), -1);
				hText = hText.Remove(fs, fst - fs);
				FinalizeHText();
				HighlightCode();
				Select(fs, 0);
			} else if (SelectionStart < hText.Length) {
				if (set_undo)
					SetUndoPoint(SyntaxBox_UndoType.remove, SelectionStart, hText.Substring(SelectionStart, 1), -1);
				hText = hText.Remove(SelectionStart, 1);
				FinalizeHText();
				HighlightCode();
				Select(SelectionStart, 0);
			}
			UpdateScrollbars();
		}
		
		/// <summary>
		/// Copies the currently selected text into the clipboard
		/// </summary>
		public void CopySelected() {
			ResetStatus();
			string cStr = GetSelectedText();
			if (cStr.Length > 0) {
				Clipboard.SetDataObject(cStr, true);
			}
		}
		
		/// <summary>
		/// Copies the currently selected text into the clipboard, then deletes the text from the control.
		/// </summary>
		public void CutSelected() {
			ResetStatus();
			string cStr = GetSelectedText();
			if (cStr.Length > 0)
			{
				BackspaceText();
				Clipboard.SetDataObject(cStr, true);
			}
		}
		
		/// <summary>
		/// Takes the text from the clipboard and inserts it at the current cursor position. If there is a selected text,
		/// the text is pasted over the selection.
		/// </summary>
		public void Paste() {
			ResetStatus();
			if (Clipboard.GetDataObject() != null && Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
			{
				TypeText(Clipboard.GetDataObject().GetData(DataFormats.Text).ToString());
			}
		}
		#endregion
		#region Public Selection Changing
		/// <summary>
		/// Selects all of the text in the control
		/// </summary>
		public void SelectAll()
		{
			Select(0, hText.Length);
		}
		
		/// <summary>
		/// Selects the specified range of text in the control
		/// </summary>
		/// <param name="start">Character index of where the selection begins</param>
		/// <param name="length">Length of the selection</param>
		public void Select(int start, int length) {
			SelectionStart = start;
			SelectionLength = length;
			UpdateSelectionColumn();
			Invalidate();
		}
		#endregion
		#region Text Coloring
		/// <summary>
		/// Sets the text color of the specified character index to the specified color. All following characters will have the
		/// same color until the next specified text color. All indices are character relative and are not affected by scrolling.
		/// </summary>
		/// <param name="index">Character index to set text color at</param>
		/// <param name="text_color">Text color to set</param>
		/// <see cref="RemoveTextColorAt"/>
		/// <see cref="RemoveAllColors"/>
		/// <see cref="RemoveTextColorsInRange"/>
		public void SetTextColorAt(int index, Color text_color)
		{
			colorcodes[index] = text_color;
		}
		
		/// <summary>
		/// Removes text colors given a range
		/// </summary>
		/// <param name="start">The character index to start removing color codes</param>
		/// <param name="length">How many characters to remove color codes from</param>
		/// <see cref="SetTextColorAt"/> <see cref="RemoveTextColorAt"/> <see cref="RemoveAllColors"/>
		public void RemoveTextColorsInRange(int start, int length)
		{
			int start_max = start + length;
			for (int i = start; i <= start_max; i++)
				colorcodes.Remove(i);
		}
		
		/// <summary>
		/// Removes a specific index's text color. This is useful for overriding color codes specified during syntax highlighting.
		/// </summary>
		/// <param name="index">Character index to remove text color specification code</param>
		/// <see cref="SetTextColorAt"/> <see cref="RemoveTextColorsInRange"/> <see cref="RemoveAllColors"/>
		public void RemoveTextColorAt(int index)
		{
			colorcodes.Remove(index);
		}
		
		/// <summary>
		/// Removes all text color overriding specifications.
		/// </summary>
		/// <see cref="SetTextColorAt"/> <see cref="RemoveTextColorAt"/> <see cref="RemoveTextColorsInRange"/>
		public void RemoveAllColors()
		{
			colorcodes.Clear();
		}
		#endregion
		#region Cursor / Selection Changing
		/// <summary>
		/// Shows the cursor, restoring it's blinking pattern.
		/// </summary>
		public void ShowCursor()
		{
			blink_state = false;
			last_blink_time = DateTime.Now;
		}
		
		/// <summary>
		/// Moves the cursor left one character and cancels any text selection
		/// </summary>
		public void MoveCursorLeft()
		{
			SelectionStart -= 1;
			if (SelectionStart < 0)
				SelectionStart = 0;
			SelectionLength = 0;
			UpdateSelectionColumn();
		}

		/// <summary>
		/// Moves the cursor right one character and cancels any text selection
		/// </summary>
		public void MoveCursorRight()
		{
			SelectionStart += 1;
			if (SelectionStart > hText.Length)
				SelectionStart = hText.Length;
			SelectionLength = 0;
			UpdateSelectionColumn();
		}
		
		/// <summary>
		/// Moves the cursor up one line and cancels any text selection
		/// </summary>
		public void MoveCursorUp()
		{
			float prev_col = selection_column;
			if (shift_is_down == true)
				prev_col = shift_selection_column;
	   		int li = GetLineNumFromCharacterIndex(SelectionStart);
	   		if (li > 0)
	   		{
	   			int lines = GetLineLength(li - 1);
	   			string line = GetLine(li - 1);
	   			int distance = 0;
	   			for (int i = line.Length; i >= 0; i--)
	   			{
	   				float fWidth = GetFontWidth(line.Substring(0, i));
	   				if (fWidth < prev_col)
	   				{
	   					distance = i + 1;
	   					break;
	   				}
	   			}
	   			if (distance > lines)
	   			    distance = lines;
	   			
	   			SelectionStart = GetLineStartIndex(li - 1) + distance;
	   		}
	   		SelectionLength = 0;
		}

		/// <summary>
		/// Moves the cursor down one line and cancels any text selection
		/// </summary>
		public void MoveCursorDown()
		{
			float prev_col = selection_column;
			if (shift_is_down == true)
				prev_col = shift_selection_column;
			int li = GetLineNumFromCharacterIndex(SelectionStart);
			if (li < NumLines() - 1)
			{
				int lines = GetLineLength(li + 1);
	   			string line = GetLine(li + 1);
	   			int distance = 0;
	   			for (int i = line.Length; i >= 0; i--)
	   			{
	   				float fWidth = GetFontWidth(line.Substring(0, i));
	   				if (fWidth < prev_col)
	   				{
	   					distance = i + 1;
	   					break;
	   				}
	   			}
	   			if (distance > lines)
	   				distance = lines;
	   			SelectionStart = GetLineStartIndex(li + 1) + distance;
			}
			SelectionLength = 0;
		}
		#endregion
		#region Private state information (small)
		private void UpdateSelectionColumn() {
			int cur_line = GetCursorLine();
			string line = GetLine(cur_line);
			selection_column = GetFontWidth(line.Substring(0, GetCursorCharacter()));
		}
		
		private bool LineIsVisible(int line_num)
		{
			if (line_num >= vScrollbar.Value && line_num < vScrollbar.Value + NumCharacterDisplayLines())
				return true;
			return false;
		}

		private int NumCharacterDisplayColumns() {
			return (int)((Width - vScrollbar.Width - line_number_col_width) / GetFontWidth());
		}
		
		private int NumCharacterDisplayLines() {
			return (Height - hScrollbar.Height) / text_font.Height;
		}
		
		private int NumNonVisibleCharacterColumns() {
			return MaxLineColumnLength() - NumCharacterDisplayColumns();
		}
		
		private float GetFontWidth() {
			return GetFontWidth("m");
		}
		
		private float GetFontWidth(string str)
		{
			using (Graphics g = this.CreateGraphics())
				return GetFontWidth(g, str);
		}
		
		private float GetFontWidth(Graphics g, string str) {
			float ret = g.MeasureString(str, text_font, int.MaxValue, sformat).Width;
			
			return ret;
		}
		
		private float GetFontWidth(Graphics g) {
			return GetFontWidth(g, "m");
		}
		
		private float GetFontWidth(Graphics g, string str, Font fnt) {
			return g.MeasureString(str, fnt, int.MaxValue, sformat).Width;
		}
		#endregion
		#region Public state information
		/// <summary>
		/// Returns the total number of lines in the text control
		/// </summary>
		public int NumLines()
		{
			int num = hText_lines.Length;
			return num;
		}
		/// <summary>
		/// Returns the maximum character count line's length in the entire buffer
		/// </summary>
		public int MaxLineCharacterLength()
		{
			int hi = 0;
			foreach (string str in hText_lines)
				if (str.Length > hi)
					hi = str.Length;
			return hi;
		}
		
		/// <summary>
		/// Returns the maximum float width line length in the entire buffer
		/// </summary>
		public int MaxLineColumnLength() {
			int hi = 0;
			
			string str;
			float fWidth = this.GetFontWidth();
			Graphics g = this.CreateGraphics();
		    for (int i = 0; i < hText_lines.Length; i++)
	    	{
		    	str = hText_lines[i];
		    	// Rounds up, so a line slightly wider than n columns counts as n + 1.
		    	int w = (int)Math.Ceiling(this.GetFontWidth(g, str) / fWidth);
		    	if (w > hi)
		    	    hi = w;
		    }
		    g.Dispose();
		    
		    return hi;
		}
		
		/// <summary>
		/// Returns the maximum character count line's length in the text the is visible to the user
		/// </summary>
		public int MaxVisibleLineColumnLength()
		{
			int max = 0;
			
			int line_start = vScrollbar.Value;
			int line_end = vScrollbar.Value + NumCharacterDisplayLines();
			if (line_end > hText_lines.Length - 1)
				line_end = hText_lines.Length - 1;
			
			for (int i = line_start; i <= line_end; i++)
			{
				// Adds one column, so the cursor can sit after the last character.
				int chars = hText_space_lines[i].Length + 1;
				if (chars > max)
					max = chars;
			}
			
			return max;
		}
		
		/// <summary>
		/// Get the line number from the specified character index
		/// </summary>
		/// <param name="index">Unscrolled character index in hText</param>
		/// <returns>Line number index, where the first line starts at 0</returns>
		private int GetLineNumFromCharacterIndex(int index) {
			if (hText.Length < 1)
				return 0;
			if (index > hText.Length)
				index = hText.Length;
			if (index < 1)
				return 0;
			// Counts the '\n' characters before index. Index 0, or empty text, is line 0.
			return hText.Substring(0, index).Split("\n".ToCharArray()).Length - 1;
		}
		
		/// <summary>
		/// Gets the unscrolled character start index of the line containing the specified character index
		/// </summary>
		/// <param name="index">The character index within the line you are querying</param>
		/// <returns>Index within hText where the line containing the character you specified begins</returns>
		private int GetLineStartIndexFromCharIndex(int index) {
			if (hText.Length < 1) {
				return 0;
			}
			
			if (index > hText.Length) {
				index = hText.Length;
			}
			
			if (index < 1) {
				return 0;
			}
			
			// Searches backward from index - 1, so an index sitting right after a '\n' belongs to
			// the new line.
			int num = hText.LastIndexOf("\n", index - 1);
			
			if (num < 0) {
				num = 0;
			} else {
				num += 1;
			}
			return num;
		}
		
		/// <summary>
		/// Gets the character index of the start of the specified line number
		/// </summary>
		/// <param name="line_num">The line number to get the character index for</param>
		/// <returns>Index from hText of the beginning the specified line</returns>
		private int GetLineStartIndex(int line_num) {
			return GetLineStartIndex(ref hText, line_num);
		}
		
		/// <summary>
		/// Returns the index just after the line_num-th '\n'. For "ab\ncd\nef" line 2 gives 6. A
		/// line number past the last line gives the start of the last line, and line 0 or empty
		/// input gives 0. OnPaint passes hText_spaces here, because color keys are indexes into
		/// that string.
		/// </summary>
		private int GetLineStartIndex(ref string input, int line_num) {
			if (input.Length < 1) {
				return 0;
			}
			
			if (line_num < 1) {
				return 0;
			}
			
			int line_counter = 1;
			int num = 0;
			num = input.IndexOf("\n");
			
			int num_previous = 0;
			
			while (num >= 0) {
				num_previous = num;
				if (line_counter >= line_num) {
					break;
				}
				num = input.IndexOf("\n", num + 1);
				if (num < 0) {
					break;
				}
				line_counter++;
			}
			
			return num_previous + 1;
		}
		
		/// <summary>
		/// Returns the line-specific length of the line (excludes newline characters)
		/// </summary>
		/// <param name="line_num">The line to get the length of</param>
		/// <returns>Length of the specified line (in characters)</returns>
		private int GetLineLength(int line_num) {
			string sLine = GetLine(line_num);
			return sLine.Length;
		}
		
		/// <summary>
		/// Returns the contents of the specified line number
		/// </summary>
		/// <param name="line_num">The line to request the contents of</param>
		/// <returns>Contents for the specified line (includes tabs, etc)</returns>
		private string GetLine(int line_num) {
			// Out-of-range line numbers are clamped to the first or last line, never rejected.
			if (line_num < 0) {
				line_num = 0;
			}
			
			if (line_num > hText_lines.Length - 1) {
				line_num = hText_lines.Length - 1;
			}
			
			return hText_lines[line_num];
		}
		
		/// <summary>
		/// Gets the currently selected text in the control
		/// </summary>
		public string GetSelectedText()
		{
			string str = "";
			if (SelectionLength != 0)
			{
				int fs = 0;
				int fst = 0;
				if (SelectionLength < 0)
				{
					fs = SelectionStart + SelectionLength;
					fst = SelectionStart;
				} else {
					fs = SelectionStart;
					fst = SelectionStart + SelectionLength;
				}
				str = hText.Substring(fs, fst - fs);
			}
			
			return str;
		}
	
		/// <summary>
		/// Gets all of the text in the control
		/// </summary>
		public string GetText()
		{
			return hText;
		}
		
		/// <summary>
		/// Gets all the text of the current buffer (removing excess newlines, attempting to make really clean code) from
		/// all strings to single-space-lines, a temporary fix to our main problem
		/// </summary>
		public string GetPureCode()
		{
			return GetPureCode(hText);
		}
		public string GetPureCode(string code)
		{
			// take out excess spaces, strings, and other useless junk
			// completion algorithm doesn't like '{' on it's own lines, we also want a constant amount of tabs
			
			code = code.Replace("\\\"", "");						// kill off escaped quotes first
			code = Regex.Replace(code, @"""(.*?)""", "\"\"", RegexOptions.Multiline | RegexOptions.Compiled);	// kill off strings
			code = Regex.Replace(code, @"'(.*?)'", "''", RegexOptions.Multiline | RegexOptions.Compiled);
			code = Regex.Replace(code, @"//(.*?)\n", "", RegexOptions.Multiline | RegexOptions.Compiled);	// kill off line comments
			
			for (int q = 0; q < code.Length; q++)
			{
				int slashindex = code.IndexOf("/*", q);
				if (slashindex < 0)
					break;
				int finindex = code.IndexOf("*/", slashindex + 2);
				// A comment that is never closed runs to the end of the code.
				code = code.Substring(0, slashindex) + (finindex < 0 ? "" : code.Substring(finindex + 2));
			}

			return code;
		}
		
		/// <summary>
		/// Gets the first selected character index in the current selection
		/// </summary>
		public int GetFirstSelectedIndex()
		{
			int ret = 0;
			if (SelectionLength > 0)
				ret = SelectionStart;
			else
				ret = SelectionStart + SelectionLength;
			if (ret < 0)
				ret = 0;
			if (ret > hText.Length)
				ret = hText.Length;
			return ret;
		}

		/// <summary>
		/// Gets the last selected character index in the current selection
		/// </summary>
		public int GetLastSelectedIndex()
		{
			int ret = 0;
			if (SelectionLength > 0)
				ret = SelectionStart + SelectionLength;
			else
				ret = SelectionStart;
			if (ret < 0)
				ret = 0;
			if (ret > hText.Length)
				ret = hText.Length;
			return ret;
		}

		/// <summary>
		/// Gets the character index of the cursor **RELATIVE** to the current horizontal scroll position. This means that a scrolled
		/// cursor that is already visible by default is adjusted to the distance the user has scrolled.
		/// </summary>
		public int GetCursorColumn() {
			int index = SelectionStart;
			
			if (index < 0)
				index = 0;
			if (index > hText.Length)
				index = hText.Length;
			
			int line = 0;
			line = GetCursorLine();
			string str = hText_lines[line];
			
			line = (int)(GetFontWidth(str.Substring(0, index - GetLineStartIndexFromCharIndex(SelectionStart))) / GetFontWidth());
			
			return line;
		}
		
		/// <summary>
		/// Gets the character index of the cursor **RELATIVE** to the start of the line. The distance between the start of the
		/// line is the same regardless of the scrolling positions.
		/// </summary>
		public int GetCursorCharacter() {
			int ret = 0;
			ret = SelectionStart - GetLineStartIndexFromCharIndex(SelectionStart);
			return ret;
		}
		
		/// <summary>
		/// Gets the cursor's line number
		/// </summary>
		public int GetCursorLine() {
			return GetLineNumFromCharacterIndex(SelectionStart);
		}
		#endregion
		#region Undo / Redo
		private SyntaxBox_UndoType current_undo_type;
		
		/// <summary>
		/// Merges consecutive edits of the same kind into one undo step. Inserts merge only when
		/// they continue exactly where the last one ended and contain no char from special, so
		/// typing a word undoes as one step, but a space or newline starts a new step. Removes
		/// merge on backspace, when the new range ends where the last began, and on delete, when
		/// both share the same position. Any new undo point empties redo_list.
		/// </summary>
		private void SetUndoPoint(SyntaxBox_UndoType ut, int position, string text, int length) {
			redo_list.Clear();	// all redos are lost when a new undo is submitted
			// think about this for a while...
			int ui;
			SyntaxBox_Undo undo;
			if (ut == current_undo_type && undo_list.Count > 0)
			{
				ui = undo_list.Count - 1;
				undo = (SyntaxBox_Undo)undo_list[ui];
				
				if (ut == SyntaxBox_UndoType.insert) {
					if (text.IndexOfAny(special) < 0 && undo.position + undo.length == position)
					{
						position = undo.position;
						text = undo.text + text;
						undo_list.RemoveAt(ui);
					}
				}
				else if (ut == SyntaxBox_UndoType.remove) {
					if (undo.position == position + text.Length)
					{
						text = text + undo.text;
						undo_list.RemoveAt(ui);
					}
					else if (undo.position == position)
					{
						position = undo.position;
						text = undo.text + text;
						undo_list.RemoveAt(ui);
					}
				}
			}
			current_undo_type = ut;
			
			// ok this time we really set the undo point
			SyntaxBox_Undo new_undo = new SyntaxBox_Undo();
			new_undo.undo_type = ut;
			new_undo.position = position;
			new_undo.text = text;
			// For overwrite entries, length holds the length of the inserted text and text holds
			// the removed text. For move entries, length holds the destination index.
			if (length < 0)
				new_undo.length = text.Length;
			else
				new_undo.length = length;
			
			undo_list.Add(new_undo);
		}
		
		/// <summary>
		/// Gets the number of potential undo operations
		/// </summary>
		public int NumUndoLevels()
		{
			return undo_list.Count;
		}
		
		/// <summary>
		/// Gets the number of potential redo operations
		/// </summary>
		public int NumRedoLevels()
		{
			return redo_list.Count;
		}
		
		/// <summary>
		/// Performs an undo operation on the control, to "undo" the last editing process
		/// </summary>
		public void PerformUndo()
		{
			ResetStatus();
			if (undo_list.Count > 0)
			{
				int ui = undo_list.Count - 1;
				SyntaxBox_Undo undo = (SyntaxBox_Undo)undo_list[ui];
				undo_list.RemoveAt(ui);
				
				if (undo.undo_type == SyntaxBox_UndoType.insert)
				{
					SelectionStart = undo.position;
					SelectionLength = undo.text.Length;
					BackspaceText(false);
				} else if (undo.undo_type == SyntaxBox_UndoType.overwrite) {
					SelectionStart = undo.position;
					SelectionLength = undo.length;
					string old_text = GetSelectedText();
					TypeText(undo.text, false);
					// Swaps the stored text with what is being replaced, so the entry can be
					// replayed the other way by PerformRedo.
					undo.length = undo.text.Length;
					undo.text = old_text;
				} else if (undo.undo_type == SyntaxBox_UndoType.remove) {
					InsertText(undo.text, undo.position, false);
				} else if (undo.undo_type == SyntaxBox_UndoType.move) {
					// For a move, position is the source and length is the destination. Replaying
					// swaps them, so the same entry can go back and forth between the undo and
					// redo lists.
					int final_position = undo.length;
					int length = undo.text.Length;
					int start_position = undo.position;
					// MoveText subtracts the gap when the destination lies after the source.
					// Adding length back here keeps that adjustment from being applied twice.
					if (start_position > final_position)
						start_position += length;
					MoveText(final_position, length, start_position, false);
					int prev = undo.position;
					undo.position = undo.length;
					undo.length = prev;
				}
				
				redo_list.Add(undo);
				HideAllHints();
				ScrollToCursor();
				Invalidate();
			}
		}
		
		/// <summary>
		/// Removes the top undo from the stack. This is used so that split-up undo operations can be put together as if they
		/// occurred in one fluid movement instead of however much content reordering was done before.
		/// </summary>
		public void RemoveTopUndo() {
			if (undo_list.Count > 0)
				undo_list.RemoveAt(undo_list.Count - 1);
		}
		
		/// <summary>
		/// Performs a redo operation on the control, to "redo" the last editing process. Note that both undo and redo operations
		/// cannot be submitted if any editing occurs in between the operations.
		/// </summary>
		public void PerformRedo()
		{
			ResetStatus();
			if (redo_list.Count > 0)
			{
				int ri = redo_list.Count - 1;
				SyntaxBox_Undo redo = (SyntaxBox_Undo)redo_list[ri];
				redo_list.RemoveAt(ri);
				
				if (redo.undo_type == SyntaxBox_UndoType.insert)
				{
					InsertText(redo.text, redo.position, false);
				} else if (redo.undo_type == SyntaxBox_UndoType.overwrite) {
					SelectionStart = redo.position;
					SelectionLength = redo.length;
					string old_text = GetSelectedText();
					TypeText(redo.text, false);
					redo.length = redo.text.Length;
					redo.text = old_text;
				} else if (redo.undo_type == SyntaxBox_UndoType.remove) {
					SelectionStart = redo.position;
					SelectionLength = redo.text.Length;
					BackspaceText(false);
				} else if (redo.undo_type == SyntaxBox_UndoType.move) {
					int final_position = redo.length;
					int length = redo.text.Length;
					int start_position = redo.position;
					if (start_position > final_position)
						start_position += length;
					MoveText(final_position, length, start_position, false);
					int prev = redo.position;
					redo.position = redo.length;
					redo.length = prev;
				}
				
				undo_list.Add(redo);
				HideAllHints();
				ScrollToCursor();
				Invalidate();
			}
		}
		
		/// <summary>
		/// Removes the top redo from the stack. This is used so that split-up redo operations can be put together as if they
		/// occurred in one fluid movement instead of however much content reordering was done before.
		/// </summary>
		public void RemoveTopRedo() {
			if (redo_list.Count > 0)
				redo_list.RemoveAt(redo_list.Count - 1);
		}
		
		/// <summary>
		/// Clears all undo and redo operations.
		/// </summary>
		public void ClearUndoRedo()
		{
			undo_list.Clear();
			redo_list.Clear();
		}
		#endregion
		
		#region Context Menu Events
		private void contextMenu1_Popup(object sender, System.EventArgs e) {
			if (NumUndoLevels() > 0)
				context_undo.Enabled = true;
			else
				context_undo.Enabled = false;
			if (NumRedoLevels() > 0)
				context_redo.Enabled = true;
			else
				context_redo.Enabled = false;
			if (SelectionLength != 0)
			{
				context_copy.Enabled = true;
				context_cut.Enabled = true;
				context_delete.Enabled = true;
			} else {
				context_copy.Enabled = false;
				context_cut.Enabled = false;
				context_delete.Enabled = false;
			}
		}
		private void context_undo_Click(object sender, System.EventArgs e) {
			PerformUndo();
		}
		private void context_redo_Click(object sender, System.EventArgs e) {
			if (NumRedoLevels() > 0)
				PerformRedo();
		}
		private void context_cut_Click(object sender, System.EventArgs e) {
			CutSelected();
		}
		private void context_copy_Click(object sender, System.EventArgs e) {
			CopySelected();
		}
		private void context_paste_Click(object sender, System.EventArgs e) {
			Paste();
		}
		private void context_delete_Click(object sender, System.EventArgs e) {
			DeleteText();
		}
		private void context_selectall_Click(object sender, System.EventArgs e) {
			SelectAll();
		}
		#endregion
		#region Search Methods
		/// <summary>
		/// Prepares to find specified text
		/// </summary>
		/// <param name="text">Text to find</param>
		/// <param name="match_case">Whether or not to match case while searching</param>
		/// <returns>true if successful</returns>
		public bool PrepareFind(string text, bool match_case) {
			return PrepareFind(text, match_case, 0);
		}
		
		/// <summary>
		/// Prepares to find specified text
		/// </summary>
		/// <param name="text">Text to find</param>
		/// <param name="match_case">Whether or not to match case while searching</param>
		/// <param name="start_at">Character index to start performing searches at</param>
		/// <returns>true if successful</returns>
		public bool PrepareFind(string text, bool match_case, int start_at) {
			search_string = text;
			search_match_case = match_case;
			last_search_was_next = true;
			search_index = start_at;
			return true;
		}
		
		/// <summary>
		/// Searches for the next occurrence of the search text
		/// </summary>
		/// <returns>true if found result, false if not.</returns>
		public bool FindNext() {
			if (search_string.Length < 1)
				return false;
			
			if (search_index >= hText.Length)
				return false;
				
			// Switching direction first skips the current match, so the same hit is not found
			// again.
			if (last_search_was_next == false) {
				search_index += search_string.Length;
				if (search_index >= hText.Length)
					search_index = hText.Length;
			}
			
			int ret;
			if (search_match_case)
				ret = hText.IndexOf(search_string, search_index);
			else
				ret = hText.ToLower().IndexOf(search_string.ToLower(), search_index);
			
			if (ret < 0)
				return false;
				
			// Selects the match backwards, so the cursor rests at its end.
			SelectionStart = ret + search_string.Length;
			SelectionLength = -1 * search_string.Length;
			UpdateSelectionColumn();
			
			ScrollToCursor();
			ShowCursor();
			last_search_was_next = true;
			Invalidate();
			
			search_index = ret + search_string.Length;
			
			return true;
		}
		
		/// <summary>
		/// Searches for the previous occurrence of the search text
		/// </summary>
		/// <returns>true if found result, false if not.</returns>
		public bool FindPrevious() {
			if (search_string.Length < 1)
				return false;
			
			if (search_index < 1)
				return false;
				
			if (last_search_was_next == true) {
				search_index -= search_string.Length;
				if (search_index < 1)
					search_index = 1;
			}
				
			int ret;
			if (search_match_case)
				ret = hText.LastIndexOf(search_string, search_index);
			else
				ret = hText.ToLower().LastIndexOf(search_string.ToLower(), search_index);
				
			if (ret < 0)
				return false;
				
			search_index = ret;
			
			SelectionStart = ret + search_string.Length;
			SelectionLength = -1 * search_string.Length;
			UpdateSelectionColumn();
			
			ScrollToCursor();
			ShowCursor();
			last_search_was_next = false;
			Invalidate();
			return true;
		}

		/// <summary>
		/// Changes the current search index to the cursor's current position
		/// </summary>
		/// <returns>true if successful, false if not</returns>
		public bool SearchFromCurrentCursor() {
			search_index = SelectionStart;
			return true;
		}
		
		/// <summary>
		/// Selects and scrolls to the specified line in the control
		/// </summary>
		/// <param name="line">Line number to scroll to, where the first line is 0</param>
		/// <returns>true if successful, false if not</returns>
		public bool GoToLine(int line)
		{
			// A line past the end goes to the last line.
			if (line > NumLines())
				line = NumLines() - 1;
			if (line < 0)
				line = 0;
			
			SelectionStart = GetLineStartIndex(line);
			SelectionLength = 0;
			UpdateSelectionColumn();
			
			ScrollToCursor();
			ShowCursor();
			Invalidate();
			return true;
		}
		#endregion
		#region Highlighting
		/// <summary>
		/// Performs all of the text coloring for a PHP document.
		/// </summary>
		private void HighlightCode() {
			if (DisplaySyntaxHighlighting == false)
				return;
			
			// Guards against re-entry while a pass is running. The colour setters call back into
			// HighlightCode.
			if (highlighting)
				return;
			highlighting = true;
			
			// this function is always called after FinalizeHText() so we don't need to do this ourselves
			RemoveAllColors();
			
			// useful strings
			string orig_spaces = hText_spaces;
			// Keywords are matched against a lowercased copy, so they are case-insensitive.
			// Constants below are matched case-sensitively.
			string orig_spaces_lower = hText_spaces.ToLower();
			
			// useful flags
			bool highlight_keywords = highlight_keyword != highlight_text;
			bool highlight_constants = highlight_constant != highlight_text;
			bool highlight_ptags = highlight_phptag != highlight_text;
			bool highlight_comments = highlight_comment != highlight_text;
			bool highlight_strings = highlight_string != highlight_text;
			bool highlight_numbers = highlight_number != highlight_text;
			bool highlight_variables = highlight_variable != highlight_text;
			bool highlight_class_variables = highlight_class_variable != highlight_text;
			
			// string search specific characters (we have to swipe over the entire document 2n+1 times, haha)
			string word_specials = "?";
			if (highlight_variables) word_specials += "$";
			if (highlight_strings) word_specials += "\"'";
			if (highlight_comments) word_specials += "/#";
			if (highlight_class_variables) word_specials += "-";
			if (highlight_constants) word_specials += "<";
			
			// highlight searching
			int i;
			string word;
			int hi = 0;
			int l = orig_spaces_lower.Length;
			
			for (i = 0; i < keywords.Count; i++)
			{	// we highlight keywords only if requested
				if (highlight_keywords)
				{
					word = (string)keywords[i];
					int idx = hi;
										
					while (true) {
						// increment the search by ourself in search space where there can't be conflicts, check for conflicts...
						idx = orig_spaces_lower.IndexOf(word, idx, l - idx);
						if (idx < 0)
							break;
						
						char s = ' ', e = ' ';
						if (idx > 0) s = orig_spaces_lower[idx - 1];
						// A keyword is coloured only if neither neighbour is a letter, digit or
						// underscore. This keeps "for" inside "format" plain.
						if (idx + word.Length < orig_spaces_lower.Length - 1)
							e = orig_spaces_lower[idx + word.Length];
						
						// check for words with "_" at end or beginning
						if ((s >= '0' && s <= '9') || (s >= 'A' && s <= 'Z') || (s >= 'a' && s <= 'z') || s == '_') {}
						else {
							if ((e >= '0' && e <= '9') || (e >= 'A' && e <= 'Z') || (e >= 'a' && e <= 'z') || e == '_') {}
							else {
								if (s != '_' && e != '_')
									HighlightRange(ref orig_spaces, idx, word.Length, highlight_keyword,
									                        highlight_text);
							}
						}
						
						idx += word.Length;
					}
				}
			}
			
			// constants are also only highlighted if requested
			if (highlight_constants)
			{
				for (i = 0; i < completion_constants.Count; i++)
				{
					word = (string)completion_constants[i];
					int idx = hi;
					
					while (true) {
						// increment the search by ourself in search space where there can't be conflicts, check for conflicts...
						idx = orig_spaces.IndexOf(word, idx, l - idx);
						if (idx < 0)
							break;
						
						char s = ' ', e = ' ';
						if (idx > 0) s = orig_spaces[idx - 1];
						if (idx + word.Length < orig_spaces.Length - 1)
							e = orig_spaces[idx + word.Length];
						
						if ((s >= '0' && s <= '9') || (s >= 'A' && s <= 'Z') || (s >= 'a' && s <= 'z') || s == '_') {}
						else {
							if ((e >= '0' && e <= '9') || (e >= 'A' && e <= 'Z') || (e >= 'a' && e <= 'z') || e == '_') {}
							else {
								if (s != '_' && e != '_')
									HighlightRange(ref orig_spaces, idx, word.Length, highlight_constant,
									                        highlight_text);
							}
						}
						
						idx += word.Length;
					}
				}
			}
			
			int j;
			bool in_literal = false;	// inside a heredoc or a number
			bool in_php = false;		// inside a <? ... ?> block
			bool heredocing = false;
			bool numbering = false;

			int to_line = 0;	// don't parse multi-language code, yet
			int heredoc_start = -1;
			int number_start = -1;
			string heredoc_end_symbol = "_";
			int ml = orig_spaces.Length;
			
			for (j = 0; j < ml; j++)
			{
				if (in_php) {
					if (in_literal) {
						if (heredocing) {
							// heredoc_end_symbol starts as "_" as a marker that the identifier
							// after "<<<" is still being read. Once a non-word char follows at
							// least one word char, the marker is dropped and the identifier
							// becomes the end symbol.
							if (heredoc_end_symbol.Length > 0 && heredoc_end_symbol[0] == '_')
							{	// fill heredoc_end_symbol's first "_" till end of alphanumeric
								char c = orig_spaces[j];
								if (c == '_' || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z'))
								{
									heredoc_end_symbol += c.ToString();
									continue;
								}
								if (heredoc_end_symbol.Length <= 1)
									continue;
								heredoc_start = j;
								heredoc_end_symbol = heredoc_end_symbol.Substring(1);
								continue;
							}
							
							int idx = orig_spaces.IndexOf("\n" + heredoc_end_symbol, j);
							if (idx >= 0)
							{
								int checkidx = idx + 1 + heredoc_end_symbol.Length;
								// The end symbol closes the heredoc only at the start of a line,
								// followed by a newline, ";\n" or the end of text. Other
								// occurrences are skipped.
								if (checkidx > orig_spaces.Length - 1 || orig_spaces[checkidx] == '\n' ||
								    (checkidx < orig_spaces.Length - 2 && orig_spaces[checkidx] == ';'
								     && orig_spaces[checkidx + 1] == '\n')
								    )
								{
									RemoveTextColorsInRange(heredoc_start, idx - heredoc_start + 1 +
									                        heredoc_end_symbol.Length);
									SetTextColorAt(heredoc_start - heredoc_end_symbol.Length, highlight_constant);
									SetTextColorAt(heredoc_start, highlight_string);
									SetTextColorAt(idx + 1, highlight_constant);
									SetTextColorAt(idx + 1 + heredoc_end_symbol.Length, highlight_text);
									heredocing = false;
									in_literal = false;
								}
								j = idx + 1 + heredoc_end_symbol.Length;
								continue;
							}
							// An unterminated heredoc runs to the end of the text. It is coloured
							// after the loop.
							j = ml;
							break;
						}
						
						// highlight numbers
						if (numbering && (orig_spaces[j] < '0' || orig_spaces[j] > '9') &&
						    orig_spaces[j] != '.' && orig_spaces[j] != '-')
						{
							char bchar = ' ', echar = ' ';
							if (number_start > 0)
								bchar = orig_spaces[number_start - 1];
							echar = orig_spaces[j];
							if ((bchar >= '0' && bchar <= '9') || (bchar >= 'A' && bchar <= 'Z') ||
							    (bchar >= 'a' && bchar <= 'z')) {} // numbers glued to a word, like function1230127, should
							else // not be highlighted
							{
								if ((echar >= '0' && echar <= '9') || (echar >= 'A' && echar <= 'Z') ||
							        (echar >= 'a' && echar <= 'z')) {}
								else
								{
									RemoveTextColorsInRange(number_start, j - number_start);
									SetTextColorAt(number_start, highlight_number);
									SetTextColorAt(j, highlight_text);
								}
							}
							numbering = false;
							in_literal = false;
							j--;
						}
					} else {
						char curr = orig_spaces[j];
						char next = ' ';
						if (j + 1 < ml)
							next = orig_spaces[j + 1];
						
						// search for highlight-start sequences
						if (word_specials.IndexOf(curr) >= 0) {
							switch (curr)
							{
								case '"':
								case '\'':
								{
									if (highlight_strings == false)
										break;
									int idx = j + 1;
									idx = orig_spaces.IndexOf(curr, idx);
									if (idx >= 0)
									{
										// make sure this thing isn't actually an escaped quote
										for (; idx >= 0; idx = orig_spaces.IndexOf(curr, idx + 1))
										{	// search for unescaped quotes
											// An odd number of backslashes means the quote is
											// escaped, so the search continues to the next quote.
											if (NumBackslashesBefore(ref orig_spaces, idx) % 2 != 1)
												break;
										}
										if (idx >= 0)
										{
											RemoveTextColorsInRange(j, idx - j);
											SetTextColorAt(j + 1, highlight_string);
											SetTextColorAt(idx, highlight_text);
											j = idx;
										}
									}
									else
									{
										// An unclosed string colours everything to the end of the
										// text.
										RemoveTextColorsInRange(j, ml - j);
										SetTextColorAt(j + 1, highlight_string);
										j += ml - j;
									}
									break;
								}
								
								case '$':
								{
									if (highlight_variables == false)
										break;
									
									int idx = j;
									bool only_set_name = true;
									while (idx < ml - 1)
									{
										idx++;
										char later = orig_spaces[idx];
										if (later != '_' && (later < 'a' || later > 'z') &&
										    (later < '0' || later > '9') && (later < 'A' || later > 'Z'))
										{
											only_set_name = false;
											break;
										}
										
									}
									// A variable name that runs to the last character has no
									// terminator. idx is pushed one past the end so the name's
									// last character is coloured too.
									if (idx == ml - 1)
										if (only_set_name)
											idx++;
									
									RemoveTextColorsInRange(j, idx - j);
									SetTextColorAt(j, highlight_variable);
									// by setting the j = idx-1, we reset color after the exact character
									SetTextColorAt(idx, highlight_text);	// need to make this exact to save memory...
									j = idx - 1;
									break;
								}
								
								case '-':
								{
									if (highlight_class_variables == false)
										break;
									
									if (next == '>')
									{
										int idx = j + 2;
										while (idx < ml - 1)
										{
											idx++;
											char later = orig_spaces[idx];
											if (later != '_' && (later < 'a' || later > 'z') &&
											    (later < '0' || later > '9') && (later < 'A' || later > 'Z'))
											{
												// we are done...
												break;
											}
										}
										RemoveTextColorsInRange(j + 2, idx - j);
										SetTextColorAt(j + 2, highlight_class_variable);
										SetTextColorAt(idx, highlight_text);
										j = idx - 1;
									}
									
									break;
								}
								
								case '<':
								{
									if (highlight_constants == false)
										break;
									
									if (j < orig_spaces.Length - 2 && next == '<' && orig_spaces[j + 2] == '<') {
										heredoc_start = j;
										heredocing = true;
										in_literal = true;
										heredoc_end_symbol = "_";
										j = j + 2;
									}
									
									break;
								}
								
								case '/':
								{
									if (highlight_comments == false)
										break;
									
									if (next == '*')
									{	// c-style comments
										int i_end = orig_spaces.IndexOf("*/", j + 2);
										if (i_end >= 0)
										{
											RemoveTextColorsInRange(j, i_end + 2 - j);
											SetTextColorAt(j, highlight_comment);
											SetTextColorAt(i_end + 2, highlight_text);
											j = i_end + 1;
										}
										else {
											RemoveTextColorsInRange(j, ml - j);
											SetTextColorAt(j, highlight_comment);
											j += ml - j;
										}
									}
									else if (next == '/')
									{
										int i_end = j + 1;
										i_end = orig_spaces.IndexOf("\n", i_end);
										if (i_end >= 0)
										{
											RemoveTextColorsInRange(j, i_end - j);
											SetTextColorAt(j, highlight_comment);
											SetTextColorAt(i_end, highlight_text);
											j = i_end;
										}
										else
										{
											RemoveTextColorsInRange(j, ml - j);
											SetTextColorAt(j, highlight_comment);
											j += ml - j;
										}
									}
									break;
								}
								
								case '#':
								{
									if (highlight_comments == false)
										break;
									
									// shell-style comments
									int i_end = j + 1;
									i_end = orig_spaces.IndexOf("\n", i_end);
									if (i_end >= 0)
									{
										RemoveTextColorsInRange(j, i_end - j);
										SetTextColorAt(j, highlight_comment);
										SetTextColorAt(i_end, highlight_text);
										j = i_end;
									}
									else
									{
										RemoveTextColorsInRange(j, ml - j);
										SetTextColorAt(j, highlight_comment);
										j += ml - j;
									}
									break;
								}
								
								case '?':
								{
									if (next == '>')
									{
										// is plain html here
										if (highlight_ptags)
											HighlightRange(ref orig_spaces, j, 2, highlight_phptag, highlight_text);
										to_line = j + 2;
										in_php = false;
										j += 1;
									}
									break;
								}
								
							}
						}
						// number search
						else if (highlight_numbers && curr >= '0' && curr <= '9')
						{
							number_start = j;
							numbering = true;
							in_literal = true;
						}
						else if (highlight_numbers && (curr == '-' || curr == '.') && (next >= '0' && next <= '9'))
						{
							number_start = j;
							numbering = true;
							in_literal = true;
						}
					}
				} else {
					// Outside <? ... ?> everything is plain text. The range from the previous ?>
					// up to the next <? is reset to the text colour.
					int idx = orig_spaces.IndexOf("<?", j);
					if (idx < 0)
						break;	// done, no more php code blocks!
					if (idx > to_line)
					{
						RemoveTextColorsInRange(to_line, idx - to_line);
						SetTextColorAt(to_line, highlight_text);
					}
					int ptag_length = 2;
					// "<?php" is coloured as a 5-char tag, "<?" as 2.
					if (idx + 5 <= orig_spaces.Length && orig_spaces.Substring(idx + 2, 3).ToLower() == "php")
					{	// make sure to include the end of "<?php", too
						ptag_length += 3;
					}
					if (highlight_ptags)
						HighlightRange(ref orig_spaces, idx, ptag_length, highlight_phptag, highlight_text);
					in_php = true;
					j = idx + 1;
				}
			}

			// check last heredoc or number
			// not sure why we need the +1 after the j in these two..., but it works... and we don't overshoot the length of hText...
			if (heredocing)
			{
				RemoveTextColorsInRange(heredoc_start, j + 1 - heredoc_start);
				SetTextColorAt(heredoc_start - heredoc_end_symbol.Length, highlight_constant);
				SetTextColorAt(heredoc_start, highlight_string);
				heredocing = false;
			} else if (numbering) {
				RemoveTextColorsInRange(number_start, j + 1 - number_start);
				SetTextColorAt(number_start, highlight_number);
				numbering = false;
			}
			if (j >= to_line && in_php == false)
			{
				RemoveTextColorsInRange(to_line, orig_spaces.Length - to_line);
				SetTextColorAt(to_line, highlight_text);
			}
			
			// update the colors
			colorcode_a.Clear();
			// The paint loop walks the colour keys in ascending order, so they must be re-sorted
			// after every pass.
			colorcode_a.AddRange(colorcodes.Keys);
			colorcode_a.Sort();
			Invalidate();
			highlighting = false;
		}
		
		private void HighlightRange(ref string input, int start, int length, Color start_color, Color end_color)
		{
			RemoveTextColorsInRange(start, length - 1);
			SetTextColorAt(start, start_color);
			// If the range ends right before a newline, the reset key goes after the newline. Keys
			// must not sit on a '\n' that the paint loop steps over.
			if (start + length < input.Length && input[start + length] == '\n')
				length++;
			// Does not overwrite a key that an earlier range already put here.
			if (colorcodes.ContainsKey(start + length) == false)
				SetTextColorAt(start + length, end_color);
		}
		
		/// <summary>
		/// Finds the number of escape characters (\) before a specified position in the the specified input string
		/// </summary>
		private int NumBackslashesBefore(ref string input, int position)
		{
			int ret = 0;
			// Stops at index 1, so a backslash at index 0 is never counted.
			for (int i = position - 1; i > 0; i--)
			{
				if (input[i] != '\\')
					break;
				ret++;
			}
			return ret;
		}
		#endregion
		#region Intellisense
		/// <summary>
		/// The character index that the current class tooltip is being displayed at
		/// </summary>
		private int completion_show_at = 0;
		private string completion_last_class = "";
		
		private void ShowClassCompletion(string classname, string current, int char_index) {
			if (code_completion == false)
				return;
			
			if (completion_classes.ContainsKey(classname))
			{
				completion_show_at = char_index;
				completion_last_class = classname;
				Hashtable ht = (Hashtable)completion_classes[classname];
				ArrayList ar = new ArrayList(ht.Keys);
				
				ar.Sort();
				// While the list is already open, items are kept and only the selection follows
				// the typed prefix.
				if (completion_box.Visible == false)
					completion_box.Items.Clear();
				
				completion_box.Font = text_font;
				
				bool completion_selected = false;
				int completion_width = 0;
				Graphics g = CreateGraphics();
				for (int i = 0; i < ar.Count; i++)
				{
					string varname = (string)ar[i];
					string fname = (string)ht[varname];
					
					string res = "";
					// List entries get a "fun " or "var " prefix. CompleteClassHint depends on
					// that single space to strip it.
					if (fname.StartsWith("function "))
					{
						res = "fun " + varname;
					}
					else {
						res = "var " + varname;
					}
					
					if (completion_box.Visible == false)
					{
						SizeF sz = g.MeasureString(res, completion_box.Font, int.MaxValue);
						if (sz.Width > completion_width)
							completion_width = (int)(sz.Width + 20f);
						completion_box.Items.Add(res);
					}
					if (completion_selected == false && varname.ToLower().StartsWith(current.ToLower()))
					{
						completion_box.SelectedIndex = completion_box.Items.IndexOf(res);
						completion_selected = true;
					}
				}
				if (completion_box.Visible == false)
				{
					completion_box.Width = completion_width;
					completion_box.SelectedIndex = 0;
					completion_box.BringToFront();
				}
				
				UpdateCompletionBoxPosition();
				completion_box.Visible = true;
			}
		}
		
		private void UpdateCompletionBoxPosition() {
			int line_num = GetLineNumFromCharacterIndex(completion_show_at);
			int char_idx = completion_show_at - GetLineStartIndex(line_num);
			string line = GetLine(line_num);
			string subs = line.Substring(0, char_idx);
			float fWidth = GetFontWidth();
			float x = GetFontWidth(subs);
			x -= hScrollbar.Value * GetFontWidth();
			int line_num_2 = line_num - vScrollbar.Value;
			completion_box.Left = (int)(x + line_number_col_width - fWidth * 4);
			// Places the list above the line when it would run past the bottom edge.
			if ((line_num_2 + 1) * text_font.Height + completion_box.Height > Height - hScrollbar.Height)
				completion_box.Top = line_num_2 * text_font.Height - completion_box.Height - (int)hint_border_size;
			else
				completion_box.Top = (line_num_2 + 1) * text_font.Height;
		}

		private void CompleteClassHint() {
			if (code_completion == false)
				return;
			
			if (completion_box.SelectedItem != null)
			{
				// Replaces the member name typed since the last '>' with the chosen item. The "fun
				// " or "var " prefix is stripped up to the first space.
				int arrow_idx = hText.LastIndexOf(">", SelectionStart);
				if (arrow_idx >= 0)
				{
					string the_str = (string)completion_box.SelectedItem;
					the_str = the_str.Substring(the_str.IndexOf(" ") + 1);
					Select(completion_show_at, SelectionStart - 1 - arrow_idx);
					TypeText(the_str);
				}
			}
			
			HideAllHints();
		}
		
		private void HideClassCompletion()
		{
			completion_box.Visible = false;
		}
		
		private bool hint_is_visible = false;
		private float hint_border_size = 2;
		private int hint_show_at = 0;
		private string hint_text = "";
		private void ShowHintFor(string classname, string current, int char_index)
		{
			if (code_completion == false)
				return;
			if (completion_classes.ContainsKey(classname))
			{
				Hashtable ht = (Hashtable)completion_classes[classname];
				if (ht.Contains(current))
				{
					hint_show_at = char_index;
					hint_text = (string)ht[current];
					// Variables never get a call tip, because the tip shows a function signature.
					if (hint_text.StartsWith("var ") == false)
						hint_is_visible = true;
				}
			}
		}
		private void ShowHintFor(string[] classes, string current, int char_index)
		{
			if (code_completion == false)
				return;
			
			foreach (string classname in classes)
			{
				if (completion_classes.ContainsKey(classname))
				{
					Hashtable ht = (Hashtable)completion_classes[classname];
					if (ht.Contains(current))
					{
						hint_show_at = char_index;
						hint_text = (string)ht[current];
						if (hint_text.StartsWith("var ") == false)
							hint_is_visible = true;
						return;
					}
				}
			}
		}
		
		private void HideHint() {
			hint_is_visible = false;
		}
		
		private void HideAllHints() {
			HideClassCompletion();
			HideHint();
		}
		
		// DON'T PUT THESE IN ANOTHER THREAD, BECAUSE THEY STORE REFERENCE IN THE UI THREAD CLASSES
		private void ResetCodeCompletion()
		{
			completion_classes.Clear();
			included_files.Clear();
			LoadCompletionResources();
		}
		
		/// <summary>
		/// Keeps only the built-in "global" table. Everything parsed from the document and its
		/// includes is rebuilt on the next parse.
		/// </summary>
		private void UpdateCodeCompletionReset()
		{
			// ok for this function, we want to remove local variables and "main_" functions only...
			// everything else, however, will be kept in place
			
			// remove local variables and "main" world
			ArrayList removeus = new ArrayList(completion_classes.Keys);
			foreach (string rm in removeus)
			{
				if (rm != "global")
					completion_classes.Remove(rm);
			}
			completion_constants.Clear();
			completion_constants.Add("__LINE__");
			completion_constants.Add("__FILE__");
			completion_constants.Add("__FUNCTION__");
			completion_constants.Add("__CLASS__");
			completion_constants.Add("__METHOD__");
			//file stuff too
			included_files.Clear();
		}
		
		/// <summary>
		/// Loads the built-in values for keywords, constants, and functions. These values are then parsed and browsable by the
		/// user during the code entry process.
		/// </summary>
		private void LoadCompletionResources()
		{
			if (code_completion == false)
				return;
			
			// these are now loaded along with the executable (kind of)
			if (File.Exists(Application.StartupPath + "\\functions.list"))
			{
				FileStream file = File.Open(Application.StartupPath + "\\functions.list", FileMode.Open,
				                            FileAccess.Read, FileShare.Read);
				byte[] buf = new byte[file.Length];
				file.Read(buf, 0, (int)file.Length);
				file.Close();
				string contents = System.Text.Encoding.UTF8.GetString(buf);
				string[] funcs = contents.Split('\n');
				for (int i = 0; i < funcs.Length; i++)
					if (funcs[i].Trim().Length > 0)
						AddFunction("global", funcs[i].Trim());
			}
			
			if (File.Exists(Application.StartupPath + "\\keywords.list"))
			{
				FileStream file = File.Open(Application.StartupPath + "\\keywords.list", FileMode.Open,
				                            FileAccess.Read, FileShare.Read);
				byte[] buf = new byte[file.Length];
				file.Read(buf, 0, (int)file.Length);
				file.Close();
				string contents = System.Text.Encoding.UTF8.GetString(buf);
				keywords.Clear();
				string[] links = contents.Split('\n');
				for (int i = 0; i < links.Length; i++)
					if (links[i].Trim().Length > 0)
						keywords.Add(links[i].Trim());
			}
		}
		
		/// <summary>
		/// Creates tidbits of data for functions for the specified that class. The variable is read as being a function
		/// if it start with "function", or is denoted as being an instance variable if it starts with "var"
		/// </summary>
		/// <param name="classname">The classname which the field should be binded to</param>
		/// <param name="function">The function name of the entry</param>
		private void AddFunction(string classname, string function)
		{
			string name = "";
			// "var x" entries are keyed by the name after "var ". Other entries are keyed by the
			// text before '(' and stored with a "function " prefix. An entry without '(' is
			// dropped, because Substring throws on the -1 index.
			if (function.StartsWith("var ")) {
				try {
					name = function.Substring(4);
				} catch {
					return;
				}
			} else {
				try {
					name = function.Substring(0, function.IndexOf("("));
				} catch {
					return;
				}
				function = "function " + function;
			}
			
			Hashtable ht;
			if (completion_classes.ContainsKey(classname))
				ht = (Hashtable)completion_classes[classname];
			else
				ht = new Hashtable();
			
			// A later definition with the same name replaces the earlier one.
			if (ht.ContainsKey(name))
				ht[name] = function;
			else
				ht.Add(name, function);
			
			if (completion_classes.ContainsKey(classname))
				completion_classes[classname] = ht;
			else
				completion_classes.Add(classname, ht);
		}
		
		
		/// <summary>
		/// See <seealso cref="ParseCodeForCompletion(string, bool)"/>
		/// </summary>
		private void ParseCodeForCompletion() {
			ParseCodeForCompletion(hText, true);
		}

		/// <summary>
		/// The main PHP code parser until. This works in conjunction with the other Parse functions.
		/// This code also checks included files to allow classes and objects that are not defined in the current window to be
		/// parsed and rehighlighted like code in the current window.
		/// </summary>
		/// <param name="code">The PHP code to parse. Newlines must be normalized to the \n character for internal processing.</param>
		/// <param name="is_local">Whether the code belongs to the current window</param>
		private void ParseCodeForCompletion(string code, bool is_local) {
			if (code_completion == false)
				return;
			
			// Only the open document resets the tables. Included files add to them.
			if (is_local)
				UpdateCodeCompletionReset();
			
			// first regex takes care of all the includes
			Regex inc_re = new Regex("(include|require|include_once|require_once)(.*?)(\"|')(.*?)(\"|')",
			                         RegexOptions.Multiline | RegexOptions.Compiled);
			MatchCollection mc = inc_re.Matches(code);
			for (int i = 0; i < mc.Count; i++)
			{
				string the_file = inc_re.Replace(mc[i].Value, "$4");
				
				ParseIncludedFile(the_file);
			}
			
			// second regex takes care of all defined constants
			Regex con_re = new Regex(@"define\(([ \t\n]*)(""|')([A-Za-z0-9_]*)(""|')",
			                                        RegexOptions.Compiled);
			mc = con_re.Matches(code);
			for (int i = 0; i < mc.Count; i++)
			{
				string constant_name = con_re.Replace(mc[i].Value, "$3");
				if (completion_constants.Contains(constant_name) == false)
					completion_constants.Add(constant_name);
			}
			
			// Strings, escaped quotes and comments are blanked first, so braces inside them do not
			// affect ParseBlock's brace matching.
			code = code.Replace("\\\"", "");						// kill off escaped quotes first
			code = Regex.Replace(code, @"""(.*?)""", "\"\"", RegexOptions.Multiline | RegexOptions.Compiled);	// kill off strings
			code = Regex.Replace(code, @"'(.*?)'", "''", RegexOptions.Multiline | RegexOptions.Compiled);
			code = Regex.Replace(code, @"//(.*?)\n", "", RegexOptions.Multiline | RegexOptions.Compiled);	// kill off line comments
			
			for (int i = 0; i < code.Length; i++)
			{
				int slashindex = code.IndexOf("/*", i);
				if (slashindex < 0)
					break;
				int finindex = code.IndexOf("*/", slashindex + 2);
				if (finindex < 0)
					break;
				code = code.Substring(0, slashindex) + code.Substring(finindex + 2);
			}
			
			ParseBlock(code, "main");
		}
		
		private bool BracketsAreEvent(string code) {
			int bracketbalance = 0;
			for (int q = 0; q < code.Length; q++)
			{
				char c = code[q];
				if (c == '{')
					bracketbalance++;
				else if (c == '}')
					bracketbalance--;
			}
			if (bracketbalance == 0)
				return true;
			return false;
		}
		
		private void ParseBlock(string code, string classname) {
			if (code_completion == false)
				return;
			
			// Parsing stops when '{' and '}' are unbalanced, since block boundaries could not be
			// found reliably.
			if (!BracketsAreEvent(code))
				return;	// this means we'd parse screwy code
			
			for (int i = 0; i < code.Length; i++)
			{	// look for classes
				int readStart = code.IndexOf("{", i);
				if (readStart < 0)
					return;
				int balance = 0;
				int readEnd = readStart;
				// balance counts nested braces. The block ends at the '}' that brings it back to
				// zero.
				for (int j = readStart + 1; j < code.Length; j++)
				{
					char c = code[j];
					if (c == '{')
						balance++;
					else if (c == '}')
					{
						if (balance == 0)
						{
							readEnd = j + 1;
							break;
						}
						balance--;
					}
				}
				
				// READ THE BLOCK
				string block = code.Substring(readStart, readEnd - readStart);
				// READ THE STUFF BEFORE THE BLOCK...
				string before = code.Substring(i, readStart - i);
				
				Regex find_functions = new Regex(@"([ \t\n]*)function([ \t\n]+)([A-Za-z0-9_]*)([ \t\n]*)\((.*?)\)",
				                                 RegexOptions.Compiled);
				Regex find_classes = new Regex(@"([ \t\n]*)class([ \t\n]+)([A-Za-z0-9_]*)([ \t\n]*)",
				                               RegexOptions.Compiled);
				
				string[] lines = before.Split('\n');
				// The lines before a block are scanned bottom-up. The closest function or class
				// header decides what the block is. A class block is parsed again for its methods
				// and "var $x" fields.
				for (int q = lines.Length - 1; q >= 0; q--)
				{
					string line = lines[q];		// last line of non-bracketed text is purposefully worked on the first
					if (find_functions.IsMatch(line))
					{
						string the_function = find_functions.Match(line).Groups[3].Value;
						string the_args = find_functions.Match(line).Groups[5].Value;
						the_args = the_args.Replace("\t", "");
						the_args = the_args.Replace(" ", "");
						the_args = the_args.Replace(",", ", ");
						the_args = Regex.Replace(the_args, @"=.*?,", ",", RegexOptions.Compiled);
						the_args = Regex.Replace(the_args, @"=.*?$", "", RegexOptions.Compiled);
						AddFunction(classname, the_function + "(" + the_args + ")");
						break;
					} else if (find_classes.IsMatch(line)) {
						string the_classname = find_classes.Match(line).Groups[3].Value;
						ParseBlock(block.Substring(1, block.Length - 2), the_classname);
						ParseClassVariables(the_classname, block.Substring(1, block.Length - 2));
						break;
					}
				}
				
				// continue searching after the block we just read
				i = readEnd;
			}
		}
		
		private void ParseIncludedFile(string filename)
		{
			if (code_completion == false)
				return;
			
			// check to see if the file exists based on it's given path
			if (File.Exists(filename))
			{
				// included_files records each parsed file, so include cycles between files stop
				// here.
				if (included_files.Contains(filename) == false)
				{
					FileStream incSR = File.Open(filename, FileMode.Open,
					                             FileAccess.Read, FileShare.Read);
					byte[] buf = new byte[incSR.Length];
					incSR.Read(buf, 0, (int)incSR.Length);
					incSR.Close();
					string contents = System.Text.Encoding.UTF8.GetString(buf);
					// normalize the newlines
					contents = contents.Replace("\r\n", "\n");
					contents = contents.Replace("\r", "\n");
					
					included_files.Add(filename);
					
					ParseCodeForCompletion(contents, false);
				}
			}
			// check to see if the file exists based on our own path + the given path
			else if (current_file_path.Length > 0 && filename.StartsWith(current_file_path) == false)
			{
				ParseIncludedFile(current_file_path + filename);
			}
			// specified file does not exist
		}
		
		private void ParseClassVariables(string classname, string code)
		{
			Regex find_class_vars = new Regex(@"var([ \t\n]*)\$([A-Za-z0-9_]*)",
			                                  RegexOptions.Compiled);
			MatchCollection mc = find_class_vars.Matches(code);
			for (int i = 0; i < mc.Count; i++)
			{
				AddFunction(classname, "var " + find_class_vars.Replace(mc[i].Value, "$2"));
			}
		}
		#endregion
		#region CompletionListBox Events Relaying
		private void completion_box_DoubleClick(object sender, System.EventArgs e) {
			CompleteClassHint();
			Focus();
		}

		private void completion_box_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			Focus();
			e.Handled = false;
			OnKeyPress(e);
		}
		
		private void completion_box_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			Focus();
			e.Handled = false;
			OnKeyDown(e);
		}
		
		private void completion_box_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			Focus();
			e.Handled = false;
			OnKeyUp(e);
		}
		#endregion
		#region Drag Support
		/// <summary>
		/// Where the mouse was clicked before we got to drag/drop operations
		/// </summary>
		private int drag_click_at = -1;
		
		// these are used to determine if a drag has happened within this window or if it left
		private bool is_local_drag = false;
		private bool was_local_drag = false;
		private bool in_drag = false;
		private int current_drag_index = 0;
		
		// track where things formerly placed down have moved
		private int drag_added_at = -1;
		private string drag_added_string = "";
		
		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			
			drag_added_at = -1;
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				// hey this has some text... remember to allow it to be dropped from what it came
				// from, but never if it came from elsewhere (winsplit)
				Point cpoint = PointToClient(new Point(e.X, e.Y));
				
				if (PointIsOverText(cpoint.X, cpoint.Y))
				{
					in_drag = true;
				} else {
					in_drag = false;
				}
			} else {
				in_drag = false;
			}
			
			Invalidate();
		}
		
		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			
			drag_added_at = -1;
			in_drag = false;
			Invalidate();
		}
		
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			
			drag_added_at = -1;
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				Point cpoint = PointToClient(new Point(e.X, e.Y));
				if (PointIsOverText(cpoint.X, cpoint.Y))
				{
					// these if's live on the edge
					if (cpoint.Y > Height - hScrollbar.Height - text_font.Height)
					{
						ScrollVertical(3);
					}
					if (cpoint.Y < 0)
					{
						ScrollVertical(-3);
					}
					if (cpoint.X > Width - vScrollbar.Width - GetFontWidth())
					{
						ScrollHorizontal(3);
					}
					if (cpoint.X < line_number_col_width + GetFontWidth())
					{
						ScrollHorizontal(-3);
					}
					
					current_drag_index = PointToCharacterIndex(cpoint.X, cpoint.Y);
					// disallow local drags if the current point is inside the selection
					// note: we can still drop out when is_local_drag is false
					if (is_local_drag)
					{
						int fs = 0;
						int fst = 0;
						if (SelectionLength < 0)
						{
							fs = SelectionStart + SelectionLength;
							fst = SelectionStart;
						}
						else
						{
							fs = SelectionStart;
							fst = SelectionStart + SelectionLength;
						}
						// Dropping a selection onto itself is refused.
						if (current_drag_index >= fs && current_drag_index <= fst)
						{	// disallow this drop operation
							e.Effect = DragDropEffects.None;
							return;
						}
					}
					
					e.Effect = DragDropEffects.Move;
					in_drag = true;
					Invalidate();
				} else {
					// dragging over the linenumber thingie, so disallow the drop
					e.Effect = DragDropEffects.None;
				}
			}
			else if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// someone is dragging a file over
				e.Effect = DragDropEffects.All;
			}
			else {
				e.Effect = DragDropEffects.None;
			}
		}
		
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{	// we can still drop from waiting in OnDragOver if it's a local drag. it's legal
				Point cpoint = PointToClient(new Point(e.X, e.Y));
				if (PointIsOverText(cpoint.X, cpoint.Y))
				{
					current_drag_index = PointToCharacterIndex(cpoint.X, cpoint.Y);
					string text = (string)e.Data.GetData(DataFormats.StringFormat);
					// insert the text manually, because setting hText.Insert... does not allow us to undo it
					if (!was_local_drag)
						InsertText(text, current_drag_index);
					drag_added_at = current_drag_index;
					drag_added_string = text;
				}
			}
			in_drag = false;
			Invalidate();
			
			base.OnDragDrop(e);
		}
		
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			if (e.Action != DragAction.Continue)
			{
				// was_local_drag is set when the drag ends, before DoDragDrop returns to
				// OnMouseMove.
				was_local_drag = is_local_drag;
				is_local_drag = false;
			}
			
			// The base handler still runs for every drag action.
			base.OnQueryContinueDrag (e);
		}
		#endregion
		#region Printing Methods
		public void PrintPreview() {
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PHPNotepadForm));
			ppd = new PrintPreviewDialog();
			ppd.Document = print_document;
			ppd.Height = Parent.Height;
			ppd.Width = Parent.Width;
			ppd.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			ppd.UseAntiAlias = false;
			ppd.BringToFront();
			System.Drawing.Printing.PrintController controller = print_document.PrintController;
			ppd.ShowDialog();
			print_document.PrintController = controller;
		}

		public void Print()
		{
			System.Drawing.Printing.PrintController controller = print_document.PrintController;
			if (print_dialog.ShowDialog() == DialogResult.OK)
				print_document.Print();
			print_document.PrintController = controller;
		}
		
		public void ShowPageSetup()
		{
			print_setup_dialog.ShowDialog();
		}
		
		private bool print_word_wrap = false;
		private bool print_line_numbers = false;
		
		/// <summary>
		/// Gets or sets whether long lines are wrapped when printing
		/// </summary>
		public bool Print_WordWrap
		{
			get { return print_word_wrap; }
			set { print_word_wrap = value; }
		}
		
		/// <summary>
		/// Gets or sets whether line numbers are printed
		/// </summary>
		public bool Print_LineNumbers
		{
			get { return print_line_numbers; }
			set { print_line_numbers = value; }
		}
		
		private void print_document_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			
			float fWidth = e.Graphics.MeasureString("m", print_font, int.MaxValue, sformat).Width;
			float fHeight = print_font.GetHeight(e.Graphics);
			
			// formulate a new string format for the page based on the current report
			StringFormat new_sformat = (StringFormat)StringFormat.GenericTypographic.Clone();
			new_sformat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			
			float[] tabstops = new float[64];
			int i;
			for (i = 0; i < 64; i++)
				tabstops[i] = fWidth * tab_width;
			new_sformat.SetTabStops(0, tabstops);
			
			// print_last_completed_line starts at -1, so the first page begins at line 0. A
			// wrapped line that does not fit is carried to the next page through
			// print_partial_line_data and print_partial_line_idx.
			int lineinfo = hText_lines.Length;
			// Lines per page = floor(margin height / line height).
			int linecount = (int)Math.Floor((e.MarginBounds.Height / fHeight));
			float line_number_col = ((lineinfo.ToString().Length * fWidth) + fWidth);
			
			float local_left = e.MarginBounds.Left;
			float local_top = e.MarginBounds.Top;
			float local_width = e.MarginBounds.Width;
			float local_width_adjusted = local_width - fWidth;
			
			if (print_line_numbers) {
				local_left += line_number_col;
				local_width -= line_number_col;
				local_width_adjusted -= line_number_col;
			}
			
			// Lines are drawn in rectangles of height 0, which bounds them only in width. Mono's
			// printer graphics drop a line whose rectangle is lower than the line is in printer dots.
			string linestr = null;
			SolidBrush sb = new SolidBrush(Color.Black);
			
			float fpos = 0;
			int finished_lines = 0;
				
			if (print_partial_line_data.Length > 0)
			{
				// do a partial line draw (ugh)
				float fdlength = print_partial_line_data.Length * fWidth;
				if (fdlength > local_width_adjusted && print_word_wrap == true)
				{	// issue a word wrap
					while (print_partial_line_idx < print_partial_line_data.Length)
					{
						if (finished_lines >= linecount)
						{
							break;
						}
						// Wrapped chunks are a fixed number of "m" widths, rounded up.
						int new_chars = (int)Math.Ceiling(local_width_adjusted / fWidth);
						if (print_partial_line_idx + new_chars > print_partial_line_data.Length)
						{
							new_chars = print_partial_line_data.Length - print_partial_line_idx;
						}
						string smaller_buffer = print_partial_line_data.Substring(print_partial_line_idx, new_chars);
						print_partial_line_idx += new_chars;
						
						fpos = local_top + (finished_lines * fHeight);
						e.Graphics.DrawString(smaller_buffer, print_font, sb, new RectangleF(local_left, fpos, local_width, 0),
						                      new_sformat);
						
						finished_lines++;
					}
				}
				else {
					fpos = local_top + (finished_lines * fHeight);
					e.Graphics.DrawString(print_partial_line_data, print_font, sb, new RectangleF(local_left, fpos, local_width,
					                                                                              0), new_sformat);
					print_partial_line_idx = print_partial_line_data.Length;
					finished_lines++;
				}

				if (print_partial_line_idx >= print_partial_line_data.Length)
					print_partial_line_data = "";
			}

			for (i = print_last_completed_line + 1; i < lineinfo; i++)
			{
				if (finished_lines >= linecount)
				{
					// Steps back so the next page resumes at the first line not printed.
					i--;
					break;	// if we finish on the last line properly, we can begin on the next line
				}
				linestr = hText_space_lines[i];
				
				fpos = local_top + (finished_lines * fHeight);
				if (print_line_numbers)
					e.Graphics.DrawString((i+1).ToString().PadLeft(lineinfo.ToString().Length, '0'), print_font, sb, local_left - line_number_col, fpos, new_sformat);
				float fdlength = linestr.Length * fWidth;
				if (fdlength > local_width_adjusted && print_word_wrap == true)
				{	// issue a word wrap
					int new_start = 0;
					while (new_start < linestr.Length)
					{
						if (finished_lines >= linecount)
						{
							print_partial_line_data = linestr;
							print_partial_line_idx = new_start;
							break;
						}
						int new_chars = (int)Math.Ceiling(local_width_adjusted / fWidth);
						if (new_start + new_chars > linestr.Length)
						{
							new_chars = linestr.Length - new_start;
						}
						string smaller_buffer = linestr.Substring(new_start, new_chars);
						new_start += new_chars;
						
						fpos = local_top + (finished_lines * fHeight);
						e.Graphics.DrawString(smaller_buffer, print_font, sb, new RectangleF(local_left, fpos, local_width, 0),
						                      new_sformat);
						
						finished_lines++;
					}
				}
				else {
					e.Graphics.DrawString(linestr, print_font, sb, new RectangleF(local_left, fpos, local_width, 0), new_sformat);
					finished_lines++;
				}
			}
			if (print_line_numbers)
			{
				line_number_col -= fWidth / 2;		// normalize this since there is no spillover
				using (Pen pen = new Pen(sb, 1))
					e.Graphics.DrawLine(pen, e.MarginBounds.Left + line_number_col, e.MarginBounds.Top,
					                    e.MarginBounds.Left + line_number_col, e.MarginBounds.Top + (finished_lines * fHeight));
			}
			
			print_last_completed_line = i;

			print_current_page++;
			if (print_last_completed_line < hText_lines.Length)
			{
				e.HasMorePages = true;
			}
			else
				e.HasMorePages = false;
			sb.Dispose();
			new_sformat.Dispose();
		}

		private void print_document_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			print_current_page = 1;
			print_last_completed_line = -1;
			print_partial_line_data = "";
			print_partial_line_idx = 0;
			string fname = CurrentFilename;
			if (fname == null || fname.Length < 1)
				fname = "Untitled";
			// The print job name is the file name without its folder, or "Untitled".
			int l = fname.LastIndexOf("\\");
			if (l >= 0)
				fname = fname.Substring(l + 1);
			print_document.DocumentName = fname;
		}
		
		/// <summary>
		/// Gets or sets the font to be used when printing
		/// </summary>
		public Font PrintFont
		{
			get { return print_font; }
			set
			{
				print_font = value;
			}
		}
		#endregion
		#region Variable Publics
		private string current_filename = "";

		/// <summary>
		/// The current filename of the control.
		/// </summary>
		public string CurrentFilename
		{
			get { return current_filename; }
			set
			{
				current_filename = value;
				if (current_filename != null)
				{
					// current_file_path keeps the trailing separator. "C:\a\b.php" gives "C:\a\",
					// so an include name can be appended directly.
					string n = current_filename;
					int lidx = n.LastIndexOfAny("/\\".ToCharArray());
					if (lidx >= 0)
					{
						if (lidx < current_filename.Length - 1)
							lidx++;
						current_file_path = current_filename.Substring(0, lidx);
					}
					else
						current_file_path = "";
				} else 
					current_file_path = "";
			}
		}
		private string current_file_path = "";

		/// <summary>
		///	Gets or sets a value indicating whether or not the control should perform "intellisense" like completion for variables and functions in the buffer
		/// </summary>
		public bool PerformCodeCompletion
		{
			get { return code_completion; }
			set
			{
				code_completion = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to accept drag and drop operations
		/// </summary>
		public bool AcceptDragAndDrop
		{
			get { return this.AllowDrop; }
			set 
			{
				this.AllowDrop = value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Gets or sets the tab width size. This value is in characters, which is used to calculate the closest tab stopper.
		/// Most assuredly, you should leave this value at 8 :).
		/// </summary>
		public int TabWidth
		{
			get { return tab_width; }
			set
			{
				tab_width = value;
				UpdateScrollbars();
				GenerateStringFormat();
				FinalizeHText();
				HighlightCode();
				Invalidate();
			}
		}
		
		/// <summary>
		/// Gets or sets the width of the right margin's page width. This calculation is used to draw the bar across for PerformPageWidth
		/// </summary>
		public int PageWidth
		{
			get { return page_width; }
			set
			{
				page_width = value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Gets or sets the font used to display the text.
		/// </summary>
		public Font DisplayFont
		{
			get { return text_font; }
			set {
				text_font = value;
				UpdateScrollbars();
				GenerateStringFormat();
				Invalidate();
			}
		}
		#endregion
		
		#region POINTAPI
		[DllImport("user32.dll")]
		private static extern int GetCursorPos(ref POINTAPI point);

		private struct POINTAPI
		{
			public int x;
			public int y;
		}
		#endregion
	}
}
