using System;
using System.IO;
using Foot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a cleared world with its saves in a fresh temporary folder, and builds the start's own scene.
/// </summary>
public abstract class World : IDisposable
{
	protected const float Frame = 1f / 60f;
	protected readonly string Saves = Path.Combine(Path.GetTempPath(), "foot-tests-" + Guid.NewGuid().ToString("N"));
	protected Scene Scene;

	protected World()
	{
		Host.Clear();
		Directory.CreateDirectory(Saves);
		Application.persistentDataPath = Saves;
		InternetChecker.Url = "http://127.0.0.1:9/";
	}

	public void Dispose()
	{
		Host.Clear();
		Directory.Delete(Saves, true);
	}

	protected FootApp App => Scene.App;
	protected FootGame Game => Scene.Game;
	protected FootSession Session => Scene.Game.session;

	/// <summary>
	/// Builds the scene and runs half a second, past every Start.
	/// </summary>
	protected void Launch()
	{
		Scene = Scene.Build();
		Host.Run(0.5f);
	}

	/// <summary>
	/// Quits (which saves), clears the world and starts again on the same saves.
	/// </summary>
	protected void Relaunch()
	{
		Host.Quit();
		Host.Clear();
		Launch();
	}

	protected static void Click(string name)
	{
		var go = GameObject.Find(name);
		Assert.True(go != null, "no active object " + name);
		go.GetComponent<Button>().onClick.Invoke();
	}

	protected static void Tap()
	{
		Host.PointerDown(GameObject.Find("TapButton"));
	}

	/// <summary>
	/// Steps frames until the condition holds, failing after the given game seconds.
	/// </summary>
	protected static void RunUntil(Func<bool> done, float seconds = 120)
	{
		for (float t = 0; t < seconds && !done(); t += Frame)
			Host.Step(Frame);
		Assert.True(done(), "condition not reached in " + seconds + " s");
	}

	/// <summary>
	/// Plays a kick from the tap until the post-session screen offers the collect button.
	/// </summary>
	protected void KickUntilStopped()
	{
		Tap();
		RunUntil(() => GameObject.Find("CollectButton") != null);
	}
}
