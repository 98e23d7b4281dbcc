/*
 * Drives the screen recorder and the capture, simulator and generator views through their fields
 * and methods. Screen paints a synthetic 400 by 300 grab that holds one bordered colour panel. The
 * recorder test checks that FindMixColor picks up the panel only when its size matches the set
 * interface size and pixel multiplier. The view tests then read back labels, the record button and
 * the profile.
 */
using System.Collections.Generic;
using DesertPaintLab;
using Xunit;
using static TestEnv;

public class ViewTests
{
	/// <summary>
	/// Sub-pixbufs share the parent's pixels, so each Fill paints into screen. The panel's inner
	/// side is (20 + 10 * size) * multiplier, inside a border one multiplier thick; size 3 at
	/// multiplier 3 gives a 150-pixel side within a 156-pixel black square.
	/// </summary>
	static Gdk.Pixbuf Screen (int size, int multiplier, uint color)
	{
		Gdk.Pixbuf screen = new Gdk.Pixbuf (Gdk.Colorspace.Rgb, false, 8, 400, 300);
		screen.Fill (0x808080ff);
		new Gdk.Pixbuf (screen, 10, 10, 30, 8).Fill (0x000000ff);
		int side = (20 + 10 * size) * multiplier;
		new Gdk.Pixbuf (screen, 37, 51, side + 2 * multiplier, side + 2 * multiplier).Fill (0x000000ff);
		new Gdk.Pixbuf (screen, 37 + multiplier, 51 + multiplier, side, side).Fill (color);
		return screen;
	}

	[Fact]
	public void RecorderFindsThePanelOfTheSetSize ()
	{
		Init ();
		ReactionRecorder recorder = ReactionRecorder.Instance;
		// The recorder is a shared instance, so finally puts it back to medium size and multiplier
		// 1 for the other tests.
		try {
			recorder.SetInterfaceSize (InterfaceSize.Medium);
			recorder.SetPixelMultiplier (1);
			Assert.Equal ("186,104,27", recorder.FindMixColor (Screen (1, 1, 0xba681bff)).ToString ());
			Assert.Null (recorder.FindMixColor (Screen (0, 1, 0xba681bff)));
			recorder.SetInterfaceSize (InterfaceSize.Huge);
			recorder.SetPixelMultiplier (3);
			Assert.Equal ("90,110,120", recorder.FindMixColor (Screen (3, 3, 0x5a6e78ff)).ToString ());
			Assert.Null (recorder.FindMixColor (Screen (1, 1, 0x5a6e78ff)));
			Gdk.Pixbuf blank = Screen (3, 3, 0);
			// Painting grey over everything removes both the panel and the bar.
			blank.Fill (0x808080ff);
			Assert.Null (recorder.FindMixColor (blank));
		} finally {
			recorder.SetInterfaceSize (InterfaceSize.Medium);
			recorder.SetPixelMultiplier (1);
		}
	}

	[Fact]
	public void CaptureOffersRecordOnlyForAKnowableReaction ()
	{
		PlayerProfile profile = NewProfile ("capture-view");
		CaptureView view = new CaptureView (profile, null);
		view.ingredient1ComboBox.Active = ReagentManager.Names.IndexOf ("Copper");
		view.ingredient2ComboBox.Active = ReagentManager.Names.IndexOf ("Copper");
		// Picking the same ingredient twice blocks recording, whatever colour is captured.
		view.ShowCaptured (new PaintColor (90, 110, 120));
		Assert.False (view.UnsavedData);
		Assert.Equal ("Choose two different ingredients.", view.statusLabel.Text);

		view.ingredient2ComboBox.Active = ReagentManager.Names.IndexOf ("Iron");
		view.ShowCaptured (null);
		Assert.Equal ("No Pigment Lab colour was found on the screen.", view.statusLabel.Text);
		// A channel at 255 counts as clipped, and recording stays off.
		view.ShowCaptured (new PaintColor (255, 110, 20));
		Assert.False (view.recordButton.Sensitive);
		Assert.Contains ("clipped", view.statusLabel.Text);

		view.ShowCaptured (new PaintColor (90, 110, 120));
		Assert.Equal ("10 -10 8", view.reactionLabel.Text);
		view.DisableRecord ();
		Assert.False (view.recordButton.Sensitive);
		view.EnableRecord ();
		// Recording stores the reaction in the profile: after Profile is reassigned, the view
		// reports it as recorded with the same values.
		view.recordButton.Click ();
		Assert.False (view.UnsavedData);
		view.Profile = profile;
		Assert.Equal ("This reaction is recorded.", view.statusLabel.Text);
		Assert.Equal ("10 -10 8", view.reactionLabel.Text);
	}

	[Fact]
	public void SimulatorShowsTheMixColourAndMissingPairs ()
	{
		PlayerProfile profile = NewProfile ("simulator");
		profile.SetReaction (R ("Carrot"), R ("Clay"), new Reaction (10, 0, -5));
		SimulatorView view = new SimulatorView (profile);
		view.AddIngredient ();
		Assert.Equal ("Mix: empty", view.mixLabel.Text);
		foreach (string name in new[] { "Carrot", "Clay" })
		{
			view.ingredientCombo.Active = ReagentManager.Names.IndexOf (name);
			// Each ingredient is first added with quantity 0. The colour below equals the
			// one-to-one Carrot and Clay mix in ModelTests, so the zero-quantity adds count for
			// nothing.
			view.quantitySpin.Value = 0;
			view.AddIngredient ();
			view.quantitySpin.Value = 1;
			view.AddIngredient ();
		}
		Assert.Equal ("186,104,27", view.colorLabel.Text);
		Assert.Equal ("Chocolate", view.nameLabel.Text);
		Assert.Equal ("", view.missingLabel.Text);

		view.Profile = NewProfile ("simulator-empty");
		Assert.Equal ("Mix: empty", view.mixLabel.Text);
		view.ingredientCombo.Active = ReagentManager.Names.IndexOf ("Clay");
		view.AddIngredient ();
		view.ingredientCombo.Active = ReagentManager.Names.IndexOf ("Carrot");
		view.AddIngredient ();
		// Without reactions, the colour is the plain Clay then Carrot mix, and the pair is listed
		// as missing in that order.
		Assert.Equal ("176,104,32", view.colorLabel.Text);
		Assert.Equal ("Missing reactions: Clay Carrot", view.missingLabel.Text);
	}

	[Fact]
	public void GeneratorFilesNearestRecipesAndSkipsUnrecordedPairs ()
	{
		PlayerProfile profile = NewProfile ("generator");
		profile.SetReaction (R ("Carrot"), R ("Clay"), new Reaction (10, 0, -5));
		RecipeGeneratorView view = new RecipeGeneratorView (profile);
		// Only Carrot and Clay is recorded, so every recipe kept may use no other pair.
		int found = view.Generate (new[] { "Carrot", "Clay", "Copper" }, null);
		List<KeyValuePair<string, string>> missing = new List<KeyValuePair<string, string>> ();
		int mixes = 0;
		foreach (KeyValuePair<string, PaintRecipe> entry in profile.Recipes)
		{
			if (entry.Value.Ingredients.Count == 0)
				continue;
			Assert.Equal (entry.Key, Palette.FindNearest (entry.Value.ReactedColor));
			Assert.False (entry.Value.CheckMissingReactions (ref missing));
			Assert.Equal (entry.Value.ReactedColor.ToString (), profile.RibbonRecipes [entry.Key].ReactedColor.ToString ());
			// Every generated recipe also has a ribbon recipe with the same colour and a
			// concentration of 50.
			Assert.Equal (50u, profile.RibbonRecipes [entry.Key].Concentration);
			mixes += entry.Value.Ingredients.Count > 1 ? 1 : 0;
		}
		Assert.Equal (found, profile.RecipeCount);
		Assert.True (mixes > 0);

		PlayerProfile loaded = new PlayerProfile ("generator", profile.Directory);
		Assert.True (loaded.Load ());
		view.Profile = loaded;
		// A fresh profile loaded from disk shows the same count, so Generate saved its recipes.
		Assert.Equal ("Paint recipes: " + found, view.recipeCountLabel.Text);

		string status = null;
		view.SetStatus += (sender, args) => status = ((StatusUpdateEventArgs)args).Status;
		foreach (Gtk.CheckButton check in view.ingredientChecks.Values)
			check.Active = false;
		view.startButton.Click ();
		// With every ingredient unchecked, Start reports that nothing was found and leaves the
		// recipes unchanged.
		Assert.Equal ("No ingredients allowed: nothing found", status);
		Assert.Equal (found, loaded.RecipeCount);
	}
}
