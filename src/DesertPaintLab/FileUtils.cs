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

		public static string FindApplicationResourceFile (string name)
		{
			foreach (string dir in new string[] { AppDataPath, AppDomain.CurrentDomain.BaseDirectory })
			{
				string path = Path.Combine (dir, name);
				if (File.Exists (path))
					return path;
			}
			return null;
		}

		public static string FindApplicationResourceDirectory (string name)
		{
			foreach (string dir in new string[] { AppDataPath, AppDomain.CurrentDomain.BaseDirectory })
			{
				string path = Path.Combine (dir, name);
				if (Directory.Exists (path))
					return path;
			}
			return null;
		}
	}
}
