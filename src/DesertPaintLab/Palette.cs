using System.Collections.Generic;
using System.IO;

namespace DesertPaintLab
{
	/// <summary>
	/// The named paint colours, read from lines of "Name | R | G | B". The colour nearest to a mix
	/// by distance in RGB names the paint.
	/// </summary>
	public static class Palette
	{
		private static List<PaintColor> colors = new List<PaintColor>();

		public static List<PaintColor> Colors {
			get {
				return colors;
			}
		}

		public static void Load (string file)
		{
			colors.Clear();
			foreach (string line in File.ReadAllLines (file))
			{
				string[] fields = line.Split ('|');
				if (fields.Length == 4 && !line.StartsWith ("//"))
					colors.Add (new PaintColor (fields [0].Trim(), byte.Parse (fields [1]), byte.Parse (fields [2]), byte.Parse (fields [3])));
			}
		}

		public static int Distance (PaintColor a, PaintColor b)
		{
			int r = a.Red - b.Red, g = a.Green - b.Green, bl = a.Blue - b.Blue;
			return r * r + g * g + bl * bl;
		}

		public static string FindNearest (PaintColor color)
		{
			PaintColor nearest = null;
			foreach (PaintColor candidate in colors)
			{
				if (nearest == null || Distance (color, candidate) < Distance (color, nearest))
					nearest = candidate;
			}
			return nearest == null ? null : nearest.Name;
		}
	}
}
