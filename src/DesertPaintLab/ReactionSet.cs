using System.Collections.Generic;

namespace DesertPaintLab
{
	/// <summary>
	/// Reactions by ordered pair: the reaction of A then B is not the one of B then A.
	/// </summary>
	public class ReactionSet
	{
		private Dictionary<string, Reaction> reactions = new Dictionary<string, Reaction>();

		private static string Key (Reagent reagent1, Reagent reagent2)
		{
			return reagent1.PracticalPaintName + " " + reagent2.PracticalPaintName;
		}

		public void Clear ()
		{
			reactions.Clear();
		}

		public Reaction Find (Reagent reagent1, Reagent reagent2)
		{
			Reaction reaction;
			reactions.TryGetValue (Key (reagent1, reagent2), out reaction);
			return reaction;
		}

		public void Set (Reagent reagent1, Reagent reagent2, Reaction reaction)
		{
			reactions [Key (reagent1, reagent2)] = reaction;
		}

		public void Remove (Reagent reagent1, Reagent reagent2)
		{
			reactions.Remove (Key (reagent1, reagent2));
		}
	}
}
