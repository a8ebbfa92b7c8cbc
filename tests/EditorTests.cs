/*
 * Tests of typing behaviour in SyntaxBox_Control: indentation, closing of brackets and quotes,
 * block indent with Tab, keyboard and mouse selection, syntax colours, and code completion. Input
 * goes through Type, Key and Call, where Call invokes the control's own handlers such as OnKeyDown
 * by name. Results are read back as text, selection, cursor position or, for colours, pixels of a
 * drawn bitmap. Private state such as the call tip is read with Field.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PHPNotepad;
using Xunit;
using static PHPNotepad.Tests.Helpers;

namespace PHPNotepad.Tests
{
	public class EditorTests
	{
		[Fact]
		public void TypingIndentsAfterBraceAndDedentsClosingBrace()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				Type(editor, "if ($a) {");
				Key(editor, Keys.Enter);
				Type(editor, "x;");
				Key(editor, Keys.Enter);
				Type(editor, "}");
				// Enter after a line ending in { indents the next line with one tab, and typing }
				// on that line removes the tab again.
				Assert.Equal("if ($a) {\n\tx;\n}", editor.GetText());
				// Backspace removes only the brace and leaves an empty line, which shows the tab
				// was really removed. Delete at the end of the text changes nothing.
				Key(editor, Keys.Back);
				Key(editor, Keys.Home);
				Key(editor, Keys.Delete);
				Assert.Equal("if ($a) {\n\tx;\n", editor.GetText());
			}
		}

		[Fact]
		public void QuoteAutocompletionClosesBracketsAndQuotes()
		{
			using (PHPNotepadForm form = Start(Settings("options_quote_autocomplete", true)))
			{
				SyntaxBox_Control editor = Editor(form);
				Type(editor, "f(");
				// An opening bracket adds its partner and leaves the cursor between the two, at
				// index 2.
				Assert.Equal("f()", editor.GetText());
				Assert.Equal(2, editor.SelectionStart);
				Type(editor, "\"");
				Assert.Equal("f(\"\")", editor.GetText());
				Key(editor, Keys.End);
				Type(editor, " {");
				// A { typed at the end of a line opens a block with a newline, a tab and the
				// closing brace. The cursor ends at 9: seven characters, then the newline and the
				// tab.
				Assert.Equal("f(\"\") {\n\t\n}", editor.GetText());
				Assert.Equal(9, editor.SelectionStart);

				// a brace at the end of a line keeps the line that follows
				editor.SetText("a\nb");
				editor.Select(1, 0);
				Type(editor, "{");
				Assert.Equal("a{\n\t\n}\nb", editor.GetText());
			}
		}

		[Fact]
		public void TabAndShiftTabIndentEverySelectedLine()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				editor.SetText("a\nb\nc");
				editor.SelectAll();
				Key(editor, Keys.Tab);
				// Tab on a multi-line selection indents every line and keeps all of it selected;
				// Shift+Tab removes one tab per line.
				Assert.Equal("\ta\n\tb\n\tc", editor.GetText());
				Assert.Equal(editor.GetText(), editor.GetSelectedText());
				Key(editor, Keys.Tab | Keys.Shift);
				Assert.Equal("a\nb\nc", editor.GetText());
			}
		}

		[Fact]
		public void ShiftArrowsAndMouseSelectText()
		{
			using (PHPNotepadForm form = Start(Settings()))
			{
				SyntaxBox_Control editor = Editor(form);
				editor.SetText("one two\nthree\nfour");
				// Shift is pressed and released through OnKeyDown and OnKeyUp around the arrows,
				// so the selection comes from the held modifier.
				Call(editor, "OnKeyDown", new KeyEventArgs(Keys.ShiftKey));
				Key(editor, Keys.Right | Keys.Shift);
				Key(editor, Keys.Right | Keys.Shift);
				Call(editor, "OnKeyUp", new KeyEventArgs(Keys.ShiftKey));
				Assert.Equal("on", editor.GetSelectedText());

				// a click on the second line number selects that line, and gives the editor the
				// keyboard; the paint places the numbers
				editor.Refresh();
				// Focus is moved away first, so the click itself must give the keyboard back to
				// the editor.
				Find<TabControl>(form).Focus();
				int line_height = editor.DisplayFont.Height;
				// The point (2, line_height + 2) lies in the line-number margin, just inside the
				// second line.
				Call(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, line_height + 2, 0));
				Assert.True(editor.Focused);
				Call(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 2, line_height + 2, 0));
				Assert.Equal("three\n", editor.GetSelectedText());
			}
		}

		[Fact]
		public void HighlightingDrawsEachKindInItsConfiguredColour()
		{
			Color keyword = Color.FromArgb(0, 0, 255), str = Color.FromArgb(255, 0, 255), comment = Color.FromArgb(0, 160, 0);
			Color variable = Color.FromArgb(255, 128, 0), number = Color.FromArgb(0, 200, 200), tag = Color.FromArgb(200, 0, 0);
			ConfigurationManager cm = Settings("options_syntax_highlight_keyword", keyword, "options_syntax_highlight_string", str,
				"options_syntax_highlight_comment", comment, "options_syntax_highlight_variable", variable,
				"options_syntax_highlight_number", number, "options_syntax_highlight_phptag", tag);
			string file = TempFile("echo plain\n<?php\necho 'text';\n// note\n$var = 1234;");
			using (PHPNotepadForm form = Start(cm, file))
			{
				SyntaxBox_Control editor = Editor(form);
				Bitmap bitmap = new Bitmap(editor.Width, editor.Height);
				editor.DrawToBitmap(bitmap, new Rectangle(0, 0, editor.Width, editor.Height));
				Func<int, Color, bool> line_has = (line, colour) =>
				{
					int h = editor.DisplayFont.Height;
					for (int y = line * h; y < line * h + h; y++)
						for (int x = 30; x < 300; x++)
						{
							// the text is smoothed, so its pixels are near the colour
							Color p = bitmap.GetPixel(x, y);
							// A pixel counts when the summed R, G and B differences are under 60.
							// For example, (250, 5, 250) against (255, 0, 255) differs by 15.
							if (Math.Abs(p.R - colour.R) + Math.Abs(p.G - colour.G) + Math.Abs(p.B - colour.B) < 60)
								return true;
						}
					return false;
				};
				Assert.False(line_has(0, keyword));	// outside <?php nothing is coloured
				Assert.True(line_has(1, tag));
				Assert.True(line_has(2, keyword));
				Assert.True(line_has(2, str));
				Assert.True(line_has(3, comment));
				Assert.True(line_has(4, variable));
				Assert.True(line_has(4, number));
			}
		}

		[Fact]
		public void CompletionListsMembersAndShowsCallTips()
		{
			string dir = Path.GetDirectoryName(TempFile(""));
			// The library ends with an unclosed block comment, yet Lib and the variable $m above
			// it must still be found.
			File.WriteAllText(Path.Combine(dir, "lib_for_test.php"), "<?php\nclass Lib {\n\tfunction run($a, $b = 2) {\n\t}\n}\n$m = new Lib();\n/* never closed");
			string file = TempFile("<?php\ninclude \"lib_for_test.php\";\nclass Greeter {\n\tvar $name;\n\tpublic function hello($who) {\n\t}\n}\n$g = new Greeter();\n$l = new Lib();\n");
			using (PHPNotepadForm form = Start(Settings(), file))
			{
				SyntaxBox_Control editor = Editor(form);
				ListBox list = Find<CompletionListBox>(editor);
				editor.Select(editor.GetText().Length, 0);

				Type(editor, "$g->");
				Assert.True(list.Visible);
				// Members are listed with a "fun" or "var" prefix, hello before name.
				Assert.Equal(new object[] { "fun hello", "var name" }, new ArrayList(list.Items).ToArray());
				Type(editor, "h");
				Key(editor, Keys.Enter);
				Type(editor, "(");
				Assert.EndsWith("$g->hello(", editor.GetText());
				// Typing ( after the chosen method shows its signature as a call tip, read from
				// private fields.
				Assert.Equal("function hello($who)", Field(editor, "hint_text"));
				Assert.True((bool)Field(editor, "hint_is_visible"));

				Type(editor, ");\nstrlen(");
				// Built-in functions get call tips too.
				Assert.Equal("function strlen(string $string)", Field(editor, "hint_text"));

				// a class from an included file
				Type(editor, ");\n$l->");
				Assert.Equal(new object[] { "fun run" }, new ArrayList(list.Items).ToArray());
				// a variable made in an included file
				Key(editor, Keys.Escape);
				Type(editor, "run();\n$m->");
				Assert.Equal(new object[] { "fun run" }, new ArrayList(list.Items).ToArray());
			}
		}
	}
}
