namespace DesertPaintLab
{
	public class CaptureView : Gtk.Bin
	{
		public CaptureView (PlayerProfile profile, Gdk.Pixbuf screenBuffer)
		{
		}

		public PlayerProfile Profile { set { } }
		public Gdk.Pixbuf ScreenBuffer { set { } }
		public bool UnsavedData { get { return false; } }
		public void EnableRecord () { }
		public void DisableRecord () { }
	}
}
