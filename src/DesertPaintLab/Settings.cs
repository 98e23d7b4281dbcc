/*
 * Holds string values by key, read from and written to "key=value" lines, with typed Get and Set
 * for bool and int.
 */
using System.Collections.Generic;
using System.IO;

namespace DesertPaintLab
{
	/// <summary>
	/// Named values kept in a file of "key=value" lines.
	/// </summary>
	public class Settings
	{
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public void Reset ()
		{
			values.Clear();
		}

		public void Load (string file)
		{
			// A missing file leaves the values as they are; Load adds to the existing entries
			// rather than replacing them, and a later line with the same key wins.
			if (!File.Exists (file))
				return;
			foreach (string line in File.ReadAllLines (file))
			{
				int split = line.IndexOf ('=');
				// Lines with no '=' or starting with '=' are skipped; key and value are trimmed.
				if (split > 0)
					values [line.Substring (0, split).Trim()] = line.Substring (split + 1).Trim();
			}
		}

		public void Save (string file)
		{
			using (StreamWriter writer = new StreamWriter (file, false))
			{
				foreach (KeyValuePair<string, string> entry in values)
					writer.WriteLine (entry.Key + "=" + entry.Value);
			}
		}

		public void Get (string key, out bool value, bool defaultValue)
		{
			string text;
			// Missing or unparsable text gives defaultValue; Set writes bool.ToString, "True" or
			// "False", which TryParse reads back.
			if (!values.TryGetValue (key, out text) || !bool.TryParse (text, out value))
				value = defaultValue;
		}

		public void Get (string key, out int value, int defaultValue)
		{
			string text;
			if (!values.TryGetValue (key, out text) || !int.TryParse (text, out value))
				value = defaultValue;
		}

		public void Set (string key, bool value)
		{
			values [key] = value.ToString();
		}

		public void Set (string key, int value)
		{
			values [key] = value.ToString();
		}
	}
}
