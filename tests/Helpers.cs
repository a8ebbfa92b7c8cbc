using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PHPNotepad;
using Xunit;

// The editors and dialogs share one X display connection; the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PHPNotepad.Tests
{
	static class Helpers
	{
		/// <summary>
		/// A copy of the shipped settings file with some values changed, given as name, value pairs.
		/// </summary>
		public static ConfigurationManager Settings(params object[] changes)
		{
			string file = Path.GetTempFileName();
			File.Copy(Path.Combine(Application.StartupPath, "settings.cfg"), file, true);
			ConfigurationManager cm = new ConfigurationManager(file);
			cm.LoadFromFile();
			for (int i = 0; i < changes.Length; i += 2)
				cm.SetValue((string)changes[i], changes[i + 1]);
			cm.SaveToFile();
			return cm;
		}

		/// <summary>
		/// Starts the main window as Main does, with the given settings and files, and shows it.
		/// </summary>
		public static PHPNotepadForm Start(ConfigurationManager cm, params string[] files)
		{
			PHPNotepadForm form = new PHPNotepadForm(cm, files);
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static string TempFile(string text)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".php");
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>
		/// The editor of the current document.
		/// </summary>
		public static SyntaxBox_Control Editor(Form form)
		{
			foreach (Control c in form.Controls)
			{
				if (c is TabControl)
					return (SyntaxBox_Control)((TabControl)c).SelectedTab.Controls[0];
				if (c is SyntaxBox_Control)
					return (SyntaxBox_Control)c;
			}
			return null;
		}

		public static T Find<T>(Control parent) where T : Control
		{
			return (T)FindAll(parent, c => c is T);
		}

		/// <summary>
		/// Clicks an item of the main menu, such as Menu(form, "File", "Save").
		/// </summary>
		public static void Menu(Form form, string menu, string item)
		{
			foreach (MenuItem m in form.Menu.MenuItems)
				if (m.Text.Replace("&", "") == menu)
					foreach (MenuItem i in m.MenuItems)
						if (i.Text.Replace("&", "") == item)
						{
							i.PerformClick();
							return;
						}
			throw new ArgumentException(menu + " > " + item);
		}

		/// <summary>
		/// Types text into the editor as its key presses; "\n" is the Enter key.
		/// </summary>
		public static void Type(Control editor, string text)
		{
			foreach (char c in text)
			{
				if (c == '\n')
					Key(editor, Keys.Enter);
				else
					Call(editor, "OnKeyPress", new KeyPressEventArgs(c));
			}
		}

		public static void Key(Control editor, Keys keys)
		{
			Call(editor, "OnKeyDown", new KeyEventArgs(keys));
			Call(editor, "OnKeyUp", new KeyEventArgs(keys));
		}

		public static object Call(object target, string method, params object[] args)
		{
			Type type = target.GetType();
			MethodInfo m = null;
			for (; m == null; type = type.BaseType)
				m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null);
			return m.Invoke(target, args);
		}

		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Answers the next modal dialog that has a button with this text: fills its first text
		/// box when text is given, lets act work on the dialog, then clicks the button.
		/// </summary>
		public static void Answer(string button, string text = null, Action<Form> act = null)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// the newest dialog first
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					Form f = Application.OpenForms[i];
					if (!f.Visible || !f.Modal)
						continue;
					Button b = (Button)FindAll(f, c => c is Button && c.Text.Replace("&", "") == button);
					if (b == null)
						continue;
					timer.Stop();
					timer.Dispose();
					if (text != null)
						FindAll(f, c => c is TextBox).Text = text;
					if (act != null)
						act(f);
					b.PerformClick();
					return;
				}
			};
			timer.Start();
		}

		public static Control FindAll(Control parent, Predicate<Control> match)
		{
			foreach (Control c in parent.Controls)
			{
				if (match(c))
					return c;
				Control found = FindAll(c, match);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
