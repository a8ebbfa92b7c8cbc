using System.Windows.Forms;

namespace PHPNotepad
{
	/// <summary>
	/// The member list that SyntaxBox_Control shows after "->"; a plain list box whose keys the
	/// control relays to itself.
	/// </summary>
	public class CompletionListBox : System.Windows.Forms.ListBox
	{
	}
}
