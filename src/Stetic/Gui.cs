/*
 * Records first initialization in a static flag; later calls do nothing.
 */
namespace Stetic {
	internal class Gui {	
		private static bool initialized = false;
		
		internal static void Initialize (Gtk.Widget iconRenderer)
		{
			if (!initialized) {
				initialized = true;
			}
		}
	}
}
