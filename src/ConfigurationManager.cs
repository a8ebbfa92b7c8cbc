using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace PHPNotepad
{
	/// <summary>
	/// Holds the program's settings by name and keeps them in a text file, one "name type value"
	/// a line, where the type is bool, int, float, string or Color, so every value reads back as
	/// the type it was stored with.
	/// </summary>
	public class ConfigurationManager
	{
		private string filename;
		private Hashtable values = new Hashtable();

		public ConfigurationManager(string filename)
		{
			this.filename = filename;
		}

		/// <summary>
		/// Replaces every value in memory with the ones in the file.
		/// </summary>
		public void LoadFromFile()
		{
			values.Clear();
			foreach (string line in File.ReadAllLines(filename))
			{
				string[] parts = line.Split(new char[] { ' ' }, 3);
				if (parts.Length < 3)
					continue;
				string text = parts[2];
				object value;
				switch (parts[1])
				{
					case "bool": value = bool.Parse(text); break;
					case "int": value = int.Parse(text, CultureInfo.InvariantCulture); break;
					case "float": value = float.Parse(text, CultureInfo.InvariantCulture); break;
					case "Color": value = ColorTranslator.FromHtml(text); break;
					default: value = text; break;
				}
				values[parts[0]] = value;
			}
		}

		public void SaveToFile()
		{
			ArrayList names = new ArrayList(values.Keys);
			names.Sort();
			StreamWriter sw = new StreamWriter(filename, false);
			foreach (string name in names)
			{
				object value = values[name];
				string type = "string";
				string text = value.ToString();
				if (value is bool)
					type = "bool";
				else if (value is int)
					type = "int";
				else if (value is float)
				{
					type = "float";
					text = ((float)value).ToString("R", CultureInfo.InvariantCulture);
				}
				else if (value is Color)
				{
					type = "Color";
					text = ColorTranslator.ToHtml((Color)value);
				}
				sw.WriteLine(name + " " + type + " " + text);
			}
			sw.Close();
		}

		/// <summary>
		/// Returns the stored value, or null for a name that was never set.
		/// </summary>
		public object GetValue(string name)
		{
			return values[name];
		}

		public void SetValue(string name, object value)
		{
			values[name] = value;
		}
	}
}
