/*
 * Starts GTK and runs the main window's event loop unless it requests shutdown.
 */
using Gtk;

namespace DesertPaintLab
{
	class MainClass
	{
		public static void Main (string[] args)
		{
			Application.Init ();
			MainWindow win = new MainWindow ();
			if (win.ShouldShutDown == false) {
				win.Show ();
				Application.Run ();
			}
		}
	}
}
