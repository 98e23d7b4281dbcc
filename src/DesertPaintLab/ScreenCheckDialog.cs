/*
 * Modal dialog that shows the detected screen size and edits the screen width and height, the game
 * pixel multiplier and the interface size. These are held in spin buttons and a combo box. Each
 * public property reads or writes its widget directly, so the caller sets the values, waits for
 * the response and reads them back. Build lays out the rows with AddRow and shows the dialog as
 * the last step of construction.
 */
using Gtk;

namespace DesertPaintLab
{
	/// <summary>
	/// Modal dialog showing the detected screen size and letting the player set the screen size,
	/// the game's pixel multiplier and its interface size.
	/// </summary>
	public class ScreenCheckDialog : Gtk.Dialog
	{
		private global::Gtk.Table table1;
		private global::Gtk.Label detectedLabel;
		internal global::Gtk.SpinButton screenWidthSpin;
		internal global::Gtk.SpinButton screenHeightSpin;
		internal global::Gtk.SpinButton pixelWidthSpin;
		internal global::Gtk.ComboBox interfaceSizeCombo;
		private global::Gtk.Button buttonOk;
		/// <summary>
		/// Both parts are kept so either Detected setter can redraw the full "width x height"
		/// label; the part not yet set shows as 0.
		/// </summary>
		private int detectedWidth;
		private int detectedHeight;

		public int DetectedScreenWidth {
			set {
				detectedWidth = value;
				detectedLabel.Text = detectedWidth + " x " + detectedHeight;
			}
		}

		public int DetectedScreenHeight {
			set {
				detectedHeight = value;
				detectedLabel.Text = detectedWidth + " x " + detectedHeight;
			}
		}

		public int ScreenWidth {
			// GTK keeps a spin value inside the range set in Build, so a width set to 100 reads
			// back as 640.
			get { return screenWidthSpin.ValueAsInt; }
			set { screenWidthSpin.Value = value; }
		}

		public int ScreenHeight {
			get { return screenHeightSpin.ValueAsInt; }
			set { screenHeightSpin.Value = value; }
		}

		public int GamePixelWidth {
			get { return pixelWidthSpin.ValueAsInt; }
			set { pixelWidthSpin.Value = value; }
		}

		public InterfaceSize InterfaceSize {
			// The combo rows are added in Enum.GetNames order, so row i stands for enum value i
			// when InterfaceSize runs 0, 1, 2 and so on; a combo with nothing selected gives
			// Active -1.
			get { return (InterfaceSize)interfaceSizeCombo.Active; }
			set { interfaceSizeCombo.Active = (int)value; }
		}

		public ScreenCheckDialog()
		{
			this.Build();
		}

		/// <summary>
		/// Puts a left-aligned caption in column 0 and the widget in column 1 of the given row. 4
		/// is Gtk.AttachOptions.Fill, so the caption's column does not grow in width, while the
		/// widget keeps the default expand-and-fill across; neither expands vertically.
		/// </summary>
		private void AddRow (uint row, string text, global::Gtk.Widget widget)
		{
			global::Gtk.Label label = new global::Gtk.Label (text);
			label.Xalign = 0F;
			this.table1.Add (label);
			global::Gtk.Table.TableChild w1 = ((global::Gtk.Table.TableChild)(this.table1 [label]));
			w1.TopAttach = row;
			w1.BottomAttach = row + 1;
			w1.XOptions = ((global::Gtk.AttachOptions)(4));
			w1.YOptions = ((global::Gtk.AttachOptions)(4));
			this.table1.Add (widget);
			global::Gtk.Table.TableChild w2 = ((global::Gtk.Table.TableChild)(this.table1 [widget]));
			w2.TopAttach = row;
			w2.BottomAttach = row + 1;
			w2.LeftAttach = 1;
			w2.RightAttach = 2;
			w2.YOptions = ((global::Gtk.AttachOptions)(4));
		}

		protected virtual void Build()
		{
			global::Stetic.Gui.Initialize (this);
			// Widget DesertPaintLab.ScreenCheckDialog
			this.Name = "DesertPaintLab.ScreenCheckDialog";
			this.Title = "Screen Settings";
			this.WindowPosition = global::Gtk.WindowPosition.CenterOnParent;
			this.Modal = true;
			this.BorderWidth = 5;
			// Internal child DesertPaintLab.ScreenCheckDialog.VBox
			global::Gtk.VBox w1 = this.VBox;
			w1.Name = "dialog1_VBox";
			w1.BorderWidth = 2;
			// Container child dialog1_VBox.Gtk.Box+BoxChild
			this.table1 = new global::Gtk.Table (5, 2, false);
			this.table1.Name = "table1";
			this.table1.RowSpacing = 6;
			this.table1.ColumnSpacing = 10;
			this.detectedLabel = new global::Gtk.Label();
			this.detectedLabel.Name = "detectedLabel";
			this.detectedLabel.Xalign = 0F;
			this.AddRow (0, "Detected screen size:", this.detectedLabel);
			// Width runs 640 to 16384, height 480 to 16384 and the multiplier 1 to 4, all in steps
			// of 1.
			this.screenWidthSpin = new global::Gtk.SpinButton (640, 16384, 1);
			this.screenWidthSpin.Name = "screenWidthSpin";
			this.AddRow (1, "Screen width:", this.screenWidthSpin);
			this.screenHeightSpin = new global::Gtk.SpinButton (480, 16384, 1);
			this.screenHeightSpin.Name = "screenHeightSpin";
			this.AddRow (2, "Screen height:", this.screenHeightSpin);
			this.pixelWidthSpin = new global::Gtk.SpinButton (1, 4, 1);
			this.pixelWidthSpin.Name = "pixelWidthSpin";
			this.AddRow (3, "Game pixel multiplier:", this.pixelWidthSpin);
			this.interfaceSizeCombo = global::Gtk.ComboBox.NewText ();
			foreach (string size in System.Enum.GetNames (typeof (InterfaceSize)))
				this.interfaceSizeCombo.AppendText (size);
			this.interfaceSizeCombo.Name = "interfaceSizeCombo";
			this.AddRow (4, "Game interface size:", this.interfaceSizeCombo);
			w1.Add (this.table1);
			global::Gtk.Box.BoxChild w2 = ((global::Gtk.Box.BoxChild)(w1 [this.table1]));
			w2.Position = 0;
			w2.Padding = 5;
			// Internal child DesertPaintLab.ScreenCheckDialog.ActionArea
			global::Gtk.HButtonBox w3 = this.ActionArea;
			w3.Name = "dialog1_ActionArea";
			w3.Spacing = 10;
			w3.BorderWidth = 5;
			w3.LayoutStyle = global::Gtk.ButtonBoxStyle.End;
			// Container child dialog1_ActionArea.Gtk.ButtonBox+ButtonBoxChild
			this.buttonOk = new global::Gtk.Button();
			this.buttonOk.CanDefault = true;
			this.buttonOk.CanFocus = true;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseStock = true;
			this.buttonOk.UseUnderline = true;
			this.buttonOk.Label = "gtk-ok";
			// OK gives ResponseType.Ok, the response the caller reads after the dialog closes.
			this.AddActionWidget (this.buttonOk, global::Gtk.ResponseType.Ok);
			global::Gtk.ButtonBox.ButtonBoxChild w4 = ((global::Gtk.ButtonBox.ButtonBoxChild)(w3 [this.buttonOk]));
			w4.Expand = false;
			w4.Fill = false;
			if ((this.Child != null)) {
				this.Child.ShowAll ();
			}
			this.DefaultWidth = 340;
			this.DefaultHeight = 230;
			this.buttonOk.HasDefault = true;
			// Show is called inside Build, so constructing the dialog displays it.
			this.Show ();
		}
	}
}
