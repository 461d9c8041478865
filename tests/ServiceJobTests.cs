/*
 * Tests drive the game through the World base: each builds the scene with Launch, then presses
 * buttons, sets stats, currencies or config values, or plays kicks, and asserts on App's services,
 * logged Analytics events, the ad services and UI labels. Helpers read private fields with
 * Scene.Get to see which model a ball or character preview really holds. The remote config and
 * internet tests change process-wide state (console output, culture, an environment variable,
 * InternetChecker.Url), and the remote config test puts the first three back in a finally block.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foot;
using Snow.Core;
using Snow.Services;
using Snow.Services.Ads;
using Snow.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 10-19: balls, characters, missions, remote config, interstitials, banner, session analytics, sound, products
/// and the internet check.
/// </summary>
public class ServiceJobTests : World
{
	/// <summary>
	/// GetComponentsInChildren returns the components in hierarchy order, which the ball test
	/// compares against the expected id sequence.
	/// </summary>
	static T[] Items<T>(string list) where T : Component => GameObject.Find(list).GetComponentsInChildren<T>();

	static void Press(Component item) => item.GetComponent<Button>().onClick.Invoke();

	/// <summary>
	/// Unity names an instantiated prefab with a "(Clone)" suffix, so "ball_3(Clone)" means the
	/// ball_3 prefab is the model in use.
	/// </summary>
	static string BallModel(string name) => ((GameObject)Scene.Get(GameObject.Find(name).GetComponent<FootBall>(), "_ballModel")).name;

	static string CharacterModel() => ((Component)Scene.Get(GameObject.Find("PreviewCharacter").GetComponent<FootCharacter>(), "_model")).name;

	/// <summary>
	/// One kick from the tap to the collect button and the session's reset; a video may be shown before the collect.
	/// </summary>
	void Kick(bool video = false)
	{
		// Waiting for the session to leave Started afterwards lets the next Kick's tap begin a
		// fresh session.
		KickUntilStopped();
		if (video)
			Video.Show("test");
		Click("CollectButton");
		RunUntil(() => !Session.has(Snow.Game.Session.States.Started));
	}

	[Fact]
	public void BallsListInOrderLockAboveLevelAndPickFillsSlotAndModel()
	{
		Launch();
		// At level 3, three of the six balls are open: the count reads 3/6 and the fourth item
		// shows the level it needs.
		App.stats.set("level", 3);
		Click("CustomizeButton");
		var items = Items<BallItem>("Balls_List");
		Assert.Equal(new[] { "ball_1", "ball_2", "ball_3", "ball_4", "ball_5", "ball_6" },
			items.Select(i => ((Foot.Virtuals.Ball)Scene.Get(i, "_ball")).Id));
		Assert.Equal("?\r\nlevel 4", ((Text)Scene.Get(items[3], "_text")).text);
		Assert.Equal("3/6", GameObject.Find("BallsCountText").GetComponent<Text>().text);

		// Pressing the locked fourth ball leaves the slot at ball_1; pressing ball_3 sets the slot
		// and swaps both the preview and the in-game ball models.
		Press(items[3]);
		Assert.Equal("ball_1", App.slots.get("ball"));
		Press(items[2]);
		Assert.Equal("ball_3", App.slots.get("ball"));
		Assert.Equal("ball_3(Clone)", BallModel("PreviewBall"));
		Assert.Equal("ball_3(Clone)", BallModel("Ball(Clone)"));

		// A random pick stores "random" in the slot and draws only from the three unlocked balls;
		// thirty draws make a wrong pick likely to show up.
		for (int i = 0; i < 30; i++)
		{
			Click("RandomBall");
			Assert.Equal("random", App.slots.get("ball"));
			Assert.Contains(BallModel("PreviewBall"), new[] { "ball_1(Clone)", "ball_2(Clone)", "ball_3(Clone)" });
		}

		// The first press reselects ball_3 after the random pick; pressing the selected ball again
		// leaves Customize for Home.
		Press(items[2]);
		Press(items[2]);
		Assert.Null(GameObject.Find("Customize"));
		Assert.NotNull(GameObject.Find("Home"));
	}

	[Fact]
	public void CharactersBoughtWithDiamondsPickedAndRandomWithModelAndCounts()
	{
		Launch();
		Click("CustomizeButton");
		Click("CharactersTabButton");
		var items = Items<CharacterItem>("CharactersList");
		var counts = GameObject.Find("CharactersUnlockedText").GetComponent<Text>();
		Assert.Equal("1/4", counts.text);
		Assert.Equal("character_1(Clone)", CharacterModel());

		// With 49 diamonds, one short of the 50 the character costs, the press neither unlocks nor
		// selects it.
		App.currencies.set("diamonds", 49);
		Press(items[1]);
		Assert.False(App.unlocks.Has("character_2"));
		Assert.Equal("character_1", App.slots.get("character"));

		// Exactly 50 diamonds buys it, leaving 0, and selects it; the count becomes 2/4 and two
		// analytics events are logged.
		App.currencies.set("diamonds", 50);
		Press(items[1]);
		Assert.Equal(0f, App.currencies.get("diamonds"));
		Assert.True(App.unlocks.Has("character_2"));
		Assert.Equal("character_2", App.slots.get("character"));
		Assert.Equal("character_2(Clone)", CharacterModel());
		Assert.Equal("2/4", counts.text);
		Assert.Contains(Analytics.Events, e => e.Name == "unlock_character" && (string)e.Parameters["unlock_character"] == "character_2");
		Assert.Single(Analytics.Events, e => e.Name == "Unlocked 1 character (In addition to the default one)");

		Press(items[0]);
		Assert.Equal("character_1", App.slots.get("character"));
		Assert.Equal("character_1(Clone)", CharacterModel());

		// With two characters unlocked, a random pick shows one of the two.
		for (int i = 0; i < 20; i++)
		{
			Click("RandomCharacter");
			Assert.Equal("random", App.slots.get("character"));
			Assert.Contains(CharacterModel(), new[] { "character_1(Clone)", "character_2(Clone)" });
		}
	}

	[Fact]
	public void MissionCompletesWhenItsStatReachesTheTargetAndUnlocksItsReward()
	{
		Launch();
		// 299 stays below the mission target of 300; reaching 300 completes it, unlocks its
		// character and logs one mission_completed event.
		App.stats.set("best_distance", 299);
		Assert.False(App.missions.get("mission_best_distance_300"));
		App.stats.set("best_distance", 300);
		Assert.True(App.missions.get("mission_best_distance_300"));
		Assert.True(App.unlocks.Has("character_4"));
		var logged = Assert.Single(Analytics.Events, e => e.Name == "mission_completed");
		Assert.Equal("mission_best_distance_300", logged.Parameters["mission_id"]);
	}

	[Fact]
	public void RemoteConfigDefaultsThenServerValuesAndAFailedFetchIsLogged()
	{
		// Console output is captured so the fetch error can be waited for; Poll keeps checking it
		// for up to 2 s after Launch returns.
		var log = new StringWriter();
		var console = Console.Out;
		var culture = CultureInfo.CurrentCulture;
		var server = Path.Combine(Saves, "remote.txt");
		Console.SetOut(TextWriter.Synchronized(log));
		try
		{
			Launch();
			// With no config file set the fetch fails, and the values come from the defaults
			// "1;2", 10 and 180.
			Poll(() => log.ToString().Contains("Error: RemoteConfigurator: FireBaseRemoteConfig: Fetch failed"));
			Assert.Equal("1;2", App.config.get<string>("interstitial_hook_pattern"));
			Assert.Equal(10, App.config.get<int>("interstitial_hook_min_time"));
			Assert.Equal(180, App.config.get<int>("interstitial_hook_max_time"));

			// The file overrides only the minimum time, so after a relaunch it reads 20 while the
			// maximum keeps its default of 180.
			File.WriteAllText(server, "interstitial_hook_min_time=20\n");
			Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", server);
			Relaunch();
			Poll(() => App.config.get<int>("interstitial_hook_min_time") == 20);
			Assert.Equal(180, App.config.get<int>("interstitial_hook_max_time"));

			// A float default reads the same where the decimal separator is a comma.
			Host.Quit();
			Host.Clear();
			Host.RegisterAsset("Snow/RemoteConfiguratorSettings", Scene.Set(new RemoteConfiguratorSettings(), "_remoteVariables",
				new[] { new RemoteVariable { Name = "ratio", DefaultValue = "1.5", Type = RemoteVariable.VarType.Float } }));
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Launch();
			Assert.Equal(1.5f, App.config.get<float>("ratio"));
		}
		finally
		{
			// Restoring in finally keeps a failed assertion from leaving the culture, the variable
			// or the console changed for later tests.
			CultureInfo.CurrentCulture = culture;
			Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE", null);
			Console.SetOut(console);
		}
	}

	/// <summary>
	/// Waits in real time rather than game frames: up to 200 sleeps of 10 ms, then one last check
	/// that fails the test.
	/// </summary>
	static void Poll(Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
			Thread.Sleep(10);
		Assert.True(done(), "not reached in 2 s");
	}

	[Fact]
	public void InterstitialAfterPatternCountOnceMinTimeOrAfterMaxTimeAndAVideoSkipsTheKick()
	{
		Launch();
		// With the minimum time raised to 25 and the default pattern, the first kick shows nothing
		// and the second shows one interstitial.
		App.config.put("interstitial_hook_min_time", 25);
		Kick();
		Assert.Empty(Interstitial.Shown);
		Kick();
		Assert.Single(Interstitial.Shown);
		// After a kick that ends with a video, the next kick still shows no interstitial.
		Kick(video: true);
		Kick();
		Assert.Single(Interstitial.Shown);
		// With pattern "1;3" and a maximum of 40 s, the next kick shows a second one.
		App.config.put("interstitial_hook_pattern", "1;3");
		App.config.put("interstitial_hook_max_time", 40);
		Kick();
		Assert.Equal(2, Interstitial.Shown.Count);
	}

	[Fact]
	public void BannerShowsBetweenKicksAndHidesDuringOne()
	{
		Launch();
		// The banner shows on Home, hides once the kick starts, comes back a second after
		// collecting and hides again on the next tap.
		Assert.True(Banner.Showing);
		KickUntilStopped();
		Assert.False(Banner.Showing);
		Click("CollectButton");
		Host.Run(1);
		Assert.True(Banner.Showing);
		Tap();
		Assert.False(Banner.Showing);
	}

	[Fact]
	public void SessionFinishLogsDurationAndTheBallsFlattenedData()
	{
		Launch();
		var start = Time.time;
		KickUntilStopped();
		// Two jumps added to the ball's data come out flattened under the lowercased object name
		// joined to the key: "ball(clone)_jumps".
		Session.get<FootBall>("ball").Instance.Increase("jumps", 2);
		var duration = Time.time - start;
		Click("CollectButton");
		var data = Assert.Single(Analytics.Events, e => e.Name == "session_finish").Parameters;
		// The duration is compared exactly, so the logged value must run from launch to the ball's
		// stop, with no frame between it and the collect.
		Assert.Equal(duration, data["duration"]);
		Assert.Equal(Session.Distance, data["distance"]);
		Assert.Equal(2, data["ball(clone)_jumps"]);
	}

	[Fact]
	public void LaunchesOnFollowingDaysCountConsecutiveDaysAndAMissedDayStartsAgain()
	{
		Launch();
		// A relaunch on the same day keeps the count at 1.
		Relaunch();
		Assert.Equal(1f, App.stats.get("consecutive_days"));
		// A last launch dated yesterday's start of day makes the next launch count 2 and log the
		// two-day event once; two days back restarts at 1.
		App.saveFile.SetValue("app-last-launch-day", Times.startOfDay.AddDays(-1).Ticks);
		Relaunch();
		Assert.Equal(2f, App.stats.get("consecutive_days"));
		Assert.Single(Analytics.Events, e => e.Name == "Played2consecutiveDays");
		App.saveFile.SetValue("app-last-launch-day", Times.startOfDay.AddDays(-2).Ticks);
		Relaunch();
		Assert.Equal(1f, App.stats.get("consecutive_days"));
	}

	[Fact]
	public void SoundPlaysUnlessSwitchedOffOrAnAdIsOpen()
	{
		Launch();
		var played = GameObject.Find("Sound").GetComponent<AudioSource>().played;
		var clip = new AudioClip { name = "test" };
		Click("CustomizeButton");
		Click("BallsTabButton");
		// A tab click plays the tab_click clip; after the switch turns sound off, the same clicks
		// play nothing.
		Assert.Equal("tab_click", played.Last().name);
		Click("BackButton");

		Click("SoundSwitch");
		Assert.False(App.prefs.Get("sfx_enabled"));
		played.Clear();
		Click("CustomizeButton");
		Click("BallsTabButton");
		Click("BackButton");
		Assert.Empty(played);

		Click("SoundSwitch");
		Assert.True(App.prefs.Get("sfx_enabled"));
		// Each ad's open handler tries to play while the ad is open, and nothing is recorded; once
		// Show has returned, the same clip plays.
		Video.OnOpen += () => Gartafen.Services.Sound.Play(clip);
		Interstitial.OnOpen += () => Gartafen.Services.Sound.Play(clip);
		Video.Show("test");
		Interstitial.Show("test");
		Assert.Empty(played);
		Gartafen.Services.Sound.Play(clip);
		Assert.Same(clip, Assert.Single(played));
	}

	[Fact]
	public void ProductsGrantDiamondBundlesAndNoAdsInAnyCaseAndRefuseUnknownIds()
	{
		Launch();
		// Ids match whatever their case. The bundles add 80, then 500 (80 to 580), then 1200 (580
		// to 1780); an unknown id returns false and leaves the diamonds alone.
		Assert.True(App.HandleProduct("footballboy.small_diamonds_bundle"));
		Assert.Equal(80f, App.currencies.get("diamonds"));
		Assert.True(App.HandleProduct("FootballBoy.Medium_Diamonds_Bundle"));
		Assert.Equal(580f, App.currencies.get("diamonds"));
		Assert.True(App.HandleProduct("FOOTBALLBOY.LARGE_DIAMONDS_BUNDLE"));
		Assert.Equal(1780f, App.currencies.get("diamonds"));
		Assert.False(App.toggles.get("no_ads"));
		Assert.True(App.HandleProduct("footballboy.NoAds"));
		Assert.True(App.toggles.get("no_ads"));
		Assert.False(App.HandleProduct("footballboy.huge_diamonds_bundle"));
		Assert.Equal(1780f, App.currencies.get("diamonds"));
	}

	[Fact]
	public void InternetCheckIsTrueOnlyWhenTheServerAnswers200()
	{
		// Port 0 gets a free loopback port from the system; the listener is stopped so
		// HttpListener can take that port.
		var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		InternetChecker.Url = url;
		using (var server = new HttpListener())
		{
			server.Prefixes.Add(url);
			server.Start();
			Assert.True(Check(server, 200));
			Assert.True(InternetChecker.hasInternet);
			Assert.False(Check(server, 500));
			Assert.False(InternetChecker.hasInternet);

			// On a pause (focus lost, then paused) each check waits for its answer off the main thread.
			new GameObject("Checker").AddComponent<InternetChecker>();
			// The server takes two requests and answers each after a 1 s delay, so Pause returning
			// in under 500 ms shows that it did not wait for them.
			var answers = Task.Run(async () =>
			{
				for (int i = 0; i < 2; i++)
				{
					var context = await server.GetContextAsync();
					await Task.Delay(1000);
					context.Response.Close();
				}
			});
			var clock = Stopwatch.StartNew();
			Host.Pause();
			Assert.True(clock.ElapsedMilliseconds < 500, clock.ElapsedMilliseconds + " ms");
			// The default status of a closed response is 200, so the flag turns true once an
			// answer arrives.
			Assert.True(SpinWait.SpinUntil(() => InternetChecker.hasInternet, 10000));
			Assert.True(answers.Wait(10000));
		}
	}

	/// <summary>
	/// Accepts one request and answers it with the given status and a two-byte body.
	/// CheckConnection runs on this thread meanwhile and returns the result.
	/// </summary>
	static bool Check(HttpListener server, int status)
	{
		var answered = server.GetContextAsync().ContinueWith(t =>
		{
			t.Result.Response.StatusCode = status;
			t.Result.Response.OutputStream.Write(new byte[] { (byte)'o', (byte)'k' });
			t.Result.Response.Close();
		});
		var result = InternetChecker.CheckConnection();
		Assert.True(answered.Wait(5000));
		return result;
	}
}
