using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine with its own persistent data folder.
public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath;

	protected EngineTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "enginetest-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dataPath;
		EngineHost.Reset();
		Database.isBattle = Database.againstGhost = Database.adRemoved = false;
		Database.racemode = RaceMode.SinglePlayer;
		Database.control = CONTROL.BUTTON;
		Database.isSFXon = true;
		Database.playCount = 0;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	// Adds a component the way a scene holds it: serialized fields are set before Awake runs.
	protected static T Add<T>(string name, Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		if (setup != null)
			setup(component);
		go.SetActive(true);
		return component;
	}

	protected static bool Logged(string text)
	{
		return Debug.log.Exists(line => line.Contains(text));
	}
}
