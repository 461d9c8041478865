/*
 * Plays the game's jobs through the launched scene: each test taps, clicks named buttons and
 * advances time, then reads currencies, upgrades, stats and session keys back. Private saved
 * values, such as claim times and the offline time mark, are moved into the past to bring a timed
 * rule into play without waiting. Video, Analytics and Leaderboards are read back to see which ads
 * were shown and what was reported. AwayFor quits and launches again, so offline earnings are
 * worked out on the next launch from the rewound mark.
 */
using System;
using System.Linq;
using Foot;
using Foot.Snow;
using Gartafen.Services;
using Snow.Core;
using Snow.Services;
using Snow.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Video = Snow.Services.Ads.Video;

/// <summary>
/// Jobs 1-9 of the game (launch, kick, perfect kick, level up, pickups, upgrades, free upgrade, free gift, offline
/// earnings), each played through the start's scene and its buttons, then the rules they rest on.
/// </summary>
public class GameJobTests : World
{
	static readonly string[] Upgrades = { "speed", "strength", "bounciness", "offline_earnings" };

	/// <summary>
	/// Currency amounts are read as floats, whole sums included.
	/// </summary>
	float Cash => App.currencies.get(Currencies.Cash);
	float Diamonds => App.currencies.get(Currencies.Diamonds);
	/// <summary>
	/// Text expects the object to exist; Active treats any object that Find returns as shown, so it
	/// relies on Find skipping inactive objects.
	/// </summary>
	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
	static bool Active(string name) => GameObject.Find(name) != null;
	float Offline => App.currencies.get(Currencies.OfflineEarnings);
	FootBall Ball => Session.get<FootBall>(FootSession.Keys.Ball);

	/// <summary>
	/// Moves the offline earnings' time mark to the given seconds ago.
	/// </summary>
	static void MarkSecondsAgo(double seconds) =>
		PlayerPrefs.SetString("last_app_session_time", Times.current.AddSeconds(-seconds).Ticks.ToString());

	/// <summary>
	/// Quits (which marks the time), moves the mark back by the seconds away and starts again.
	/// </summary>
	void AwayFor(double seconds)
	{
		// The mark is rewound after the quit because the quit itself writes the mark; done the
		// other way round, the rewind would be overwritten.
		Host.Quit();
		Host.Clear();
		MarkSecondsAgo(seconds);
		Launch();
	}

	[Fact]
	public void FirstLaunchSetsUpAndRestartKeepsEarnings()
	{
		Launch();
		Assert.True(App.has("is_first_launch"));
		Assert.Equal(1f, App.stats.get("level"));
		foreach (var (slot, id) in new[] { ("character", "character_1"), ("ball", "ball_1"), ("shoe", "shoe_1") })
		{
			Assert.True(App.unlocks.Has(id));
			Assert.Equal(id, App.slots.get(slot));
		}
		Assert.All(Upgrades, u => Assert.Equal(1, App.upgrades.get(u)));
		Assert.True(App.prefs.Get(Sound.Prefs.Enabled));

		// 250 cash pays for one speed upgrade at 200 and leaves the 50 that is checked after the
		// relaunch; the free gift gives the 10 diamonds.
		App.currencies.set(Currencies.Cash, 250);
		Click("Upgrade_speed");
		Click("FreeGiftButton");
		Relaunch();

		Assert.False(App.has("is_first_launch"));
		Assert.Equal(2, App.upgrades.get("speed"));
		Assert.Equal(50f, Cash);
		Assert.Equal(10f, Diamonds);
		Assert.Equal(1f, App.stats.get("level"));
	}

	[Fact]
	public void KickFliesStopsAndCollectsCash()
	{
		Launch();
		Tap();
		Assert.True(Session.has("started"));
		RunUntil(() => Session.ballThrown, 5);
		RunUntil(() => Active("CollectButton"));

		var distance = Session.get<float>(FootSession.Keys.Distance);
		Assert.True(distance > 40, "distance " + distance);
		Assert.Equal(Session.Distance, distance);
		Assert.Equal(distance, App.stats.get("best_distance"));
		Assert.Equal(new[] { (long)distance }, Leaderboards.Reported);
		// Cash is the distance times 0.63, cut down to a whole number: 50 m would give (int)31.5,
		// so 31.
		var cash = (int)((0.6f + 0.03f * 1) * distance);
		Assert.Equal(cash, Session.get<int>(FootSession.Keys.CashCollected));

		var before = Cash;
		Click("CollectButton");
		// The second click adds nothing more.
		Click("CollectButton");
		Assert.Equal(before + cash, Cash);
		Assert.True(Session.has("finished"));
		// Once finished, the session clears Started by itself, and a new tap can then start the
		// next kick.
		RunUntil(() => !Session.has("started"), 2);
		Tap();
		Assert.True(Session.has("started"));
		RunUntil(() => Session.ballThrown, 5);
	}

	[Fact]
	public void PerfectKickGoesStraight()
	{
		Launch();
		var meter = (ForceMeter)Scene.Get(Session, "_forceMeter");
		var handle = (Transform)Scene.Get(meter, "_handle");
		// The running meter is tapped one physics step before it reaches its centre, and that step is run.
		var duration = (float)Scene.Get(meter, "_duration");
		// Steps until one more fixed step would bring the meter within 0.01 of half its duration,
		// giving up after 100 steps.
		for (int i = 0; i < 100 && Math.Abs(((float)Scene.Get(meter, "_currentTime") + Time.fixedDeltaTime) / duration - 0.5f) > 0.01f; i++)
			Host.Step(Time.fixedDeltaTime);
		var played = GameObject.Find("Sound").GetComponent<AudioSource>().played;
		Tap();
		Host.Step(Time.fixedDeltaTime);
		RunUntil(() => Session.ballThrown, 5);
		Assert.True(Session.has(FootSession.Keys.IsPerfect));
		Assert.Contains(played, clip => clip.name == "perfect_kick");
		// A perfect kick keeps the ball at x exactly 0 on every frame until it stops.
		for (int i = 0; i < 120; i++)
		{
			Host.Step(Frame);
			Assert.Equal(0f, Ball.transform.position.x);
		}
		RunUntil(() => Active("CollectButton"));
		Assert.Equal(0f, Ball.transform.position.x);

		Click("CollectButton");
		RunUntil(() => !Session.has("started"), 2);
		// The meter is stopped with its handle turned 30 degrees off, so that kick is not perfect
		// and the ball drifts past x -1.
		meter.Stop();
		handle.localEulerAngles = new Vector3(0, 0, 30);
		Tap();
		RunUntil(() => Session.ballThrown, 5);
		Host.Run(1);
		Assert.False(Session.has(FootSession.Keys.IsPerfect));
		Assert.True(Ball.transform.position.x < -1, "x " + Ball.transform.position.x);
	}

	void KickAndCollect(float distance)
	{
		KickUntilStopped();
		// The distance is overwritten after the ball stops, so the collect and the level rules see
		// the chosen value.
		Session.put(FootSession.Keys.Distance, distance);
		Click("CollectButton");
		RunUntil(() => !Session.has("started"), 2);
	}

	[Fact]
	public void KickPastSeveralGoalsRaisesLevels()
	{
		Launch();
		Assert.Equal("40M", Text("GoalDistanceText"));
		// From level 1 and a 40 m goal, 400 m reaches level 5 in one collect, with one
		// Level_completed event carrying 5, and the next goal becomes 500M.
		KickAndCollect(400);

		Assert.Equal(5f, App.stats.get("level"));
		var levelUp = Analytics.Events.Single(e => e.Name == "Level_completed");
		Assert.Equal(5, levelUp.Parameters["Level_completed"]);
		Assert.Equal("500M", Text("GoalDistanceText"));
		Assert.Equal("reach 500 meters to level up", Text("NextLevelText"));
		Assert.Equal("5", Text("LevelText"));
		Assert.Equal("+20% strength", Text("StrengthText"));
	}

	[Fact]
	public void PickupsInFlight()
	{
		Launch();
		var pool = GameObject.Find("Diamonds").GetComponent<SimplePool>();
		Tap();
		RunUntil(() => Session.ballThrown, 5);
		Host.Run(0.15f); // past ScaleTime, before the air collects (0.5 s after the throw) begin
		var diamonds = Diamonds;
		var diamond = pool.ActivateNext();
		// The diamond is placed 0.05 s ahead of the ball along its velocity so the ball runs into
		// it; once collected it is renamed Pooled and put back under the pool.
		diamond.position = Ball.transform.position + Ball.Rigidbody.velocity * 0.05f;
		RunUntil(() => diamond.name == "Pooled", 2);
		Assert.Equal(diamonds + 1, Diamonds);
		Assert.Same(pool.transform, diamond.parent);

		var jumps = new int[2];
		for (int i = 0; i < 2; i++)
		{
			// Each jump pickup waits until the ball is not collecting and is below y 3; the
			// TutorialUpgrade pref is set between the two, and the jump counts read 0 and then 1.
			RunUntil(() => !(bool)Scene.Get(Ball, "_isCollecting") && Ball.transform.position.y < 3);
			var jump = pool.ActivateNext();
			jump.tag = Tags.JumpCollect;
			jump.position = Ball.transform.position;
			Host.Run(0.1f);
			jumps[i] = Ball.Instance.get<int>(FootBall.Keys.Jumps);
			RunUntil(() => jump.name == "Pooled", 2);
			PlayerPrefs.SetInt("TutorialUpgrade", 1);
		}
		Assert.Equal(new[] { 0, 1 }, jumps);
	}

	[Fact]
	public void UpgradesCostCashAndRefuseWhenShort()
	{
		Launch();
		// Every upgrade costs 200 at level 1, so 800 buys all four; speed from 2 to 3 costs 240,
		// and the remaining 287 is then too little for the next level.
		App.currencies.set(Currencies.Cash, 4 * 200);
		foreach (var u in Upgrades)
			Click("Upgrade_" + u);
		Assert.All(Upgrades, u => Assert.Equal(2, App.upgrades.get(u)));
		Assert.Equal(0f, Cash);

		App.currencies.set(Currencies.Cash, 240 + 287);
		Click("Upgrade_speed");
		Assert.Equal(3, App.upgrades.get("speed"));
		Assert.Equal(287f, Cash);
		Click("Upgrade_speed");
		Assert.Equal(3, App.upgrades.get("speed"));
		Assert.Equal(287f, Cash);
	}

	[Fact]
	public void FreeUpgradeForVideoOncePerHour()
	{
		Launch();
		// With no video available the click does nothing.
		Video.Available = false;
		Click("FreeUpgradeButton");
		Assert.Equal(1, App.upgrades.get("speed"));

		Video.Available = true;
		Click("FreeUpgradeButton");
		Assert.Equal(new[] { "video_free_upgrade" }, Video.Shown);
		Assert.Equal(2, App.upgrades.get("speed"));
		// The next free upgrade key is read before the claims below, which check that this upgrade
		// is the one that gains a level.
		var next = Game.FreeUpgradeKey;
		var levels = Upgrades.Select(u => App.upgrades.get(u)).ToArray();

		// A claim 59 minutes ago blocks another one, showing no video; a claim a full hour ago
		// allows it.
		App.saveFile.SetValue("foot_game-lastFreeUpgradeClaim", Times.current.AddMinutes(-59).Ticks);
		Click("FreeUpgradeButton");
		Assert.Single(Video.Shown);
		Assert.Equal(levels, Upgrades.Select(u => App.upgrades.get(u)));

		App.saveFile.SetValue("foot_game-lastFreeUpgradeClaim", Times.current.AddHours(-1).Ticks);
		Click("FreeUpgradeButton");
		Assert.Equal(2, Video.Shown.Count);
		Assert.Equal(levels[Array.IndexOf(Upgrades, next)] + 1, App.upgrades.get(next));
	}

	[Fact]
	public void FreeGiftOnceInThreeHours()
	{
		Launch();
		App.currencies.set(Currencies.FreeGiftAmount, 15);
		Click("FreeGiftButton");
		Assert.Equal(15f, Diamonds);
		// The amount is read after the first claim, because the next gift pays that new amount.
		var next = Game.freeGiftAmount;
		// Three hours less a minute is too soon; exactly three hours is allowed.
		App.saveFile.SetValue("foot_game-lastFreeGiftClaim", Times.current.AddHours(-3).AddMinutes(1).Ticks);
		Click("FreeGiftButton");
		Assert.Equal(15f, Diamonds);

		App.saveFile.SetValue("foot_game-lastFreeGiftClaim", Times.current.AddHours(-3).Ticks);
		Click("FreeGiftButton");
		Assert.Equal(15f + next, Diamonds);
	}

	[Fact]
	public void OfflineEarningsCollectedOnceOrDoubled()
	{
		Launch();
		AwayFor(100);
		// 100 s away gives 44 at offline level 1 and 48 at level 2; cash arrives between 0.9 and
		// 1.1 s after the click, and the dialog is gone by 1.6 s.
		Assert.Equal(44f, Offline);
		Assert.True(Active("OfflineEarningsDialog"));
		Click("OfflineCollectButton");
		Host.Run(0.9f);
		Assert.Equal(0f, Cash);
		Host.Run(0.2f);
		Assert.Equal(44f, Cash);
		Assert.Equal(0f, Offline);
		Host.Run(0.5f);
		Assert.False(Active("OfflineEarningsDialog"));

		App.upgrades.set("offline_earnings", 2);
		AwayFor(100);
		Assert.Equal(48f, Offline);
		Click("OfflineCollectDoubleButton");
		Assert.Equal(new[] { "video_earnings_collect_double" }, Video.Shown);
		Host.Run(1.1f);
		// The doubled collect pays 2 × 48 = 96 on top of the earlier 44.
		Assert.Equal(44f + 96f, Cash);
	}

	[Fact]
	public void LevelUpNeedsTheWholeGoalAndStopsAtTheLastLevel()
	{
		Launch();
		// 39.9 m against the 40 m goal leaves level 1, and exactly 40 m is enough.
		KickAndCollect(39.9f);
		Assert.Equal(1f, App.stats.get("level"));
		KickAndCollect(40);
		Assert.Equal(2f, App.stats.get("level"));

		App.stats.set("level", 17);
		// From level 17 even 99999 m gives only one level, 18 is the last, and no further
		// Level_completed event is sent.
		KickAndCollect(99999);
		Assert.Equal(18f, App.stats.get("level"));
		Assert.Equal("", Text("NextLevelText"));
		KickAndCollect(99999);
		Assert.Equal(18f, App.stats.get("level"));
		Assert.Equal(new object[] { 2, 18 }, Analytics.Events.Where(e => e.Name == "Level_completed")
			.Select(e => e.Parameters["Level_completed"]));
	}

	[Fact]
	public void OfflineEarningsCarryOverCountOnResumeAndCapAt2100()
	{
		Launch();
		// 50 s away gives 22, which is kept but does not open the dialog.
		AwayFor(50);
		Assert.Equal(22f, Offline);
		Assert.False(Active("OfflineEarningsDialog"));

		// Play time before a pause or a quit is not paid.
		MarkSecondsAgo(100);
		// The pause overwrites the mark set before it, and so does the quit inside Relaunch, so
		// the total stays at 22.
		Host.Pause();
		Host.Resume();
		MarkSecondsAgo(100);
		Relaunch();
		Assert.Equal(22f, Offline);

		Host.Pause();
		// The mark is rewound while paused, so the resume pays 20 s, bringing the total from 22 to
		// 30, and this time the dialog opens.
		MarkSecondsAgo(20);
		Host.Resume();
		Assert.Equal(30f, Offline);
		Assert.True(Active("OfflineEarningsDialog"));
		Click("OfflineCollectButton");
		Host.Run(1.1f);
		Assert.Equal(30f, Cash);

		AwayFor(86400);
		// A whole day away stops at 2100.
		Assert.Equal(2100f, Offline);
	}
}
