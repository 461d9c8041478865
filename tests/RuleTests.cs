/*
 * Checks the rules the game's jobs depend on, one part per test, mostly on objects built directly
 * and with time advanced by Host.Step or Host.Run. Event counts and logging subclasses record
 * which hooks run, and in what order, for each call sequence. Launch is used only where slots or
 * the Game object need the launched scene.
 */
using System;
using System.Collections.Generic;
using Foot.Virtuals;
using Snow.Core;
using Snow.Game;
using Snow.Services;
using Snow.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, one test a part.
/// </summary>
public class RuleTests : World
{
	[Fact]
	public void MapPutsGetsAndCountsNonBoolsAsSet()
	{
		var map = new Map();
		int updates = 0;
		map.onUpdate += () => updates++;
		map.put("n", 5);
		map.put("n", 6);
		// get with a default gives the default when the stored value is not of the default's type:
		// an int is stored, so "none" comes back.
		Assert.Equal("none", map.get("n", "none"));
		Assert.Equal(-1, map.get("missing", -1));
		Assert.True(map.has("n"));
		Assert.False(map.has("missing"));
		// With true as the second argument, has answers true for a key that is not there.
		Assert.True(map.has("missing", true));
		map.on("flag");
		Assert.True(map.has("flag"));
		map.off("flag");
		Assert.False(map.has("flag"));

		var other = new Map();
		other.put("n", 7);
		other.put("s", "x");
		map.putAll(other);
		Assert.Equal(7, map.get<int>("n"));
		// Two puts, on, off and a single putAll make 5 updates; putAll counts once however many
		// keys it copies.
		Assert.Equal(5, updates);

		// Stored value against num: equal counts unless the flag says otherwise; a missing key is never more.
		Assert.True(map.moreThan("n", 6));
		Assert.True(map.moreThan("n", 7));
		Assert.False(map.moreThan("n", 7, false));
		Assert.False(map.moreThan("missing", 0));
		Assert.True(map.lessThan("n", 8));
		Assert.True(map.lessThan("n", 7));
		Assert.False(map.lessThan("n", 7, false));
	}

	[Fact]
	public void StorageKeysValuesByItsNameAndPreferencesToggle()
	{
		var file = new PersistedFile("Rules.es3");
		var stats = new Storage<float>(file, "stats");
		int updates = 0;
		stats.onUpdate += () => updates++;
		stats.set("coins", 3.5f);
		Assert.Equal(1, updates);
		// A value is saved under the storage's name, a dash and the key, so stats and coins give
		// stats-coins.
		Assert.True(file.HasKey("stats-coins"));
		Assert.Equal(3.5f, file.getValue("stats-coins", 0f));

		// A default is only saved when the third argument is true, and neither read fires
		// onUpdate.
		Assert.Equal(2f, stats.get("peek", 2f));
		Assert.False(file.HasKey("stats-peek"));
		Assert.Equal(4f, stats.get("made", 4f, true));
		Assert.True(file.HasKey("stats-made"));
		Assert.Equal(1, updates);

		var prefs = new Preferences();
		int prefUpdates = 0;
		prefs.OnUpdate += () => prefUpdates++;
		// The default is returned for an unset preference without being stored; each Toggle stores
		// 1 or 0 under preferences_sound and fires OnUpdate once.
		Assert.True(prefs.Get("sound", true));
		Assert.False(prefs.Get("sound"));
		prefs.Toggle("sound");
		Assert.True(prefs.Get("sound"));
		Assert.Equal(1, PlayerPrefs.GetInt("preferences_sound"));
		prefs.Toggle("sound");
		Assert.False(prefs.Get("sound", true));
		Assert.Equal(2, prefUpdates);
	}

	[Fact]
	public void StorageExtensionsCountUnlockAndResolveSlots()
	{
		var file = new PersistedFile("Rules.es3");
		var counts = new Storage<int>(file, "counts");
		counts.Increase("kicks");
		counts.Increase("kicks", 4);
		counts.Decrease("kicks", 2);
		// 1 + 4 − 2 = 3, since Increase without an amount adds 1; the float storage gives 1 + 4.5
		// − 0.5 = 5.
		Assert.Equal(3, counts.get("kicks"));

		var cash = new Storage<float>(file, "cash");
		cash.Increase("cash");
		cash.Increase("cash", 4.5f);
		cash.Decrease("cash", 0.5f);
		Assert.Equal(5f, cash.get("cash"));

		var unlocks = new Storage<bool>(file, "unlocks");
		Assert.False(unlocks.Has("ball_2"));
		unlocks.Unlock("ball_2");
		Assert.True(unlocks.Has("ball_2"));

		Launch();
		Assert.Equal("ball_1", App.slots.getVirtual<Ball>("ball").Id);
		// Asking a slot for the wrong virtual type gives null.
		Assert.Null(App.slots.getVirtual<Character>("ball"));
	}

	[Fact]
	public void RandItemOfAnEmptyArrayThrows()
	{
		Assert.Throws<IndexOutOfRangeException>(() => Rand.Item(new int[0]));
	}

	[Fact]
	public void InterstitialPatternCyclesFallsBackAndStepsBack()
	{
		// With "1;2" the first ping is due; after a show, two pings are needed, and a show then
		// moves back to 1; ResetPings leaves nothing due.
		var pattern = new InterstitialPattern("1;2");
		Assert.True(pattern.Ping());
		pattern.OnShow();
		Assert.False(pattern.Ping());
		Assert.False(pattern.ShouldShow());
		Assert.True(pattern.Ping());
		pattern.OnShow();
		Assert.True(pattern.Ping());
		pattern.ResetPings();
		Assert.False(pattern.ShouldShow());

		foreach (var bad in new[] { "1;x", null })
		{
			// A pattern holding a non-number, or null, gives false and then true.
			var fallback = new InterstitialPattern(bad);
			Assert.False(fallback.Ping());
			Assert.True(fallback.Ping());
		}

		var shrinking = new InterstitialPattern("1;1;1");
		shrinking.Ping();
		shrinking.OnShow();
		shrinking.Ping();
		shrinking.OnShow();
		// After two shows on "1;1;1", the new "1;3" is used with its last entry, 3, so the third
		// ping is due, and the next show moves to 1.
		shrinking.UpdatePattern("1;3");
		Assert.False(shrinking.Ping());
		Assert.False(shrinking.Ping());
		Assert.True(shrinking.Ping());
		shrinking.OnShow();
		Assert.True(shrinking.Ping());
	}

	/// <summary>
	/// Logs each session hook; the start hook also puts a data key so the test can see the start
	/// ran.
	/// </summary>
	class Probe : Session
	{
		public readonly List<string> Log = new List<string>();
		protected override void onSessionReset() => Log.Add("reset");
		protected override void onSessionStart() { Log.Add("start"); this.put("data", 1); }
		protected override void onSessionFinish() => Log.Add("finish");
		protected override void onSessionPause() => Log.Add("pause");
		protected override void onSessionResume() => Log.Add("resume");
	}

	[Fact]
	public void SessionGuardsStartFinishPauseAndResume()
	{
		var session = new GameObject("Session").AddComponent<Probe>();
		var log = session.Log;
		session.OnFinish += instance => log.Add("OnFinish " + instance.has(Snow.Game.Session.States.Finished));
		// None of these act, and none log, before the session is started.
		session.Finish();
		session.Pause();
		session.Resume();
		Assert.Empty(log);

		var config = new Map();
		session.StartSession(config);
		// The second start is ignored and the first config kept; Pause logs on each call, while
		// Resume and Finish log only once.
		session.StartSession();
		Assert.Same(config, session.Config);
		Assert.Equal(1, session.get<int>("data"));
		session.Pause();
		session.Pause();
		session.Resume();
		session.Resume();
		session.Finish();
		session.Finish();
		session.Pause();
		// OnFinish runs before onSessionFinish and already sees the Finished state; a Pause after
		// finishing is ignored.
		Assert.Equal(new[] { "start", "pause", "pause", "resume", "OnFinish True", "finish" }, log);

		log.Clear();
		// Reset clears Started and replaces the config, so the next StartSession works again and
		// logs after reset.
		session.Reset();
		Assert.False(session.has(Snow.Game.Session.States.Started));
		Assert.NotSame(config, session.Config);
		session.StartSession();
		Assert.Equal(new[] { "reset", "start" }, log);
	}

	class Part : BaseComponent
	{
		public readonly List<string> Log = new List<string>();
		public Part Adds;
		/// <summary>
		/// Can add another Part from inside its own start, to check that parts added during a start
		/// still get started.
		/// </summary>
		protected override void OnStart()
		{
			Log.Add("start");
			if (Adds != null) Container.AddComponent(Adds);
		}
		protected override void OnEnable() => Log.Add("enable");
		protected override void OnDisable() => Log.Add("disable");
	}

	[Fact]
	public void BaseComponentStartsBeforeItEnables()
	{
		var owner = new GameObject("Owner").AddComponent<Snow.Core.Object>();
		var added = new Part();
		owner.AddComponent(new Part { Adds = added });
		var early = owner.AddComponent(new Part());
		early.Enable();
		// Enable before the first frame logs nothing, because the part has not started yet.
		Assert.Empty(early.Log);
		Host.Step(Frame);
		// The part added during another part's OnStart has started within the same frame.
		Assert.Equal(new[] { "start" }, added.Log);
		early.Enable();
		Assert.Equal(new[] { "start", "enable" }, early.Log);
		early.Disable();
		// The second Disable logs nothing more.
		early.Disable();
		Assert.Equal(new[] { "start", "enable", "disable" }, early.Log);

		var late = owner.AddComponent(new Part());
		// A part added after the owner has started runs OnStart straight away.
		Assert.Equal(new[] { "start" }, late.Log);

		var unstarted = new Part();
		unstarted.Enable();
		unstarted.Disable();
		// A part never added to an owner logs nothing for Enable but still logs its Disable.
		Assert.Equal(new[] { "disable" }, unstarted.Log);
	}

	class Hook : GameHook
	{
		public readonly List<string> Log = new List<string>();
		protected override void OnSessionReady() => Log.Add("ready " + session.name);
		protected override void OnSessionStart() => Log.Add("start " + session.name);
		protected override void OnSessionFinish(Map instance) => Log.Add("finish " + session.name);
	}

	[Fact]
	public void GameHookFollowsTheGamesSession()
	{
		Launch();
		var game = new GameObject("Game").AddComponent<Game>();
		var hook = game.AddComponent(new Hook());
		hook.Enable();
		Host.Step(Frame);
		var first = new GameObject("first").AddComponent<Probe>();
		var second = new GameObject("second").AddComponent<Probe>();
		game.SetSession(first);
		game.SetSession(second);
		first.StartSession();
		second.StartSession();
		second.Finish();
		// Each SetSession reports ready; only the current session's start and finish reach the
		// hook, so the replaced first one is ignored.
		Assert.Equal(new[] { "ready first", "ready second", "start second", "finish second" }, hook.Log);
	}

	[Fact]
	public void AbbreviationUsesTheLargestSuffix()
	{
		Assert.Equal("999", AbbrevationUtility.AbbreviateNumber(999));
		// 2345678 becomes 2.3 with the M suffix, while 999 has no suffix.
		Assert.Equal("2.3M", AbbrevationUtility.AbbreviateNumber(2345678));
	}

	[Fact]
	public void TimesMeasureFromTicksInUtc()
	{
		// Ticks are measured against UTC now: two hours back gives about 2 hours, and a future
		// tick count gives a negative span.
		Assert.Equal(2, DateTime.UtcNow.AddHours(-2).Ticks.timeSince().TotalHours, 2);
		Assert.True(DateTime.UtcNow.AddMinutes(5).Ticks.timeSince() < TimeSpan.Zero);
	}

	[Fact]
	public void DialogsSlideToTheCentreAndAwayAfterTheirDelay()
	{
		var rect = (RectTransform)new GameObject("Dialog", typeof(RectTransform)).transform;
		rect.anchoredPosition = new Vector2(10, 10);
		int done = 0;
		rect.AnimateToCenter(DialogExtensions.OffscreenPositions.Top, () => done++);
		// The position is zeroed and the anchors moved above the top at once; the callback runs
		// between 0.45 and 0.55 s, ending centred at y 0.5.
		Assert.Equal(Vector2.zero, rect.anchoredPosition);
		Assert.Equal(new Vector2(0, 1.2f), rect.anchorMin);
		Assert.Equal(new Vector2(1, 1.2f), rect.anchorMax);
		Host.Run(0.45f);
		Assert.Equal(0, done);
		Host.Run(0.1f);
		Assert.Equal(1, done);
		Assert.Equal(new Vector2(0, 0.5f), rect.anchorMin);
		Assert.Equal(new Vector2(1, 0.5f), rect.anchorMax);

		rect.AnimateToOffscreen(DialogExtensions.OffscreenPositions.Top, onComplete: () => done++);
		// The exit is still centred at 1.9 s and off the top by 2.9 s, when its callback has run.
		Host.Run(1.9f);
		Assert.Equal(new Vector2(0, 0.5f), rect.anchorMin);
		Host.Run(1f);
		Assert.Equal(2, done);
		Assert.Equal(new Vector2(0, 1.2f), rect.anchorMin);
		Assert.Equal(new Vector2(1, 1.2f), rect.anchorMax);

		// The other edges: in from the edge to the middle, and out through the same edge.
		void Slide(DialogExtensions.OffscreenPositions pos, Vector2 inMin, Vector2 inMax, Vector2 midMin, Vector2 midMax, Vector2 outMin, Vector2 outMax)
		{
			rect.AnimateToCenter(pos, 0.5f);
			Assert.Equal((inMin, inMax), (rect.anchorMin, rect.anchorMax));
			Host.Run(0.55f);
			Assert.Equal((midMin, midMax), (rect.anchorMin, rect.anchorMax));
			rect.AnimateToOffscreen(pos, 0, 0.5f);
			Host.Run(0.55f);
			Assert.Equal((outMin, outMax), (rect.anchorMin, rect.anchorMax));
		}
		Slide(DialogExtensions.OffscreenPositions.Bottom, new(0, -1.2f), new(1, -1.2f), new(0, 0.5f), new(1, 0.5f), new(0, -1.2f), new(1, -1.2f));
		Slide(DialogExtensions.OffscreenPositions.Left, new(-1.2f, 0), new(-1.2f, 1), new(0.5f, 0), new(0.5f, 1), new(-1.5f, 0), new(-1.5f, 1));
		Slide(DialogExtensions.OffscreenPositions.Right, new(1.2f, 0), new(1.2f, 1), new(0.5f, 0), new(0.5f, 1), new(1.5f, 0), new(1.5f, 1));
	}
}
