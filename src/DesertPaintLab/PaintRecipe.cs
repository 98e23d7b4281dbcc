/*
 * Keeps a recipe's ingredient list with merged quantities and derives from it the concentration,
 * validity against a minimum, and the reacted colour. ReactedColor and CheckMissingReactions walk
 * each ingredient pair by list position and look reactions up through ReagentManager by name. So
 * the order in which ingredients are first added decides which direction of each reaction applies.
 */
using System;
using System.Collections.Generic;

namespace DesertPaintLab
{
	/// <summary>
	/// Ingredients in the order added, with their quantities. The mix's colour is the
	/// quantity-weighted average of the ingredients' colours plus the reaction of every pair, an
	/// earlier ingredient then a later one, each channel kept within 0..255.
	/// </summary>
	public class PaintRecipe
	{
		public const uint PAINT_RECIPE_MIN_CONCENTRATION = 10;
		public const uint RIBBON_RECIPE_MIN_CONCENTRATION = 50;

		public class RecipeIngredient
		{
			public string name;
			public uint quantity;

			public RecipeIngredient (string name, uint quantity)
			{
				this.name = name;
				this.quantity = quantity;
			}

			public override string ToString ()
			{
				return quantity + " [[" + name + "]]";
			}
		}

		private List<RecipeIngredient> ingredients = new List<RecipeIngredient>();

		public ReactionSet Reactions { get; set; }

		public List<RecipeIngredient> Ingredients {
			get {
				return ingredients;
			}
		}

		public uint Concentration {
			get {
				uint total = 0;
				foreach (RecipeIngredient ingredient in ingredients)
					total += ingredient.quantity;
				return total;
			}
		}

		public bool IsValidForConcentration (uint concentration)
		{
			// An empty recipe is never valid, even for a minimum of 0.
			return ingredients.Count > 0 && Concentration >= concentration;
		}

		public void Clear ()
		{
			ingredients.Clear();
		}

		public void CopyFrom (PaintRecipe other)
		{
			// Reactions is copied as a reference, so both recipes then share one ReactionSet.
			// Ingredients are copied one by one, so later edits to either recipe stay separate.
			Reactions = other.Reactions;
			ingredients.Clear();
			foreach (RecipeIngredient ingredient in other.ingredients)
				ingredients.Add (new RecipeIngredient (ingredient.name, ingredient.quantity));
		}

		public void AddReagent (string name, uint quantity)
		{
			// A zero quantity adds nothing, so no empty ingredient enters the list.
			if (quantity == 0)
				return;
			foreach (RecipeIngredient ingredient in ingredients)
			{
				// A name already present keeps its first position and only gains quantity.
				if (ingredient.name == name) {
					ingredient.quantity += quantity;
					return;
				}
			}
			ingredients.Add (new RecipeIngredient (name, quantity));
		}

		public PaintColor ReactedColor {
			get {
				// The total is at least 1, so an empty recipe gives black instead of dividing by
				// zero.
				long r = 0, g = 0, b = 0, total = Math.Max (1, Concentration);
				foreach (RecipeIngredient ingredient in ingredients)
				{
					PaintColor color = ReagentManager.GetReagent (ingredient.name).Color;
					r += color.Red * ingredient.quantity;
					g += color.Green * ingredient.quantity;
					b += color.Blue * ingredient.quantity;
				}
				// Adding half the total rounds to the nearest value: a sum of 301 over a total of
				// 2 gives 151 rather than 150.
				r = (r + total / 2) / total;
				g = (g + total / 2) / total;
				b = (b + total / 2) / total;
				// With no ReactionSet the colour is the plain average. Otherwise the reaction of
				// each earlier-then-later pair is added before clamping.
				for (int i = 0; Reactions != null && i < ingredients.Count; ++i)
				{
					for (int j = i + 1; j < ingredients.Count; ++j)
					{
						Reaction reaction = PairReaction (i, j);
						if (reaction != null) {
							r += reaction.Red;
							g += reaction.Green;
							b += reaction.Blue;
						}
					}
				}
				return new PaintColor ((byte)Math.Max (0, Math.Min (255, r)), (byte)Math.Max (0, Math.Min (255, g)), (byte)Math.Max (0, Math.Min (255, b)));
			}
		}

		private Reaction PairReaction (int earlier, int later)
		{
			return Reactions.Find (ReagentManager.GetReagent (ingredients [earlier].name), ReagentManager.GetReagent (ingredients [later].name));
		}

		/// <summary>
		/// Fills the list with the pairs of this mix whose reaction is not recorded.
		/// </summary>
		public bool CheckMissingReactions (ref List<KeyValuePair<string, string>> missing)
		{
			missing.Clear();
			for (int i = 0; i < ingredients.Count; ++i)
			{
				for (int j = i + 1; j < ingredients.Count; ++j)
				{
					// With no ReactionSet, every pair is reported as missing.
					if (Reactions == null || PairReaction (i, j) == null)
						missing.Add (new KeyValuePair<string, string> (ingredients [i].name, ingredients [j].name));
				}
			}
			return missing.Count > 0;
		}
	}
}
