using UnityEngine;

// The start: does the engine's part for the first scene and nothing more. It puts the studio splash
// in, runs the loop, and on each LoadLevel puts in that scene's start object, until the game reaches
// "Tutorial" (first run) or "Garage" (later runs: progress is kept under persistentDataPath).
public static class Program
{
	public static void Main()
	{
		EngineHost.LevelLoaded += name => { if (name == "Splash") AddSplash(false); };
		AddSplash(true);
		while (Application.loadedLevelName != "Tutorial" && Application.loadedLevelName != "Garage")
			EngineHost.RunFrames(1);
		Debug.Log("Reached " + Application.loadedLevelName + " after " + Time.realtimeSinceStartup.ToString("0.00") + " s");
	}

	// A splash object as the scene holds it: a fading black screen, its sounds and the timings.
	static void AddSplash(bool studio)
	{
		GameObject go = new GameObject(studio ? "StudioSplash" : "Splash");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		SplashScreen splash = go.AddComponent<SplashScreen>();
		splash.isSylanor = studio;
		splash.blackScreen = new GameObject("BlackScreen");
		splash.blackScreen.AddComponent<MeshRenderer>();
		splash.sylanorFx = new GameObject("StudioFx").AddComponent<AudioSource>();
		splash.inTime = 0.5f;
		splash.onTime = 1f;
		splash.outTime = 0.5f;
		go.SetActive(true);
	}
}
