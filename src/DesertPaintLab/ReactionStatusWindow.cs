/*
 * Builds a window with a count label above a scrolling one-column list. For the profile given at
 * construction, it fills the list with each ordered pair of different ingredient names that the
 * profile has no reaction for. RefreshReactions is the only place the list and count are built,
 * and the window does not follow recordings on its own, so it shows current data only after
 * RefreshReactions is called again.
 */
namespace DesertPaintLab
{
	/// <summary>
	/// Lists every ordered pair of different ingredients whose reaction the profile has not
	/// recorded yet, with their count.
	/// </summary>
	public class ReactionStatusWindow : Gtk.Window
	{
		private PlayerProfile profile;
		internal global::Gtk.ListStore missingStore = new global::Gtk.ListStore (typeof (string));

		private global::Gtk.VBox vbox1;
		internal global::Gtk.Label countLabel;
		private global::Gtk.ScrolledWindow scrolledWindow;
		private global::Gtk.TreeView missingView;

		public ReactionStatusWindow (PlayerProfile profile) : base (Gtk.WindowType.Toplevel)
		{
			this.profile = profile;
			// Build must come before the column and model are attached, since it creates
			// missingView.
			this.Build();
			missingView.AppendColumn ("Missing reaction", new Gtk.CellRendererText(), "text", 0);
			missingView.Model = missingStore;
			RefreshReactions();
		}

		/// <summary>
		/// Rebuilds the list and the count from the profile's reactions.
		/// </summary>
		public void RefreshReactions()
		{
			missingStore.Clear();
			int count = 0;
			// Both orders of each pair are checked, because A then B is a different reaction from
			// B then A: with three ingredients, up to six entries can be listed.
			foreach (string name1 in ReagentManager.Names)
			{
				Reagent reagent1 = ReagentManager.GetReagent (name1);
				foreach (string name2 in ReagentManager.Names)
				{
					if (name1 == name2)
						continue;
					Reagent reagent2 = ReagentManager.GetReagent (name2);
					if (profile.FindReaction (reagent1, reagent2) == null) {
						// Entries read "first + second", in the order the reaction applies.
						missingStore.AppendValues (name1 + " + " + name2);
						++count;
					}
				}
			}
			// One missing pair gives "1 reaction not recorded"; any other count uses the plural.
			countLabel.Text = count + ((count == 1) ? " reaction" : " reactions") + " not recorded";
		}

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize (this);
			// Widget DesertPaintLab.ReactionStatusWindow
			this.Name = "DesertPaintLab.ReactionStatusWindow";
			this.Title = "Reaction Status";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.BorderWidth = 6;
			// Container child DesertPaintLab.ReactionStatusWindow.Gtk.Container+ContainerChild
			this.vbox1 = new global::Gtk.VBox();
			this.vbox1.Name = "vbox1";
			this.vbox1.Spacing = 6;
			// Container child vbox1.Gtk.Box+BoxChild
			this.countLabel = new global::Gtk.Label();
			this.countLabel.Name = "countLabel";
			this.countLabel.Xalign = 0F;
			this.vbox1.Add (this.countLabel);
			global::Gtk.Box.BoxChild w1 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.countLabel]));
			w1.Position = 0;
			w1.Expand = false;
			w1.Fill = false;
			// Container child vbox1.Gtk.Box+BoxChild
			this.scrolledWindow = new global::Gtk.ScrolledWindow();
			this.scrolledWindow.Name = "scrolledWindow";
			this.scrolledWindow.ShadowType = global::Gtk.ShadowType.In;
			this.scrolledWindow.SetPolicy (global::Gtk.PolicyType.Automatic, global::Gtk.PolicyType.Automatic);
			// Container child scrolledWindow.Gtk.Container+ContainerChild
			this.missingView = new global::Gtk.TreeView();
			this.missingView.CanFocus = true;
			this.missingView.Name = "missingView";
			this.missingView.HeadersVisible = false;
			this.scrolledWindow.Add (this.missingView);
			this.vbox1.Add (this.scrolledWindow);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(this.vbox1 [this.scrolledWindow]));
			w2.Position = 1;
			this.Add (this.vbox1);
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.DefaultWidth = 300;
			this.DefaultHeight = 400;
		}
	}
}
