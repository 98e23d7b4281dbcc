/*
 * Holds one ingredient's name, its PracticalPaintName used for reaction keys, and its base colour,
 * all fixed at construction.
 */
namespace DesertPaintLab
{
	public class Reagent
	{
		public string Name { get; private set; }
		public string PracticalPaintName { get; private set; }
		public PaintColor Color { get; private set; }

		public Reagent (string name, string practicalPaintName, PaintColor color)
		{
			Name = name;
			PracticalPaintName = practicalPaintName;
			Color = color;
		}
	}
}
