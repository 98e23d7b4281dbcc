namespace DesertPaintLab
{
	public class NewProfileDialog : Gtk.Dialog
	{
		public string ProfileName { get { return null; } }
	}
}
