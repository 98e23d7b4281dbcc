namespace DesertPaintLab
{
	public class SimulatorView : Gtk.Bin
	{
		public SimulatorView (PlayerProfile profile)
		{
		}

		public PlayerProfile Profile { set { } }
	}
}
