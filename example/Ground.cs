// The host's ground: the placed track parts, flat at y = 0 from each part to its lastNode, that the
// car bodies rest on; past them a car falls. It sends the trigger messages Unity's physics would:
// ground contact to a car's detectors, the roof sensor's contact when a car lands upside down, and
// pickups. AI cars take the track's ramps; the player leaves the ground when "air" is typed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Ground
{
	public const float JumpSpeed = 22f, RampSpeed = 18f, RampSpacing = 250f;

	class Body
	{
		public Rigidbody2D rb;
		public GameObject owner;
		public Ground_Detector[] detectors;
		public bool isAI, inAir, onRoof;
		public float nextRamp = RampSpacing;
	}

	static readonly List<Body> bodies = new List<Body>();
	static Collider2D baseCollider;
	static Body player;

	public static void Setup()
	{
		baseCollider = Scene.baseGround.GetComponent<BoxCollider2D>();
		player = Add(Scene.car.gameObject, false);
		foreach (Car_AI ai in Scene.aiCars) Add(ai.gameObject, true);
		Engine.onFixedStep = Step;
	}

	static Body Add(GameObject owner, bool isAI)
	{
		var b = new Body { rb = owner.GetComponent<Rigidbody2D>(), owner = owner, detectors = owner.GetComponentsInChildren<Ground_Detector>(true), isAI = isAI };
		bodies.Add(b);
		return b;
	}

	static GameObject Roof(Body b)
	{
		Car_Trigger t = b.isAI ? b.owner.GetComponent<Car_AI>().current_Car_Trigger : b.owner.GetComponent<Car>().current_Car_Trigger;
		return t != null ? t.gameObject : null;
	}

	// A placed part whose setup is shown lies under x.
	static bool OnTrack(float x)
	{
		return Path_Manager.instance.parts.Any(p => p.startTrigger.gameObject.activeSelf && p.mainSetup.gameObject.activeInHierarchy && x >= p.transform.position.x && x <= p.lastNode.position.x);
	}

	static void Step()
	{
		foreach (Body b in bodies)
		{
			if (!b.owner.activeInHierarchy) continue;
			Vector3 p = b.rb.transform.position;
			if (b.inAir)
			{
				if (p.y <= 0f && p.y > -1f && b.rb.velocity.y <= 0f && OnTrack(p.x)) Touchdown(b, false);
				continue;
			}
			if (p.y > 0.05f || !OnTrack(p.x)) { Leave(b); continue; }
			if (b.onRoof != Mathf.Abs(Mathf.DeltaAngle(0f, b.rb.transform.eulerAngles.z)) > 90f)
			{
				Leave(b);
				Touchdown(b, false);
			}
			b.rb.MovePosition(new Vector2(p.x, 0f));
			if (b.rb.velocity.y < 0f) b.rb.velocity = new Vector2(b.rb.velocity.x, 0f);
			if (b.onRoof)
			{
				b.rb.velocity = new Vector2(b.rb.velocity.x * 0.9f, 0f);
				b.rb.angularVelocity = 0f;
				Roof(b)?.SendMessage("OnTriggerStay2D", baseCollider);
				continue;
			}
			b.rb.MoveRotation(0f);
			b.rb.angularVelocity = 0f;
			foreach (Ground_Detector d in b.detectors) d.SendMessage("OnTriggerStay2D", baseCollider);
			if (b.isAI && b.owner.GetComponent<Car_AI>().isAI_GameStarted && p.x >= b.nextRamp)
			{
				b.nextRamp = (Mathf.FloorToInt(p.x / RampSpacing) + 1) * RampSpacing;
				Launch(b, RampSpeed);
			}
			else if (p.x < b.nextRamp - RampSpacing) b.nextRamp = (Mathf.FloorToInt(p.x / RampSpacing) + 1) * RampSpacing;
		}
	}

	static void Launch(Body b, float speed)
	{
		Leave(b);
		b.rb.MovePosition(new Vector2(b.rb.transform.position.x, 0.1f));
		b.rb.velocity = new Vector2(b.rb.velocity.x, speed);
	}

	static void Leave(Body b)
	{
		if (b.onRoof) Roof(b)?.SendMessage("OnTriggerExit2D", baseCollider);
		else foreach (Ground_Detector d in b.detectors) d.SendMessage("OnTriggerExit2D", baseCollider);
		b.inAir = true;
		b.onRoof = false;
	}

	// Within 90 degrees of upright the wheels take the ground and the track levels the car; further
	// round, the roof hits it.
	static void Touchdown(Body b, bool upsideDown)
	{
		Vector3 p = b.rb.transform.position;
		float angle = Mathf.DeltaAngle(0f, b.rb.transform.eulerAngles.z);
		b.inAir = false;
		b.onRoof = upsideDown || Mathf.Abs(angle) > 90f;
		b.rb.MovePosition(new Vector2(p.x, 0f));
		b.rb.velocity = new Vector2(b.rb.velocity.x, 0f);
		if (b.onRoof)
		{
			if (upsideDown) b.rb.MoveRotation(180f);
			GameObject roof = Roof(b);
			roof?.SendMessage("OnTriggerEnter2D", baseCollider);
			if (roof != b.owner) b.owner.SendMessage("OnTriggerEnter2D", baseCollider);
			return;
		}
		b.rb.MoveRotation(0f);
		b.rb.angularVelocity = 0f;
		foreach (Ground_Detector d in b.detectors) d.SendMessage("OnTriggerStay2D", baseCollider);
	}

	public static void Jump()
	{
		if (player.inAir) { System.Console.WriteLine("the car is already in the air"); return; }
		Launch(player, JumpSpeed);
		System.Console.WriteLine("air");
	}

	// Lands the player's car (0) or that AI car now.
	public static void Land(bool upsideDown, int car)
	{
		Body b = bodies[car];
		if (!b.inAir) Leave(b);
		Touchdown(b, upsideDown);
		System.Console.WriteLine(b.owner.name + (b.onRoof ? " landed on the roof" : " landed on the wheels"));
	}

	// The car drives into the next shown pickup with that tag.
	public static void Hit(string tag)
	{
		Vector3 at = Scene.car.transform.position;
		GameObject target = Engine.All.Where(g => g.CompareTag(tag) && g.activeInHierarchy && g.transform.position.x > at.x - 5f)
			.OrderBy(g => g.transform.position.x).FirstOrDefault();
		if (target == null) { System.Console.WriteLine("no " + tag + " on the track"); return; }
		System.Console.WriteLine("hit " + target.name + " at x " + target.transform.position.x.ToString("0"));
		Scene.car.gameObject.SendMessage("OnTriggerEnter2D", target.GetComponent<Collider2D>());
	}
}
