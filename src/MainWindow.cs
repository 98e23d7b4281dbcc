/*
 * Builds the application's main window and drives its lifecycle. The constructor checks for the
 * colors.txt and ingredients.txt resource files and loads them, builds the menus and layout, and
 * applies screen settings through the preferences dialog. It then asks the user to pick or create
 * a player profile, and only then creates the capture, simulator and recipe generator views. Menu
 * actions swap one view at a time into a shared content container and run profile tasks: new,
 * open, import, export and recipe export, all on the shared profile field. While the recipe
 * generator is running, profile switching is locked out.
 */
using DesertPaintLab;
using System;
using System.IO;
using System.Collections.Generic;

public class MainWindow : Gtk.Window
{
	private const string APP_VERSION = "1.7.15";

	/// <summary>
	/// Reports unsaved work only once a capture view exists. Before the views are created, or if
	/// startup stops early, it is false, so exiting needs no confirmation.
	/// </summary>
	bool unsavedData { get { return captureView != null && captureView.UnsavedData; } }
	bool shouldShutDown = false;
	/// <summary>
	/// Set and cleared by the generator's Started and Stopped events. The view-switch handlers read
	/// it so they do not re-enable profile actions while a generation is still in progress.
	/// </summary>
	bool generatorRunning = false;
	/// <summary>
	/// The constructor sets this when a resource file is missing or no profile gets loaded. In that
	/// case the constructor returns without building views, so the caller should check this flag
	/// before running the window.
	/// </summary>
	public bool ShouldShutDown
	{
		get { return shouldShutDown; }
	}

	// Profile
	List<string> profileList = new List<string>();
	/// <summary>
	/// The one profile shared by every view. SetProfileName replaces the object, and ProfileChanged
	/// then pushes the new instance into whichever views already exist.
	/// </summary>
	PlayerProfile profile = null;

	// We need the root window for querying the resolution and taking screenshots
	Gdk.Window rootWindow;
	/// <summary>
	/// Allocated by ShowPreferencesDialog at the saved screen width and height, and reallocated
	/// each time preferences are confirmed. The capture view and the debug screenshot both write
	/// into it.
	/// </summary>
	Gdk.Pixbuf screenBuffer;

	// Views
	RecipeGeneratorView generatorView;
	SimulatorView simulatorView;
	CaptureView captureView;
	/// <summary>
	/// Holds at most one reaction status window. It is reset to null when that window is destroyed,
	/// so the menu item can open a fresh one.
	/// </summary>
	ReactionStatusWindow _reactionStatusWindow;

	// Menus and layout
	private Gtk.UIManager UIManager;
	private Gtk.Action FileAction;
	private Gtk.Action HelpAction;
	private Gtk.Action AboutAction;
	private Gtk.Action ExitAction;
	private Gtk.Action DebugAction;
	private Gtk.Action ScreenshotAction;
	private Gtk.Action ReactionStatusAction;
	private Gtk.Action ViewAction;
	private Gtk.RadioAction CaptureAction;
	private Gtk.RadioAction SimulatorAction;
	private Gtk.RadioAction RecipeGeneratorAction;
	private Gtk.Action RecipesAction;
	private Gtk.Action ExportRecipesAction;
	private Gtk.Action CopyRecipesToClipboardAction;
	private Gtk.Action ProfileAction;
	private Gtk.Action NewProfileAction;
	private Gtk.Action OpenProfileAction;
	private Gtk.Action ImportProfileAction;
	private Gtk.Action ExportProfileAction;
	private Gtk.Action ExportForPracticalPaintAction;
	private Gtk.Action PreferencesAction;
	private Gtk.VBox vbox1;
	private Gtk.MenuBar menu;
	private Gtk.Alignment contentContainer;
	private Gtk.Statusbar statusBar;

	/// <summary>
	/// The order of the steps matters. Build must run before any dialog or status push that uses
	/// statusBar or the actions. AppSettings.Load must precede ShowPreferencesDialog, which reads
	/// saved values and creates screenBuffer. The profile must be loaded before the views are
	/// created, because each view receives it in its constructor.
	/// </summary>
	public MainWindow ()
		: base (Gtk.WindowType.Toplevel)
	{
		// Let's make sure the data path exists
		string dataPath = FileUtils.AppDataPath;
		if (!Directory.Exists(dataPath)) 
		{
			Directory.CreateDirectory(dataPath);
		}

		// Get the list of profiles
		DirectoryInfo dirs = new DirectoryInfo(dataPath);
		// Each subfolder of the app data path counts as one profile. The folder named "template"
		// is skipped, so it never shows up as a selectable profile.
		DirectoryInfo[] list = dirs.GetDirectories();
		foreach (DirectoryInfo dir in list) 
		{
			if (dir.Name != "template")
				profileList.Add (dir.Name);
		}

		// See if we can find colors file
		string fileName = FileUtils.FindApplicationResourceFile("colors.txt");
		// A missing resource file ends construction right here, before Build runs. The window then
		// has no menus or views, and only ShouldShutDown signals the failure to the caller.
		if (fileName == null)
		{
			var failMsg = new Gtk.MessageDialog(this, Gtk.DialogFlags.Modal, Gtk.MessageType.Error, Gtk.ButtonsType.Close, "Failed to find colors.txt file. Please check your installation.");
			failMsg.Run();
			failMsg.Destroy();
			shouldShutDown = true;
			return;
		}

		// Load colors or fail out
		Palette.Load(fileName);

		// See if we can find ingredients file
		fileName = FileUtils.FindApplicationResourceFile("ingredients.txt");
		if (fileName == null)
		{
			var failMsg = new Gtk.MessageDialog(this, Gtk.DialogFlags.Modal, Gtk.MessageType.Error, Gtk.ButtonsType.Close, "Failed to find ingredients.txt file. Please check your installation.");
			failMsg.Run();
			failMsg.Destroy();
			shouldShutDown = true;
			return;
		}

		// Load reagents or fail out
		ReagentManager.Load(fileName);

		// Do GUI wiring
		Build ();

		// Get root window so we can take a screenshot (without going through GDK view hierarchy)
		rootWindow = Gdk.Global.DefaultRootWindow;

		// Load app settings
		AppSettings.Load ();

		// Preferences dialog
		ShowPreferencesDialog ();

		// Hide debug menu in prod
		bool isEnableDebugMenu;
		// Defaults to false when the setting is absent, so the Debug menu stays hidden unless
		// EnableDebugMenu is set explicitly.
		AppSettings.Get ("EnableDebugMenu", out isEnableDebugMenu, false);
		if (!isEnableDebugMenu) 
		{
			DebugAction.Visible = false;
		}
		// The recorder is a shared singleton. Each recorded reaction refreshes the status window,
		// if one is open.
		ReactionRecorder.Instance.OnReactionRecorded += OnReactionRecorded;

		// Load profile
		if (!OpenProfile())
			shouldShutDown = true;

		// Reached only when a profile loaded successfully. The capture view gets the screenBuffer
		// that ShowPreferencesDialog created earlier in this constructor.
		if (!shouldShutDown) 
		{
			// Create views
			captureView = new CaptureView(profile, screenBuffer);
			// The generator's events drive the status bar and the profile-action lockout.
			// OnSelectRecipeGeneratorView attaches the same three handlers when it has to create
			// this view itself.
			generatorView = new RecipeGeneratorView(profile);
			generatorView.SetStatus += OnStatusUpdate;
			generatorView.Started += OnGeneratorRunning;
			generatorView.Stopped += OnGeneratorStopped;
			simulatorView = new SimulatorView(profile);

			// Kick off capture view
			contentContainer.Add (captureView);
			captureView.Show ();
		}
	}

	// Return true if we ready to exit
	bool ConfirmedExit()
	{
		// Asks only when the capture view holds an unsaved reaction. Only an OK response allows
		// the exit; Cancel or closing the dialog keeps the app running.
		if (unsavedData) 
		{
			var message = new Gtk.MessageDialog (this, Gtk.DialogFlags.Modal, Gtk.MessageType.Warning, Gtk.ButtonsType.OkCancel, "Your last reaction was unsaved. " +
				"Are you sure you want to quit?");
			Gtk.ResponseType response = (Gtk.ResponseType)message.Run ();
			message.Destroy ();
			return (response == Gtk.ResponseType.Ok);
		} 
		else
			return true;
	}

	// Handle status bar updates
	protected void OnStatusUpdate(object sender, EventArgs args)
	{
		// The cast throws if a sender raises SetStatus with any other EventArgs type. Each update
		// is pushed onto context 0 of the status bar.
		var update = (StatusUpdateEventArgs)args;
		statusBar.Push (0, update.Status);
	}

	// Handle generator start and stop
	protected void OnGeneratorRunning(object sender, EventArgs args)
	{
		// Profile switching is blocked while generation runs, so the profile the generator is
		// using cannot be replaced underneath it. Recording in the capture view is paused for the
		// same period.
		generatorRunning = true;
		NewProfileAction.Sensitive = false;
		OpenProfileAction.Sensitive = false;
		ImportProfileAction.Sensitive = false;
		if (captureView != null)
		{
			captureView.DisableRecord();
		}
	}
	protected void OnGeneratorStopped(object sender, EventArgs args)
	{
		// Re-enables everything that OnGeneratorRunning turned off, in the same order.
		generatorRunning = false;
		NewProfileAction.Sensitive = true;
		OpenProfileAction.Sensitive = true;
		ImportProfileAction.Sensitive = true;
		if (captureView != null)
		{
			captureView.EnableRecord();
		}
	}

	void SetProfileName(string name)
	{
		// Only builds a new profile object pointing at AppDataPath/name. Nothing is read from disk
		// here: callers must still call Initialize or Load themselves.
		string path = System.IO.Path.Combine(FileUtils.AppDataPath, name);
		profile = new PlayerProfile(name, path);
	}

	void ProfileChanged()
	{
		// Updates the status bar and window title and hands the current profile to each existing
		// view. Views not yet created are skipped; they receive the profile when they are
		// constructed.
		statusBar.Push(0, "Profile: " + profile.Name);
		Title = "Desert Paint Lab - " + profile.Name;

		// Update views
		if (generatorView != null)
			generatorView.Profile = profile;
		if (simulatorView != null)
			simulatorView.Profile = profile;
		if (captureView != null)
			captureView.Profile = profile;
	}

	/// <summary>
	/// Returns true only when the dialog was confirmed, the name is new, and Initialize succeeded.
	/// The profile is not loaded here, so callers follow up with Load.
	/// </summary>
	bool NewProfile()
	{
		bool result = false;
		bool profileNameAlreadyExists = false;

		var profileWindow = new NewProfileDialog();
		Gtk.ResponseType response = (Gtk.ResponseType)profileWindow.Run();
		// Any response other than OK, such as Cancel or a closed dialog, skips straight to Destroy
		// and returns false.
		if (response == Gtk.ResponseType.Ok) 
		{
			// See if profile already exists
			foreach (var s in profileList) 
			{
				// This is an exact, case-sensitive match against the profile folder names, those
				// found at startup and those made since.
				if (s.Equals (profileWindow.ProfileName)) 
				{
					var failMsg = new Gtk.MessageDialog (this,
						Gtk.DialogFlags.Modal,
						Gtk.MessageType.Error,
						Gtk.ButtonsType.Ok,
						"That profile name already exists.");
					response = (Gtk.ResponseType)failMsg.Run ();
					failMsg.Destroy ();
					profileNameAlreadyExists = true;
					break;
				}
			}

			// A duplicate name leaves the current profile object untouched. Past this point, the
			// profile field is replaced even if Initialize later fails.
			if (!profileNameAlreadyExists) 
			{
				SetProfileName (profileWindow.ProfileName);

				// Try to initialize the newly selected profile
				result = profile.Initialize ();
				// Only successfully initialized names are added to profileList, so a later
				// duplicate check matches them in the same session.
				if (result)
					profileList.Add (profileWindow.ProfileName);
				if (!result) 
				{
					var failMsg = new Gtk.MessageDialog (this,
						Gtk.DialogFlags.Modal,
						Gtk.MessageType.Error,
						Gtk.ButtonsType.Ok,
						"Failed to initialize profile: " + profile.LastError);
					response = (Gtk.ResponseType)failMsg.Run ();
					failMsg.Destroy ();
					profileNameAlreadyExists = false;
				}

				// Runs whether or not Initialize succeeded, so the title and views are switched to
				// the new profile object in both cases.
				ProfileChanged ();
			}
		}
		profileWindow.Destroy ();
		return result;
	}

	/// <summary>
	/// Gets the user to a loaded profile at startup. If profiles exist, the selection dialog is
	/// shown; otherwise the first-run dialog is. Returns false when the user cancels or a load
	/// fails, which makes the constructor shut down.
	/// </summary>
	bool OpenProfile()
	{
		bool success = false;
		// The selection dialog's OK response opens the chosen profile, while Accept means the user
		// asked for a new one. Any other response leaves success false.
		if (profileList.Count > 0) 
		{
			// Profile selection dialog
			var profileWindow = new SelectProfileDialog();
			profileWindow.ProfileList = profileList;
			Gtk.ResponseType response = (Gtk.ResponseType)profileWindow.Run ();
			profileWindow.Destroy ();
			string selectedProfile = profileWindow.SelectedProfile;

			// Check result
			if (response == Gtk.ResponseType.Ok && !string.IsNullOrEmpty (selectedProfile))
			{
				// An OK response with an empty or null selection counts as a cancel.
				SetProfileName (selectedProfile);
				success = true;
			}
			else if (response == Gtk.ResponseType.Accept)
			{
				success = NewProfile();
			}
		} 
		else 
		{
			// First run, with no profile folders: OK creates a new profile, and Accept imports an
			// existing reactions.txt into a new profile.
			var firstRunWindow = new FirstRunDialog ();
			Gtk.ResponseType response = (Gtk.ResponseType)firstRunWindow.Run ();
			firstRunWindow.Destroy ();

			if (response == Gtk.ResponseType.Ok) 
			{
				success = NewProfile ();
			}
			else if (response == Gtk.ResponseType.Accept)
			{
				// Go straight to import without asking
				var fc = new Gtk.FileChooserDialog("Select reactions.txt file.", this, 
					Gtk.FileChooserAction.Open, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, Gtk.Stock.Open, Gtk.ResponseType.Accept);
				// The file name and folder are read before the chooser is destroyed. The import
				// only proceeds if the chosen file is named exactly reactions.txt; any other name
				// quietly yields false.
				response = (Gtk.ResponseType)fc.Run();
				string filename = fc.Filename;
				string folder = System.IO.Path.GetDirectoryName (filename);
				fc.Destroy();
				if (response == Gtk.ResponseType.Accept) 
				{
					if (System.IO.Path.GetFileName(filename) == "reactions.txt") 
					{
						success = NewProfile ();
						if (success) 
						{
							// Imports from the folder that contains reactions.txt, not from the
							// file itself, into the newly initialized profile's directory.
							profile.ImportFromPP (folder);
						}
					}
				}
			}
		}

		// Actually load the initial profile
		// Load data
		if (success) 
		{
			// Every successful path above ends with a load from disk. A newly created profile is
			// loaded here too, right after Initialize or the import.
			success = profile.Load();
			if (success)
				ProfileChanged ();
			else
			{
				var failMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Error,
					Gtk.ButtonsType.Ok,
					"Error loading profile: " + profile.LastError);
				failMsg.Run ();
				failMsg.Destroy ();
					
				// Unresolvable error
				success = false;
			}
		}

		// A false result reaches the constructor, which then sets shouldShutDown.
		return success;
	}

	protected void OnDeleteEvent (object sender, Gtk.DeleteEventArgs a)
	{
		if (ConfirmedExit()) 
		{
			// RetVal true stops GTK from destroying the window by default; the application quits
			// on its own instead. A cancelled exit keeps the window open.
			a.RetVal = true;
			Gtk.Application.Quit();
		}
		else
			a.RetVal = true;
	}

	// Debug
	protected virtual void OnDebugScreenshot (object sender, EventArgs e)
	{
		// Honor app settings
		int screenWidth ;
		int screenHeight;
		int x, y;
		// The root window's real size is only the default. Saved ScreenWidth and ScreenHeight
		// override it, so the capture matches the size that screenBuffer was allocated with.
		rootWindow.GetSize(out x, out y);
		AppSettings.Get ("ScreenWidth", out screenWidth, x);
		AppSettings.Get ("ScreenHeight", out screenHeight, y);

		// Get screenshot and make it useful
		Gdk.Image img = rootWindow.GetImage(0, 0, screenWidth, screenHeight);
		// Copies the grabbed region into screenBuffer, reusing that buffer rather than allocating
		// a new pixbuf.
		screenBuffer.GetFromImage (img, img.Colormap, 0, 0, 0, 0, screenWidth, screenHeight);

		// Find valid file name and save to user home directory
		string mydocs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		string fileName;
		int id = 0;
		// Picks the first unused numbered name. For example, if DesertPaintLab_1.png and
		// DesertPaintLab_2.png exist in the personal folder, the screenshot is saved as
		// DesertPaintLab_3.png.
		do
		{
			id++;
			fileName = System.IO.Path.Combine(mydocs, string.Format("DesertPaintLab_{0}.png", id));

		}
		while (File.Exists(fileName));
		screenBuffer.Save (fileName, "png");
	}

	/// <summary>
	/// Warns first if a reaction is unsaved. A non-OK answer abandons the action before any profile
	/// dialog opens.
	/// </summary>
	protected virtual void OnNewProfile (object sender, EventArgs e)
	{
		// Confirm possible unsaved data
		if (unsavedData) 
		{
			var confirmMsg = new Gtk.MessageDialog (this,
				Gtk.DialogFlags.Modal,
				Gtk.MessageType.Warning,
				Gtk.ButtonsType.OkCancel,
				"Your last reaction was unsaved. " +
				"Are you sure you want to lose your changes?");
			Gtk.ResponseType response = (Gtk.ResponseType)confirmMsg.Run ();
			confirmMsg.Destroy ();
			if (response != Gtk.ResponseType.Ok)
				return;
		}

		// Create profile
		if (NewProfile()) 
		{
			// Load it
			bool success = profile.Load ();
			// NewProfile has already switched the profile field. On a load failure this handler
			// only shows the error and does not restore the previous profile.
			if (success)
				ProfileChanged ();
			else 
			{
				var failMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Warning,
					Gtk.ButtonsType.OkCancel,
					"Failed to load profile: " + profile.LastError);
				failMsg.Run ();
				failMsg.Destroy ();
			}
		}
	}

	/// <summary>
	/// The same selection flow as OpenProfile, but for a running window. Cancelling leaves the
	/// current profile in place, and a failed load does not shut the app down.
	/// </summary>
	protected virtual void OnOpenProfile (object sender, EventArgs e)
	{
		bool success = false;

		// Profile selection dialog
		var profileWindow = new SelectProfileDialog();
		profileWindow.ProfileList = profileList;
		Gtk.ResponseType response = (Gtk.ResponseType)profileWindow.Run ();
		profileWindow.Destroy ();

		// Check result
		if (response == Gtk.ResponseType.Ok && !string.IsNullOrEmpty (profileWindow.SelectedProfile)) 
		{
			// SelectedProfile is read after Destroy. An empty selection with OK is treated as a
			// cancel.
			SetProfileName (profileWindow.SelectedProfile);
			success = true;
		} 
		else if (response == Gtk.ResponseType.Accept)
		{
			success = NewProfile ();
		}

		// Actually load the profile
		// Load data
		if (success) 
		{
			success = profile.Load ();
			if (success)
				ProfileChanged ();
			else 
			{
				var failMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Warning,
					Gtk.ButtonsType.OkCancel,
					"Failed to load profile: " + profile.LastError);
				failMsg.Run ();
				failMsg.Destroy ();
			}
		}
	}

	protected virtual void OnAbout (object sender, EventArgs e)
	{
		Gtk.AboutDialog about = new Gtk.AboutDialog ();
		about.ProgramName = "Desert Paint Lab";
		// The About box takes its version from APP_VERSION, so that constant is the single place
		// to bump.
		about.Version = APP_VERSION;
		about.Comments = "Desert Paint Lab paint reaction recorder for A Tale in the Desert";
		about.Authors = new string[] { "Robin Carter", "Morgan Lee" };
		about.Run ();
		about.Destroy ();
	}

	/// <summary>
	/// The menu exit uses the same unsaved-data check as closing the window.
	/// </summary>
	protected virtual void OnMenuExit (object sender, EventArgs e)
	{
		if (ConfirmedExit()) 
		{
			Gtk.Application.Quit ();
		}
	}

	protected virtual void OnExportToPracticalPaint (object sender, EventArgs e)
	{
		var fc = new Gtk.FileChooserDialog("Select destination file.", this, 
			Gtk.FileChooserAction.Save, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, Gtk.Stock.Save, Gtk.ResponseType.Accept);
		Gtk.ResponseType response = (Gtk.ResponseType)fc.Run();
		if (response == Gtk.ResponseType.Accept) 
		{
			string filename = fc.Filename;
			string folder = fc.CurrentFolder ?? "";
			// Path.Combine returns its second argument unchanged when that argument is rooted. An
			// absolute Filename therefore wins, and the folder applies only to a relative name.
			profile.SaveToPP(System.IO.Path.Combine(folder, filename));
		}
		fc.Destroy();
	}

	// Reaction Status Window
	protected void OnReactionRecorded(Reagent reagent1, Reagent reagent2, Reaction reaction)
	{
		// Recorder events can arrive while no status window is open. In that case there is nothing
		// to refresh.
		if (_reactionStatusWindow != null)
		{
			_reactionStatusWindow.RefreshReactions();
		}
	}

	/// <summary>
	/// Clearing the field here is what lets OnShowReactionStatus create a new window after the user
	/// closes the old one.
	/// </summary>
	protected void OnReactionStatusDestroyed(object o, EventArgs args)
	{
		_reactionStatusWindow = null;
	}

	protected void OnShowReactionStatus(object sender, EventArgs e)
	{
		// A second request while the window is open does nothing; it neither creates a duplicate
		// nor raises the existing window.
		if (_reactionStatusWindow != null)
			return;

		_reactionStatusWindow = new ReactionStatusWindow(profile);
		_reactionStatusWindow.Destroyed += OnReactionStatusDestroyed;
		_reactionStatusWindow.Show();
	}

	// Profile export
	protected void OnExportProfile(object sender, EventArgs e)
	{
		// Exports the current profile to a file the user chooses. An existing file is deleted and
		// rewritten only after the user confirms the overwrite.
		var fc = new Gtk.FileChooserDialog("Select destination file.", this, 
			Gtk.FileChooserAction.Save, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, Gtk.Stock.Save, Gtk.ResponseType.Accept);
		Gtk.ResponseType response = (Gtk.ResponseType)fc.Run();
		if (response == Gtk.ResponseType.Accept) 
		{
			string filename = fc.Filename;
			string folder = fc.CurrentFolder ?? "";
			string fullPath = System.IO.Path.Combine(folder, filename);

			// Check file existence
			if (File.Exists(fullPath))
			{
				// Confirm file overwrite
				var overwriteMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Warning,
					Gtk.ButtonsType.OkCancel,
					"Overwrite file at " + fullPath + "?");
				// Reuses the response variable for the overwrite question. Cancel leaves the
				// existing file in place and exports nothing.
				response = (Gtk.ResponseType)overwriteMsg.Run ();
				overwriteMsg.Destroy ();
				if (response == Gtk.ResponseType.Ok) 
				{
					// The old file is removed before Export writes the new one.
					File.Delete(fullPath);
					profile.Export(fullPath);
				}
			}
			else 
			{
				profile.Export(fullPath);
			}
		}
		fc.Destroy();
	}

	// Profile import
	protected void OnImportProfile(object sender, EventArgs e)
	{
		var fc = new Gtk.FileChooserDialog("Select file to import.", this, 
			Gtk.FileChooserAction.Open, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, Gtk.Stock.Open, Gtk.ResponseType.Accept);
		Gtk.ResponseType response = (Gtk.ResponseType)fc.Run();
		if (response == Gtk.ResponseType.Accept) 
		{
			string filename = fc.Filename;
			string folder = fc.CurrentFolder;
			string fullPath = filename;
			// Falls back to the bare Filename when CurrentFolder is null, unlike the export
			// handlers, which substitute an empty string.
			if (folder != null)
			{
				fullPath = System.IO.Path.Combine(folder, filename);
			}
				
			// The import goes into the current profile's directory. If that directory exists,
			// confirming recursively deletes it before importing.
			if (Directory.Exists (profile.Directory)) 
			{
				// Confirm file overwrite
				var overwriteMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Warning,
					Gtk.ButtonsType.OkCancel,
					"Overwrite profile '" + profile.Name + "'?");
				response = (Gtk.ResponseType)overwriteMsg.Run ();
				overwriteMsg.Destroy ();
				if (response == Gtk.ResponseType.Ok) 
				{
					// Deletion is recursive, so all of the current profile's files are removed
					// before Import runs.
					Directory.Delete (profile.Directory, true);
					profile.Import(fullPath);
				}
			}
			else 
			{
				profile.Import(fullPath);
			}
			// Runs even when the overwrite was cancelled, in which case it just reloads the
			// unchanged current profile from disk.
			bool success = profile.Load ();
			if (success)
				ProfileChanged ();
			else 
			{
				var failMsg = new Gtk.MessageDialog (this,
					Gtk.DialogFlags.Modal,
					Gtk.MessageType.Warning,
					Gtk.ButtonsType.OkCancel,
					"Failed to load imported profile: " + profile.LastError);
				failMsg.Run ();
				failMsg.Destroy ();
			}
		}
		fc.Destroy();
	}

	// Recipe Export
	protected void OnExportRecipeListToWiki(object sender, EventArgs e)
	{
		var fc = new Gtk.FileChooserDialog("Select destination file.", 
			this, Gtk.FileChooserAction.Save, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, Gtk.Stock.Save, Gtk.ResponseType.Accept);
		Gtk.ResponseType response = (Gtk.ResponseType)fc.Run();
		if (response == Gtk.ResponseType.Accept) 
		{
			string filename = fc.Filename;
			string folder = fc.CurrentFolder ?? "";
			// Writes the same wiki-format recipe text that OnCopyRecipeListToClipboard produces,
			// but to a file.
			profile.ExportWikiRecipes(System.IO.Path.Combine(folder, filename));
		}
		fc.Destroy();
	}

	protected void OnCopyRecipeListToClipboard(object sender, EventArgs e)
	{
		// Uses the system clipboard selection, not the primary selection.
		Gtk.Clipboard clipBoard = GetClipboard(Gdk.Selection.Clipboard);
		//the generated recipes will go to this string writer
		StringWriter writer = new StringWriter();
		// The TextWriter overload builds the recipe text in memory instead of writing a file.
		profile.ExportWikiRecipes(writer);
		clipBoard.Text = writer.ToString();
	}

	// View select
	protected void OnSelectCaptureView(object sender, EventArgs e)
	{
		// Remove other views
		if (generatorView != null && generatorView.Visible) 
		{
			// Only one view sits in contentContainer at a time. Each visible view is hidden and
			// removed before the target view is added.
			generatorView.Hide ();
			contentContainer.Remove (generatorView);
		}
		if (simulatorView != null && simulatorView.Visible) 
		{
			simulatorView.Hide ();
			contentContainer.Remove (simulatorView);
		}

		// Re-add capture view
		if (captureView == null) 
		{
			// Recreated on demand with the current profile and screenBuffer if the view is
			// missing.
			captureView = new CaptureView (profile, screenBuffer);
		}
		if (!captureView.Visible) 
		{
			// Children are resized before the view is added, so it lays out for the container it
			// is joining.
			captureView.ResizeChildren ();
			captureView.CheckResize ();
			contentContainer.Add (captureView);
			captureView.Show ();
		}
		// Lets the window recompute its size for the newly shown view.
		CheckResize ();

		// Leaving the generator view makes profile switching available again, unless it still runs.
		NewProfileAction.Sensitive = !generatorRunning;
		OpenProfileAction.Sensitive = !generatorRunning;
		ImportProfileAction.Sensitive = !generatorRunning;
	}

	protected void OnSelectRecipeGeneratorView(object sender, EventArgs e)
	{
		// Remove other views
		if (captureView != null && captureView.Visible) 
		{
			captureView.Hide ();
			contentContainer.Remove (captureView);
		}
		if (simulatorView != null && simulatorView.Visible) 
		{
			simulatorView.Hide ();
			contentContainer.Remove (simulatorView);
		}

		// Re-add recipe generator view
		if (generatorView == null) 
		{
			// The same event wiring as in the constructor. Without it, a newly created generator
			// view would not update the status bar or lock profile actions.
			generatorView = new RecipeGeneratorView (profile);
			generatorView.SetStatus += OnStatusUpdate;
			generatorView.Started += OnGeneratorRunning;
			generatorView.Stopped += OnGeneratorStopped;
		}
		if (!generatorView.Visible) 
		{
			generatorView.ResizeChildren ();
			generatorView.CheckResize ();
			contentContainer.Add (generatorView);
			generatorView.Show ();
		}
		CheckResize ();

		// Profile actions stay disabled the whole time the generator view is shown, whether or not
		// it is running.
		NewProfileAction.Sensitive = false;
		OpenProfileAction.Sensitive = false;
		ImportProfileAction.Sensitive = false;
	}

	protected void OnSelectSimulatorView(object sender, EventArgs e)
	{
		// Remove other views
		if (captureView != null && captureView.Visible) 
		{
			captureView.Hide ();
			contentContainer.Remove (captureView);
		}
		if (generatorView != null && generatorView.Visible) 
		{
			generatorView.Hide ();
			contentContainer.Remove (generatorView);
		}

		// Re-add simulator view
		if (simulatorView == null) 
		{
			// Created with the current profile if it is missing. The simulator raises no events
			// that this window listens to.
			simulatorView = new SimulatorView (profile);
		}
		if (!simulatorView.Visible) 
		{
			simulatorView.ResizeChildren ();
			simulatorView.CheckResize ();
			contentContainer.Add (simulatorView);
			simulatorView.Show ();
		}
		CheckResize ();

		// As in the capture view, profile actions come back unless a generation is still running.
		NewProfileAction.Sensitive = !generatorRunning;
		OpenProfileAction.Sensitive = !generatorRunning;
		ImportProfileAction.Sensitive = !generatorRunning;
	}

	// Preferences
	protected void ShowPreferencesDialog()
	{
		// Gather parameters
		// Screen dimensions
		int x, y;
		// The detected root size is the default for the saved dimensions and is also shown in the
		// dialog for comparison.
		rootWindow.GetSize(out x, out y);
		int screenWidth;
		int screenHeight;
		int gamePixelWidth;
		int interfaceSizeInt;
		AppSettings.Get ("ScreenWidth", out screenWidth, x);
		AppSettings.Get ("ScreenHeight", out screenHeight, y);
		// PixelMultiplier defaults to 1 and is clamped to the range 1 to 4 before it is shown. For
		// example, a saved 7 becomes 4 and a saved 0 becomes 1.
		AppSettings.Get ("PixelMultiplier", out gamePixelWidth, 1);
		AppSettings.Get ("InterfaceSize", out interfaceSizeInt, 1);
		// The stored integer is cast straight to the InterfaceSize enum, with 1 as the default.
		var interfaceSize = (InterfaceSize)interfaceSizeInt;

		// Sanity check game pixel width
		gamePixelWidth = Math.Max(1, Math.Min(gamePixelWidth, 4));

		// Display the dialog
		var checkWindow = new ScreenCheckDialog ();
		checkWindow.DetectedScreenWidth = x;
		checkWindow.DetectedScreenHeight = y;
		checkWindow.ScreenWidth = screenWidth;
		checkWindow.ScreenHeight = screenHeight;
		checkWindow.GamePixelWidth = gamePixelWidth;
		checkWindow.InterfaceSize = interfaceSize;
		// The dialog's result is ignored; its values are read back whatever button was pressed.
		checkWindow.Run();
		// Dimensions have floors: a width below 640 becomes 640 and a height below 480 becomes
		// 480. The pixel width only has a floor of 1 here, with no upper clamp after the dialog.
		screenWidth = Math.Max(640, checkWindow.ScreenWidth);
		screenHeight = Math.Max(480, checkWindow.ScreenHeight);
		gamePixelWidth = Math.Max(1, checkWindow.GamePixelWidth);
		interfaceSize = checkWindow.InterfaceSize;
		checkWindow.Destroy ();

		// Save settings 
		AppSettings.Set("ScreenWidth", screenWidth);
		AppSettings.Set("ScreenHeight", screenHeight);
		AppSettings.Set("PixelMultiplier", gamePixelWidth);
		AppSettings.Set("InterfaceSize", (int)interfaceSize);
		// Settings are saved before the buffer is rebuilt, so the next screenshot and the next
		// startup read the same values.
		AppSettings.Save();

		// A new 8-bit RGB buffer with no alpha channel is created at the chosen size. The old
		// buffer is simply replaced in this field.
		screenBuffer = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, false, 8, screenWidth, screenHeight);
		// The recorder singleton gets the pixel multiplier and interface size after every
		// preferences run, including the one at startup.
		ReactionRecorder.Instance.SetPixelMultiplier(gamePixelWidth);
		ReactionRecorder.Instance.SetInterfaceSize(interfaceSize);
	}

	protected void OnPreferences (object sender, EventArgs e)
	{
		ShowPreferencesDialog ();

		// ShowPreferencesDialog always allocates a new buffer, so the capture view must be handed
		// the new reference to stay in sync.
		captureView.ScreenBuffer = screenBuffer;
	}

	protected virtual void Build ()
	{
		// Creates every menu action, builds the menu bar from a UI description, and lays out the
		// menu, the content area and the status bar. It also connects all signals; the constructor
		// calls it before any profile work.
		Stetic.Gui.Initialize (this);

		// Actions
		UIManager = new Gtk.UIManager ();
		// All actions share one group that is registered with the UIManager. The action names must
		// match the action attributes in the UI string below.
		Gtk.ActionGroup actionGroup = new Gtk.ActionGroup ("Default");
		FileAction = new Gtk.Action ("FileAction", "_File", null, null);
		FileAction.ShortLabel = "_File";
		actionGroup.Add (FileAction, "<Alt>f");
		HelpAction = new Gtk.Action ("HelpAction", "_Help", null, null);
		HelpAction.ShortLabel = "_Help";
		actionGroup.Add (HelpAction, "<Alt>a");
		AboutAction = new Gtk.Action ("AboutAction", "_About...", null, null);
		AboutAction.ShortLabel = "_About...";
		actionGroup.Add (AboutAction, "<Alt>a");
		ExitAction = new Gtk.Action ("ExitAction", "E_xit", null, null);
		ExitAction.ShortLabel = "E_xit";
		actionGroup.Add (ExitAction, "<Alt>x");
		DebugAction = new Gtk.Action ("DebugAction", "Debug", null, null);
		DebugAction.ShortLabel = "Debug";
		actionGroup.Add (DebugAction, null);
		ScreenshotAction = new Gtk.Action ("ScreenshotAction", "Screenshot", null, null);
		ScreenshotAction.ShortLabel = "Screenshot";
		actionGroup.Add (ScreenshotAction, null);
		ReactionStatusAction = new Gtk.Action ("ReactionStatusAction", "Reaction Status", null, null);
		ReactionStatusAction.ShortLabel = "Reaction Status";
		actionGroup.Add (ReactionStatusAction, null);
		ViewAction = new Gtk.Action ("ViewAction", "View", null, null);
		ViewAction.ShortLabel = "View";
		actionGroup.Add (ViewAction, null);
		CaptureAction = new Gtk.RadioAction ("CaptureAction", "Capture", null, null, 0);
		// An empty SList starts a new radio group, and Simulator and Recipe Generator join it.
		// This makes the three view choices mutually exclusive.
		CaptureAction.Group = new GLib.SList (IntPtr.Zero);
		CaptureAction.ShortLabel = "Capture";
		actionGroup.Add (CaptureAction, null);
		SimulatorAction = new Gtk.RadioAction ("SimulatorAction", "Simulator", null, null, 0);
		SimulatorAction.Group = CaptureAction.Group;
		SimulatorAction.ShortLabel = "Simulator";
		actionGroup.Add (SimulatorAction, null);
		RecipeGeneratorAction = new Gtk.RadioAction ("RecipeGeneratorAction", "Recipe Generator", null, null, 0);
		RecipeGeneratorAction.Group = CaptureAction.Group;
		RecipeGeneratorAction.ShortLabel = "Recipe Generator";
		actionGroup.Add (RecipeGeneratorAction, null);
		RecipesAction = new Gtk.Action ("RecipesAction", "Recipes...", null, null);
		RecipesAction.ShortLabel = "Recipes...";
		actionGroup.Add (RecipesAction, null);
		ExportRecipesAction = new Gtk.Action ("ExportRecipesAction", "Export Recipes", null, null);
		ExportRecipesAction.ShortLabel = "Export Recipes";
		actionGroup.Add (ExportRecipesAction, null);
		CopyRecipesToClipboardAction = new Gtk.Action ("CopyRecipesToClipboardAction", "Copy to Clipboard", null, null);
		CopyRecipesToClipboardAction.ShortLabel = "Copy to Clipboard";
		actionGroup.Add (CopyRecipesToClipboardAction, null);
		ProfileAction = new Gtk.Action ("ProfileAction", "Profile...", null, null);
		ProfileAction.ShortLabel = "Profile...";
		actionGroup.Add (ProfileAction, null);
		NewProfileAction = new Gtk.Action ("NewProfileAction", "New Profile", null, null);
		NewProfileAction.ShortLabel = "New Profile";
		actionGroup.Add (NewProfileAction, null);
		OpenProfileAction = new Gtk.Action ("OpenProfileAction", "Open Profile", null, null);
		OpenProfileAction.ShortLabel = "Open Profile";
		actionGroup.Add (OpenProfileAction, null);
		ImportProfileAction = new Gtk.Action ("ImportProfileAction", "Import Profile", null, null);
		ImportProfileAction.ShortLabel = "Import Profile";
		actionGroup.Add (ImportProfileAction, null);
		ExportProfileAction = new Gtk.Action ("ExportProfileAction", "Export Profile", null, null);
		ExportProfileAction.ShortLabel = "Export Profile";
		actionGroup.Add (ExportProfileAction, null);
		ExportForPracticalPaintAction = new Gtk.Action ("ExportForPracticalPaintAction", "Export for PracticalPaint", null, null);
		ExportForPracticalPaintAction.ShortLabel = "Export for PracticalPaint";
		actionGroup.Add (ExportForPracticalPaintAction, null);
		PreferencesAction = new Gtk.Action ("PreferencesAction", "Preferences", null, null);
		PreferencesAction.ShortLabel = "Preferences";
		actionGroup.Add (PreferencesAction, null);
		// The accel group has to be added to the window for the accelerator keys passed to
		// actionGroup.Add to take effect.
		UIManager.InsertActionGroup (actionGroup, 0);
		AddAccelGroup (UIManager.AccelGroup);

		// Window
		Name = "MainWindow";
		Title = "Desert Paint Lab";
		WindowPosition = Gtk.WindowPosition.CenterOnParent;

		// Layout
		vbox1 = new Gtk.VBox ();
		vbox1.Name = "vbox1";
		UIManager.AddUiFromString ("<ui><menubar name='menu'><menu name='FileAction' action='FileAction'><menu name='ProfileAction' action='ProfileAction'><menuitem name='NewProfileAction' action='NewProfileAction'/><menuitem name='OpenProfileAction' action='OpenProfileAction'/><menuitem name='ImportProfileAction' action='ImportProfileAction'/><menuitem name='ExportProfileAction' action='ExportProfileAction'/><menuitem name='ExportForPracticalPaintAction' action='ExportForPracticalPaintAction'/></menu><menu name='RecipesAction' action='RecipesAction'><menuitem name='ExportRecipesAction' action='ExportRecipesAction'/><menuitem name='CopyRecipesToClipboardAction' action='CopyRecipesToClipboardAction'/></menu><separator/><menuitem name='PreferencesAction' action='PreferencesAction'/><separator/><menuitem name='ExitAction' action='ExitAction'/></menu><menu name='ViewAction' action='ViewAction'><menuitem name='CaptureAction' action='CaptureAction'/><menuitem name='SimulatorAction' action='SimulatorAction'/><menuitem name='RecipeGeneratorAction' action='RecipeGeneratorAction'/></menu><menu name='HelpAction' action='HelpAction'><menuitem name='AboutAction' action='AboutAction'/><menuitem name='ReactionStatusAction' action='ReactionStatusAction'/></menu><menu name='DebugAction' action='DebugAction'><menuitem name='ScreenshotAction' action='ScreenshotAction'/></menu></menubar></ui>");
		// The "/menu" path matches the menubar name in the UI string. The cast assumes that widget
		// exists.
		menu = (Gtk.MenuBar)UIManager.GetWidget ("/menu");
		menu.Name = "menu";
		vbox1.Add (menu);
		// The menu is placed at position 0 and kept at its natural height.
		Gtk.Box.BoxChild menuChild = (Gtk.Box.BoxChild)vbox1 [menu];
		menuChild.Position = 0;
		menuChild.Expand = false;
		menuChild.Fill = false;

		// The alignment centers its child and scales it to fill all available space, inside the
		// fixed padding set below.
		contentContainer = new Gtk.Alignment (0.5f, 0.5f, 1f, 1f);
		contentContainer.Name = "contentContainer";
		contentContainer.LeftPadding = 8;
		contentContainer.TopPadding = 6;
		contentContainer.RightPadding = 8;
		contentContainer.BottomPadding = 5;
		vbox1.Add (contentContainer);
		Gtk.Box.BoxChild contentChild = (Gtk.Box.BoxChild)vbox1 [contentContainer];
		// Only the content area is left to expand, so extra window height goes to the active view.
		contentChild.Position = 1;

		statusBar = new Gtk.Statusbar ();
		statusBar.Name = "statusBar";
		statusBar.Spacing = 6;
		vbox1.Add (statusBar);
		Gtk.Box.BoxChild statusChild = (Gtk.Box.BoxChild)vbox1 [statusBar];
		statusChild.Position = 2;
		statusChild.Expand = false;
		statusChild.Fill = false;

		Add (vbox1);
		// ShowAll covers the layout built so far. Views added later are shown individually when
		// selected.
		if (Child != null)
		{
			Child.ShowAll ();
		}
		// Only the starting size; the view-switch handlers call CheckResize to adjust it
		// afterwards.
		DefaultWidth = 732;
		DefaultHeight = 384;
		Show ();

		// Signals
		DeleteEvent += OnDeleteEvent;
		// Signals are connected after Show. Toggling a radio action is what swaps the views, and
		// OnDeleteEvent guards the window's close button.
		AboutAction.Activated += OnAbout;
		ExitAction.Activated += OnMenuExit;
		ScreenshotAction.Activated += OnDebugScreenshot;
		ReactionStatusAction.Activated += OnShowReactionStatus;
		CaptureAction.Toggled += OnSelectCaptureView;
		SimulatorAction.Toggled += OnSelectSimulatorView;
		RecipeGeneratorAction.Toggled += OnSelectRecipeGeneratorView;
		ExportRecipesAction.Activated += OnExportRecipeListToWiki;
		CopyRecipesToClipboardAction.Activated += OnCopyRecipeListToClipboard;
		NewProfileAction.Activated += OnNewProfile;
		OpenProfileAction.Activated += OnOpenProfile;
		ImportProfileAction.Activated += OnImportProfile;
		ExportProfileAction.Activated += OnExportProfile;
		ExportForPracticalPaintAction.Activated += OnExportToPracticalPaint;
		PreferencesAction.Activated += OnPreferences;
	}
}
