using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace DesertPaintLab
{
	/// <summary>
	/// Wraps one profile directory: the reactions file, ingredients file, settings file and the two
	/// recipe files. Reactions and recipes are held in memory between Load/Save and
	/// LoadRecipes/SaveRecipes.
	/// </summary>
	public class PlayerProfile
	{
		#region Properties
		private ReactionSet reactions = new ReactionSet();
		private string directory;
		private string reactFile;
		private string reagentFile;
		private string settingsFile;
		private Settings settings = new Settings();
		private SortedDictionary<string, PaintRecipe> recipes;
		private SortedDictionary<string, PaintRecipe> ribbonRecipes;

		public string Name { get; private set; }

		/// <summary>
		/// Settings stored with this profile.
		/// </summary>
		public Settings ProfileSettings {
			get {
				return settings;
			}
		}

		private static PlayerProfile current = null;
		/// <summary>
		/// Indicates the globally active profile.
		/// </summary>
		private static PlayerProfile Current {
			get {
				return current;
			}
		}

		public string LastError { get; private set; }

		/// <summary>
		/// The reaction set generated from the contents of the current profile directory.
		/// </summary>
		public ReactionSet Reactions {
			get {
				return reactions;
			}
		}

		/// <summary>
		/// Path of the profile's ingredient list file.
		/// </summary>
		public string ReagentFile {
			get {
				return reagentFile;
			}
		}

		/// <summary>
		/// Mapping of color names to paint recipes.
		/// </summary>
		public SortedDictionary<string, PaintRecipe> Recipes {
			get {
				return recipes;
			}
		}

		/// <summary>
		/// Mapping of color names to ribbon recipes.
		/// </summary>
		public SortedDictionary<string, PaintRecipe> RibbonRecipes {
			get {
				return ribbonRecipes;
			}
		}

		#endregion

		/// <summary>
		/// Gets the number of paint recipes that meet the concentration level.
		/// </summary>
		public int RecipeCount {
			get {
				int num = 0;
				foreach (PaintRecipe recipe in recipes.Values)
				{
					// Counts only recipes that reach the paint minimum concentration, so
					// placeholder entries are excluded only if they fail that test.
					if (recipe.IsValidForConcentration(PaintRecipe.PAINT_RECIPE_MIN_CONCENTRATION))
						++num;
				}
				return num;
			}
		}

		/// <summary>
		/// Gets the number of ribbon recipes that meet the concentration level.
		/// </summary>
		public int RibbonCount {
			get {
				int num = 0;
				foreach (PaintRecipe recipe in ribbonRecipes.Values)
				{
					if (recipe.IsValidForConcentration(PaintRecipe.RIBBON_RECIPE_MIN_CONCENTRATION))
						++num;
				}
				return num;
			}
		}

		/// <summary>
		/// Every palette colour gets an empty paint and ribbon recipe up front. This lets
		/// LoadRecipes, SetRecipe and ExportWikiFormat index by palette name without a missing-key
		/// check. A palette with duplicate names would make Add throw here.
		/// </summary>
		public PlayerProfile (string name, string directory)
		{
			Name = name;
			this.directory = directory;
			reactFile = Path.Combine (directory, "dp_reactions.txt");
			reagentFile = Path.Combine (directory, "ingredients.txt");
			settingsFile = Path.Combine (directory, "settings");
			recipes = new SortedDictionary<string, PaintRecipe>();
			ribbonRecipes = new SortedDictionary<string, PaintRecipe>();
			foreach (PaintColor color in Palette.Colors)
			{
				recipes.Add (color.Name, new PaintRecipe());
			}
			foreach (PaintColor color in Palette.Colors)
			{
				ribbonRecipes.Add (color.Name, new PaintRecipe());
			}
		}

		public string Directory {
			get {
				return directory;
			}
		}

		/// <summary>
		/// Copies the template folder into a new profile folder.
		/// </summary>
		/// <returns><c>true</c>, if the template was copied, <c>false</c> otherwise.</returns>
		public bool Initialize()
		{
			// Locate the template folder
			string templateDir = FileUtils.FindApplicationResourceDirectory ("template");
			// Template files overwrite files of the same name already in the profile. The method
			// stops at the first failed copy, and files copied before that stay in place.
			if (System.IO.Directory.Exists (templateDir) == false) {
				LastError = "Failed to find profile template folder.";
				return false;
			}

			// Copy each of the required files
			System.IO.Directory.CreateDirectory (directory);
			DirectoryInfo dirInfo = new DirectoryInfo(templateDir);
			FileInfo[] fileInfos = dirInfo.GetFiles();
			foreach (FileInfo info in fileInfos)
			{
				string newFile = Path.Combine (directory, info.Name);
				File.Copy (info.FullName, newFile, true);
				if (File.Exists (newFile) == false)
				{
					LastError = "Failed to copy template file " + info.Name + ".";
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes one line of the form "reagent1 reagent2 r g b". Load splits on single spaces and
		/// needs exactly five fields, so reagent names must not contain spaces.
		/// </summary>
		private void WriteReaction (StreamWriter writer, string reagent1, string reagent2, string r, string g, string b)
		{
			writer.Write (reagent1);
			writer.Write (" ");
			writer.Write (reagent2);
			writer.Write (" ");
			writer.Write (r);
			writer.Write (" ");
			writer.Write (g);
			writer.Write (" ");
			writer.WriteLine (b);
		}

		/// <summary>
		/// Turns a pipe-separated reaction list into the space-separated format Load reads. Each
		/// source line gives two directed reactions. For example, "A | B | R | 3 | 5" becomes "A B
		/// 3 0 0" and "B A 5 0 0". Lines without exactly five fields, "//" lines and unknown type
		/// letters produce nothing.
		/// </summary>
		public void ConvertFromPP (string ppFile, string dpFile)
		{
			string line;
			StreamReader reader = new StreamReader (ppFile);
			try
			{
				StreamWriter writer = new StreamWriter (dpFile);
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						// A line should be 5 entries long with the | deliminator
						string[] entries = line.Split ('|');
						if (entries.Length == 5 && entries[0].Trim() != "//")
						{
							// The entries are reagent1, reagent2, reaction type, value1, value2
							string reagent1 = entries[0].Trim();
							string reagent2 = entries[1].Trim();
							string reactType = entries[2].Trim();
							string val1 = entries[3].Trim();
							string val2 = entries[4].Trim();
							switch (reactType)
							{
							// White reactions are the general black&white change
							// W | 3 | 5
							// 1 + 2 = 3
							// 2 + 1 = 5
							case "W":
								// A W reaction shifts all three channels by the same amount.
								WriteReaction (writer, reagent1, reagent2, val1, val1, val1); // Dilution
								WriteReaction (writer, reagent2, reagent1, val2, val2, val2); // Dilution

								break;
							
							// Red or Green effects just the appropriate color
							// R | 3 | 5
							// 1 + 2 = R3
							// 2 + 1 = R5
							case "R":
								WriteReaction (writer, reagent1, reagent2, val1, "0", "0");
								WriteReaction (writer, reagent2, reagent1, val2, "0", "0");
								break;
							case "G":
								WriteReaction (writer, reagent1, reagent2, "0", val1, "0");
								WriteReaction (writer, reagent2, reagent1, "0", val2, "0");
								break;
							case "B":
								WriteReaction (writer, reagent1, reagent2, "0", "0", val1);
								WriteReaction (writer, reagent2, reagent1, "0", "0", val2);
								break;
							}
						}
					}
				}
				finally
				{
					writer.Dispose();
				}
			}
			finally
			{
				reader.Dispose();
			}
		}

		/// <summary>
		/// Generates the same file format as the one generated by PracticalPaint.
		/// </summary>
		/// <returns>If the file was saved in PracticalPaint format.</returns>
		public bool SaveToPP (string ppFile)
		{
			// since this format encompasses a pair of reactions into a single line
			using (StreamWriter writer = new StreamWriter (ppFile))
			{
				foreach (string name1 in ReagentManager.Names)
				{
					foreach (string name2 in ReagentManager.Names)
					{
						// Skip ones that are the same
						if (name1.Equals (name2))
							continue;

						// Find the reagent objects
						Reagent r1 = ReagentManager.GetReagent (name1);
						Reagent r2 = ReagentManager.GetReagent (name2);

						// Find the reactions
						Reaction reaction1 = reactions.Find (r1, r2);
						if (reaction1 == null)
							continue;

						// This reaction has been exported already
						if (reaction1.Exported)
							continue;

						Reaction reaction2 = reactions.Find (r2, r1);
						if (reaction2 != null) {
							writer.Write (r1.PracticalPaintName + " | " + r2.PracticalPaintName + " | ");
							// Order matters: red wins if either direction has |red| > |green|,
							// then green, then blue over red. Anything else is written as W using
							// the red values. For example, (0,0,4) and (0,0,-2) give "B | 4 | -2".
							if (Math.Abs (reaction1.Red) > Math.Abs (reaction1.Green)
							    || Math.Abs (reaction2.Red) > Math.Abs (reaction2.Green)) {
								writer.WriteLine ("R | " + reaction1.Red.ToString() + " | " + reaction2.Red.ToString());
							} else if (Math.Abs (reaction1.Green) > Math.Abs (reaction1.Red)
							           || Math.Abs (reaction2.Green) > Math.Abs (reaction2.Red)) {
								writer.WriteLine ("G | " + reaction1.Green.ToString() + " | " + reaction2.Green.ToString());
							} else if (Math.Abs (reaction1.Blue) > Math.Abs (reaction1.Red)
							           || Math.Abs (reaction2.Blue) > Math.Abs (reaction2.Red)) {
								writer.WriteLine ("B | " + reaction1.Blue.ToString() + " | " + reaction2.Blue.ToString());
							} else {
								writer.WriteLine ("W | " + reaction1.Red.ToString() + " | " + reaction2.Red.ToString());
							}
							// Mark these reagents as handled
							reaction1.Exported = true;
							reaction2.Exported = true;
						}
					}
				}
			}
			// After the export, reset the export marker everywhere
			foreach (string name1 in ReagentManager.Names)
			{
				foreach (string name2 in ReagentManager.Names)
				{
					if (name1.Equals (name2))
						continue;
	
					// Find the reagent objects
					Reagent r1 = ReagentManager.GetReagent (name1);
					Reagent r2 = ReagentManager.GetReagent (name2);
	
					// Find the reactions
					Reaction reaction = reactions.Find (r1, r2);
					if (reaction != null)
						reaction.Exported = false;

					reaction = reactions.Find (r2, r1);
					if (reaction != null)
						reaction.Exported = false;
				}
			}
			// Always returns true; I/O failures surface as exceptions instead.
			return true;
		}

		/// <summary>
		/// Converts an existing PracticalPaint reaction set and ingredient list into a
		/// DesertPaint profile.
		///
		/// Only call on a new profile.
		/// </summary>
		public void ImportFromPP (string importDir)
		{
			// Conversion errors propagate to the caller. A failed ingredients copy is swallowed,
			// leaving whatever ingredients file the profile already had.
			ConvertFromPP (Path.Combine (importDir, "reactions.txt"), reactFile);
			try
			{
				File.Copy (Path.Combine (importDir, "ingredients.txt"), Path.Combine (directory, "ingredients.txt"), true);
			}
			catch (Exception)
			{
			}
		}

		public void Import (string file)
		{
			// With this overload, extraction throws if any file in the archive already exists in
			// the profile directory.
			System.IO.Compression.ZipFile.ExtractToDirectory (file, directory);
		}

		public void Export (string file)
		{
			// Entries are stored relative to the profile directory, so Import can extract them
			// straight into another profile directory. This throws if the zip file already exists.
			System.IO.Compression.ZipFile.CreateFromDirectory (directory, file);
		}

		/// <summary>
		/// Loads all files necessary for the workbench to run properly. The reagent manager and profile vars will
		/// be initialized if needed.
		/// </summary>
		public bool Load()
		{
			// Settings are reset before loading, so this profile's file is applied over defaults
			// rather than over a previously loaded profile.
			settings.Reset();
			settings.Load (settingsFile);

			// Reagents must be loaded before the reactions file is read, because each line is
			// resolved through ReagentManager.GetReagent. InitializeReactions takes the set by ref
			// and may replace it.
			reactions.Clear();
			if (File.Exists (reagentFile))
			{
				ReagentManager.LoadProfileReagents (reagentFile);
			}
			else
			{
				// LastError is only ever set on failure and is never cleared on success.
				LastError = "Failed to find profile reagents file.";
				return false;
			}

			ReagentManager.InitializeReactions (ref reactions);

			// Read in reactions
			if (File.Exists (reactFile))
			{
				// Each line is: reagent1 reagent2 red green blue
				string line;
				StreamReader reader = new StreamReader (reactFile);
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						string[] entries = line.Split (' ');
						// Lines without exactly five space-separated fields are skipped. A
						// non-numeric colour field makes Int32.Parse throw, which aborts the load
						// partway through; the finally block still closes the file.
						if (entries.Length == 5)
						{
							Reagent reagent1 = ReagentManager.GetReagent (entries [0].Trim());
							Reagent reagent2 = ReagentManager.GetReagent (entries [1].Trim());
							Reaction reaction = new Reaction (Int32.Parse (entries [2].Trim()),
							                                  Int32.Parse (entries [3].Trim()),
							                                  Int32.Parse (entries [4].Trim()));
							reactions.Set (reagent1, reagent2, reaction);
						}
					}
				}
				finally
				{
					reader.Dispose();
				}
				return true;
			}
			else
			{
				LastError = "Failed to find profile reactions file.";
				return false;
			}
		}

		/// <summary>
		/// Saves reactions and settings to files.
		/// </summary>
		/// <exception cref="IOException">If any critical error occurs while saving</exception>
		public void Save()
		{
			// Settings are written first, so a failure while writing reactions leaves the new
			// settings saved. The reactions file is overwritten, not appended.
			settings.Save (settingsFile);

			// Write out reactions
			using (StreamWriter writer = new StreamWriter (reactFile, false))
			{
				foreach (string name1 in ReagentManager.Names)
				{
					foreach (string name2 in ReagentManager.Names)
					{
						// Skip ones that are the same
						if (name1.Equals (name2))
							continue;

						// Find the reagent objects
						Reagent r1 = ReagentManager.GetReagent (name1);
						Reagent r2 = ReagentManager.GetReagent (name2);

						// Find the reactions
						Reaction reaction = reactions.Find (r1, r2);
						if (reaction != null)
						{
							writer.WriteLine (r1.PracticalPaintName + " " +
							    			  r2.PracticalPaintName + " " +
							    			  reaction.Red.ToString() + " " +
							    			  reaction.Green.ToString() + " " +
							    			  reaction.Blue.ToString());
						}
					}
				}
			}
		}

		/// <summary>
		/// The header needs words separated by single whitespace characters and stops at the first
		/// other character. "--- Recipe: Sky Blue" gives "Sky Blue". The ingredient pattern allows
		/// one- or two-word names: "Carrot         | 3" gives Carrot and 3.
		/// </summary>
		private static Regex recipeHeaderRegex = new Regex(@"^--- Recipe: (?<colorname>(\w*\s)*\w+)\s*");
		private static Regex recipeIngredientRegex = new Regex(@"(?<ingredient>(\w+\s)?\w+)\s*\|\s*(?<quantity>\d+)\s*");
		/// <summary>
		/// Clears every entry first, so colours absent from the file end up empty. A parsed recipe
		/// is stored only if it reaches the given concentration. A header naming a colour not in
		/// the dictionary throws KeyNotFoundException. A quantity above uint.MaxValue throws
		/// OverflowException.
		/// </summary>
		private void LoadRecipes (SortedDictionary<string, PaintRecipe> recipeDict, string filename, uint concentration)
		{
			foreach (PaintRecipe recipe in recipeDict.Values)
				recipe.Clear();

			string recipeFile = Path.Combine (directory, filename);
			if (File.Exists (recipeFile)) {
				// Lines before the first header are ignored.
				bool startReading = false;
				PaintRecipe recipe = new PaintRecipe();
				recipe.Reactions = reactions;
				string colorName = null;
				string line;
				StreamReader reader = new StreamReader (recipeFile);
				try
				{
					while ((line = reader.ReadLine()) != null)
					{
						Match m = recipeHeaderRegex.Match(line);
						if (m.Success)
						{
							if (recipe != null && colorName != null)
							{
								if (recipe.IsValidForConcentration (concentration))
									recipeDict[colorName].CopyFrom (recipe);
							}
							// The working recipe is reused for the next colour, so it is cleared
							// only after its contents have been stored.
							recipe.Clear();
							colorName = m.Groups ["colorname"].Value;
							startReading = true;
						}
						else if (startReading)
						{
							m = recipeIngredientRegex.Match (line);
							if (m.Success)
							{
								string ingredient = m.Groups["ingredient"].Value;
								uint quantity = UInt32.Parse (m.Groups["quantity"].Value);
								recipe.AddReagent (ingredient, quantity);
							}
						}
					}
					// The last recipe has no following header to trigger storing it, so it is
					// stored here.
					if (startReading) {
						if (recipe.IsValidForConcentration(concentration))
							recipeDict[colorName].CopyFrom(recipe);
					}
				}
				finally
				{
					reader.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes every entry, including empty ones as a bare header. The 14-character padding is
		/// cosmetic, since the reader accepts any whitespace before the "|".
		/// </summary>
		private void SaveRecipes (SortedDictionary<string, PaintRecipe> recipeDict, string filename)
		{
			if (recipeDict != null)
			{
				string recipeFile = Path.Combine (directory, filename);
				using (StreamWriter writer = new StreamWriter (recipeFile, false))
				{
					foreach (KeyValuePair<string, PaintRecipe> entry in recipeDict)
					{
						writer.WriteLine("--- Recipe: {0}", entry.Key);
						foreach (PaintRecipe.RecipeIngredient ingredient in entry.Value.Ingredients)
						{
							writer.WriteLine("{0,-14} | {1}", ingredient.name, ingredient.quantity);
						}
					}
				}
			}
		}

		public void LoadRecipes()
		{
			LoadRecipes (recipes, "dp_recipes.txt", PaintRecipe.PAINT_RECIPE_MIN_CONCENTRATION);
			LoadRecipes (ribbonRecipes, "dp_ribbons.txt", PaintRecipe.RIBBON_RECIPE_MIN_CONCENTRATION);
		}

		public void SaveRecipes()
		{
			SaveRecipes (recipes, "dp_recipes.txt");
			SaveRecipes (ribbonRecipes, "dp_ribbons.txt");
		}

		public void ExportWikiRecipes (string file)
		{
			// ExportWikiFormat disposes the writer, which closes the file.
			StreamWriter writer = new StreamWriter (file);
			ExportWikiFormat (writer, recipes);
		}

		public void ExportWikiRibbons (string file)
		{
			StreamWriter writer = new StreamWriter (file);
			ExportWikiFormat (writer, ribbonRecipes);
		}

		public void ExportWikiRecipes (TextWriter writer)
		{
			ExportWikiFormat (writer, recipes);
		}

		public void ExportWikiRibbons (TextWriter writer)
		{
			ExportWikiFormat (writer, ribbonRecipes);
		}

		/// <summary>
		/// Returns hue, saturation and brightness packed into Red, Green and Blue, each scaled to
		/// 0–255. Pure red (255,0,0) gives (0,255,255).
		/// </summary>
		public static PaintColor RgbToHsv (PaintColor color)
		{
			float h = 0, s = 0;
			float r = color.Red / 255f, g = color.Green / 255f, b = color.Blue / 255f;
			float cmax = Math.Max (Math.Max (r, g), b);
			float cmin = Math.Min (Math.Min (r, g), b);
			float d = cmax - cmin;

			if (d == 0)
			{
				h = 0;
			}
			else if (cmax == r)
			{
				// The C# remainder keeps the sign of its left operand, so h can be negative here;
				// this is corrected below.
				h = ((g - b) / d) % 6 / 6;
			}
			else if (cmax == g)
			{
				h = ((b - r) / d + 2) / 6;
			}
			else // if cmax == b
			{
				h = ((r - g) / d + 4) / 6;
			}

			if (cmax == 0)
			{
				s = 0;
			}
			else
			{
				s = d / cmax;
			}

			// These checks keep h in [0, 1), so h * 255 fits in a byte.
			if (h < 0)
				h = 1 + h;
			if (h >= 1)
				h = 0;

			return new PaintColor ((byte)(h * 255), (byte)(s * 255), (byte)(cmax * 255));
		}

		/// <summary>
		/// Disposes the writer it is given, so the caller's writer is closed afterwards. Rows
		/// follow palette order, not dictionary order. The last column is always written as N.
		/// </summary>
		public void ExportWikiFormat (TextWriter writer, SortedDictionary<string, PaintRecipe> recipeDict)
		{
			List<KeyValuePair<string, string>> missingReactions = new List<KeyValuePair<string, string>>();
			using (writer)
			{
				// Output table header
				writer.WriteLine ("{| class='wikitable sortable' border=\"1\" style=\"background-color:#DEB887;\"");
				writer.WriteLine ("! Color !! Recipe !! Missing Reactions? || Verified");
	
				// Write a table row for each color
				foreach (PaintColor color in Palette.Colors)
				{
					PaintRecipe recipe;
	
					// Setup the cell color style
					writer.WriteLine ("|-");
					string lineData = "| ";
					lineData += "style=\"font-weight: bold; background-color: #"
						+ color.Red.ToString ("X2") + color.Green.ToString ("X2") + color.Blue.ToString ("X2") + ";";
					// Blue holds the brightness (cmax * 255). Colours below 200 get white text so
					// the label stays readable on a dark cell.
					if (RgbToHsv (color).Blue < 200)
						lineData += " color: #FFFFFF;";
					else
						lineData += "color: #000000;";
					lineData += "\" | " + color.Name + " || ";
	
					// Output a simple linked reference of the recipe ingredients, more complex usage of templates
					// will have to be done manually
					if (recipeDict.TryGetValue (color.Name, out recipe)) {
						foreach (PaintRecipe.RecipeIngredient ri in recipe.Ingredients) {
							lineData = lineData + " " + ri.ToString();
						}
					}

					lineData += " || ";
					// Relies on every palette colour having an entry, which the constructor sets
					// up. Otherwise recipe would be null here.
					if (recipe.CheckMissingReactions (ref missingReactions))
					{
						lineData += "Y";
					}
					else
					{
						lineData += "N";
					}
					lineData += " || N";
					writer.WriteLine (lineData);
				}
				// Output table closure
				writer.WriteLine ("|}");
			}
		}

		public Reaction FindReaction (Reagent reagent1, Reagent reagent2)
		{
			return reactions.Find (reagent1, reagent2);
		}

		public void SetReaction (Reagent reagent1, Reagent reagent2, Reaction reaction)
		{
			reactions.Set (reagent1, reagent2, reaction);
		}

		public void ClearReaction (Reagent reagent1, Reagent reagent2)
		{
			reactions.Remove (reagent1, reagent2);
		}

		public void SetRecipe (PaintRecipe recipe)
		{
			// The recipe is filed under the nearest palette colour and replaces whatever that
			// colour held before.
			string color = Palette.FindNearest (recipe.ReactedColor);
			recipes [color].CopyFrom (recipe);
		}

		public void SetRibbonRecipe (PaintRecipe recipe)
		{
			string color = Palette.FindNearest (recipe.ReactedColor);
			ribbonRecipes [color].CopyFrom (recipe);
		}
	}
}
