/*
 * Declares a delegate for selection-changed events taking sender and EventArgs.
 */
using System;

namespace PHPNotepad
{
	public delegate void SelectionChangedEventHandler(object sender, EventArgs e);
}
