namespace DesertPaintLab
{
	public class ReactionStatusWindow : Gtk.Window
	{
		public ReactionStatusWindow (PlayerProfile profile) : base (Gtk.WindowType.Toplevel)
		{
		}

		public void RefreshReactions () { }
	}
}
