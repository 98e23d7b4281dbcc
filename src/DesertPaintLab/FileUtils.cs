using System;
using System.IO;

namespace DesertPaintLab
{
	/// <summary>
	/// Finds the data path, where profiles and the app settings live, and the files that ship
	/// beside the program. A file or folder in the data path takes the place of the shipped one.
	/// </summary>
	public static class FileUtils
	{
		public static string AppDataPath {
			get {
				return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), "DesertPaintLab");
			}
		}

		private static string Find (string name, Func<string, bool> exists)
		{
			foreach (string dir in new string[] { AppDataPath, AppDomain.CurrentDomain.BaseDirectory })
			{
				string path = Path.Combine (dir, name);
				if (exists (path))
					return path;
			}
			return null;
		}

		public static string FindApplicationResourceFile (string name)
		{
			return Find (name, File.Exists);
		}

		public static string FindApplicationResourceDirectory (string name)
		{
			return Find (name, Directory.Exists);
		}
	}
}
