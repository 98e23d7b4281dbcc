/*
 * Keeps the ingredients loaded from a file. Names holds the primary names in file order, and a
 * dictionary resolves either name to the same Reagent. Each Load replaces all previous entries.
 */
using System.Collections.Generic;
using System.IO;

namespace DesertPaintLab
{
	/// <summary>
	/// The ingredients, read from lines of "Name | PracticalPaintName | R | G | B". A reagent is
	/// found by either name.
	/// </summary>
	public static class ReagentManager
	{
		private static List<string> names = new List<string>();
		private static Dictionary<string, Reagent> reagents = new Dictionary<string, Reagent>();

		public static List<string> Names {
			get {
				return names;
			}
		}

		public static void Load (string file)
		{
			names.Clear();
			reagents.Clear();
			foreach (string line in File.ReadAllLines (file))
			{
				string[] fields = line.Split ('|');
				// Lines with other than five fields, and lines starting with "//", are skipped.
				// byte.Parse throws on a channel that is not a number in 0..255.
				if (fields.Length != 5 || line.StartsWith ("//"))
					continue;
				Reagent reagent = new Reagent (fields [0].Trim(), fields [1].Trim(),
				    new PaintColor (byte.Parse (fields [2]), byte.Parse (fields [3]), byte.Parse (fields [4])));
				names.Add (reagent.Name);
				reagents [reagent.Name] = reagent;
				// A later line with the same name replaces the earlier dictionary entry, while
				// Names keeps both.
				reagents [reagent.PracticalPaintName] = reagent;
			}
		}

		public static void LoadProfileReagents (string file)
		{
			Load (file);
		}

		public static Reagent GetReagent (string name)
		{
			Reagent reagent;
			reagents.TryGetValue (name, out reagent);
			return reagent;
		}

		public static void InitializeReactions (ref ReactionSet reactions)
		{
			// An existing set is left as it is; only a null one is replaced by a new empty set.
			if (reactions == null)
				reactions = new ReactionSet();
		}
	}
}
