/*
 * Two-value enum naming Up or Down as a find direction.
 */
using System.Windows.Forms;

namespace PHPNotepad
{
	public enum FindForm_Direction { Up, Down }
}
