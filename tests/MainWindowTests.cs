/*
 * Drives the main window through its menu handlers, with the dialogs they open answered in
 * advance, and each test runs in a fresh config folder. StartNew points XDG_CONFIG_HOME at a new
 * temporary directory and hands Answer the handlers for the screen settings, first-run and
 * profile-name dialogs. It then builds the window, and the tests check the files written under
 * that folder, the window title and the widgets.
 */
using System;
using System.IO;
using DesertPaintLab;
using Xunit;
using static TestEnv;

public class MainWindowTests
{
	/// <summary>
	/// A subclass that reaches MainWindow's protected menu handlers and, through Field, its private
	/// instance fields by reflection; Run destroys the window once the handler returns.
	/// </summary>
	class Window : MainWindow
	{
		public void Run (Action<Window> handler)
		{
			handler (this);
			Destroy ();
		}
		public void NewProfileMenu () { OnNewProfile (null, EventArgs.Empty); }
		public void OpenProfileMenu () { OnOpenProfile (null, EventArgs.Empty); }
		public void ExportProfileMenu () { OnExportProfile (null, EventArgs.Empty); }
		public void ImportProfileMenu () { OnImportProfile (null, EventArgs.Empty); }
		public void ExportPPMenu () { OnExportToPracticalPaint (null, EventArgs.Empty); }
		public void ExportRecipesMenu () { OnExportRecipeListToWiki (null, EventArgs.Empty); }
		public void CopyRecipesMenu () { OnCopyRecipeListToClipboard (null, EventArgs.Empty); }
		public void ScreenshotMenu () { OnDebugScreenshot (null, EventArgs.Empty); }
		public void ReactionStatusMenu () { OnShowReactionStatus (null, EventArgs.Empty); }
		public void ExitMenu () { OnMenuExit (null, EventArgs.Empty); }
		public T Field<T> (string name) { return (T)typeof (MainWindow).GetField (name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (this); }
	}

	/// <summary>
	/// Set by StartNew or by the test itself; ProfileFile builds paths under it, so it must be set
	/// before use.
	/// </summary>
	static string dataHome;

	/// <summary>
	/// Answers the screen settings dialog with the given width, height 700, multiplier 2 and the
	/// Large interface size, then OK.
	/// </summary>
	static Func<Gtk.Window, bool> Preferences (int width)
	{
		return On<ScreenCheckDialog> (d => {
			d.ScreenWidth = width;
			d.ScreenHeight = 700;
			d.GamePixelWidth = 2;
			d.InterfaceSize = InterfaceSize.Large;
			d.Respond (Gtk.ResponseType.Ok);
		});
	}

	static Func<Gtk.Window, bool> Name (string name)
	{
		return On<NewProfileDialog> (d => {
			d.profileNameEntry.Text = name;
			d.Respond (Gtk.ResponseType.Ok);
		});
	}

	static Func<Gtk.Window, bool> Choose (string path)
	{
		// Other windows get false. When the chooser does not yet show path, this sets it (and, for
		// a save dialog, the name box too) and returns false, so a later call finds the path in
		// place; it returns true only after responding Accept.
		return window => {
			Gtk.FileChooserDialog d = window as Gtk.FileChooserDialog;
			if (d == null)
				return false;
			if (d.Filename != path) {
				d.SetFilename (path);
				if (d.Action == Gtk.FileChooserAction.Save)
					d.CurrentName = Path.GetFileName (path);
				return false;
			}
			d.Respond (Gtk.ResponseType.Accept);
			return true;
		};
	}

	static Func<Gtk.Window, bool> Message (Gtk.ResponseType response, Action<string> read = null)
	{
		// Passes the message text to read, if given, before giving the response.
		return On<Gtk.MessageDialog> (d => {
			if (read != null)
				read (d.Text);
			d.Respond (response);
		});
	}

	static Window StartNew (string name)
	{
		Init ();
		// A GUID in the folder name keeps each test's profiles and settings apart.
		dataHome = Path.Combine (Path.GetTempPath (), "dpl-window-" + Guid.NewGuid ());
		Environment.SetEnvironmentVariable ("XDG_CONFIG_HOME", dataHome);
		Answer (Preferences (1000), On<FirstRunDialog> (d => d.Respond (Gtk.ResponseType.Ok)), Name (name));
		Window window = new Window ();
		Assert.Equal ("Desert Paint Lab - " + name, window.Title);
		return window;
	}

	static string ProfileFile (string name, string file)
	{
		return Path.Combine (dataHome, "DesertPaintLab", name, file);
	}

	[Fact]
	public void FirstRunMakesProfileAndPreferencesAreKept ()
	{
		Window window = StartNew ("Tester");
		Assert.True (File.Exists (ProfileFile ("Tester", "dp_reactions.txt")));
		// The preferences answered at first run go to the shared settings file, not the profile
		// folder.
		Assert.Contains ("ScreenWidth=1000", File.ReadAllLines (Path.Combine (dataHome, "DesertPaintLab", "settings")));
		window.Destroy ();

		int shownWidth = 0;
		InterfaceSize shownSize = InterfaceSize.Small;
		// At the second start the dialog shows the saved width and interface size; answering OK on
		// the profile selection then leaves ShouldShutDown true.
		Answer (On<ScreenCheckDialog> (d => {
			shownWidth = d.ScreenWidth;
			shownSize = d.InterfaceSize;
			d.Respond (Gtk.ResponseType.Ok);
		}), On<SelectProfileDialog> (d => d.Respond (Gtk.ResponseType.Ok)));
		window = new Window ();
		Assert.Equal (1000, shownWidth);
		Assert.Equal (InterfaceSize.Large, shownSize);
		Assert.True (window.ShouldShutDown);
		window.Destroy ();
	}

	[Fact]
	public void FirstRunImportsPracticalPaintReactions ()
	{
		Init ();
		dataHome = Path.Combine (Path.GetTempPath (), "dpl-window-" + Guid.NewGuid ());
		Environment.SetEnvironmentVariable ("XDG_CONFIG_HOME", dataHome);
		string pp = Path.Combine (dataHome, "pp");
		Directory.CreateDirectory (pp);
		// The line's G entry yields both directions: "Carrot Clay 0 4 0" and "Clay Carrot 0 -6 0",
		// with 4 and -6 in the green slot.
		File.WriteAllText (Path.Combine (pp, "reactions.txt"), "Carrot | Clay | G | 4 | -6\n");
		Answer (Preferences (1000), On<FirstRunDialog> (d => d.Respond (Gtk.ResponseType.Accept)), Choose (Path.Combine (pp, "reactions.txt")), Name ("Imported"));
		new Window ().Run (window => {
			Assert.Equal ("Desert Paint Lab - Imported", window.Title);
			Assert.Equal (new[] { "Carrot Clay 0 4 0", "Clay Carrot 0 -6 0" }, File.ReadAllLines (ProfileFile ("Imported", "dp_reactions.txt")));
		});
	}

	[Fact]
	public void MenuProfilesKnowEveryProfile ()
	{
		StartNew ("One").Run (window => {
			string said = null;
			// Reusing an existing name shows a message instead of creating a profile, while a new
			// name switches the title.
			Answer (Name ("One"), Message (Gtk.ResponseType.Ok, text => said = text));
			window.NewProfileMenu ();
			Assert.Equal ("That profile name already exists.", said);
			Answer (Name ("Two"));
			window.NewProfileMenu ();
			Assert.Equal ("Desert Paint Lab - Two", window.Title);
			Answer (Name ("Two"), Message (Gtk.ResponseType.Ok, text => said = text));
			window.NewProfileMenu ();
			Assert.Equal ("That profile name already exists.", said);

			string[] listed = null;
			Answer (On<SelectProfileDialog> (d => {
				listed = d.ProfileList.ToArray ();
				d.Respond (Gtk.ResponseType.Ok);
			}));
			window.OpenProfileMenu ();
			// Both profiles are listed, and confirming the selection leaves the title at "Two".
			Assert.Equal (new[] { "One", "Two" }, listed);
			Assert.Equal ("Desert Paint Lab - Two", window.Title);
		});
	}

	[Fact]
	public void ProfileZipRoundTripAndPracticalPaintExport ()
	{
		StartNew ("Zip").Run (window => {
			File.WriteAllLines (ProfileFile ("Zip", "dp_reactions.txt"), new[] { "Carrot Clay 10 0 -5", "Clay Carrot -3 0 0" });
			string zip = Path.Combine (dataHome, "zip.zip");
			Answer (Choose (zip));
			window.ExportProfileMenu ();
			Assert.True (File.Exists (zip));
			long size = new FileInfo (zip).Length;
			// Exporting over the existing zip asks first; Cancel leaves the file untouched, as the
			// size check shows.
			Answer (Choose (zip), Message (Gtk.ResponseType.Cancel));
			window.ExportProfileMenu ();
			Assert.Equal (size, new FileInfo (zip).Length);

			File.WriteAllText (ProfileFile ("Zip", "dp_reactions.txt"), "");
			// A cancelled import leaves the emptied reactions file in place; the accepted one
			// brings back both lines.
			Answer (On<Gtk.FileChooserDialog> (d => d.Respond (Gtk.ResponseType.Cancel)));
			window.ImportProfileMenu ();
			Answer (Choose (zip), Message (Gtk.ResponseType.Ok));
			window.ImportProfileMenu ();
			Assert.Equal (2, File.ReadAllLines (ProfileFile ("Zip", "dp_reactions.txt")).Length);

			string pp = Path.Combine (dataHome, "reactions.txt");
			Answer (Choose (pp));
			window.ExportPPMenu ();
			// With R 10 for Carrot then Clay and R -3 for the reverse, the export writes one R
			// line for the pair.
			Assert.Equal (new[] { "Carrot | Clay | R | 10 | -3" }, File.ReadAllLines (pp));
		});
	}

	[Fact]
	public void RecipesExportToFileAndClipboard ()
	{
		StartNew ("Wiki").Run (window => {
			string file = Path.Combine (dataHome, "recipes.txt");
			Answer (Choose (file));
			window.ExportRecipesMenu ();
			string text = File.ReadAllText (file);
			Assert.StartsWith ("{| class='wikitable sortable'", text);
			window.CopyRecipesMenu ();
			Assert.Equal (text, Gtk.Clipboard.Get (Gdk.Selection.Clipboard).WaitForText ());
		});
	}

	[Fact]
	public void DebugScreenshotSavesNumberedFiles ()
	{
		StartNew ("Shot").Run (window => {
			string home = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
			// Finds the first free number, so the test's two shots do not overwrite files already
			// in the home folder; finally removes both.
			int id = 1;
			while (File.Exists (Path.Combine (home, "DesertPaintLab_" + id + ".png")))
				++id;
			string first = Path.Combine (home, "DesertPaintLab_" + id + ".png"), second = Path.Combine (home, "DesertPaintLab_" + (id + 1) + ".png");
			try {
				window.ScreenshotMenu ();
				window.ScreenshotMenu ();
				Assert.True (File.Exists (second));
				// 700 is the screen height set by Preferences.
				Assert.Equal (700, new Gdk.Pixbuf (first).Height);
			} finally {
				File.Delete (first);
				File.Delete (second);
			}
		});
	}

	[Fact]
	public void CapturedReactionAsksBeforeExitAndRecordingLeavesTheStatusList ()
	{
		StartNew ("Capture").Run (window => {
			window.ReactionStatusMenu ();
			ReactionStatusWindow status = null;
			foreach (Gtk.Window top in Gtk.Window.ListToplevels ())
				status = top as ReactionStatusWindow ?? status;
			// 110 reactions are unrecorded at the start; recording one ordered pair lowers this to
			// 109 and removes only "Carrot + Clay", not the reverse.
			Assert.Equal ("110 reactions not recorded", status.countLabel.Text);

			CaptureView view = null;
			foreach (Gtk.Widget child in ((Gtk.Container)window.Child).Children)
				view = (child is Gtk.Alignment) ? (CaptureView)((Gtk.Alignment)child).Child : view;
			view.ingredient1ComboBox.Active = ReagentManager.Names.IndexOf ("Carrot");
			view.ingredient2ComboBox.Active = ReagentManager.Names.IndexOf ("Clay");
			view.ShowCaptured (new PaintColor (186, 104, 27));
			Assert.Equal ("10 0 -5", view.reactionLabel.Text);
			string said = null;
			// Exiting with an unrecorded capture asks first; Cancel keeps the window open for the
			// recording below.
			Answer (Message (Gtk.ResponseType.Cancel, text => said = text));
			window.ExitMenu ();
			Assert.StartsWith ("Your last reaction was unsaved.", said);

			view.recordButton.Click ();
			Assert.Equal (new[] { "Carrot Clay 10 0 -5" }, File.ReadAllLines (ProfileFile ("Capture", "dp_reactions.txt")));
			Assert.Equal ("109 reactions not recorded", status.countLabel.Text);
			Assert.DoesNotContain ("Carrot + Clay", Rows (status.missingStore));
			Assert.Contains ("Clay + Carrot", Rows (status.missingStore));
			status.Destroy ();
		});
	}

	[Fact]
	public void ProfileStaysLockedWhileTheGeneratorRunsInAnyView ()
	{
		StartNew ("Busy").Run (window => {
			Gtk.Action open = window.Field<Gtk.Action> ("OpenProfileAction");
			RecipeGeneratorView generator = window.Field<RecipeGeneratorView> ("generatorView");
			// The run starts in the generator view, and switching to the other views checks that
			// Open stays disabled there.
			window.Field<Gtk.RadioAction> ("RecipeGeneratorAction").Activate ();
			generator.startButton.Click ();
			window.Field<Gtk.RadioAction> ("SimulatorAction").Activate ();
			Assert.False (open.Sensitive);
			window.Field<Gtk.RadioAction> ("CaptureAction").Activate ();
			Assert.False (open.Sensitive);
			// The end of the run is posted to the GTK main loop, so the loop is pumped until Stop
			// goes insensitive, after which Open is enabled again.
			while (generator.stopButton.Sensitive)
				Gtk.Application.RunIteration ();
			Assert.True (open.Sensitive);
		});
	}

	static string[] Rows (Gtk.ListStore store)
	{
		System.Collections.Generic.List<string> rows = new System.Collections.Generic.List<string> ();
		// Collects column 0 of each row; returning false lets Foreach go on to the next row.
		store.Foreach ((model, path, iter) => {
			rows.Add ((string)model.GetValue (iter, 0));
			return false;
		});
		return rows.ToArray ();
	}
}
