/*
 * Lets the user pick a profile name from a list or ask for a new profile. A caller assigns
 * ProfileList, whose setter refills the one-column ListStore behind the tree view. After Build,
 * the constructor adds a text column bound to store column 0. Build hooks CursorChanged so that
 * each cursor move copies the chosen row's text into selectedProfile. The caller runs the dialog
 * and acts on the response it returns.
 */
using System;
using System.Collections.Generic;
using Gtk;

namespace DesertPaintLab
{
	public class SelectProfileDialog : Gtk.Dialog
	{
		private string selectedProfile;
		private global::Gtk.Label label3;
		private global::Gtk.TreeView profileListView;
		private global::Gtk.Button buttonCancel;
		private global::Gtk.Button buttonNew;
		private global::Gtk.Button buttonOk;

		/// <summary>
		/// Starts null, so ProfileList must be assigned before ProfileCount is read.
		/// </summary>
		private List<string> profileList = null;

		public int ProfileCount {
			get {
				return profileList.Count;
			}
		}

		public List<string> ProfileList {
			get {
				return profileList;
			}
			// The setter keeps the caller's list reference and rebuilds the store from it. Later
			// edits to that list reach the view only when the setter runs again.
			set {
				profileList = value;
				profileStore.Clear ();
				foreach (string profile in profileList) {
					profileStore.AppendValues (profile);
				}
			}
		}

		/// <summary>
		/// Field initializers run before the constructor body, so the store already exists when the
		/// constructor sets it as the view's Model.
		/// </summary>
		ListStore profileStore = new Gtk.ListStore(typeof (string));

		public string SelectedProfile {
			get {
				return selectedProfile;
			}
		}

		/// <summary>
		/// Reads the single selected row through GetSelected. Until the first cursor change,
		/// selectedProfile stays null rather than empty.
		/// </summary>
		protected virtual void OnCursorChanged (object sender, System.EventArgs e)
		{
			TreeIter iter;
			TreeModel model;
			if (profileListView.Selection != null && profileListView.Selection.GetSelected (out model, out iter))
			{
				// Store column 0 holds the profile name, which is its only column.
				selectedProfile = model.GetValue (iter, 0).ToString();
			}
			else
			{
				// Falls back to an empty string when no row is selected, for example after the
				// store is cleared.
				selectedProfile = "";
			}
		}

		public SelectProfileDialog()
		{
			this.Build();
			// The renderer is packed with expand set to true, and AddAttribute below maps its
			// "text" property to store column 0 so each row shows its name.
			TreeViewColumn column = new Gtk.TreeViewColumn();
			CellRendererText cr = new Gtk.CellRendererText();
			column.PackStart(cr, true);
			column.Title = "Name";
			profileListView.AppendColumn(column);

			column.AddAttribute(cr, "text", 0);
			profileListView.Model = profileStore;
		}

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize (this);
			// Widget DesertPaintLab.SelectProfileDialog
			this.Name = "DesertPaintLab.SelectProfileDialog";
			this.Title = "Open Profile";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Modal = true;
			this.BorderWidth = 5;
			// Internal child DesertPaintLab.SelectProfileDialog.VBox
			global::Gtk.VBox w7 = this.VBox;
			w7.Name = "dialog1_VBox";
			w7.Spacing = 10;
			w7.BorderWidth = 2;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.label3 = new global::Gtk.Label();
			this.label3.Name = "label3";
			this.label3.LabelProp = "Select the profile you would like to open:";
			w7.Add (this.label3);
			global::Gtk.Box.BoxChild w8 = ((global::Gtk.Box.BoxChild)(w7 [this.label3]));
			w8.Position = 0;
			w8.Expand = false;
			w8.Fill = false;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.profileListView = new global::Gtk.TreeView();
			this.profileListView.CanFocus = true;
			this.profileListView.Name = "profileListView";
			// Turns off the view's type-ahead search.
			this.profileListView.EnableSearch = false;
			w7.Add (this.profileListView);
			global::Gtk.Box.BoxChild w9 = ((global::Gtk.Box.BoxChild)(w7 [this.profileListView]));
			// Expand and Fill keep their defaults here, unlike the label's, so the list takes the
			// dialog's spare vertical space.
			w9.Position = 1;
			// Internal child DesertPaintLab.SelectProfileDialog.ActionArea
			global::Gtk.HButtonBox w10 = this.ActionArea;
			w10.Name = "dialog1_ActionArea";
			w10.Spacing = 10;
			w10.BorderWidth = 5;
			w10.LayoutStyle = global::Gtk.ButtonBoxStyle.End;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonCancel = new global::Gtk.Button();
			this.buttonCancel.CanDefault = true;
			this.buttonCancel.CanFocus = true;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseStock = true;
			this.buttonCancel.UseUnderline = true;
			this.buttonCancel.Label = "gtk-cancel";
			this.AddActionWidget (this.buttonCancel, global::Gtk.ResponseType.Cancel);
			global::Gtk.ButtonBox.ButtonBoxChild w11 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w10 [this.buttonCancel]));
			w11.Expand = false;
			w11.Fill = false;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonNew = new global::Gtk.Button();
			this.buttonNew.CanFocus = true;
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.UseUnderline = true;
			this.buttonNew.Label = "New Profile";
			// A caller should treat Accept as the request for a new profile.
			this.AddActionWidget (this.buttonNew, global::Gtk.ResponseType.Accept);
			global::Gtk.ButtonBox.ButtonBoxChild w12 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w10 [this.buttonNew]));
			w12.Position = 1;
			w12.Expand = false;
			w12.Fill = false;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonOk = new global::Gtk.Button();
			this.buttonOk.CanDefault = true;
			this.buttonOk.CanFocus = true;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseStock = true;
			this.buttonOk.UseUnderline = true;
			this.buttonOk.Label = "gtk-ok";
			// SelectedProfile should be read after the Ok response.
			this.AddActionWidget (this.buttonOk, global::Gtk.ResponseType.Ok);
			global::Gtk.ButtonBox.ButtonBoxChild w13 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w10 [this.buttonOk]));
			w13.Position = 2;
			w13.Expand = false;
			w13.Fill = false;
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.DefaultWidth = 400;
			this.DefaultHeight = 288;
			this.Show ();
			// The handler fires on every cursor move, including keyboard navigation, which keeps
			// SelectedProfile current before a button is pressed.
			this.profileListView.CursorChanged += new System.EventHandler (this.OnCursorChanged);
		}
	}
}
