/*
 * Lets the player pick which ingredients a search may use, then tries ordered mixes of them on a
 * worker thread. For each palette colour it keeps the closest mix found as the profile's paint
 * recipe, with a scaled copy as its ribbon recipe. The Profile setter rebuilds the check boxes
 * from ReagentManager and the saved settings, then reloads the recipe table. OnStart gathers the
 * checked names and runs Generate off the GTK thread, posting progress and the final refresh back
 * through Gtk.Application.Invoke. Stop only raises a flag that Generate polls between orders, so a
 * run ends at the next check rather than at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DesertPaintLab
{
	/// <summary>
	/// Keeps, per palette colour, the nearest mix of the allowed ingredients as the profile's paint
	/// and ribbon recipe. The search runs on its own thread; events come on the GTK thread.
	/// </summary>
	public class RecipeGeneratorView : Gtk.Bin
	{
		// With all reactions recorded, 5 gives 7.7 million mixes of 11 ingredients (under a minute
		// here); 6 adds 42 million more.
		internal const int MAX_INGREDIENTS = 5;

		private PlayerProfile profile;
		/// <summary>
		/// Written by OnStop on the GTK thread and read by the worker inside Generate; volatile
		/// keeps the worker from holding a stale value.
		/// </summary>
		private volatile bool stopRequested;
		/// <summary>
		/// Keyed by the ingredient's list name; Profile refills it and OnStart reads which boxes
		/// are active.
		/// </summary>
		internal readonly Dictionary<string, Gtk.CheckButton> ingredientChecks = new Dictionary<string, Gtk.CheckButton> ();
		// Colour name, paint recipe, ribbon recipe.
		internal readonly Gtk.ListStore recipeStore = new Gtk.ListStore (typeof (string), typeof (string), typeof (string));

		private global::Gtk.VBox vbox1;
		private global::Gtk.Frame ingredientFrame;
		private global::Gtk.Table ingredientTable;
		private global::Gtk.HBox hbox1;
		internal global::Gtk.Button startButton;
		internal global::Gtk.Button stopButton;
		internal global::Gtk.Label recipeCountLabel;
		internal global::Gtk.Label ribbonCountLabel;
		private global::Gtk.ScrolledWindow scrolledWindow;
		private global::Gtk.TreeView recipeList;

		public event EventHandler SetStatus;
		public event EventHandler Started;
		public event EventHandler Stopped;

		public RecipeGeneratorView (PlayerProfile profile)
		{
			Build ();
			recipeList.AppendColumn ("Colour", new Gtk.CellRendererText (), "text", 0);
			recipeList.AppendColumn ("Paint recipe", new Gtk.CellRendererText (), "text", 1);
			recipeList.AppendColumn ("Ribbon recipe", new Gtk.CellRendererText (), "text", 2);
			recipeList.Model = recipeStore;
			Profile = profile;
		}

		public PlayerProfile Profile
		{
			set {
				profile = value;
				// The old check boxes are destroyed before new ones are made, so a second profile
				// does not leave the first one's boxes in the table.
				foreach (Gtk.Widget child in ingredientTable.Children)
					child.Destroy ();
				ingredientChecks.Clear ();
				foreach (string name in ReagentManager.Names)
				{
					// The setting key uses the reagent's PracticalPaintName, while the box shows
					// and is keyed by the list name; a missing or unreadable setting leaves the
					// box checked.
					string key = "Generator." + ReagentManager.GetReagent (name).PracticalPaintName;
					bool allowed;
					profile.ProfileSettings.Get (key, out allowed, true);
					Gtk.CheckButton check = new Gtk.CheckButton (name) { Active = allowed };
					// Each toggle is stored and the profile saved at once, so the choice is kept
					// even if no search is run.
					check.Toggled += delegate {
						profile.ProfileSettings.Set (key, check.Active);
						profile.Save ();
					};
					// Boxes are laid out four to a row: the sixth box, n = 5, goes to column 1,
					// row 1.
					uint n = (uint)ingredientChecks.Count;
					ingredientTable.Attach (check, n % 4, n % 4 + 1, n / 4, n / 4 + 1);
					ingredientChecks [name] = check;
				}
				ingredientTable.ShowAll ();
				// LoadRecipes comes before RefreshRecipes so the table shows this profile's stored
				// recipes.
				profile.LoadRecipes ();
				RefreshRecipes ();
			}
		}

		internal void RefreshRecipes ()
		{
			// Formats a recipe as "quantity name" pairs joined by commas in ingredient order, e.g.
			// "3 Carrot, 7 Clay"; a recipe with no ingredients shows as an empty string.
			Func<PaintRecipe, string> text = recipe => string.Join (", ", recipe.Ingredients.Select (i => i.quantity + " " + i.name));
			recipeStore.Clear ();
			foreach (PaintColor color in Palette.Colors)
				recipeStore.AppendValues (color.Name, text (profile.Recipes [color.Name]), text (profile.RibbonRecipes [color.Name]));
			recipeCountLabel.Text = "Paint recipes: " + profile.RecipeCount;
			ribbonCountLabel.Text = "Ribbon recipes: " + profile.RibbonCount;
		}

		private void Status (string text)
		{
			SetStatus?.Invoke (this, new StatusUpdateEventArgs (text));
		}

		private void SetRunning (bool running)
		{
			// The boxes and Start stay disabled until SetRunning(false) is posted at the end of
			// the run.
			startButton.Sensitive = ingredientTable.Sensitive = !running;
			stopButton.Sensitive = running;
		}

		protected virtual void OnStart (object sender, EventArgs e)
		{
			// The allowed names are copied here on the GTK thread, so the worker never reads the
			// check boxes.
			List<string> allowed = ingredientChecks.Where (entry => entry.Value.Active).Select (entry => entry.Key).ToList ();
			// With nothing checked, no thread starts and Started is not raised.
			if (allowed.Count == 0)
			{
				Status ("No ingredients allowed: nothing found");
				return;
			}
			// Reset before the thread starts, so a Stop from an earlier run does not end this one
			// at once.
			stopRequested = false;
			SetRunning (true);
			Started?.Invoke (this, EventArgs.Empty);
			Status ("Searching: 0 colours found");
			Thread thread = new Thread (delegate () {
				string result;
				try
				{
					// Generate calls progress from the worker, so each status update is posted to
					// the GTK thread; size is the current mix size and count the colours found so
					// far.
					int found = Generate (allowed, (count, size) => Gtk.Application.Invoke (delegate {
						Status (string.Format ("Searching mixes of {0}: {1} colours found", size, count));
					}));
					// A stopped run still reports the colours it found, since Generate saves them
					// either way.
					result = (stopRequested ? "Stopped: " : "Done: ") + found + " colours found";
				}
				catch (Exception ex)
				{
					// An exception ends the run with its message in the status, but the posted
					// block below still restores the buttons and raises Stopped.
					result = "Generator failed: " + ex.Message;
				}
				// Buttons, table and Stopped all change on the GTK thread, and only after the
				// worker has left Generate.
				Gtk.Application.Invoke (delegate {
					SetRunning (false);
					RefreshRecipes ();
					Status (result);
					Stopped?.Invoke (this, EventArgs.Empty);
				});
			});
			// A background thread does not keep the process alive if the application exits during
			// a search.
			thread.IsBackground = true;
			thread.Start ();
		}

		protected virtual void OnStop (object sender, EventArgs e)
		{
			stopRequested = true;
		}

		/// <summary>
		/// Clears the recipes, tries every order of up to MAX_INGREDIENTS allowed ingredients with
		/// quantities summing to the paint concentration, keeps the nearest mix per colour (fewer
		/// ingredients first, ties keep the earlier) and saves. Returns the colours found.
		/// </summary>
		internal int Generate (IList<string> allowed, Action<int, int> progress)
		{
			// Unknown names map to null and are dropped; Distinct removes repeated reagents so one
			// ingredient cannot take two slots.
			List<Reagent> reagents = allowed.Select (ReagentManager.GetReagent).Where (r => r != null).Distinct ().ToList ();
			List<Reagent> chosen = new List<Reagent> ();
			// Every stored paint and ribbon recipe is emptied first, so a colour for which no mix
			// is found ends the run with no recipe.
			foreach (PaintRecipe recipe in profile.Recipes.Values.Concat (profile.RibbonRecipes.Values))
				recipe.Clear ();
			Dictionary<string, PaintColor> palette = Palette.Colors.ToDictionary (color => color.Name);
			// Maps a palette colour name to the smallest distance kept so far; its Count is the
			// number of colours found.
			Dictionary<string, int> best = new Dictionary<string, int> ();
			int size = 1;

			// Fills the quantities from index on so that each is at least 1 and all sum to left.
			// For example, with three ingredients and left 10, the first takes 1 to 8, the second
			// takes up to whatever leaves 1 for the last, and the last takes the rest.
			void Mix (PaintRecipe recipe, int index, uint left)
			{
				List<PaintRecipe.RecipeIngredient> ingredients = recipe.Ingredients;
				if (index < ingredients.Count - 1)
				{
					for (uint quantity = 1; quantity + (ingredients.Count - 1 - index) <= left; ++quantity)
					{
						ingredients [index].quantity = quantity;
						Mix (recipe, index + 1, left - quantity);
					}
					return;
				}
				// The last slot takes whatever remains, which is at least 1 by the loop bound
				// above.
				ingredients [index].quantity = left;
				PaintColor color = recipe.ReactedColor;
				string nearest = Palette.FindNearest (color);
				// A mix is judged only against its nearest palette colour, so one mix can replace
				// at most one colour's recipe.
				int distance = Palette.Distance (color, palette [nearest]), previous;
				bool found = best.TryGetValue (nearest, out previous);
				if (found && previous <= distance)
					return;
				best [nearest] = distance;
				profile.SetRecipe (recipe);
				PaintRecipe ribbon = new PaintRecipe ();
				ribbon.CopyFrom (recipe);
				// The ribbon copy multiplies every quantity by the integer ratio of the two
				// concentration constants, keeping the paint recipe's proportions.
				ribbon.Ingredients.ForEach (i => i.quantity *= PaintRecipe.RIBBON_RECIPE_MIN_CONCENTRATION / PaintRecipe.PAINT_RECIPE_MIN_CONCENTRATION);
				profile.SetRibbonRecipe (ribbon);
				// Progress fires only when a colour is found for the first time, not on each
				// closer mix.
				if (!found && progress != null)
					progress (best.Count, size);
			}

			// Builds ordered selections of size distinct reagents in chosen, depth first. A full
			// selection becomes a recipe with quantity 1 for each reagent, and Mix then overwrites
			// those quantities.
			void Extend ()
			{
				if (chosen.Count == size)
				{
					PaintRecipe recipe = new PaintRecipe { Reactions = profile.Reactions };
					foreach (Reagent reagent in chosen)
						recipe.AddReagent (reagent.Name, 1);
					Mix (recipe, 0, PaintRecipe.PAINT_RECIPE_MIN_CONCENTRATION);
					return;
				}
				foreach (Reagent next in reagents)
				{
					// An unrecorded reaction leaves this order and its extensions without a colour.
					if (stopRequested || chosen.Contains (next) || chosen.Exists (earlier => profile.Reactions.Find (earlier, next) == null))
						continue;
					chosen.Add (next);
					Extend ();
					// Removing the last entry after the recursive call restores chosen for the
					// next candidate at this depth.
					chosen.RemoveAt (chosen.Count - 1);
				}
			}

			// Sizes run from 1 up to the smaller of MAX_INGREDIENTS and the reagent count, so with
			// 3 allowed ingredients the last size tried is 3; a stop ends the loop before the next
			// size.
			for (; size <= Math.Min (MAX_INGREDIENTS, reagents.Count) && !stopRequested; ++size)
			{
				if (progress != null)
					progress (best.Count, size);
				Extend ();
			}
			// Saved whether the run finished or was stopped, so partial results are kept.
			profile.SaveRecipes ();
			return best.Count;
		}

		protected virtual void Build ()
		{
			global::Stetic.Gui.Initialize (this);
			global::Stetic.BinContainer.Attach (this);
			// Widget DesertPaintLab.RecipeGeneratorView
			this.Name = "DesertPaintLab.RecipeGeneratorView";
			// Container child DesertPaintLab.RecipeGeneratorView.Gtk.Container+ContainerChild
			this.vbox1 = new global::Gtk.VBox ();
			this.vbox1.Name = "vbox1";
			this.vbox1.Spacing = 6;
			// Container child vbox1.Gtk.Box+BoxChild
			this.ingredientFrame = new global::Gtk.Frame ("Ingredients the search may use");
			this.ingredientFrame.Name = "ingredientFrame";
			// The table starts at 3 rows by 4 equal columns; the Profile setter attaches the boxes
			// four per row.
			this.ingredientTable = new global::Gtk.Table (3, 4, true);
			this.ingredientTable.Name = "ingredientTable";
			this.ingredientTable.BorderWidth = 4;
			this.ingredientFrame.Add (this.ingredientTable);
			this.vbox1.Add (this.ingredientFrame);
			global::Gtk.Box.BoxChild w1 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.ingredientFrame]));
			w1.Position = 0;
			w1.Expand = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.hbox1 = new global::Gtk.HBox ();
			this.hbox1.Name = "hbox1";
			this.hbox1.Spacing = 12;
			// Container child hbox1.Gtk.Box+BoxChild
			this.startButton = new global::Gtk.Button ();
			this.startButton.Name = "startButton";
			this.startButton.Label = "Start";
			this.hbox1.PackStart (this.startButton, false, false, 0);
			// Container child hbox1.Gtk.Box+BoxChild
			this.stopButton = new global::Gtk.Button ();
			this.stopButton.Name = "stopButton";
			this.stopButton.Label = "Stop";
			this.stopButton.Sensitive = false;
			this.hbox1.PackStart (this.stopButton, false, false, 0);
			// Container child hbox1.Gtk.Box+BoxChild
			this.recipeCountLabel = new global::Gtk.Label ();
			this.recipeCountLabel.Name = "recipeCountLabel";
			this.hbox1.PackStart (this.recipeCountLabel, false, false, 0);
			// Container child hbox1.Gtk.Box+BoxChild
			this.ribbonCountLabel = new global::Gtk.Label ();
			this.ribbonCountLabel.Name = "ribbonCountLabel";
			this.hbox1.PackStart (this.ribbonCountLabel, false, false, 0);
			this.vbox1.Add (this.hbox1);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.hbox1]));
			w2.Position = 1;
			w2.Expand = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.scrolledWindow = new global::Gtk.ScrolledWindow ();
			this.scrolledWindow.Name = "scrolledWindow";
			this.scrolledWindow.ShadowType = global::Gtk.ShadowType.In;
			this.scrolledWindow.HeightRequest = 320;
			// Container child scrolledWindow.Gtk.Container+ContainerChild
			this.recipeList = new global::Gtk.TreeView ();
			this.recipeList.Name = "recipeList";
			this.scrolledWindow.Add (this.recipeList);
			this.vbox1.Add (this.scrolledWindow);
			global::Gtk.Box.BoxChild w3 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.scrolledWindow]));
			w3.Position = 2;
			this.Add (this.vbox1);
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.Hide ();
			// The Start and Stop clicks are connected last, once every widget exists.
			this.startButton.Clicked += new global::System.EventHandler (this.OnStart);
			this.stopButton.Clicked += new global::System.EventHandler (this.OnStop);
		}
	}
}
