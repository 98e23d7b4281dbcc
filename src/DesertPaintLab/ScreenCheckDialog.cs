namespace DesertPaintLab
{
	public class ScreenCheckDialog : Gtk.Dialog
	{
		public int DetectedScreenWidth { set { } }
		public int DetectedScreenHeight { set { } }
		public int ScreenWidth { get; set; }
		public int ScreenHeight { get; set; }
		public int GamePixelWidth { get; set; }
		public InterfaceSize InterfaceSize { get; set; }
	}
}
