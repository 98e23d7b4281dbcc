/*
 * Builds a modal dialog that tells a first-time user they need a profile and offers to import a
 * PracticalPaint reactions.txt file or start fresh. The constructor only runs Build, which places
 * a wrapped message label above an action area of three buttons. None of the buttons has a click
 * handler. Each is registered with its own response type, so a caller runs the dialog and branches
 * on the value it returns.
 */
using Gtk;

namespace DesertPaintLab
{
	public class FirstRunDialog : Gtk.Dialog
	{
		private global::Gtk.Label label2;
		private global::Gtk.Button buttonCancel;
		private global::Gtk.Button buttonImport;
		private global::Gtk.Button buttonNew;

		public FirstRunDialog()
		{
			this.Build();
		}

		protected virtual void Build()
		{
			// Gui.Initialize only sets a static flag the first time it runs, so calling it from
			// every dialog's Build has no further effect.
			global::Stetic.Gui.Initialize (this);
			// Widget DesertPaintLab.FirstRunDialog
			this.Name = "DesertPaintLab.FirstRunDialog";
			this.Title = "Set Up Profile";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Modal = true;
			// AllowShrink lets the user make the window smaller than its requested size.
			this.AllowShrink = true;
			// Internal child DesertPaintLab.FirstRunDialog.VBox
			global::Gtk.VBox w1 = this.VBox;
			w1.Name = "dialog1_VBox";
			w1.BorderWidth = 2;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.label2 = new global::Gtk.Label();
			this.label2.Name = "label2";
			this.label2.LabelProp = "Since this is your first time using this program, you need a new profile.\n\nYou can either import an existing PracticalPaint reactions.txt file, or you can start a new profile from scratch.";
			this.label2.Wrap = true;
			w1.Add (this.label2);
			// Indexing the box with a child returns that child's packing record; the cast is
			// needed to reach Position and Padding.
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(w1 [this.label2]));
			w2.Position = 0;
			w2.Padding = 5;
			// Internal child DesertPaintLab.FirstRunDialog.ActionArea
			global::Gtk.HButtonBox w3 = this.ActionArea;
			w3.Name = "dialog1_ActionArea";
			w3.Spacing = 10;
			w3.BorderWidth = 5;
			w3.LayoutStyle = global::Gtk.ButtonBoxStyle.End;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonCancel = new global::Gtk.Button();
			this.buttonCancel.CanDefault = true;
			this.buttonCancel.CanFocus = true;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseStock = true;
			this.buttonCancel.UseUnderline = true;
			// With UseStock on, this label is read as a stock ID, so GTK shows its localized
			// Cancel text and icon instead of the literal string.
			this.buttonCancel.Label = "gtk-cancel";
			// AddActionWidget packs the button into the action area and makes a click emit the
			// dialog's Response signal with Cancel.
			this.AddActionWidget (this.buttonCancel, global::Gtk.ResponseType.Cancel);
			global::Gtk.ButtonBox.ButtonBoxChild w4 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w3 [this.buttonCancel]));
			w4.Expand = false;
			w4.Fill = false;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonImport = new global::Gtk.Button();
			this.buttonImport.CanDefault = true;
			this.buttonImport.CanFocus = true;
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.UseUnderline = true;
			this.buttonImport.Label = "Import reactions.txt";
			// A caller should treat Accept as the import choice.
			this.AddActionWidget (this.buttonImport, global::Gtk.ResponseType.Accept);
			global::Gtk.ButtonBox.ButtonBoxChild w5 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w3 [this.buttonImport]));
			// Positions order the buttons: Cancel, added first, stays at 0, then Import at 1 and
			// New Profile at 2. The End layout packs them toward the right edge.
			w5.Position = 1;
			w5.Expand = false;
			w5.Fill = false;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonNew = new global::Gtk.Button();
			this.buttonNew.CanFocus = true;
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.UseUnderline = true;
			this.buttonNew.Label = "New Profile";
			// Ok means a new profile. Unlike the other two buttons, this one cannot become the
			// default.
			this.AddActionWidget (this.buttonNew, global::Gtk.ResponseType.Ok);
			global::Gtk.ButtonBox.ButtonBoxChild w6 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w3 [this.buttonNew]));
			w6.Position = 2;
			w6.Expand = false;
			w6.Fill = false;
			// ShowAll on the child reveals every widget built above; the Show call below only
			// shows the window itself.
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.DefaultWidth = 416;
			this.DefaultHeight = 189;
			this.Show ();
		}
	}
}
