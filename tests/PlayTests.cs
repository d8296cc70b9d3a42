/*
 * Loads the ADVENTURE scene at the start of each test, drives the players with timed scripted
 * input, and checks movement, the tether, enemies, camera, grass and the level exit. Helpers find
 * objects by name or tag: P and Pl return players 1 and 2, Parts reads the tether's part list, and
 * Enemy spawns an enemy from the level's own spawn data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static Transform P(int n) { return Game.Find("Player" + n).transform; }
	static Player Pl(int n) { return Game.Get<Player>("Player" + n); }
	static Tether T { get { return Game.Get<Tether>("Tether"); } }
	/// <summary>
	/// Reads the Tether field named tether through Game.Field, so renaming that field breaks every
	/// test using Parts.
	/// </summary>
	static List<GameObject> Parts { get { return Game.Field<List<GameObject>>(T, "tether"); } }
	static void Near(Vector3 want, Vector3 got, float d = 0.2f) { Assert.True(Vector3.Distance(want, got) < d, want + " != " + got); }
	static float Speed(GameObject e) { return Game.Field<float>(e.GetComponent<Enemy>(), "speed"); }
	static void Place(float x1, float z1, float x2, float z2) { P(1).position = new Vector3(x1, 0, z1); P(2).position = new Vector3(x2, 0, z2); }
	/// <summary>
	/// Asserts the tether is one part with player 1 as head and player 2 as tail.
	/// </summary>
	static TetherPart Joined()
	{
		var part = Assert.Single(Parts).GetComponent<TetherPart>();
		Assert.Same(P(1), part.head);
		Assert.Same(P(2), part.tail);
		return part;
	}
	static GameObject Enemy(float x, float z)
	{
		var prefab = Game.Tagged("LevelContainer")[0].GetComponent<Level>().spawnGroupsAllowed[0].GetComponent<SpawnGroup>().enemyTypes[0];
		return (GameObject)Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);
	}

	[Fact]
	public void PlayersMoveNormalisedTurnAnimateStopAtPillarsAndStayInTheArena()
	{
		Game.Load("ADVENTURE");
		Game.Seconds(1, "Horizontal-1 Vertical-1");
		// Speed 18 for one second along a normalised diagonal gives 18/√2 ≈ 12.73 per axis; the
		// expected x of d - 5 means player 1 starts at x = -5.
		float d = 18 / Mathf.Sqrt(2);
		Near(new Vector3(d - 5, 0, d), P(1).position);
		Near(new Vector3(0.707f, 0, 0.707f), P(1).forward, 0.01f);
		var anim = Pl(1).GetModel().GetComponent<Animator>();
		Assert.Equal(18, anim.GetFloat("Speed"));
		Game.Seconds(2, "HorizontalKey-2");
		Assert.Equal(0, anim.GetFloat("Speed"));
		Near(new Vector3(39, 0, 0), P(2).position);
		// From z = 5, half a second forward ends at z = 10, not z = 14, so the pillar ahead stops
		// the player.
		P(1).position = new Vector3(0, 0, 5);
		Game.Seconds(0.5f, "Vertical-1");
		Near(new Vector3(0, 0, 10), P(1).position);
		// Slight sideways input lets the player slide past the pillar, beyond z = 13.
		Game.Seconds(0.5f, "Horizontal-1=0.3 Vertical-1");
		Assert.True(P(1).position.z > 13 && P(1).position.x > 1, "" + P(1).position);
	}

	[Fact]
	public void TetherFollowsSplitsAroundPillarsRejoinsPullsAndGrowsThorns()
	{
		Game.Load("ADVENTURE");
		var part = Joined();
		Game.Seconds(0.5f, "Vertical-1 Vertical-2");
		Near(new Vector3(0, 0, 9), part.transform.position);
		Game.Seconds(0.25f, "Vertical-1 Vertical-2");
		// Moving on splits the tether into several parts; moving back rejoins it.
		Assert.True(Parts.Count > 1);
		Game.Seconds(0.5f, "Vertical-1=-1 Vertical-2=-1");
		Joined();
		int draws = Graphics.drawCount;
		Game.Play("1");
		// One frame with the joined tether adds exactly 18 draw calls.
		Assert.Equal(18, Graphics.drawCount - draws);
		Game.Seconds(2, "Horizontal-1=-1 Horizontal-2");
		Game.Seconds(1);
		// Walking apart leaves the players held about 55 apart.
		Assert.InRange(Vector3.Distance(P(1).position, P(2).position), 54, 56);
	}

	[Fact]
	public void PullBringsThePartnerFurtherWhileHeldAndOverTheLowRockThatStopsWalking()
	{
		Game.Load("ADVENTURE");
		// One Action1 press pulls player 2 to x between -17 and -15; holding it pulls over 35
		// further.
		Game.Play("1 Action1-1");
		Game.Seconds(0.8f);
		float x = P(2).position.x;
		Assert.InRange(x, -17, -15);
		Game.Seconds(0.6f, "Action1-1");
		Game.Seconds(0.4f);
		Assert.True(P(2).position.x - x > 35, "" + P(2).position);
		// Player 2 walking left from -8 stops at -13.5, yet a pull carries it past -18.5.
		Place(-30, 8, -8, 8);
		Game.Seconds(0.5f, "Horizontal-2=-1");
		Near(new Vector3(-13.5f, 0, 8), P(2).position);
		Game.Play("1 Action1-1");
		Game.Seconds(0.6f);
		Assert.True(P(2).position.x < -18.5f, "" + P(2).position);
	}

	[Fact]
	public void EnemyTouchingTheTetherDiesAndScores()
	{
		Game.Load("ADVENTURE");
		// Spawned at the origin, where the starting tether lies; the kill gives player 1 100
		// points.
		var e = Enemy(0, 0);
		Game.Seconds(0.6f);
		Assert.False(e.GetComponent<Enemy>().Active);
		Assert.Contains("sound Audio/EnemyDie", Game.Log);
		Assert.NotNull(Game.Find("CookieSphere(Clone)"));
		Assert.NotNull(Game.Find("DeathEffect(Clone)"));
		var mat = e.GetComponent<Enemy>().GetModel().GetComponent<Renderer>().materials[0];
		Assert.Equal("Dissolve", mat.name);
		Assert.InRange(mat.GetFloat("_dissolve"), 0.01f, 0.99f);
		Assert.Equal(new[] { 100, 0 }, GameManager.GetScores());
		Assert.Contains("ELIMINATION: 1/34", Game.Screen);
	}

	[Fact]
	public void EnemiesFleeTheTetherUntilAWallOrTheEdge()
	{
		Game.Load("ADVENTURE");
		var open = Enemy(2, -3);
		var wall = Enemy(0, 5);
		Game.Seconds(0.9f);
		// In the open a fleeing enemy runs at speed 8; one by a wall stays below z = 5.5.
		Assert.Equal(8, Speed(open));
		Assert.True(open.transform.position.z < -5, "" + open.transform.position);
		Assert.True(wall.transform.position.z < 5.5f, "" + wall.transform.position);
		Object.Destroy(open);
		Object.Destroy(wall);
		Place(-5, -31, 5, -31);
		var edge = Enemy(0, -34);
		Game.Seconds(1.1f);
		// Near the edge the flee speed drops to 4 and the enemy stays within 37.5 of the centre.
		Assert.Equal(4, Speed(edge));
		Assert.True(edge.transform.position.magnitude < 37.5f, "" + edge.transform.position);
	}

	[Fact]
	public void PlayersDieOnEnemiesBreakTheTetherAndRespawnInvincible()
	{
		Game.Load("ADVENTURE");
		// This spot kills player 1, which deactivates the tether and empties its parts.
		Enemy(-6.5f, -1);
		Game.Seconds(0.6f);
		Assert.False(Pl(1).Active);
		Assert.False(T.Active);
		Assert.Empty(Parts);
		Assert.Contains("sound Audio/PlayerDie", Game.Log);
		foreach (var e in Game.Tagged("Enemy")) Object.Destroy(e);
		// Player 1 is still down 3.2 s after the enemies go and back, invincible, 0.4 s later.
		Game.Seconds(3.2f);
		Assert.False(Pl(1).Active);
		Game.Seconds(0.4f);
		Assert.True(Pl(1).Active);
		Assert.True(Pl(1).Invincible);
		Assert.Contains("sound Audio/PlayerRespawn", Game.Log);
		Enemy(P(1).position.x, P(1).position.z);
		Game.Seconds(0.6f);
		Assert.True(Pl(1).Active);
		Game.Load("ADVENTURE");
		Enemy(-6.5f, -1);
		Enemy(6.5f, -1);
		Game.Seconds(0.6f);
		Assert.Equal(GameState.PLAYEND, GameManager.State);
	}

	[Fact]
	public void UntetheredPlayersWhoTouchReconnect()
	{
		Game.Load("ADVENTURE");
		T.Active = false;
		// Steps at most 30 frames, moving the players towards each other until the tether is
		// active again.
		for (int i = 0; i < 30 && !T.Active; i++) Game.Play("1 Horizontal-1 Horizontal-2=-1");
		Joined();
		Assert.True(Pl(1).Tethered && Pl(2).Tethered);
		Assert.Equal(0, Game.Get<Bloom>("MainCamera").bloomThreshhold);
		Assert.Contains("sound Audio/Reconnect", Game.Log);
	}

	[Fact]
	public void CameraFollowsThePlayersCentreAndPullsBack()
	{
		Game.Load("ADVENTURE");
		var cam = Game.Find("MainCamera").transform;
		float y = cam.position.y;
		Game.Seconds(1, "Horizontal-1=-1 Vertical-2");
		Game.Seconds(1.5f);
		Near(new Vector3(-9, 49, -22.8f), cam.position, 1);
		Assert.True(cam.position.y > y + 10);
	}

	[Fact]
	public void GrassGrowsInsideTheArenaAndTuftsShrinkUnderPlayers()
	{
		Game.Load("ADVENTURE");
		var v = Game.Get<MeshFilter>("Grass").mesh.vertices;
		// Vertex count over four is near 5000, all within 45 of the centre.
		Assert.InRange(v.Length / 4, 4900, 5100);
		Assert.True(v.All(p => new Vector2(p.x, p.z).magnitude < 45));
		var tuft = Game.Find("Grass").transform.Cast<Transform>().First();
		Game.Seconds(0.2f, "Vertical-1");
		Game.Seconds(0.5f);
		float small = tuft.localScale.x;
		Assert.True(small < 0.6f, "" + small);
		Game.Seconds(0.5f, "Vertical-1=-1");
		Game.Seconds(1);
		Assert.True(tuft.localScale.x > small + 0.05f, "" + tuft.localScale);
		// Halving density is expected to quadruple the count, to about 20000.
		Game.Get<GenerateGrass>("Grass").density = 0.5f;
		Object.Instantiate(Game.Find("Grass"));
		Game.Play("1");
		Assert.InRange(Game.Get<MeshFilter>("Grass").mesh.vertices.Length / 4, 19600, 20400);
	}

	[Fact]
	public void TetherHookedOnAPillarIsMeasuredAlongItsParts()
	{
		Game.Load("ADVENTURE");
		Game.Seconds(0.8f, "Vertical-1 Vertical-2");
		Game.Seconds(1.5f, "Vertical-1 Vertical-2 Horizontal-1=-1 Horizontal-2");
		Game.Seconds(1);
		// Hooked on a pillar, three parts sum to about 55 while the players stand under 45 apart.
		Assert.Equal(3, Parts.Count);
		Assert.InRange(Parts.Sum(g => g.transform.localScale.z), 54, 56);
		Assert.True(Vector3.Distance(P(1).position, P(2).position) < 45);
	}

	[Fact]
	public void WonLevelLetsPlayersOutRightInACorridorAndHoldsBackTheLeader()
	{
		Game.Load("ADVENTURE");
		// The level is reconfigured before play, so the players may leave the arena on the right.
		Game.Tagged("LevelContainer")[0].GetComponent<Level>().InputLevelData(1, WinCondition.ELIMINATION, 0);
		Game.Seconds(2.5f, "Horizontal-1 Horizontal-2 Vertical-2=0.3");
		Near(new Vector3(40, 0, 0), P(1).position);
		Assert.Equal(12, P(2).position.z);
		Game.Seconds(1.5f, "Horizontal-2");
		// Player 2 walking on right ends 25 to 31 ahead of the idle player 1, so it is held back.
		Assert.InRange(P(2).position.x - P(1).position.x, 25, 31);
	}
}
