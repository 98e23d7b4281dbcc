namespace DesertPaintLab
{
	/// <summary>
	/// The change per channel that one ingredient added after another makes to a mix.
	/// </summary>
	public class Reaction
	{
		public int Red { get; private set; }
		public int Green { get; private set; }
		public int Blue { get; private set; }
		public bool Exported { get; set; }

		public Reaction (int r, int g, int b)
		{
			Red = r;
			Green = g;
			Blue = b;
		}
	}
}
