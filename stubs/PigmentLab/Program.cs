// Stand-in for the game's Pigment Laboratory window (the game client can't run here): it shows only the lab's colour panel.
using Gtk;

class Program
{
	// PigmentLab.exe R G B [interfaceSize 0-3, default 1] [pixelMultiplier, default 1]
	static void Main (string[] args)
	{
		if (args.Length < 3) {
			System.Console.Error.WriteLine ("usage: PigmentLab.exe R G B [interfaceSize] [pixelMultiplier]");
			System.Environment.Exit (2);
		}
		uint r = byte.Parse (args [0]), g = byte.Parse (args [1]), b = byte.Parse (args [2]);
		int size = args.Length > 3 ? int.Parse (args [3]) : 1;
		int m = args.Length > 4 ? int.Parse (args [4]) : 1;
		// The swatch is (20 + 10 * size) game pixels a side inside a black border 1 game pixel wide.
		int s = (20 + 10 * size) * m;
		Application.Init ();
		Gdk.Pixbuf panel = new Gdk.Pixbuf (Gdk.Colorspace.Rgb, false, 8, s + 2 * m, s + 2 * m);
		panel.Fill (0x000000ff);
		new Gdk.Pixbuf (panel, m, m, s, s).Fill ((r << 24) | (g << 16) | (b << 8) | 0xff);
		Window window = new Window ("Pigment Laboratory");
		window.BorderWidth = 24;
		window.Add (new Image (panel));
		window.Move (800, 100);
		window.DeleteEvent += delegate { Application.Quit (); };
		window.ShowAll ();
		Application.Run ();
	}
}
