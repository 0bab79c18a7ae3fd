// Starts the game as the host does: its scenes, a fresh PlayerPrefs file, the loop.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	// From the logo on to the main menu; with no file given, a new one with no saved settings. Returns the file.
	public static string ToMainMenu(string prefsFile = null)
	{
		prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid() + ".prefs");
		Boot(prefsFile);
		Until(() => Application.loadedLevel == Scenes.MainMenu, 10);
		Engine.Frame();
		return prefsFile;
	}

	// The logo scene with the given PlayerPrefs file, as a fresh start of the game.
	public static void Boot(string prefsFile)
	{
		Engine.Reset();
		Engine.ClearScenes();
		Scenes.Register();
		PlayerPrefs.path = prefsFile;
		Engine.Start(Scenes.Logo);
	}

	// Runs frames until the condition holds; fails after that much game time.
	public static void Until(Func<bool> condition, float seconds)
	{
		for (float t = 0; !condition(); t += 0.02f)
		{
			if (t > seconds)
				throw new TimeoutException("condition not met in " + seconds + " s");
			Engine.Frame();
		}
	}

	// The first active component of that type in the scene.
	public static T Get<T>() where T : Component
	{
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && go.GetComponent<T>() != null)
				return go.GetComponent<T>();
		return null;
	}
}
