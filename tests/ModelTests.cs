/*
 * Exercises the profile and recipe model directly. Reactions set on a profile from
 * TestEnv.NewProfile are saved, then read back by a second PlayerProfile on the same folder. The
 * tests also cover ImportFromPP and SaveToPP, recipes that survive SaveRecipes and LoadRecipes and
 * feed the wiki table, and a PaintRecipe mix colour traced by hand. Each test uses its own profile
 * name, so each gets its own folder.
 */
using System.Collections.Generic;
using System.IO;
using DesertPaintLab;
using Xunit;
using static TestEnv;

public class ModelTests
{
	[Fact]
	public void ProfileFromTemplateLoadsAndSavedReactionsLoadBack ()
	{
		PlayerProfile profile = NewProfile ("model-save");
		Assert.Equal (11, ReagentManager.Names.Count);
		// A new profile has no reaction for this pair, so the later lookups see only what the test
		// sets.
		Assert.Null (profile.FindReaction (R ("Carrot"), R ("Clay")));
		profile.SetReaction (R ("Carrot"), R ("Clay"), new Reaction (10, 0, -5));
		profile.SetReaction (R ("Red Sand"), R ("Earth Light"), new Reaction (-3, 7, 2));
		profile.Save ();
		// Each recorded pair becomes one line: both names with their spaces removed, then red,
		// green and blue.
		Assert.Equal (new[] { "Carrot Clay 10 0 -5", "RedSand EarthLight -3 7 2" }, File.ReadAllLines (Path.Combine (profile.Directory, "dp_reactions.txt")));

		PlayerProfile loaded = new PlayerProfile ("model-save", profile.Directory);
		Assert.True (loaded.Load ());
		// The lookup with space-less names still finds the reaction, so R resolves "RedSand" to
		// the same reagent as "Red Sand".
		Reaction reaction = loaded.FindReaction (R ("RedSand"), R ("EarthLight"));
		Assert.Equal (new[] { -3, 7, 2 }, new[] { reaction.Red, reaction.Green, reaction.Blue });
		// Reactions are directional: the pair stored as Red Sand then Earth Light is not found the
		// other way round.
		Assert.Null (loaded.FindReaction (R ("Earth Light"), R ("Red Sand")));
	}

	[Fact]
	public void LoadFailsWithoutItsFiles ()
	{
		PlayerProfile profile = NewProfile ("model-missing");
		File.Delete (Path.Combine (profile.Directory, "dp_reactions.txt"));
		Assert.False (profile.Load ());
		Assert.Equal ("Failed to find profile reactions file.", profile.LastError);
		// A profile whose folder was never created fails to load as well.
		Assert.False (new PlayerProfile ("none", Path.Combine (profile.Directory, "none")).Load ());
	}

	[Fact]
	public void PracticalPaintImportAndExport ()
	{
		string dir = Path.Combine (Path.GetTempPath (), "dpl-pp-" + System.Guid.NewGuid ());
		Directory.CreateDirectory (dir);
		// Rows are first | second | channel | value | value, and the line starting with // is not
		// carried into the export below.
		File.WriteAllLines (Path.Combine (dir, "reactions.txt"), new[] {
			"// comment | x | R | 1 | 2",
			"Carrot | Clay | R | 10 | -4",
			"Iron | Lead | W | 3 | 5",
			"Copper | ToadSkin | B | 4 | -2",
		});
		PlayerProfile profile = NewProfile ("model-pp");
		profile.ImportFromPP (dir);
		Assert.True (profile.Load ());
		// W puts one value in all three channels, and the fifth column belongs to the reversed
		// pair, so Iron | Lead | W | 3 | 5 gives Lead then Iron 5, 5, 5.
		Reaction reaction = profile.FindReaction (R ("Lead"), R ("Iron"));
		Assert.Equal (new[] { 5, 5, 5 }, new[] { reaction.Red, reaction.Green, reaction.Blue });
		// R touches red only, so Carrot | Clay | R | 10 | -4 gives Clay then Carrot -4, 0, 0.
		reaction = profile.FindReaction (R ("Clay"), R ("Carrot"));
		Assert.Equal (new[] { -4, 0, 0 }, new[] { reaction.Red, reaction.Green, reaction.Blue });

		string ppFile = Path.Combine (dir, "export.txt");
		Assert.True (profile.SaveToPP (ppFile));
		// The export comes out ordered Carrot, Copper, Iron, not in the order the rows were
		// written.
		Assert.Equal (new[] { "Carrot | Clay | R | 10 | -4", "Copper | ToadSkin | B | 4 | -2", "Iron | Lead | W | 3 | 5" }, File.ReadAllLines (ppFile));
	}

	[Fact]
	public void RecipesSaveLoadAndExportToWiki ()
	{
		PlayerProfile profile = NewProfile ("model-recipes");
		profile.SetReaction (R ("Carrot"), R ("Clay"), new Reaction (10, 0, -5));
		profile.Save ();
		PaintRecipe recipe = new PaintRecipe ();
		recipe.Reactions = profile.Reactions;
		recipe.AddReagent ("Carrot", 5);
		recipe.AddReagent ("Clay", 5);
		profile.SetRecipe (recipe);
		PaintRecipe small = new PaintRecipe ();
		small.AddReagent ("Red Sand", 3);
		profile.SetRecipe (small);
		profile.SaveRecipes ();

		PlayerProfile loaded = new PlayerProfile ("model-recipes", profile.Directory);
		Assert.True (loaded.Load ());
		loaded.LoadRecipes ();
		// Both recipes were stored under their nearest palette names, yet only one counts after
		// reloading.
		Assert.Equal (1, loaded.RecipeCount);
		string name = Palette.FindNearest (recipe.ReactedColor);
		Assert.Equal ("Carrot,Clay", string.Join (",", loaded.Recipes [name].Ingredients.ConvertAll (i => i.name + "")));
		// The small recipe's colour still has an entry, but it comes back with no ingredients.
		Assert.Empty (loaded.Recipes [Palette.FindNearest (small.ReactedColor)].Ingredients);

		StringWriter writer = new StringWriter ();
		loaded.ExportWikiRecipes (writer);
		string[] lines = writer.ToString ().Split ('\n');
		// The wiki table has one |- row separator for each palette colour.
		Assert.Equal (Palette.Colors.Count, System.Array.FindAll (lines, l => l.TrimEnd () == "|-").Length);
		string row = System.Array.Find (lines, l => l.Contains ("| " + name + " ||"));
		Assert.EndsWith ("| " + name + " ||  5 [[Carrot]] 5 [[Clay]] || N || N", row.TrimEnd ());
		loaded.ClearReaction (R ("Carrot"), R ("Clay"));
		writer = new StringWriter ();
		loaded.ExportWikiRecipes (writer);
		// Once the Carrot and Clay reaction is cleared, the first flag in the same row turns from
		// N to Y.
		Assert.Contains ("5 [[Clay]] || Y || N", writer.ToString ());
	}

	[Fact]
	public void MixColourFollowsTheRule ()
	{
		Init ();
		ReactionSet reactions = new ReactionSet ();
		reactions.Set (R ("Carrot"), R ("Clay"), new Reaction (10, 0, -5));
		reactions.Set (R ("Carrot"), R ("Copper"), new Reaction (-200, 3, 1));
		reactions.Set (R ("Clay"), R ("Copper"), new Reaction (1, 2, 250));
		List<KeyValuePair<string, string>> missing = new List<KeyValuePair<string, string>> ();

		PaintRecipe recipe = new PaintRecipe ();
		recipe.Reactions = reactions;
		recipe.AddReagent ("Carrot", 1);
		recipe.AddReagent ("Clay", 1);
		// Carrot then Clay matches the recorded pair, so 10, 0, -5 is added to the plain mix seen
		// below: 176 + 10 = 186, 104, 32 - 5 = 27.
		Assert.Equal ("186,104,27", recipe.ReactedColor.ToString ());
		Assert.Equal ("Chocolate", Palette.FindNearest (recipe.ReactedColor));
		Assert.False (recipe.CheckMissingReactions (ref missing));

		recipe.Clear ();
		recipe.AddReagent ("Clay", 1);
		// The zero-quantity add leaves no mark, because the colour below is the plain one-to-one
		// mix with Clay first.
		recipe.AddReagent ("Carrot", 0);
		recipe.AddReagent ("Carrot", 1);
		Assert.Equal ("176,104,32", recipe.ReactedColor.ToString ());
		Assert.True (recipe.CheckMissingReactions (ref missing));
		// The missing pair is reported in mix order, Clay then Carrot, which is the reverse of the
		// recorded pair.
		Assert.Equal ("Clay Carrot", missing [0].Key + " " + missing [0].Value);

		// (2*224 + 128 + 64) / 4 = 160, (2*112 + 96 + 192) / 4 = 128, (2*32 + 32 + 192) / 4 = 72,
		// plus all three reactions: -29 clamps to 0 and 318 to 255.
		recipe.Clear ();
		recipe.AddReagent ("Carrot", 1);
		recipe.AddReagent ("Clay", 1);
		recipe.AddReagent ("Copper", 1);
		recipe.AddReagent ("Carrot", 1);
		// Green is 128 + 0 + 3 + 2 = 133, which is within range, so only red and blue clamp.
		Assert.Equal ("0,133,255", recipe.ReactedColor.ToString ());
		Assert.Equal ("Steel Blue", Palette.FindNearest (recipe.ReactedColor));
	}
}
