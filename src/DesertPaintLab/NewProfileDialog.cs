/*
 * Builds a modal dialog with a label, a text entry and Cancel and OK buttons, and shows it as soon
 * as it is constructed. Each edit of the entry turns OK on only when the trimmed text is
 * non-empty, and ProfileName returns that trimmed text for the caller to use after an OK response.
 */
using Gtk;

namespace DesertPaintLab
{
	/// <summary>
	/// Modal dialog asking for the name of a new profile. OK answers Ok (-5) and is offered only
	/// once a name is entered; Cancel answers Cancel (-6).
	/// </summary>
	public class NewProfileDialog : Gtk.Dialog
	{
		private global::Gtk.Label label1;
		internal global::Gtk.Entry profileNameEntry;
		private global::Gtk.Button buttonCancel;
		private global::Gtk.Button buttonOk;

		public string ProfileName {
			get {
				// Surrounding spaces are trimmed, so "  Main  " gives "Main" and an all-space
				// entry gives an empty name.
				return profileNameEntry.Text.Trim();
			}
		}

		public NewProfileDialog()
		{
			this.Build();
		}

		protected virtual void OnNameChanged (object sender, System.EventArgs e)
		{
			// Runs on every edit, so OK stays off for an empty or all-space entry.
			buttonOk.Sensitive = ProfileName.Length > 0;
		}

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize (this);
			// Widget DesertPaintLab.NewProfileDialog
			this.Name = "DesertPaintLab.NewProfileDialog";
			this.Title = "New Profile";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Modal = true;
			this.BorderWidth = 5;
			// Internal child DesertPaintLab.NewProfileDialog.VBox
			global::Gtk.VBox w1 = this.VBox;
			w1.Name = "dialog1_VBox";
			w1.Spacing = 10;
			w1.BorderWidth = 2;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.label1 = new global::Gtk.Label();
			this.label1.Name = "label1";
			this.label1.LabelProp = "Name of the new profile:";
			w1.Add (this.label1);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(w1 [this.label1]));
			w2.Position = 0;
			w2.Expand = false;
			w2.Fill = false;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.profileNameEntry = new global::Gtk.Entry();
			this.profileNameEntry.CanFocus = true;
			this.profileNameEntry.Name = "profileNameEntry";
			// Enter in the entry activates the default button, which is OK as set near the end of
			// Build.
			this.profileNameEntry.ActivatesDefault = true;
			w1.Add (this.profileNameEntry);
			global::Gtk.Box.BoxChild w3 = ((global::Gtk.Box.BoxChild)(w1 [this.profileNameEntry]));
			w3.Position = 1;
			w3.Expand = false;
			w3.Fill = false;
			// Internal child DesertPaintLab.NewProfileDialog.ActionArea
			global::Gtk.HButtonBox w4 = this.ActionArea;
			w4.Name = "dialog1_ActionArea";
			w4.Spacing = 10;
			w4.BorderWidth = 5;
			w4.LayoutStyle = global::Gtk.ButtonBoxStyle.End;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonCancel = new global::Gtk.Button();
			this.buttonCancel.CanDefault = true;
			this.buttonCancel.CanFocus = true;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseStock = true;
			this.buttonCancel.UseUnderline = true;
			this.buttonCancel.Label = "gtk-cancel";
			// AddActionWidget makes a click on this button end the dialog's run with the given
			// response.
			this.AddActionWidget (this.buttonCancel, global::Gtk.ResponseType.Cancel);
			global::Gtk.ButtonBox.ButtonBoxChild w5 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w4 [this.buttonCancel]));
			w5.Expand = false;
			w5.Fill = false;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonOk = new global::Gtk.Button();
			this.buttonOk.CanDefault = true;
			this.buttonOk.CanFocus = true;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseStock = true;
			this.buttonOk.UseUnderline = true;
			this.buttonOk.Label = "gtk-ok";
			// OK starts insensitive because the entry starts empty.
			this.buttonOk.Sensitive = false;
			this.AddActionWidget (this.buttonOk, global::Gtk.ResponseType.Ok);
			global::Gtk.ButtonBox.ButtonBoxChild w6 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w4 [this.buttonOk]));
			// Position 1 places OK after Cancel in the end-aligned button row.
			w6.Position = 1;
			w6.Expand = false;
			w6.Fill = false;
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.DefaultWidth = 320;
			this.DefaultHeight = 130;
			this.buttonOk.HasDefault = true;
			// The dialog shows itself here, so constructing it is enough to put it on screen.
			this.Show ();
			this.profileNameEntry.Changed += new System.EventHandler (this.OnNameChanged);
		}
	}
}
