/*
 * Drives the smaller behaviours by building GameObjects by hand, or by launching the scene, then
 * advancing the host clock with Host.Run or Host.Step and reading back transforms, colours, texts
 * and activity. Most objects are built inactive with Off, so that Scene.Set can fill their private
 * fields before SetActive(true) lets them act on those values. Launch comes from the World base
 * and loads the game's scene for the tests that need it. Scene.Get reads private fields back, and
 * Object's bool conversion tells whether something has been destroyed.
 */
using System;
using System.Reflection;
using Foot;
using Foot.Snow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Job 20: the smaller behaviours, on small objects of their own or in the scene where they live.
/// </summary>
public class BehaviourTests : World
{
	/// <summary>
	/// Compares by distance under 1e-3 rather than by exact equality, because world positions come
	/// out of quaternion products; Vector2 arguments reach it through an implicit conversion, with
	/// z as 0.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Deactivating before any component is added means the behaviours are configured first and
	/// only react once the caller activates the object; with ui set the object gets a
	/// RectTransform, which the UI behaviours and the casts below need.
	/// </summary>
	static GameObject Off(string name, bool ui = false)
	{
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.SetActive(false);
		return go;
	}

	[Fact]
	public void UIBehavioursSlideFadeBurstAndPulse()
	{
		// UITransition: in from above with the backdrop fading to its alpha; Exit slides out, then deactivates.
		var dialog = Off("Dialog", true);
		var rect = (RectTransform)dialog.transform;
		var image = dialog.AddComponent<Image>();
		// Scene.Set hands back the component it was given, so it can be kept or chained, as with
		// FadeDestroy further down.
		var transition = Scene.Set(dialog.AddComponent<UITransition>(), "_backgroundFade", 0.6f);
		rect.anchoredPosition = new Vector2(30, 40);
		dialog.SetActive(true);
		// Activation resets the anchored position to zero, puts the anchors at y 1.2 above the top
		// edge and starts the backdrop fully transparent.
		Near(Vector2.zero, rect.anchoredPosition);
		Near(new Vector2(0, 1.2f), rect.anchorMin);
		Assert.Equal(0f, image.color.a);
		// By 0.45 s the slide has finished: the anchors span x 0 to 1 at y 0.5, and alpha has
		// reached the 0.6 set on _backgroundFade.
		Host.Run(0.45f);
		Near(new Vector2(0, 0.5f), rect.anchorMin);
		Near(new Vector2(1, 0.5f), rect.anchorMax);
		Assert.Equal(0.6f, image.color.a, 4);
		transition.Exit();
		// After Exit the object is still active at 0.3 s and inactive by 0.45 s, so deactivation
		// waits for the slide out, which ends back at y 1.2 with alpha 0.
		Host.Run(0.3f);
		Assert.True(dialog.activeSelf);
		Host.Run(0.15f);
		Assert.False(dialog.activeSelf);
		Near(new Vector2(0, 1.2f), rect.anchorMin);
		Near(new Vector2(1, 1.2f), rect.anchorMax);
		Assert.Equal(0f, image.color.a);
		dialog.SetActive(true);
		Host.Run(0.45f);
		// With false, Exit leaves the object active even after 0.45 s.
		transition.Exit(false);
		Host.Run(0.45f);
		Assert.True(dialog.activeSelf);

		// CollectEffect: coins made once from its prefab, a burst that ends squashed, off after duration + duration2.
		var coin = new GameObject("Coin", typeof(RectTransform));
		coin.AddComponent<Image>();
		var burst = Off("Effect", true);
		Scene.Set(burst.AddComponent<CollectEffect>(), "_coinPrefab", coin);
		Scene.Set(burst.GetComponent<CollectEffect>(), "_coinsCount", 3f);
		burst.SetActive(true);
		// The three coins already exist as children in the same call that activates the effect.
		Assert.Equal(3, burst.transform.childCount);
		// Still active at 1.45 s and off at 1.55 s, so duration plus duration2 falls between the
		// two.
		Host.Run(1.45f);
		Assert.True(burst.activeSelf);
		Host.Run(0.1f);
		Assert.False(burst.activeSelf);
		// Each coin ends with x scale 0, away from the centre, and with alpha between 0.7 and 1.
		for (int i = 0; i < 3; i++)
		{
			var c = burst.transform.GetChild(i);
			Assert.Equal(0f, c.localScale.x);
			Assert.NotEqual(0f, c.localPosition.x);
			Assert.InRange(c.GetComponent<Image>().color.a, 0.7f, 1f);
		}
		// A second activation keeps the count at three and puts the first coin back at the origin
		// with unit scale.
		burst.SetActive(true);
		Assert.Equal(3, burst.transform.childCount);
		Near(Vector3.zero, burst.transform.GetChild(0).localPosition);
		Near(Vector3.one, burst.transform.GetChild(0).localScale);

		// FadeDestroy: the image fades out over its duration, then the object is gone.
		var fading = Off("Fading", true);
		var fadingImage = fading.AddComponent<Image>();
		Scene.Set(Scene.Set(fading.AddComponent<FadeDestroy>(), "_image", fadingImage), "_duration", 1f);
		fading.SetActive(true);
		Host.Run(0.5f);
		// Object's bool conversion is true while the object lives and false once it has been
		// destroyed.
		Assert.True(fading);
		Assert.InRange(fadingImage.color.a, 0.01f, 0.99f);
		Host.Run(0.55f);
		Assert.Equal(0f, fadingImage.color.a);
		Assert.False(fading);

		// NewIndicator: pulses between 0.8 and 1.2, again and again.
		var badge = Off("New", true);
		Scene.Set(badge.AddComponent<NewIndicator>(), "_parent", (RectTransform)badge.transform);
		badge.SetActive(true);
		// laterMin only takes frames after the 60th, so the 0.8 low must come round again and the
		// pulse is shown to repeat.
		float min = 1, max = 1, laterMin = 1;
		for (int f = 0; f < 120; f++)
		{
			Host.Step(Frame);
			float s = badge.transform.localScale.x;
			min = Math.Min(min, s);
			max = Math.Max(max, s);
			if (f > 60) laterMin = Math.Min(laterMin, s);
		}
		Assert.Equal(0.8f, min, 2);
		Assert.Equal(1.2f, max, 2);
		Assert.Equal(0.8f, laterMin, 2);
	}

	/// <summary>
	/// Keeps the last collision it receives, so the test can see which object a forwarded collision
	/// reaches.
	/// </summary>
	class Received : MonoBehaviour
	{
		public Collision Last;
		void OnCollisionEnter(Collision c) => Last = c;
	}

	[Fact]
	public void WorldBehavioursFollowForwardAndCleanUp()
	{
		// CFX_AutoDestructShuriken: destroys, or with OnlyDeactivate deactivates, once its particles are dead.
		var destroyed = Off("Burst");
		var deactivated = Off("Pooled");
		destroyed.AddComponent<CFX_AutoDestructShuriken>();
		deactivated.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
		// The ParticleSystem is read right after the behaviour is added, so adding the behaviour
		// also provides one.
		destroyed.GetComponent<ParticleSystem>().duration = 1.2f;
		deactivated.GetComponent<ParticleSystem>().duration = 1.2f;
		destroyed.SetActive(true);
		deactivated.SetActive(true);

		// BlobShadowController: yOffset above its parent in the world, pointing down, up along the parent's forward.
		var parent = new GameObject("Ball").transform;
		var shadow = new GameObject("Shadow").AddComponent<BlobShadowController>();
		// Without world position kept, the shadow's local values stay at their defaults; the
		// parent is only moved and turned afterwards.
		shadow.transform.SetParent(parent, false);
		shadow.yOffset = 3f;
		parent.position = new Vector3(5, 1, 2);
		parent.rotation = Quaternion.Euler(0, 90, 45);

		// LineHolder: after 0.6 s its line's points take its y and z.
		var holder = Off("Holder").AddComponent<LineHolder>();
		holder.transform.position = new Vector3(9, 7, 8);
		holder.line = new GameObject("Line").AddComponent<LineRenderer>();
		holder.line.SetPosition(0, new Vector3(1, 2, 3));
		holder.line.SetPosition(1, new Vector3(4, 5, 6));
		holder.gameObject.SetActive(true);

		Host.Run(0.5f);
		// The parent stands at y 1 and yOffset is 3, so the shadow sits at (5, 4, 2) whatever the
		// parent's rotation is.
		Near(new Vector3(5, 4, 2), shadow.transform.position);
		Near(Vector3.down, shadow.transform.forward);
		Near(parent.forward, shadow.transform.rotation * Vector3.up);
		// At 0.5 s the line is untouched; by 1.1 s both points have taken the holder's y 7 and z 8
		// and kept their own x.
		Near(new Vector3(1, 2, 3), holder.line.GetPosition(0));
		Host.Run(0.6f);
		Near(new Vector3(1, 7, 8), holder.line.GetPosition(0));
		Near(new Vector3(4, 7, 8), holder.line.GetPosition(1));
		// With a duration of 1.2, both objects are alive and active at 1.1 s; by 1.6 s one has
		// been destroyed and the other only deactivated.
		Assert.True(destroyed && destroyed.activeSelf && deactivated.activeSelf);
		Host.Run(0.5f);
		Assert.False(destroyed);
		Assert.True(deactivated);
		Assert.False(deactivated.activeSelf);

		// ReportCollision: a child collider's collision reaches its rigidbody's object; without a rigidbody it throws.
		var body = new GameObject("Body");
		body.AddComponent<Rigidbody>();
		var received = body.AddComponent<Received>();
		var child = new GameObject("Part");
		child.transform.SetParent(body.transform, false);
		var part = child.AddComponent<BoxCollider>();
		child.AddComponent<ReportCollision>();
		// Collision has no public constructor, so one is made through reflection, taking the
		// child's collider.
		var collision = (Collision)Activator.CreateInstance(typeof(Collision),
			BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { part }, null);
		child.SendMessage("OnCollisionEnter", collision);
		// The same Collision instance arrives at the Received behaviour on the rigidbody's object,
		// one level up.
		Assert.Same(collision, received.Last);
		var loose = new GameObject("Loose");
		loose.AddComponent<BoxCollider>();
		loose.AddComponent<ReportCollision>();
		// The exception from the object with no rigidbody comes back out of SendMessage.
		Assert.Throws<NullReferenceException>(() => loose.SendMessage("OnCollisionEnter", collision));

		// DebugHelper: up to 2 gives twice the samples, above that 8; the toggle gives 0 or 8.
		var helper = new GameObject("Debug").AddComponent<DebugHelper>();
		// 1 gives 2 and 3 gives 8; the toggle gives 0 when off and 8 when on.
		helper.SwitchAntialiasing(1);
		Assert.Equal(2, QualitySettings.antiAliasing);
		helper.SwitchAntialiasing(3);
		Assert.Equal(8, QualitySettings.antiAliasing);
		helper.ToggleAA(false);
		Assert.Equal(0, QualitySettings.antiAliasing);
		helper.ToggleAA(true);
		Assert.Equal(8, QualitySettings.antiAliasing);
	}

	[Fact]
	public void SceneBehavioursHitEffectAndBestDistanceMarker()
	{
		Launch();

		// BestDistanceMarker: dashes with no best, then the best rounded to metres, updated only while enabled.
		var marker = GameObject.Find("BestDistanceMarker");
		var text = marker.GetComponent<TextMeshPro>();
		// With no best distance the text is four dashes; 123.6 is rounded to 124 and given an M
		// suffix as soon as the stat is set.
		Assert.Equal("----", text.text);
		App.stats.set(Foot.Constants.Stats.BestDistance, 123.6f);
		Assert.Equal("124M", text.text);
		// A change made while the marker is inactive is not shown, and re-enabling it catches up
		// to the stored 200.
		marker.SetActive(false);
		App.stats.set(Foot.Constants.Stats.BestDistance, 200f);
		Assert.Equal("124M", text.text);
		marker.SetActive(true);
		Assert.Equal("200M", text.text);

		// InvisibleWall: another body falling on it spawns nothing; a FootBall spawns the hit effect where it is.
		var wall = Off("Wall");
		// The wall is placed far from the scene at x 1000, and its box is 100 wide and deep but
		// only 1 high, so bodies land on a top near y 100.5.
		wall.transform.position = new Vector3(1000, 100, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		var effect = new GameObject("Hit");
		var invisible = Scene.Set(wall.AddComponent<InvisibleWall>(), "hitEffect", effect);
		wall.SetActive(true);
		var other = new GameObject("Other");
		other.transform.position = new Vector3(1020, 102, 0);
		other.AddComponent<Rigidbody>();
		other.AddComponent<SphereCollider>().radius = 0.5f;
		// After a second the other body has fallen onto the wall, and the hit field is still null.
		Host.Run(1f);
		Assert.Null(Scene.Get(invisible, "hit"));

		// The ball is copied from the session's prefab and made non-kinematic so that it falls
		// onto the wall.
		var ball = Object.Instantiate((FootBall)Scene.Get(Session, "_ballPrefab"));
		ball.transform.position = new Vector3(1000, 102, 0);
		ball.Rigidbody.isKinematic = false;
		Host.Run(1f);
		var hit = (GameObject)Scene.Get(invisible, "hit");
		// The hit is a new object rather than the effect itself, placed at the ball's x and near y
		// 101.
		Assert.True(hit && hit != effect);
		Assert.Equal(1000f, hit.transform.position.x, 3);
		Assert.Equal(101f, hit.transform.position.y, 1);
	}

	/// <summary>
	/// Makes the protected CheckAgent and the static agent reachable from the test.
	/// </summary>
	class Agent : AgentObject<Agent>
	{
		public static void Check() => CheckAgent();
		public static Agent Current => agent;
	}

	[Fact]
	public void AgentObjectKeepsOneAgentOnTheServiceContainer()
	{
		// A second Check adds no second Agent.
		Agent.Check();
		Agent.Check();
		var container = ServiceContainer.gameObject;
		Assert.Single(container.GetComponents<Agent>());
		Assert.Same(container.GetComponent<Agent>(), Agent.Current);

		// After one frame the extra Agent component is gone while its object remains, and both the
		// container and the current agent survive the Destroy call made on the container.
		var copy = new GameObject("Copy").AddComponent<Agent>();
		Agent.Destroy(container);
		Host.Step(Frame);
		Assert.False(copy);
		Assert.True(copy.gameObject);
		Assert.True(container);
		Assert.True(Agent.Current);
	}
}
