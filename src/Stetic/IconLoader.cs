/*
 * Loads a named icon at a GTK icon size. It tries the widget's stock icons first, then the default
 * icon theme. If the theme lookup throws, it retries once with the missing-image name. If that
 * also fails, it draws a square placeholder at the size's width: white, with a black border and a
 * red X.
 */
using System;
using Gtk;
using Gdk;

namespace Stetic {
	internal class IconLoader {
	
		public static Gdk.Pixbuf LoadIcon (Gtk.Widget widget, string name, Gtk.IconSize size)
		{
			Pixbuf pb = widget.RenderIcon (name, size, null);
			if (pb != null)
				return pb;
			
			int h, w;
			Icon.SizeLookup (size, out w, out h);
			try {
				return IconTheme.Default.LoadIcon (name, w, 0);
			} catch (Exception) {
				if (name != "gtk-missing-image")
					return LoadIcon (widget, "gtk-missing-image", size);
				Pixmap pm = new Pixmap (Gdk.Screen.Default.RootWindow, w, w);
				Gdk.GC gc = new Gdk.GC (pm);
				gc.RgbFgColor = new Gdk.Color (255, 255, 255);
				pm.DrawRectangle (gc, true, 0, 0, w, w);
				gc.RgbFgColor = new Gdk.Color (0, 0, 0);
				pm.DrawRectangle (gc, false, 0, 0, w - 1, w - 1);
				gc.SetLineAttributes (3, LineStyle.Solid, CapStyle.Round, JoinStyle.Round);
				gc.RgbFgColor = new Gdk.Color (255, 0, 0);
				pm.DrawLine (gc, w / 4, w / 4, w - 1 - w / 4, w - 1 - w / 4);
				pm.DrawLine (gc, w - 1 - w / 4, w / 4, w / 4, w - 1 - w / 4);
				return Gdk.Pixbuf.FromDrawable (pm, pm.Colormap, 0, 0, 0, 0, w, w);
			}
		}
	}
}
