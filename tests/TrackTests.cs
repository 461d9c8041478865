/*
 * Tests the track and the kick's helpers by launching the scene, reaching private fields with
 * Scene.Get and stepping Host frame by frame. The track test follows the _blocks queue as blocks
 * are appended at the far end, recycled from the front and parked under BlocksPool, while the
 * diamond pool scatters six diamonds over each block and reuses the oldest when it runs out. Other
 * tests trace ForceMeter's eased swing, FootCamera's moves, follow and time scale, and HeaderUI's
 * count-up labels.
 */
using System.Collections.Generic;
using System.Linq;
using Foot;
using Foot.Snow;
using Snow.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The parts the kick rests on, one test a part: the track (GameEnvironment, BlocksPool, Block, SimplePool), ForceMeter,
/// FootCamera and HeaderUI.
/// </summary>
public class TrackTests : World
{
	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Vectors are compared within 1e-3 because positions and directions come from floating-point
	/// tweens and physics.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) =>
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

	/// <summary>
	/// Both axes are compared: matching forward alone would miss a roll, and comparing vectors
	/// avoids the sign ambiguity of quaternions.
	/// </summary>
	static void Turned(Quaternion expected, Transform t)
	{
		Near(expected * Vector3.forward, t.forward);
		Near(expected * Vector3.up, t.rotation * Vector3.up);
	}

	[Fact]
	public void TrackPlacesBlocksEndToEndRecyclesTheOldestAndScattersDiamonds()
	{
		Launch();
		var env = GameObject.Find("GameEnvironment").GetComponent<GameEnvironment>();
		var parent = (Transform)Scene.Get(env, "_blocksParent");
		var first = parent.GetChild(0).GetComponent<Block>();
		var diamonds = GameObject.Find("Diamonds").GetComponent<SimplePool>();
		// The queue's front is the block placed first, the next one recycled.
		Block[] Blocks() => ((Queue<Block>)Scene.Get(env, "_blocks")).ToArray();
		Transform[] Active() => diamonds.transform.Cast<Transform>().Where(d => d.name == "Activated").ToArray();
		// Each block must start exactly where the one before it ends, at ZMin plus BlockLength.
		void EndToEnd(Block before, IEnumerable<Block> blocks)
		{
			foreach (var b in blocks)
			{
				Assert.Equal(before.ZMin + before.BlockLength, b.ZMin);
				before = b;
			}
		}
		// 6 diamonds over 3 spawn points: 2 at each, at its height, scattered within the radius 5.
		void Scattered(Block b) => Assert.All(b.DiamondsSpawnPoint, p => Assert.Equal(2, Active().Count(d =>
			d.position.y == p.position.y && (d.position - p.position).magnitude <= 5.001f)));

		// The first tap places two blocks after the starting one, the first at z 480, with 12
		// diamonds active.
		Tap();
		var placed = Blocks();
		Assert.Equal(2, placed.Length);
		Assert.Equal(480f, placed[0].ZMin);
		EndToEnd(first, placed);
		Assert.Equal(12, Active().Length);
		Assert.All(placed, Scattered);
		// The diamonds lying before the second block's start belong to the first placed block.
		var oldest = Active().Where(d => d.position.z < placed[1].ZMin).ToArray();

		// One block a frame while the ball is past the update mark; the pool of 12 is empty, so the oldest are reused.
		Host.Step(Frame);
		var third = Blocks()[2];
		Assert.True(diamonds.LastActiveRequest.isReused);
		Assert.All(oldest, d => Assert.InRange(d.position.z, third.ZMin, third.ZMin + third.BlockLength));
		Scattered(third);
		Host.Step(Frame);
		Host.Step(Frame);
		var now = Blocks();
		// Two frames later the queue holds the third block, one more, and placed[0] taken from the
		// front and put last at 2480, while placed[1] is parked under BlocksPool.
		Assert.Equal(new[] { third, now[1], placed[0] }, now);
		Assert.Same(GameObject.Find("BlocksPool").transform, placed[1].transform.parent);
		EndToEnd(third, now.Skip(1));
		Assert.Equal(2480f, placed[0].ZMin);

		RunUntil(() => GameObject.Find("CollectButton") != null);
		Assert.Equal(3, Blocks().Length);
		// By the end the parent holds the starting block plus three, with the last placed beyond
		// the ball; pooled blocks bring the total under the environment to 5.
		Assert.Equal(4, parent.childCount);
		Assert.True(Blocks()[2].ZMin > Session.get<FootBall>("ball").transform.position.z);
		Assert.Equal(5, env.GetComponentsInChildren<Block>().Length);
		Click("CollectButton");
		RunUntil(() => !Session.has("started"), 2);
		Tap();
		// The next kick starts over, with the blocks right after the starting one again.
		Assert.Equal(3, parent.childCount);
		EndToEnd(first, Blocks());

		// PoolAll deactivates every diamond at local zero, so the next activation takes a free one
		// rather than reusing one.
		diamonds.PoolAll();
		Assert.Empty(Active());
		Assert.All(diamonds.transform.Cast<Transform>(), d => Assert.Equal(Vector3.zero, d.localPosition));
		diamonds.ActivateNext();
		Assert.False(diamonds.LastActiveRequest.isReused);
	}

	[Fact]
	public void ForceMeterSwingsFreezesResumesAndReadsHighAnglesAsNegative()
	{
		Launch();
		var meter = (ForceMeter)Scene.Get(Session, "_forceMeter");
		var handle = (Transform)Scene.Get(meter, "_handle");
		// Toggling the object restarts the swing at its top, where Force is 1.
		meter.gameObject.SetActive(false);
		meter.gameObject.SetActive(true);
		Assert.Equal(1f, meter.Force, 4);

		// From +60 to -60 in 0.6 s, eased: Force = cos(pi * t / 0.6), one fixed step of 0.02 s a frame.
		for (int n = 1; n <= 30; n++)
		{
			Host.Step(0.02f);
			Assert.Equal(Mathf.Cos(Mathf.PI * n / 30f), meter.Force, 3);
			// At step 5 the meter is frozen for half a second; Reset then carries on from the same
			// point, so step 6 still matches the cosine.
			if (n != 5)
				continue;
			meter.Stop();
			Host.Run(0.5f);
			Assert.Equal(Mathf.Cos(Mathf.PI * 5 / 30f), meter.Force, 3);
			meter.Reset();
		}
		Host.Run(0.6f);
		Assert.Equal(1f, meter.Force, 1);

		meter.Stop();
		handle.localEulerAngles = new Vector3(0, 0, 350);
		// Force is the handle angle over 60, with angles above 180 read as negative: 350 reads as
		// -10, giving -1/6, and 30 gives 0.5.
		Assert.Equal(-10f / 60, meter.Force, 4);
		handle.localEulerAngles = new Vector3(0, 0, 30);
		Assert.Equal(0.5f, meter.Force, 4);
	}

	[Fact]
	public void CameraShopsFollowsTheKickDrivesTimeScaleAndResets()
	{
		Launch();
		var cam = ((GameObject)Scene.Get(Session, "_cameraObject")).GetComponent<FootCamera>();
		var t = cam.transform;
		var lens = cam.gameObject.GetComponent<Camera>();
		var start = t.position;
		var turn = t.rotation;
		Click("CustomizeButton");
		Host.Run(0.55f);
		// Customize eases the camera to (0, 2, 4) turned to (10, 180, 0) within 0.55 s; Back
		// returns it to its start within 0.3 s.
		Near(new Vector3(0, 2, 4), t.localPosition);
		Turned(Quaternion.Euler(10, 180, 0), t);
		Click("BackButton");
		Host.Run(0.3f);
		Near(start, t.position);
		Turned(turn, t);

		var meter = (ForceMeter)Scene.Get(Session, "_forceMeter");
		meter.Stop();
		((Transform)Scene.Get(meter, "_handle")).localEulerAngles = new Vector3(0, 0, 30); // no perfect kick, no shake
		Tap();
		RunUntil(() => Session.ballThrown, 5);
		var ball = Session.get<FootBall>("ball").transform;
		for (int i = 0; i < 60; i++)
		{
			Host.Step(Frame);
			// While following, the camera sits at the ball plus its offset and looks at the ball
			// every frame.
			Near(ball.position + (Vector3)Scene.Get(cam, "_offset"), t.position);
			Near((ball.position - t.position).normalized, t.forward);
		}
		// The time scale eases to the session's multiplier, above 1, then is back at 1 with a 60°
		// field of view when the ball stops; after collecting, the field of view is 100°.
		RunUntil(() => Mathf.Abs(Time.timeScale - FootSession.TimeMultiplier) < 1e-4f, 1);
		Assert.True(Time.timeScale > 1, "time scale " + Time.timeScale);
		RunUntil(() => GameObject.Find("CollectButton") != null);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(60f, lens.fieldOfView);

		Click("CollectButton");
		RunUntil(() => !Session.has("started"), 2);
		Near(start, t.position);
		Turned(turn, t);
		Assert.Equal(100f, lens.fieldOfView);

		// A reset while the kick's field of view tweens run keeps its own.
		cam.StartFollow(ball.GetComponent<FootBall>());
		Host.Run(1);
		cam.Reset();
		Host.Run(6);
		Assert.Equal(100f, lens.fieldOfView);

		// A later slow motion replaces the running one.
		cam.SlowMotion(0.2f, 1f);
		cam.SlowMotion(2f, 0.3f);
		Host.Run(2);
		Assert.Equal(2f, Time.timeScale);
	}

	/// <summary>
	/// The label's distinct values, in order, over the given game seconds.
	/// </summary>
	static List<string> Shown(string name, float seconds)
	{
		// A value is added only when it differs from the last one added, so a label that holds for
		// many frames counts once.
		var seen = new List<string> { Text(name) };
		for (float s = 0; s < seconds; s += Frame)
		{
			Host.Step(Frame);
			if (Text(name) != seen.Last())
				seen.Add(Text(name));
		}
		return seen;
	}

	[Fact]
	public void HeaderShowsLiveDistanceAndCountsCurrenciesUp()
	{
		Launch();
		// Steps 1, 2, 3 of a gain under 30 (the total written first is overwritten in the same frame).
		App.currencies.set(Currencies.Diamonds, 5);
		Assert.Equal(new[] { "0", "1", "3", "5" }, Shown("DiamondsText", 2));
		App.currencies.set(Currencies.Cash, 2000);
		Host.Run(1.5f);
		Assert.Equal("$0", Text("CashText"));

		Tap();
		RunUntil(() => Session.ballThrown, 5);
		for (int i = 0; i < 90; i++)
		{
			Host.Step(Frame);
			// Each frame the label shows Session.Distance rounded to a whole number and followed
			// by M.
			Assert.Equal(string.Format("{0:0.}M", Session.Distance), Text("DistanceText"));
		}
		Assert.NotEqual("0M", Text("DistanceText"));
		RunUntil(() => GameObject.Find("CollectButton") != null);
		Click("CollectButton");
		var total = (int)App.currencies.get(Currencies.Cash);
		// After collecting, the label counts from $0 through more than five values up to the
		// abbreviated total.
		Assert.Equal("+" + total, Text("CashCollectText"));
		var cash = Shown("CashText", 3);
		Assert.Equal("$0", cash[0]);
		Assert.Equal("$" + AbbrevationUtility.AbbreviateNumber(total), cash.Last());
		Assert.True(cash.Count > 5, string.Join(" ", cash));

	}
}
