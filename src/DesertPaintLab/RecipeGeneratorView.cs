using System;

namespace DesertPaintLab
{
	public class RecipeGeneratorView : Gtk.Bin
	{
		public event EventHandler SetStatus;
		public event EventHandler Started;
		public event EventHandler Stopped;

		public RecipeGeneratorView (PlayerProfile profile)
		{
		}

		public PlayerProfile Profile { set { } }
	}
}
