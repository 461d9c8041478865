// The start: does the engine's part. It builds the scene, runs the stand-in engine's host loop in real time at 60 frames
// a second and takes the player's input as typed lines.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Foot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	const string Usage = "options: --saves DIR (default ~/.foot-kick), --internet-check URL (default http://localhost/)\n" +
		"commands: tap | click NAME | show | pause | resume | quit";

	static Scene _scene;

	public static int Main(string[] args)
	{
		var saves = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".foot-kick");
		var internetCheck = "http://localhost/";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--saves" && i + 1 < args.Length) saves = args[++i];
			else if (args[i] == "--internet-check" && i + 1 < args.Length) internetCheck = args[++i];
			else
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
		}
		Directory.CreateDirectory(saves);
		Application.persistentDataPath = saves;
		InternetChecker.Url = internetCheck;
		_scene = Scene.Build();
		Console.WriteLine(Usage);

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		const float frame = 1f / 60f;
		var clock = Stopwatch.StartNew();
		double due = 0;
		while (true)
		{
			Host.Step(frame);
			while (lines.TryTake(out var line))
			{
				if (!Command(line.Trim()))
					lines.CompleteAdding();
			}
			if (lines.IsCompleted)
			{
				Host.Quit();
				return 0;
			}
			due += frame;
			var wait = due - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
	}

	/// <summary>
	/// Runs one typed command; false for quit.
	/// </summary>
	static bool Command(string line)
	{
		var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return true;
		NameItems();
		switch (parts[0])
		{
			case "tap": Host.PointerDown(GameObject.Find("TapButton")); break;
			case "click": Click(parts.Length > 1 ? parts[1].Trim() : ""); break;
			case "show": Show(_scene.Game.transform, ""); break;
			case "pause": Host.Pause(); break;
			case "resume": Host.Resume(); break;
			case "quit": return false;
			default: Console.WriteLine(Usage); break;
		}
		return true;
	}

	/// <summary>
	/// List items are spawned from the data as copies of one prefab: they take their ball's or character's id as name.
	/// </summary>
	static void NameItems()
	{
		foreach (var item in _scene.Game.GetComponentsInChildren<BallItem>())
			item.name = ((Snow.Core.Virtual)Scene.Get(item, "_ball")).Id;
		foreach (var item in _scene.Game.GetComponentsInChildren<CharacterItem>())
		{
			item.name = ((Snow.Core.Virtual)Scene.Get(item, "_character")).Id;
			((Button)Scene.Get(item, "_costButton")).name = item.name + "_cost";
		}
	}

	static void Click(string name)
	{
		var go = GameObject.Find(name);
		if (!go)
		{
			Console.WriteLine("no active object named " + name);
			return;
		}
		var button = go.GetComponent<Button>();
		if (button) button.onClick.Invoke();
		else Host.PointerDown(go);
	}

	/// <summary>
	/// Prints the active part of the screen: texts, sliders, group alphas and the open dialogs.
	/// </summary>
	static void Show(Transform t, string indent)
	{
		if (!t.gameObject.activeInHierarchy) return;
		var text = t.GetComponent<Text>();
		if (text) Console.WriteLine($"{indent}{t.name}: {text.text}");
		var mesh = t.GetComponent<TextMeshPro>();
		if (mesh) Console.WriteLine($"{indent}{t.name}: {mesh.text}");
		var slider = t.GetComponent<Slider>();
		if (slider) Console.WriteLine($"{indent}{t.name}: {slider.value:0.#} of {slider.minValue:0.#}..{slider.maxValue:0.#}");
		var group = t.GetComponent<CanvasGroup>();
		if (group) Console.WriteLine($"{indent}{t.name} alpha {group.alpha:0.##}");
		if (t.GetComponent<OfflineEarningsDialog>() || t.GetComponent<CustomizeUI>() || t.GetComponent<SessionFinishUI>())
			Console.WriteLine($"{indent}[open: {t.name}]");
		if (t.GetComponent<Button>()) Console.WriteLine($"{indent}<{t.name}>{Label(t)}");
		foreach (Transform child in t)
			Show(child, indent + "  ");
	}

	/// <summary>
	/// What a button's label would say: an upgrade's level and price, the free gift's and the free upgrade's state, from
	/// the game's own members; a mark on the picked ball or character, whose "Selected" image is on.
	/// </summary>
	static string Label(Transform t)
	{
		var game = _scene.Game;
		if (t.name.StartsWith("Upgrade_"))
		{
			var upgrade = t.name.Substring("Upgrade_".Length);
			return $" level {game.GetUpgrade(upgrade)}, ${game.GetUpgradePrice(upgrade)}" + (game.CanUpgrade(upgrade) ? "" : ", not enough cash");
		}
		if (t.name == "FreeGiftButton")
		{
			var since = game.sinceFreeGiftSpan;
			return $" {game.freeGiftAmount} diamonds, " + (game.freeGiftAvailable ? "ready" : $"claimed {(int)since.TotalHours} h {since.Minutes} min ago");
		}
		if (t.name == "FreeUpgradeButton")
			return $" {game.FreeUpgradeKey}, " + (game.FreeUpgradeAvailable ? "ready" : "not ready");
		foreach (Transform child in t)
			if (child.name.EndsWith("Selected") && child.gameObject.activeSelf)
				return " [selected]";
		return "";
	}
}
