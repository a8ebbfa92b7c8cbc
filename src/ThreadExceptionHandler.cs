/*
 * Handles unhandled UI-thread exceptions. It asks the form to save open work, builds a report with
 * versions and the stack trace, appends it to crash.log in the startup folder and shows it in an
 * Abort/Retry/Ignore box. Abort, or any exception while handling, exits the application; other
 * choices let it continue.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections;

namespace PHPNotepad
{
	class ThreadExceptionHandler
	{
		PHPNotepadForm pf;
		public ThreadExceptionHandler(PHPNotepadForm pf)
		{
			this.pf = pf;
		}
		public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{		
			try
			{
				//Exit the program if the user clicks Abort.
 				if(ShowThreadExceptionDialog(e.Exception) == DialogResult.Abort)
				{
					Application.Exit();
				}
			}
			catch
			{
				//Fatal error, terminate program
				Application.Exit();
			}
		}

		private DialogResult ShowThreadExceptionDialog(Exception e)
		{
			string errorMsg="An unhandled exception has occured:\n\n";
			errorMsg += "It is recommended that you check for a new version of PHPNotepad by selecting:\n   Help -> Check for Updates...\n\n";

			if(pf != null)
			{
				// Saving happens before the report is built or shown, so a later logging or dialog
				// failure doesn't stop it.
				pf.CrashSaver();

				errorMsg += "A copy of the file(s) you were working on have been saved to:\n   " + Application.StartupPath + "\n\n";
			}

			errorMsg += "Versions:\n   PHPNotepad: "+1.6f+"."+0f+"\n   Operating System: "+Environment.OSVersion+"\n   .NET Framework: "+Environment.Version.ToString(3)+".\n\n";

			errorMsg += "Stack Trace:\n" + e.ToString();
			
			//Create a Trace log
			try
			{
				StreamWriter sw = new StreamWriter(Application.StartupPath + "\\crash.log",true);
				// Appends the report, turning each newline into CRLF and leaving blank lines
				// between reports.
				sw.WriteLine((errorMsg+"\n\n\n\n").Replace("\n","\r\n"));
				sw.Close();
			}
			catch
			{

			}

			 return MessageBox.Show(errorMsg,"Unhandled Exception",MessageBoxButtons.AbortRetryIgnore,MessageBoxIcon.Error);
		}
		
	}
}
