namespace Stetic {
	/// <summary>
	/// Gives a Gtk.Bin the size of its child and hands its allocation on to it, which Gtk.Bin
	/// itself does not do.
	/// </summary>
	internal class BinContainer {

		public static void Attach (Gtk.Bin bin)
		{
			bin.SizeRequested += delegate (object o, Gtk.SizeRequestedArgs args) {
				if (bin.Child != null)
					args.Requisition = bin.Child.SizeRequest ();
			};
			bin.SizeAllocated += delegate (object o, Gtk.SizeAllocatedArgs args) {
				if (bin.Child != null)
					bin.Child.Allocation = args.Allocation;
			};
		}
	}
}
