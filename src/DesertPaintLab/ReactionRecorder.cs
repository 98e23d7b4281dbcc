using System;
using System.Runtime.InteropServices;

namespace DesertPaintLab
{
	/// <summary>
	/// Finds the Pigment Lab's colour panel on a screen capture and records reactions. The panel is
	/// a square swatch of the mix colour, (20 + 10 × interface size) game pixels a side, framed by a
	/// pure black border one game pixel wide; a game pixel is pixelMultiplier screen pixels.
	/// </summary>
	public class ReactionRecorder
	{
		public delegate void ReactionRecordedHandler (Reagent reagent1, Reagent reagent2, Reaction reaction);
		public event ReactionRecordedHandler OnReactionRecorded;

		private static ReactionRecorder instance = new ReactionRecorder();
		public static ReactionRecorder Instance { get { return instance; } }

		private int pixelMultiplier = 1;
		private InterfaceSize interfaceSize = InterfaceSize.Medium;

		public void SetPixelMultiplier (int multiplier)
		{
			pixelMultiplier = Math.Max (1, multiplier);
		}

		public void SetInterfaceSize (InterfaceSize size)
		{
			interfaceSize = size;
		}

		/// <summary>
		/// Side of the swatch in screen pixels, without the border.
		/// </summary>
		internal int SwatchSize {
			get {
				return (20 + 10 * (int)interfaceSize) * pixelMultiplier;
			}
		}

		/// <summary>
		/// Answers the colour of the panel found anywhere on the screen, or null.
		/// </summary>
		internal PaintColor FindMixColor (Gdk.Pixbuf screen)
		{
			if (screen == null)
				return null;
			int w = screen.Width, h = screen.Height, stride = screen.Rowstride, n = screen.NChannels;
			byte[] pixels = new byte[stride * (h - 1) + w * n];
			Marshal.Copy (screen.Pixels, pixels, 0, pixels.Length);
			return FindMixColor (pixels, w, h, stride, n);
		}

		internal PaintColor FindMixColor (byte[] p, int width, int height, int stride, int n)
		{
			int b = pixelMultiplier, s = SwatchSize, outer = s + 2 * b;
			for (int y = 0; y + outer <= height; ++y)
			{
				for (int x = 0; x + outer <= width; ++x)
				{
					int corner = y * stride + x * n;
					// Cheap test: black at three outer corners, not black just inside the border.
					int inner = corner + b * stride + b * n;
					if (!IsBlack (p, corner) || IsBlack (p, inner)
					    || !IsBlack (p, corner + (outer - 1) * n)
					    || !IsBlack (p, corner + (outer - 1) * stride))
						continue;
					if (IsPanel (p, corner, inner, stride, n, b, s))
						return new PaintColor (p [inner], p [inner + 1], p [inner + 2]);
				}
			}
			return null;
		}

		private static bool IsBlack (byte[] p, int i)
		{
			return p [i] == 0 && p [i + 1] == 0 && p [i + 2] == 0;
		}

		private static bool IsPanel (byte[] p, int corner, int inner, int stride, int n, int b, int s)
		{
			int outer = s + 2 * b;
			for (int row = 0; row < outer; ++row)
			{
				int start = corner + row * stride;
				bool ring = row < b || row >= b + s;
				for (int col = 0; col < outer; ++col)
				{
					int i = start + col * n;
					if (ring || col < b || col >= b + s) {
						if (!IsBlack (p, i))
							return false;
					} else if (p [i] != p [inner] || p [i + 1] != p [inner + 1] || p [i + 2] != p [inner + 2]) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Stores the reaction of reagent1 then reagent2 in the profile, saves it and tells the
		/// listeners.
		/// </summary>
		internal void RecordReaction (PlayerProfile profile, Reagent reagent1, Reagent reagent2, Reaction reaction)
		{
			profile.SetReaction (reagent1, reagent2, reaction);
			profile.Save ();
			if (OnReactionRecorded != null)
				OnReactionRecorded (reagent1, reagent2, reaction);
		}
	}
}
