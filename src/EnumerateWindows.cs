/*
 * Finds a visible top-level window owned by a given process id. The constructor runs the whole
 * search synchronously through EnumWindows, and the EvalWindow callback stores the first matching
 * handle in m_hwnd and sets found, so callers read those fields after construction.
 */
using System.Runtime.InteropServices;

namespace PHPNotepad
{
	public class EnumerateWindows
	{
		public const int GWL_STYLE = -16;
		public const long WS_VISIBLE = 0x10000000;

		public int m_pid = 0;
		public int m_hwnd = 0;
		public bool found = false;

		public delegate bool EnumWindowsProc(int hWnd, int lParam);
		[DllImport("user32.dll")]
		private static extern int EnumWindows(EnumWindowsProc ewp, int lParam);
		[DllImport("user32.dll")]
		private static extern int GetWindowThreadProcessId(int hwnd, ref int pid);
		[DllImport("user32.dll")]
		private static extern long GetWindowLong(int hWnd, int nIndex);


		public EnumerateWindows(int pid)
		{
			m_pid = pid;
			EnumWindowsProc ewp = new EnumWindowsProc(EvalWindow);
			EnumWindows(ewp, 0);
		}

		private bool EvalWindow(int hWnd, int lParam)
		{
			// Window owned by the pid?
			int wnd_pid = 0;
			GetWindowThreadProcessId(hWnd, ref wnd_pid);
			if (wnd_pid == m_pid)
			{
				if ((GetWindowLong(hWnd, GWL_STYLE) & WS_VISIBLE) != 0)
				{
					found = true;
					m_hwnd = hWnd;
					// Returning false stops EnumWindows, so only the first visible match is kept.
					return (false);
				}
			}
			return (true);
		}
	}
}
