/*
 * Looks up GTK action groups by type name; every lookup returns null.
 */
using System;

namespace Stetic {
	internal class ActionGroups {
		
		public static Gtk.ActionGroup GetActionGroup (System.Type type)
		{
			return GetActionGroup (type.FullName);
		}
		
		public static Gtk.ActionGroup GetActionGroup (string name)
		{
			return null;
		}
	}
}
