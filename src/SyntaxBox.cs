/*
 * Declares undo record types: an operation kind plus position, length and text.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PHPNotepad
{
	public enum SyntaxBox_UndoType { insert, overwrite, remove, move }
	public struct SyntaxBox_Undo
	{
		public SyntaxBox_UndoType undo_type;
		public int position;
		public int length;
		public string text;
	}
}
