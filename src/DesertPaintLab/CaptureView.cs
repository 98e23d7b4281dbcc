/*
 * Shows two ingredient choosers, the colour their one-to-one mix would have with no reaction, and
 * any reaction the profile already holds for that ordered pair. Capture copies the screen into the
 * shared buffer and asks ReactionRecorder to find the lab's mix colour. ShowCaptured then
 * subtracts the expected colour to get the reaction and holds it as pending. Record passes the
 * pending reaction to ReactionRecorder, which stores it in the profile. Refresh runs on every
 * ingredient change and every capture, so a pending reaction lasts only until the pair changes or
 * another capture is made.
 */
namespace DesertPaintLab
{
	/// <summary>
	/// Captures the Pigment Lab's mix colour of one ingredient then another from the screen and
	/// records the reaction it shows: the captured colour less the colour with no reaction.
	/// </summary>
	public class CaptureView : Gtk.Bin
	{
		private PlayerProfile profile;
		private Gdk.Pixbuf screenBuffer;
		/// <summary>
		/// Reaction measured but not yet recorded, or null when nothing is waiting. Only
		/// ShowCaptured sets it, and only for a capture with no channel at 0 or 255.
		/// </summary>
		private Reaction pending;
		/// <summary>
		/// Set by EnableRecord and DisableRecord. While it is false, captures are still shown, but
		/// Record stays insensitive and OnRecord does nothing.
		/// </summary>
		private bool recordEnabled = true;

		private Gtk.VBox vbox1;
		private Gtk.Table table1;
		internal Gtk.ComboBox ingredient1ComboBox;
		internal Gtk.ComboBox ingredient2ComboBox;
		internal Gtk.DrawingArea capturedSwatch;
		internal Gtk.Label capturedLabel;
		internal Gtk.DrawingArea expectedSwatch;
		internal Gtk.Label expectedLabel;
		internal Gtk.Label reactionLabel;
		private Gtk.HButtonBox buttonBox;
		internal Gtk.Button captureButton;
		internal Gtk.Button recordButton;
		internal Gtk.Label statusLabel;

		public CaptureView (PlayerProfile profile, Gdk.Pixbuf screenBuffer)
		{
			this.Build ();
			// Build must run first so the combo boxes exist. The profile must be assigned before
			// FillIngredients, because the Refresh that FillIngredients ends with looks up the
			// known reaction in the profile.
			this.profile = profile;
			this.screenBuffer = screenBuffer;
			FillIngredients ();
		}

		public PlayerProfile Profile {
			set {
				profile = value;
				// Refilling keeps the chosen names where they still exist and rechecks the status
				// against the new profile.
				FillIngredients ();
			}
		}

		public Gdk.Pixbuf ScreenBuffer {
			set {
				screenBuffer = value;
			}
		}

		// True while a captured reaction is not recorded.
		public bool UnsavedData {
			get {
				return pending != null;
			}
		}

		public void EnableRecord ()
		{
			recordEnabled = true;
			// Record becomes available again only if a capture is already waiting.
			recordButton.Sensitive = pending != null;
		}

		public void DisableRecord ()
		{
			recordEnabled = false;
			recordButton.Sensitive = false;
		}

		private Reagent Reagent1 { get { return Chosen (ingredient1ComboBox); } }
		private Reagent Reagent2 { get { return Chosen (ingredient2ComboBox); } }

		private static Reagent Chosen (Gtk.ComboBox combo)
		{
			// An unknown name yields null, the same as no selection.
			return combo.ActiveText == null ? null : ReagentManager.GetReagent (combo.ActiveText);
		}

		// One unit of each with no reaction; null unless two different ingredients are chosen.
		private PaintColor Expected {
			get {
				if (Reagent1 == null || Reagent2 == null || Reagent1 == Reagent2)
					return null;
				// The recipe has no ReactionSet, so ReactedColor is only the rounded average:
				// colours 200,100,0 and 100,50,50 give 150,75,25.
				PaintRecipe recipe = new PaintRecipe ();
				recipe.AddReagent (Reagent1.Name, 1);
				recipe.AddReagent (Reagent2.Name, 1);
				return recipe.ReactedColor;
			}
		}

		private void FillIngredients ()
		{
			// The selections are read before the lists are cleared so they can be restored by name
			// afterwards.
			string name1 = ingredient1ComboBox.ActiveText, name2 = ingredient2ComboBox.ActiveText;
			foreach (Gtk.ComboBox combo in new Gtk.ComboBox[] { ingredient1ComboBox, ingredient2ComboBox })
			{
				((Gtk.ListStore)combo.Model).Clear ();
				foreach (string name in ReagentManager.Names)
				{
					combo.AppendText (name);
					// A name that is still present is made active again. Its index in Names equals
					// its position in the combo, because the combo is filled in the same order.
					if (name == (combo == ingredient1ComboBox ? name1 : name2))
						combo.Active = ReagentManager.Names.IndexOf (name);
				}
			}
			Refresh ();
		}

		private static void ShowColor (Gtk.DrawingArea swatch, Gtk.Label label, PaintColor color)
		{
			// A null colour calls ModifyBg with only the state for the swatch and empties the
			// label.
			if (color == null)
				swatch.ModifyBg (Gtk.StateType.Normal);
			else
				swatch.ModifyBg (Gtk.StateType.Normal, new Gdk.Color (color.Red, color.Green, color.Blue));
			label.Text = color == null ? "" : color.ToString ();
		}

		private static string Text (Reaction reaction)
		{
			// Shown as signed per-channel deltas, for example "10 -5 0".
			return reaction.Red + " " + reaction.Green + " " + reaction.Blue;
		}

		// Drops any pending capture and shows what is known of the chosen pair.
		private void Refresh ()
		{
			// Clearing pending first means any change of pair discards an unrecorded capture.
			pending = null;
			recordButton.Sensitive = false;
			ShowColor (capturedSwatch, capturedLabel, null);
			ShowColor (expectedSwatch, expectedLabel, Expected);
			reactionLabel.Text = "";
			if (Reagent1 == null || Reagent2 == null)
				statusLabel.Text = "Choose the first and the second ingredient.";
			else if (Reagent1 == Reagent2)
				statusLabel.Text = "Choose two different ingredients.";
			else {
				// With no profile, the pair is treated as not recorded.
				Reaction known = profile == null ? null : profile.FindReaction (Reagent1, Reagent2);
				if (known != null)
					reactionLabel.Text = Text (known);
				statusLabel.Text = known != null ? "This reaction is recorded." :
					"Not recorded: mix one of each in the Pigment Lab, then press Capture.";
			}
		}

		protected virtual void OnIngredientChanged (object sender, System.EventArgs e)
		{
			Refresh ();
		}

		protected virtual void OnCapture (object sender, System.EventArgs e)
		{
			PaintColor found = null;
			// Nothing is captured without a valid pair or a buffer to copy into; found then stays
			// null.
			if (Expected != null && screenBuffer != null) {
				// Grab the whole screen, as far as both the screen and the buffer reach.
				Gdk.Window root = Gdk.Global.DefaultRootWindow;
				int w, h;
				root.GetSize (out w, out h);
				// The copy is limited to the smaller of the screen and the buffer in each
				// direction, so a buffer smaller than the screen only receives the screen's
				// top-left part.
				w = System.Math.Min (w, screenBuffer.Width);
				h = System.Math.Min (h, screenBuffer.Height);
				// A null result from GetFromDrawable means the copy failed, so the search is
				// skipped.
				if (screenBuffer.GetFromDrawable (root, root.Colormap, 0, 0, 0, 0, w, h) != null)
					found = ReactionRecorder.Instance.FindMixColor (screenBuffer);
			}
			ShowCaptured (found);
		}

		// Shows the mix colour captured for the chosen pair (null: none found on the screen).
		internal void ShowCaptured (PaintColor captured)
		{
			// Refresh clears any earlier pending capture and the swatches before the new capture
			// is shown.
			Refresh ();
			PaintColor expected = Expected;
			// Without a valid pair, only Refresh's status text is shown.
			if (expected == null)
				return;
			if (captured == null) {
				statusLabel.Text = "No Pigment Lab colour was found on the screen.";
				return;
			}
			ShowColor (capturedSwatch, capturedLabel, captured);
			// The reaction is captured minus expected per channel: captured 160,70,25 against
			// expected 150,75,25 gives 10 -5 0.
			Reaction reaction = new Reaction (captured.Red - expected.Red, captured.Green - expected.Green, captured.Blue - expected.Blue);
			reactionLabel.Text = Text (reaction);
			// A channel at 0 or 255 may have been cut off by the 0..255 clamp that ReactedColor
			// applies, so the true delta could be larger. Such a capture is shown but not kept as
			// pending.
			foreach (byte channel in new byte[] { captured.Red, captured.Green, captured.Blue })
			{
				if (channel == 0 || channel == 255) {
					statusLabel.Text = "The reaction clipped (a channel is at 0 or 255), so it can't be known.";
					return;
				}
			}
			pending = reaction;
			// Sensitivity follows recordEnabled, so a disabled view shows the capture but cannot
			// record it.
			recordButton.Sensitive = recordEnabled;
			statusLabel.Text = "Captured, not recorded yet: press Record to save it.";
		}

		protected virtual void OnRecord (object sender, System.EventArgs e)
		{
			// Ignores a click when nothing is pending or when recording is disabled.
			if (pending == null || !recordEnabled)
				return;
			// The reaction is stored under Reagent1 then Reagent2, the order of the two combo
			// boxes.
			ReactionRecorder.Instance.RecordReaction (profile, Reagent1, Reagent2, pending);
			// Clearing pending makes UnsavedData false once the profile has been saved.
			pending = null;
			recordButton.Sensitive = false;
			statusLabel.Text = "The reaction of " + Reagent1.Name + " then " + Reagent2.Name + " is recorded.";
		}

		protected virtual void Build ()
		{
			global::Stetic.Gui.Initialize (this);
			global::Stetic.BinContainer.Attach (this);
			// Widget DesertPaintLab.CaptureView
			this.Name = "DesertPaintLab.CaptureView";
			// Container child DesertPaintLab.CaptureView.Gtk.Container+ContainerChild
			this.vbox1 = new global::Gtk.VBox ();
			this.vbox1.Name = "vbox1";
			this.vbox1.Spacing = 8;
			// Container child vbox1.Gtk.Box+BoxChild
			this.table1 = new global::Gtk.Table (5, 3, false);
			this.table1.Name = "table1";
			this.table1.RowSpacing = 6;
			this.table1.ColumnSpacing = 8;
			string[] captions = { "First ingredient:", "Second ingredient:", "Captured colour:", "Without reaction:", "Reaction:" };
			for (uint row = 0; row < 5; ++row)
			{
				// Container child table1.Gtk.Table+TableChild
				global::Gtk.Label caption = new global::Gtk.Label (captions [row]);
				caption.Xalign = 0F;
				Attach (caption, 0, row);
			}
			this.ingredient1ComboBox = global::Gtk.ComboBox.NewText ();
			this.ingredient1ComboBox.Name = "ingredient1ComboBox";
			Attach (this.ingredient1ComboBox, 1, 0);
			this.ingredient2ComboBox = global::Gtk.ComboBox.NewText ();
			this.ingredient2ComboBox.Name = "ingredient2ComboBox";
			Attach (this.ingredient2ComboBox, 1, 1);
			this.capturedSwatch = Swatch ("capturedSwatch", 2);
			this.capturedLabel = Value ("capturedLabel", 2);
			this.expectedSwatch = Swatch ("expectedSwatch", 3);
			this.expectedLabel = Value ("expectedLabel", 3);
			this.reactionLabel = Value ("reactionLabel", 4);
			this.vbox1.Add (this.table1);
			global::Gtk.Box.BoxChild w1 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.table1]));
			w1.Position = 0;
			w1.Expand = false;
			w1.Fill = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.buttonBox = new global::Gtk.HButtonBox ();
			this.buttonBox.Name = "buttonBox";
			this.buttonBox.Spacing = 8;
			this.buttonBox.LayoutStyle = global::Gtk.ButtonBoxStyle.Start;
			// Container child buttonBox.Gtk.ButtonBox+ButtonBoxChild
			this.captureButton = new global::Gtk.Button ();
			this.captureButton.CanFocus = true;
			this.captureButton.Name = "captureButton";
			this.captureButton.Label = "Capture";
			this.buttonBox.Add (this.captureButton);
			// Container child buttonBox.Gtk.ButtonBox+ButtonBoxChild
			this.recordButton = new global::Gtk.Button ();
			this.recordButton.CanFocus = true;
			this.recordButton.Name = "recordButton";
			this.recordButton.Label = "Record";
			// Record starts insensitive and is enabled only through ShowCaptured or EnableRecord.
			this.recordButton.Sensitive = false;
			this.buttonBox.Add (this.recordButton);
			this.vbox1.Add (this.buttonBox);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.buttonBox]));
			w2.Position = 1;
			w2.Expand = false;
			w2.Fill = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.statusLabel = new global::Gtk.Label ();
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Xalign = 0F;
			this.vbox1.Add (this.statusLabel);
			global::Gtk.Box.BoxChild w3 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.statusLabel]));
			w3.Position = 2;
			w3.Expand = false;
			w3.Fill = false;
			this.Add (this.vbox1);
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			// The child widgets are shown, but the view itself stays hidden until its container
			// shows it.
			this.Hide ();
			// Handlers are connected last, after every widget they touch exists.
			this.ingredient1ComboBox.Changed += new System.EventHandler (this.OnIngredientChanged);
			this.ingredient2ComboBox.Changed += new System.EventHandler (this.OnIngredientChanged);
			this.captureButton.Clicked += new System.EventHandler (this.OnCapture);
			this.recordButton.Clicked += new System.EventHandler (this.OnRecord);
		}

		private global::Gtk.DrawingArea Swatch (string name, uint row)
		{
			global::Gtk.DrawingArea swatch = new global::Gtk.DrawingArea ();
			swatch.Name = name;
			swatch.SetSizeRequest (64, 24);
			Attach (swatch, 1, row);
			return swatch;
		}

		private global::Gtk.Label Value (string name, uint row)
		{
			global::Gtk.Label label = new global::Gtk.Label ();
			label.Name = name;
			label.Xalign = 0F;
			Attach (label, 2, row);
			return label;
		}

		// Container child table1.Gtk.Table+TableChild
		private void Attach (global::Gtk.Widget widget, uint column, uint row)
		{
			this.table1.Add (widget);
			global::Gtk.Table.TableChild child = ((global::Gtk.Table.TableChild)(this.table1 [widget]));
			child.LeftAttach = column;
			// The choosers (column 1, rows 0 and 1) span columns 1 and 2; every other widget takes
			// a single column.
			child.RightAttach = column == 1 && row < 2 ? 3 : column + 1;
			child.TopAttach = row;
			child.BottomAttach = row + 1;
			// The choosers and the value labels in column 2 grow with the available width;
			// captions and swatches only fill their cell and take no extra width.
			child.XOptions = column == 2 || (column == 1 && row < 2) ? global::Gtk.AttachOptions.Fill | global::Gtk.AttachOptions.Expand : global::Gtk.AttachOptions.Fill;
			child.YOptions = global::Gtk.AttachOptions.Fill;
		}
	}
}
