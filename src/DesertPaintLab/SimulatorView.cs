/*
 * Builds a mix from chosen ingredient quantities and shows what the current profile's reactions
 * make of it. The Profile setter refills the ingredient combo and empties the mix. Add and Clear
 * change the recipe, and both end in RefreshMix. RefreshMix redraws the mix text, the colour
 * swatch and its numbers, the nearest palette name and any ingredient pairs that still lack a
 * recorded reaction.
 */
using System;
using System.Collections.Generic;

namespace DesertPaintLab
{
	/// <summary>
	/// Mixes ingredients in the order added and shows the colour the profile's reactions give,
	/// its nearest palette name and the pairs whose reaction is not recorded yet.
	/// </summary>
	public class SimulatorView : Gtk.Bin
	{
		private PlayerProfile profile;
		/// <summary>
		/// One recipe lives as long as the view; AddIngredient appends to it, while Profile and
		/// ClearMix empty it.
		/// </summary>
		internal PaintRecipe recipe = new PaintRecipe();

		private global::Gtk.VBox vbox1;
		private global::Gtk.HBox hbox1;
		internal global::Gtk.ComboBox ingredientCombo;
		internal global::Gtk.SpinButton quantitySpin;
		internal global::Gtk.Button addButton;
		internal global::Gtk.Button clearButton;
		internal global::Gtk.Label mixLabel;
		private global::Gtk.HBox hbox2;
		private global::Gtk.DrawingArea colorSwatch;
		private global::Gtk.VBox vbox2;
		internal global::Gtk.Label colorLabel;
		internal global::Gtk.Label nameLabel;
		internal global::Gtk.Label missingLabel;

		public SimulatorView (PlayerProfile profile)
		{
			this.Build();
			Profile = profile;
		}

		/// <summary>
		/// A new profile empties the mix and refills the ingredient list from ReagentManager.
		/// </summary>
		public PlayerProfile Profile {
			set {
				profile = value;
				((Gtk.ListStore)ingredientCombo.Model).Clear();
				foreach (string name in ReagentManager.Names)
					ingredientCombo.AppendText (name);
				recipe.Clear();
				RefreshMix();
			}
		}

		/// <summary>
		/// Adds the chosen quantity of the chosen ingredient; no ingredient or 0 does nothing.
		/// </summary>
		internal void AddIngredient()
		{
			// Update commits a number that was typed but not yet confirmed, so the value read
			// below is the one the player sees.
			quantitySpin.Update();
			string name = ingredientCombo.ActiveText;
			int quantity = quantitySpin.ValueAsInt;
			// The spin range allows 0, so a zero quantity is filtered here; a name that
			// ReagentManager does not know is skipped too.
			if (name == null || quantity <= 0 || ReagentManager.GetReagent (name) == null)
				return;
			recipe.AddReagent (name, (uint)quantity);
			RefreshMix();
		}

		internal void ClearMix()
		{
			recipe.Clear();
			RefreshMix();
		}

		internal void RefreshMix()
		{
			// Reactions are reassigned on every refresh, so reactions recorded since the last
			// change appear in the next redraw; with no profile they are null.
			recipe.Reactions = (profile == null) ? null : profile.Reactions;
			if (recipe.Ingredients.Count == 0) {
				mixLabel.Text = "Mix: empty";
				colorLabel.Text = "";
				nameLabel.Text = "";
				missingLabel.Text = "";
				// ModifyBg with no colour returns the swatch to its default background.
				colorSwatch.ModifyBg (Gtk.StateType.Normal);
				return;
			}
			List<string> parts = new List<string>();
			foreach (PaintRecipe.RecipeIngredient ingredient in recipe.Ingredients)
				parts.Add (ingredient.quantity + " " + ingredient.name);
			mixLabel.Text = "Mix: " + string.Join (", ", parts);

			PaintColor color = recipe.ReactedColor;
			colorSwatch.ModifyBg (Gtk.StateType.Normal, new Gdk.Color (color.Red, color.Green, color.Blue));
			colorLabel.Text = color.ToString();
			// When there is no palette match, the name label is left blank.
			nameLabel.Text = Palette.FindNearest (color) ?? "";

			List<KeyValuePair<string, string>> missing = new List<KeyValuePair<string, string>>();
			parts.Clear();
			// Pairs are listed only when CheckMissingReactions returns true; each is written as
			// its two names, e.g. "Carrot Clay", joined by commas.
			if (recipe.CheckMissingReactions (ref missing)) {
				foreach (KeyValuePair<string, string> pair in missing)
					parts.Add (pair.Key + " " + pair.Value);
			}
			missingLabel.Text = (parts.Count == 0) ? "" : "Missing reactions: " + string.Join (", ", parts);
		}

		protected void OnAddClicked (object sender, EventArgs e)
		{
			AddIngredient();
		}

		protected void OnClearClicked (object sender, EventArgs e)
		{
			ClearMix();
		}

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize (this);
			global::Stetic.BinContainer.Attach (this);
			this.Name = "DesertPaintLab.SimulatorView";
			// Container child DesertPaintLab.SimulatorView.Gtk.Container+ContainerChild
			this.vbox1 = new global::Gtk.VBox();
			this.vbox1.Name = "vbox1";
			this.vbox1.Spacing = 8;
			// Container child vbox1.Gtk.Box+BoxChild
			this.hbox1 = new global::Gtk.HBox();
			this.hbox1.Name = "hbox1";
			this.hbox1.Spacing = 6;
			this.ingredientCombo = global::Gtk.ComboBox.NewText();
			this.ingredientCombo.Name = "ingredientCombo";
			this.hbox1.PackStart (this.ingredientCombo, true, true, 0);
			// The quantity spin runs 0 to 100 and starts at 1; AddIngredient rejects 0.
			this.quantitySpin = new global::Gtk.SpinButton (0, 100, 1);
			this.quantitySpin.Name = "quantitySpin";
			this.quantitySpin.Numeric = true;
			this.quantitySpin.Value = 1;
			this.hbox1.PackStart (this.quantitySpin, false, false, 0);
			this.addButton = new global::Gtk.Button ("gtk-add");
			this.addButton.Name = "addButton";
			this.addButton.UseStock = true;
			this.hbox1.PackStart (this.addButton, false, false, 0);
			this.clearButton = new global::Gtk.Button ("gtk-clear");
			this.clearButton.Name = "clearButton";
			this.clearButton.UseStock = true;
			this.hbox1.PackStart (this.clearButton, false, false, 0);
			this.vbox1.Add (this.hbox1);
			global::Gtk.Box.BoxChild w1 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.hbox1]));
			w1.Position = 0;
			w1.Expand = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.mixLabel = new global::Gtk.Label();
			this.mixLabel.Name = "mixLabel";
			this.mixLabel.Xalign = 0F;
			// Wrap lets a long mix break across lines instead of widening the view.
			this.mixLabel.Wrap = true;
			this.vbox1.Add (this.mixLabel);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.mixLabel]));
			w2.Position = 1;
			w2.Expand = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.hbox2 = new global::Gtk.HBox();
			this.hbox2.Name = "hbox2";
			this.hbox2.Spacing = 10;
			this.colorSwatch = new global::Gtk.DrawingArea();
			this.colorSwatch.Name = "colorSwatch";
			// The swatch has a fixed 120 by 60 size and is recoloured by RefreshMix.
			this.colorSwatch.SetSizeRequest (120, 60);
			this.hbox2.PackStart (this.colorSwatch, false, false, 0);
			this.vbox2 = new global::Gtk.VBox();
			this.vbox2.Name = "vbox2";
			this.vbox2.Spacing = 4;
			this.colorLabel = new global::Gtk.Label();
			this.colorLabel.Name = "colorLabel";
			this.colorLabel.Xalign = 0F;
			this.vbox2.PackStart (this.colorLabel, false, false, 0);
			this.nameLabel = new global::Gtk.Label();
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Xalign = 0F;
			this.vbox2.PackStart (this.nameLabel, false, false, 0);
			this.hbox2.PackStart (this.vbox2, true, true, 0);
			this.vbox1.Add (this.hbox2);
			global::Gtk.Box.BoxChild w3 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.hbox2]));
			w3.Position = 2;
			w3.Expand = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.missingLabel = new global::Gtk.Label();
			this.missingLabel.Name = "missingLabel";
			this.missingLabel.Xalign = 0F;
			this.missingLabel.Wrap = true;
			this.vbox1.Add (this.missingLabel);
			global::Gtk.Box.BoxChild w4 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.missingLabel]));
			w4.Position = 3;
			w4.Expand = false;
			this.Add (this.vbox1);
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.Hide ();
			// The button handlers only forward to AddIngredient and ClearMix, which tests can call
			// directly.
			this.addButton.Clicked += new global::System.EventHandler (this.OnAddClicked);
			this.clearButton.Clicked += new global::System.EventHandler (this.OnClearClicked);
		}
	}
}
