/*
 * Runs the example's race scene through Race.Build and simulated frames, and checks each stage:
 * spawning, brake-light materials, the countdown, places, laps, the finish and crash sounds. The
 * constructor points Console at a fresh StringWriter, so every Debug.Log line and printed sound of
 * one test can be matched with regular expressions afterwards. Build clears the shared static
 * scene, so each test starts from an empty world at time 0. Frames driven through Race also inject
 * the crashes at 10 s and 20 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Each test runs the example's race scene frame by frame, as the engine would.
public class RaceTests
{
	readonly StringWriter log = new StringWriter();

	public RaceTests() => Console.SetOut(log);

	static GameObject Player => GameObject.FindGameObjectWithTag("Player");
	/// <summary>
	/// Enemies come in build order and the player's car comes last, at index 3 once it has spawned.
	/// </summary>
	static GameObject[] Cars => GameObject.FindGameObjectsWithTag("enemy").Append(Player).ToArray();
	static void RunUntil(Func<bool> done, float throttle = 1) => Race.RunUntil(done, throttle);

	[Fact]
	public void SpawnsTheChosenCarAtTheSpawnPoint()
	{
		Race.Build(0, 2, "Raptor");
		Race.Frame(1);
		Assert.Equal("Raptor(Clone)", Player.name);
		Assert.Equal(GameObject.Find("Spawn point").transform.position, Player.transform.position);
		Assert.Equal(20, Player.GetComponent<Car>().maximumTurn);
		Assert.Equal("Material/Raptor/m3", Race.Lights(Player));
	}

	[Fact]
	public void EnemiesSharingANameShowM1OnTheEarlierOne()
	{
		Race.Build(0, 2, null);
		Race.Frame(1);
		// Cars here are Raptor, Tsunami3, Raptor, then the player's car, with no car chosen in
		// PlayerPrefs.
		Assert.Equal(new[] { "Material/Raptor/m1", "Material/Tsunami3/m2", "Material/Raptor/m2", "Material/Tsunami3/m3" }, Cars.Select(Race.Lights));
	}

	[Fact]
	public void CountdownShowsEachStageThenReleasesTheCars()
	{
		Race.Build(0, 2, null);
		Race.Frame(1);
		Vector3[] start = Cars.Select(c => c.transform.position).ToArray();
		foreach (var (time, texture) in new[] { (0.5f, "rojo"), (1.5f, "amarillo"), (3.4f, "verde") })
		{
			RunUntil(() => Time.time >= time);
			Assert.Equal(texture, GameObject.Find("Countdown").GetComponent<GUITexture>().texture.name);
		}
		Assert.Equal(start, Cars.Select(c => c.transform.position));
		Assert.Equal(3, Regex.Matches(log.ToString(), "Countdown plays at volume 1, pitch 1").Count);
		Assert.Contains("Countdown plays at volume 3, pitch 2", log.ToString());
		RunUntil(() => Time.time >= 3.6f);
		Assert.Null(GameObject.Find("Countdown"));
		// Passes only if no car still stands on any of the starting positions.
		Assert.DoesNotContain(start, Cars.Select(c => c.transform.position).Contains);
	}

	[Fact]
	public void PlacesFollowTheWaypointsEachCarPassed()
	{
		Race.Build(0, 2, null);
		RunUntil(() => Time.time >= 20, 0.6f);
		WaypointsCar[] cars = Cars.Select(c => c.GetComponent<WaypointsCar>()).ToArray();
		foreach (WaypointsCar car in cars)
			car.speed = 0;
		// With every speed at 0 and no throttle nothing moves, and 15 more frames run before the
		// places are read.
		RunUntil(() => Time.time >= 20.3f, 0);
		Assert.Equal(new[] { 1, 2, 3, 4 }, cars.Select(c => c.position).Order());
		Assert.Equal(cars.Select(c => c.total_waypoints).OrderDescending(), cars.OrderBy(c => c.position).Select(c => c.total_waypoints));
		// cars[0] is the Raptor at speed 27, and cars[3] is the player at throttle 0.6.
		Assert.True(cars[0].total_waypoints > cars[3].total_waypoints);
	}

	[Fact]
	public void LapsCountOncePerCrossingAfterTheWaypoints()
	{
		Race.Build(0, 2, null);
		// The player starts near z = -16.7, so z > 3 means it has crossed the line at z = 0 before
		// passing any waypoint.
		RunUntil(() => Player != null && Player.transform.position.z > 3);
		WaypointsCar player = Player.GetComponent<WaypointsCar>();
		Assert.Equal(0, player.num_vueltas);
		Assert.Null(GameObject.Find("GuiTurns").guiText.text);
		RunUntil(() => player.num_vueltas > 0);
		float counted = Time.time;
		RunUntil(() => Time.time > counted + 0.5f);
		Assert.Equal(1, player.num_vueltas);
		Assert.Equal("Turn 1/3", GameObject.Find("GuiTurns").guiText.text);
		RunUntil(() => Application.loadedLevelName != null);
		Assert.Single(Regex.Matches(log.ToString(), "Turn 2/3"));
		// Lap counts when the level changes: the enemies at speeds 27, 17 and 16, then the player.
		Assert.Equal(new[] { 3, 1, 1, 2 }, Cars.Select(c => c.GetComponent<WaypointsCar>().num_vueltas));
		Assert.Equal(new[] { 10f, 10, 10 }, Cars.SkipLast(1).Select(c => c.rigidbody.drag));
	}

	[Theory]
	[InlineData(2, 1, "Winner(Clone)", null, "0.3")]
	[InlineData(6, 1, "Winner(Clone)", null, "level1 1.1")]
	[InlineData(2, 0.6f, "Looser(Clone)", "2nd", "")]
	public void FinishStopsTheCarMovesTheCameraAndUnlocks(int circuit, float throttle, string indicator, string info, string unlocked)
	{
		Race.Build(0, circuit, null);
		RunUntil(() => GameObject.Find(indicator) != null, throttle);
		float finish = Time.time;
		Transform camera = GameObject.Find("Main Camera").transform;
		Vector3 followed = camera.position, car = Player.transform.position;
		Assert.Equal(new Vector3(0, 0, 400), GameObject.Find(indicator).transform.position);
		Assert.Equal(info, GameObject.Find("Info").guiText.text);
		RunUntil(() => Application.loadedLevelName == "CircuitSelector", throttle);
		// With precision 1, the level must load 3 s after the indicator, to one decimal place.
		Assert.Equal(3, Time.time - finish, 1);
		Vector3 moved = (camera.position - followed).normalized;
		Assert.Equal((0f, 0.37f, -0.93f), (moved.x, MathF.Round(moved.y, 2), MathF.Round(moved.z, 2)));
		Assert.Equal(car, Player.transform.position);
		Assert.Equal(2, Player.rigidbody.drag);
		// Skip(2) passes over actualLevel and actualCircuit, relying on the Dictionary keeping
		// insertion order when no key has been removed.
		Assert.Equal(unlocked, string.Join(" ", PlayerPrefs.keys.Keys.Skip(2)));
		Assert.DoesNotContain("no receiver", log.ToString());
	}

	[Fact]
	public void CrashPlaysAtTheVolumeOfTheImpact()
	{
		Race.Build(0, 2, null);
		Race.Frame(1);
		Race.Frame(1);
		void Hit(float x, float z, int contacts) => Player.SendMessage("OnCollisionEnter", new Collision
			{ relativeVelocity = new Vector3(x, 0, z), contacts = new ContactPoint[contacts].Select(c => new ContactPoint { normal = Vector3.forward }).ToArray() });
		Hit(0, -10, 1);
		Hit(5, 0, 1);
		Hit(5, 0, 0);
		Player.GetComponent<CrashController>().enabled = false;
		Hit(5, 0, 1);
		// Only the first two hits make a sound; the hit with no contacts and the hit with
		// CrashController disabled print nothing.
		Assert.Equal(new[] { "0.9", "0.56" }, Regex.Matches(log.ToString(), @"\(Clone\) plays at volume ([\d.]+)").Select(m => m.Groups[1].Value));
	}
}
