// The host's part: builds the race scene in the engine stand-in, as the editor would, and runs it frame by
// frame, as the engine would, driving the player's car. Arguments: level circuit throttle [car].
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Race
{
	// The track is a circle of this radius about the origin, driven anticlockwise seen from above.
	const float Radius = 120;
	/// <summary>
	/// Last value logged under each label by Show, so a label prints only when its value changes;
	/// Build empties it so that a new race logs everything again.
	/// </summary>
	static readonly Dictionary<string, string> shown = new();

	public static void Main(string[] args)
	{
		Build(int.Parse(args[0]), int.Parse(args[1]), args.Length > 3 ? args[3] : null);
		// Scene.Clear in Build sets loadedLevelName to null, so the run stops when a script first
		// calls Application.LoadLevel; otherwise it stops at the 200 s cap.
		RunUntil(() => Application.loadedLevelName != null, float.Parse(args[2]));
		GameObject car = GameObject.FindGameObjectWithTag("Player");
		Debug.Log($"camera at {GameObject.Find("Main Camera").transform.position}, player at {car.transform.position}, drag {car.rigidbody.drag}");
		Debug.Log("PlayerPrefs: " + string.Join(", ", PlayerPrefs.keys.Select(k => k.Key + "=" + k.Value)));
	}

	// Frames until done, or 200 s of simulated time.
	public static void RunUntil(Func<bool> done, float throttle)
	{
		// Build resets Time.time to 0 through Scene.Clear, and each Frame adds 0.02 s, so the cap
		// comes after 10000 frames.
		while (!done() && Time.time < 200)
			Frame(throttle);
	}

	// The scene as the editor holds it, after the menus have set the PlayerPrefs.
	public static void Build(int level, int circuit, string car)
	{
		// Clear also wipes assets, PlayerPrefs and the clock, so it has to run before any of them
		// are set below.
		Scene.Clear();
		shown.Clear();
		PlayerPrefs.SetInt("actualLevel", level);
		PlayerPrefs.SetInt("actualCircuit", circuit);
		if (car != null)
			PlayerPrefs.SetString("car", car);
		// Each model becomes a prefab asset under its own name, with three materials under
		// Material/name/m1 to m3. Resources.Add takes the prefab out of the scene, so it is
		// neither updated nor found by Find.
		foreach (string name in new[] { "Tsunami3", "Raptor" })
		{
			Resources.Add(name, Car(name, false));
			for (int i = 1; i <= 3; i++)
				Resources.Add($"Material/{name}/m{i}", new Material { name = $"Material/{name}/m{i}" });
		}
		new GameObject("GuiTurns").AddComponent<GUIText>();
		new GameObject("Info").AddComponent<GUIText>();
		GameObject line = Place(new GameObject("Finish line"), 0);
		Collider trigger = line.AddComponent<Collider>();
		trigger.isTrigger = true;
		// The stub's Overlap ignores rotation. The box is 30 across the track (x) and 2 deep along
		// it (z) only because the line stands at angle 0, at (120, 0, 0), where the track runs
		// along +z.
		trigger.size = new Vector3(30, 10, 2);
		ContadorVueltas laps = line.AddComponent<ContadorVueltas>();
		// Indicator stores each one as a prefab outside the scene; Frame watches for its "(Clone)"
		// copy to learn that the race is over.
		laps.winnerIndicator = Indicator("Winner");
		laps.looserIndicator = Indicator("Looser");
		new GameObject("Main Camera").AddComponent<CameraFollow>();
		new GameObject("Positions").AddComponent<ContadorWaypoints>();
		GameObject countdown = new GameObject("Countdown");
		countdown.AddComponent<GUITexture>();
		CuentaAtras lights = countdown.AddComponent<CuentaAtras>();
		lights.pitido1 = countdown.AddComponent<AudioSource>();
		lights.rojo = new Texture { name = "rojo" };
		lights.amarillo = new Texture { name = "amarillo" };
		lights.verde = new Texture { name = "verde" };
		Transform track = new GameObject("Waypoints").transform;
		// Eight waypoints, 45 degrees apart from 22.5 to 337.5, are parented in driving order; the
		// finish line at 0 lies midway between the last and the first.
		for (int i = 0; i < 8; i++)
			Place(new GameObject("Waypoint" + i), 22.5f + 45 * i).transform.parent = track;
		// At -8 degrees the spawn sits just behind the line, at about (118.8, 0, -16.7).
		Place(new GameObject("Spawn point"), -8).AddComponent<InitPlayer>();
		Transform enemies = new GameObject("Enemies").transform;
		string[] names = { "Raptor", "Tsunami3", "Raptor" };
		// Speeds pair with names by index and replace WaypointsCar's default of 20; the enemies
		// start at -12, -16 and -20 degrees.
		float[] speeds = { 27, 17, 16 };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject enemy = Car(names[i], true);
			enemy.tag = "enemy";
			enemy.transform.parent = enemies;
			Place(enemy, -12 - 4 * i).GetComponent<WaypointsCar>().speed = speeds[i];
		}
	}

	// On the track at the given angle, facing along it.
	static GameObject Place(GameObject thing, float degrees)
	{
		float angle = degrees * MathF.PI / 180;
		// Angles grow anticlockwise from +x. A turn of -degrees about up maps forward (0, 0, 1) to
		// (-sin, 0, cos), which is the direction of travel at that angle.
		thing.transform.position = new Vector3(Radius * MathF.Cos(angle), 0, Radius * MathF.Sin(angle));
		thing.transform.rotation = Quaternion.AngleAxis(-degrees, Vector3.up);
		return thing;
	}

	static GameObject Car(string name, bool enemy)
	{
		GameObject car = new GameObject(name);
		car.AddComponent<Car>();
		car.AddComponent<WaypointsCar>();
		car.AddComponent<Rigidbody>();
		GameObject lights = Child(Child(car, "Body", 0), "Lights", 0);
		lights.AddComponent<Renderer>();
		lights.AddComponent<GetBrakeMaterial>();
		// An enemy gets one 2 x 1 x 4 box on its root. The player's car gets sound, crash handling
		// and two 2 x 1 x 2 boxes on children at z = ±1.5, which cover z from -2.5 to -0.5 and
		// from 0.5 to 2.5.
		if (enemy)
			car.AddComponent<Collider>().size = new Vector3(2, 1, 4);
		else
		{
			car.AddComponent<AudioSource>();
			car.AddComponent<SoundController>();
			car.AddComponent<CrashController>();
			foreach (float z in new[] { 1.5f, -1.5f })
				Child(car, "Collider", z).AddComponent<Collider>().size = new Vector3(2, 1, 2);
		}
		return car;
	}

	static GameObject Child(GameObject parent, string name, float forward)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3(0, 0, forward);
		return child;
	}

	static GameObject Indicator(string name)
	{
		GameObject indicator = new GameObject(name);
		Resources.Add(name, indicator);
		return indicator;
	}

	// One frame: a person at the wheel, the collisions that the engine's physics would send, the
	// engine's step, then what changed.
	public static void Frame(float throttle)
	{
		GameObject car = GameObject.FindGameObjectWithTag("Player");
		if (car != null)
		{
			// Aims a little way ahead along the track.
			Vector3 at = car.transform.position, heading = car.transform.forward;
			// Atan2 gives the car's angle on the circle; the aim point is 0.2 radians further on,
			// about 24 units of track.
			float ahead = MathF.Atan2(at.z, at.x) + 0.2f;
			Vector3 aim = new Vector3(Radius * MathF.Cos(ahead), 0, Radius * MathF.Sin(ahead)) - at;
			Input.axes["Vertical"] = throttle;
			// The cross term over |aim| is the sine of the angle to the aim point, positive when
			// the point lies to the right, which is where Car turns for positive Horizontal.
			// Multiplied by 4, it reaches ±1 from about 14.5 degrees off.
			Input.axes["Horizontal"] = Math.Clamp((heading.z * aim.x - heading.x * aim.z) / aim.magnitude * 4, -1, 1);
			// Frame number at 50 per second, rounded because Time.time gathers float error. Frames
			// 500 and 1000 (10 s and 20 s) deliver a head-on crash and a side crash, since the
			// stub has no physics.
			float frame = MathF.Round(Time.time * 50);
			if (frame == 500 || frame == 1000)
				car.SendMessage("OnCollisionEnter", new Collision
				{
					relativeVelocity = frame == 500 ? new Vector3(0, 0, -10) : new Vector3(5, 0, 0),
					contacts = new[] { new ContactPoint { normal = Vector3.forward } }
				});
		}
		Scene.Step(0.02f);
		car = GameObject.FindGameObjectWithTag("Player");
		GameObject countdown = GameObject.Find("Countdown");
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
		if (Show("spawned", car?.name))
		{
			Debug.Log($"at {car.transform.position}, tag {car.tag}, maximumTurn {car.GetComponent<Car>().maximumTurn}, lights {Lights(car)}");
			foreach (GameObject enemy in enemies)
				Debug.Log($"enemy {enemy.name}: lights {Lights(enemy)}");
		}
		Show("countdown", countdown == null ? "gone, cars released" : countdown.GetComponent<GUITexture>().texture?.name);
		Show("GuiTurns", GameObject.Find("GuiTurns").guiText.text);
		int? place = car?.GetComponent<WaypointsCar>().position;
		Show("place", place > 0 ? place.ToString() : null);
		for (int i = 0; i < enemies.Length; i++)
			Show($"enemy {i} laps", $"{enemies[i].GetComponent<WaypointsCar>().num_vueltas}, drag {enemies[i].rigidbody.drag}");
		if (Show("finish", (GameObject.Find("Winner(Clone)") ?? GameObject.Find("Looser(Clone)"))?.name))
			Debug.Log($"Info \"{GameObject.Find("Info").guiText.text}\", camera at {GameObject.Find("Main Camera").transform.position}, player at {car.transform.position}");
	}

	public static string Lights(GameObject car) => car.transform.Find("Body/Lights").renderer.material.name;

	// Prints a value that changed; true when it did and is set.
	static bool Show(string what, string value)
	{
		// Null is never stored, so a value that returns after a null prints only if it differs
		// from the last value printed.
		if (value == null || shown.TryGetValue(what, out string old) && old == value)
			return false;
		shown[what] = value;
		Debug.Log(what + ": " + value);
		return true;
	}
}
