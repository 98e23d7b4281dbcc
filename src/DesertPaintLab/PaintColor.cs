/*
 * Holds one immutable RGB colour with an optional name, which stays null when the colour is built
 * from channels alone. ToString gives "R,G,B", for example "150,75,25".
 */
namespace DesertPaintLab
{
	public class PaintColor
	{
		public string Name { get; private set; }
		public byte Red { get; private set; }
		public byte Green { get; private set; }
		public byte Blue { get; private set; }

		public PaintColor (byte red, byte green, byte blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}

		public PaintColor (string name, byte red, byte green, byte blue) : this (red, green, blue)
		{
			Name = name;
		}

		public override string ToString ()
		{
			return Red + "," + Green + "," + Blue;
		}
	}
}
