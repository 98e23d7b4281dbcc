/*
 * Shared setup for the test classes, which bring in its members with using static. NewProfile
 * calls Init and returns a profile that has already passed Initialize and Load. Answer fills a
 * queue that a 20 ms GLib timer drains against visible top-level windows, at most one step per
 * tick.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DesertPaintLab;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Starts GTK once, points the data path at a fresh folder and loads the shipped data files.
static class TestEnv
{
	static bool ready;
	static Queue<Func<Gtk.Window, bool>> steps = new Queue<Func<Gtk.Window, bool>>();

	public static void Init ()
	{
		if (ready)
			return;
		ready = true;
		Environment.SetEnvironmentVariable ("XDG_CONFIG_HOME", Path.Combine (Path.GetTempPath(), "dpl-tests-" + Guid.NewGuid()));
		Gtk.Application.Init ();
		Palette.Load (FileUtils.FindApplicationResourceFile ("colors.txt"));
		ReagentManager.Load (FileUtils.FindApplicationResourceFile ("ingredients.txt"));
		GLib.Timeout.Add (20, delegate {
			foreach (Gtk.Window window in Gtk.Window.ListToplevels())
			{
				// The head step is tried on each visible window and is dequeued only once it
				// returns true. Returning true below keeps the timer running.
				if (steps.Count > 0 && window.Visible && steps.Peek() (window)) {
					steps.Dequeue();
					break;
				}
			}
			return true;
		});
	}

	public static PlayerProfile NewProfile (string name)
	{
		Init ();
		PlayerProfile profile = new PlayerProfile (name, Path.Combine (FileUtils.AppDataPath, name));
		Assert.True (profile.Initialize());
		Assert.True (profile.Load());
		return profile;
	}

	public static Reagent R (string name)
	{
		return ReagentManager.GetReagent (name);
	}

	// Queues answers for the modal windows that the code under test opens, in order.
	public static void Answer (params Func<Gtk.Window, bool>[] answers)
	{
		steps.Clear();
		foreach (Func<Gtk.Window, bool> answer in answers)
			steps.Enqueue (answer);
	}

	public static Func<Gtk.Window, bool> On<T> (Action<T> act) where T : Gtk.Window
	{
		return window => {
			// Returning false for other window types keeps the step queued for a later tick.
			if (!(window is T))
				return false;
			act ((T)window);
			return true;
		};
	}
}
