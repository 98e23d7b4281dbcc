/*
 * Wraps one shared Settings instance for the whole program and forwards each Get and Set to it.
 * Load resets that instance before reading the file "settings" under FileUtils.AppDataPath, and
 * Save writes to that same path.
 */
using System.IO;

namespace DesertPaintLab
{
	/// <summary>
	/// The program's own settings, kept in the file "settings" in the data path.
	/// </summary>
	public static class AppSettings
	{
		private static Settings settings = new Settings();

		private static string SettingsFile {
			get {
				return Path.Combine (FileUtils.AppDataPath, "settings");
			}
		}

		public static void Load ()
		{
			settings.Reset();
			settings.Load (SettingsFile);
		}

		public static void Save ()
		{
			settings.Save (SettingsFile);
		}

		public static void Get (string key, out bool value, bool defaultValue)
		{
			settings.Get (key, out value, defaultValue);
		}

		public static void Get (string key, out int value, int defaultValue)
		{
			settings.Get (key, out value, defaultValue);
		}

		public static void Set (string key, int value)
		{
			settings.Set (key, value);
		}
	}
}
