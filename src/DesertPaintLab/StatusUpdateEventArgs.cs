/*
 * Carries the status text that RecipeGeneratorView sends with SetStatus.
 */
using System;

namespace DesertPaintLab
{
	public class StatusUpdateEventArgs : EventArgs
	{
		public string Status { get; private set; }

		public StatusUpdateEventArgs (string status)
		{
			Status = status;
		}
	}
}
