using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests
{
	static Level Lv { get { return Game.Tagged("LevelContainer")[0].GetComponent<Level>(); } }
	static Player P(int n) { return Game.Get<Player>("Player" + n); }
	static int Enemies { get { return Game.Tagged("Enemy").Length; } }
	static void At(int n, float x, float z = 0) { P(n).transform.position = new Vector3(x, 0, z); }
	static GameObject Slimey(float x, float z)
	{
		var slimey = Lv.spawnGroupsAllowed[0].GetComponent<SpawnGroup>().enemyTypes[0];
		return (GameObject)Object.Instantiate(slimey, new Vector3(x, 0, z), Quaternion.identity);
	}
	static void KillOnTether() { Slimey(0, 0); Game.Seconds(0.6f); }
	static void Hold(int n, PowerupName p, int uses) { P(n).powerupHeld = p; P(n).powerupUses = uses; }
	static void InOrder(params string[] lines)
	{
		int at = 0;
		foreach (var l in lines) Assert.True((at = Game.Log.IndexOf(l, at)) >= 0, l);
	}
	// Wins level n at once and takes the players through the switch into the next level.
	static void Switch(int n)
	{
		Lv.InputLevelData(n, WinCondition.SURVIVAL, 0);
		Game.Play("1");
		At(1, 88);
		Game.Play("1");
		At(1, -5); At(2, 5);
		Game.Play("1");
	}

	[Fact]
	public void PowerupIsTakenByWalkingSharedWithThePartnerAndAppearsEveryFourthWave()
	{
		Game.Load("ADVENTURE");
		var powerup = (GameObject)Object.Instantiate(Lv.powerup, new Vector3(-5, 0, -6), Quaternion.identity);
		Game.Seconds(0.5f);
		var type = powerup.GetComponent<PowerupObject>().type;
		Assert.InRange(type, PowerupName.SPEED, PowerupName.SEED);
		Game.Play("20 Vertical-1=-1");
		int uses = P(1).powerupArray[(int)type].maxUses;
		Assert.Contains("<" + type + "> | <HUD1> | " + uses + " (title) | <NONE> | <HUD2>", Game.Screen);
		Assert.Contains("sound Audio/Powerup", Game.Log);
		Game.Play("1 Action3-1");
		Assert.True(P(1).powerupArray[(int)type].Active && P(2).powerupArray[(int)type].Active);
		Assert.Contains("sound Audio/PowerupActivate", Game.Log);
		Assert.Equal(uses - 1, P(1).powerupUses);
		Game.Seconds(0.5f);
		for (int i = 0; i < 3; i++) Lv.SpawnWave();
		Game.Play("1");
		Assert.Empty(Game.Tagged("Powerup"));
		Lv.SpawnWave();
		Game.Play("1");
		Assert.Single(Game.Tagged("Powerup"));
	}

	// Speed, bomb, seed and supertether in turn, each shared with the tethered partner.
	[Fact]
	public void PowerupsTakeEffectForTheirTimeAndUses()
	{
		Game.Load("ADVENTURE");
		Hold(1, PowerupName.SPEED, 3);
		Hold(2, PowerupName.BOMB, 2);
		Slimey(11, 0);
		Game.Seconds(0.55f);
		Game.Play("1 Action3-1");
		Assert.Equal(1.75f, P(2).speedModifier);
		Game.Play("1 Action3-2");
		Assert.Equal(60, Game.Tagged("Bomb").Length);
		float x = P(1).transform.position.x;
		Game.Play("30 Horizontal-1=-1");
		Assert.InRange(x - P(1).transform.position.x, 15, 16.5f);
		Game.Play("1 Action3-1");
		Assert.Contains("<SPEED> | <HUD1> | 2 (title) | <BOMB> | <HUD2> | 1 (title) | ", Game.Screen);
		Game.Seconds(0.5f);
		int score = GameManager.GetScores()[1];
		Assert.True(GameManager.GetScores()[0] == 0 && score >= 100);
		Hold(2, PowerupName.SEED, 1);
		var far = Slimey(5, 35).GetComponent<Enemy>();
		var near = Slimey(5, -12).GetComponent<Enemy>();
		Game.Play("1 Action3-2");
		Assert.Contains("<NONE> | <HUD2> | BRAMBLELASH", Game.Screen);
		Game.Seconds(1.8f);
		Assert.Equal(1.75f, P(1).speedModifier);
		Game.Seconds(0.6f);
		Assert.Equal(1, P(1).speedModifier);
		Assert.Equal(1, P(2).speedModifier);
		Assert.True(!near.Active && far.Active);
		Assert.Equal(score + 100, GameManager.GetScores()[1]);
		Slimey(6.5f, 0);
		Game.Seconds(0.6f);
		var tether = Game.Get<Tether>("Tether");
		Assert.False(tether.Active || P(2).Active);
		Hold(1, PowerupName.SUPERTETHER, 2);
		Game.Play("1 Action3-1");
		Assert.True(tether.Active && P(2).Active && tether.IsInvincible());
		Game.Seconds(3.1f);
		Assert.False(tether.IsInvincible());
	}

	[Fact]
	public void WavesGrowAndTheNextComesWhenAllEnemiesAreDead()
	{
		Game.Load("ADVENTURE");
		Game.Seconds(2.9f);
		Assert.Equal(0, Enemies);
		Game.Seconds(0.7f);
		var first = Game.Tagged("Enemy").Single();
		first.transform.position = Vector3.zero;
		Game.Seconds(0.9f);
		Assert.True(first == null);
		Assert.Equal(0, Enemies);
		Game.Seconds(0.2f);
		Assert.Equal(2, Enemies);
	}

	// The surround group alone cannot fill the first wave's single enemy.
	[Fact]
	public void WavesStopAtTwentyFiveEnemiesAndReportWhenNoGroupFits()
	{
		Game.Load("ADVENTURE");
		var groups = Lv.spawnGroupsAllowed;
		Lv.spawnGroupsAllowed = new[] { groups[3] };
		Lv.SpawnWave();
		Assert.Contains("error: Level could not spawn any appropriate Spawn Group", Game.Log);
		Lv.spawnGroupsAllowed = groups;
		var placed = Enumerable.Range(0, 25).Select(i => Slimey(30 * Mathf.Cos(i / 4f), 30 * Mathf.Sin(i / 4f))).ToArray();
		Game.Play("1");
		Lv.SpawnWave();
		Game.Play("1");
		Assert.Equal(25, Enemies);
		Object.Destroy(placed[0]);
		Game.Play("1");
		Lv.SpawnWave();
		Game.Play("1");
		Assert.True(Enemies > 24);
		var pillar = new Vector3(0, 0, 12);
		Assert.True(Vector3.Distance(SpawnPointManager.GetClosestPoint(pillar), pillar) >= 1.5f);
	}

	[Fact]
	public void EachWinConditionCountsTowardsItsTarget()
	{
		void Start(WinCondition c, int target) { Game.Load("ADVENTURE"); Lv.InputLevelData(1, c, target); }
		Start(WinCondition.ELIMINATION, 5);
		KillOnTether();
		Assert.Contains("ELIMINATION: 1/5 (header)", Game.Screen);
		Start(WinCondition.POINTS, 500);
		KillOnTether();
		Assert.Contains("POINTS: 100/500 (header)", Game.Screen);
		Start(WinCondition.LIGHT, 50);
		KillOnTether();
		Assert.Contains("LIGHT: 0/50 (header)", Game.Screen);
		Game.Seconds(1);
		Assert.Matches(@"LIGHT: [1-9][\d.]*/50 \(header\)", Game.Screen);
		Assert.Null(RenderTexture.active);
		Start(WinCondition.SURVIVAL, 1);
		Game.Seconds(0.5f);
		Assert.Contains("SURVIVAL: 0.5/1 (header)", Game.Screen);
		Game.Seconds(0.6f);
		Assert.True(Lv.IsLevelWon());
		Start(WinCondition.MAINTAIN, 50);
		Game.Seconds(1);
		Assert.Contains("MAINTAIN: 1/50 (header)", Game.Screen);
		Slimey(6.5f, 0);
		Game.Seconds(0.7f);
		Assert.Contains("MAINTAIN: 0/50 (header)", Game.Screen);
		Start(WinCondition.OCCUPY, 50);
		Game.Seconds(1);
		Assert.Contains("OCCUPY: 1/50 (header)", Game.Screen);
		At(1, -25, 25); At(2, -15, 25);
		Game.Seconds(8.5f);
		Assert.Contains("OCCUPY: 1/50 (header)", Game.Screen);
		var area = Object.FindObjectsOfType<OccupyArea>().Single().transform;
		Assert.Equal(Vector3.zero, area.position);
		Game.Seconds(0.8f);
		Assert.True(area.position.magnitude > 0.3f);
	}

	[Fact]
	public void WonLevelLeadsThroughTheSwitchIntoTheNextLevel()
	{
		Game.Load("ADVENTURE");
		Lv.InputLevelData(1, WinCondition.SURVIVAL, 1);
		Game.Seconds(1.5f);
		var border = Game.Get<Renderer>("OuterBorder").sharedMaterial;
		Assert.InRange(border.GetFloat("_Blend"), 0.3f, 0.9f);
		Assert.Equal("BorderOut", border.GetTexture("_Texture2").name);
		bool arrow = false;
		for (int i = 0; i < 70; i++) { Game.Play("1"); arrow |= Game.Screen.Contains("<arrow>"); }
		Assert.True(arrow);
		At(1, 75, 3); At(2, 65, -3);
		Game.Seconds(1, "Horizontal-1 Horizontal-2");
		Assert.True(P(1).transform.position.x < -60);
		Assert.Matches(@"Level 2 \(body\) \| \w+: 0/\d+ \(header\)", Game.Screen);
		At(1, -30); At(2, -45);
		Game.Play("1");
		Assert.True(Lv.paused);
		Game.Seconds(0.5f, "Horizontal-2");
		Assert.False(Lv.paused);
	}

	[Fact]
	public void MusicLoopsAfterItsIntroAndLevelSixTurnsToTheLTracks()
	{
		Game.Load("ADVENTURE");
		InOrder("music Music/In-Game D (Full)", "music Music/In-Game D (Loop)");
		KillOnTether();
		Switch(5);
		Assert.Contains("Level 6 (body)", Game.Screen);
		InOrder("sound Audio/EnemySpawn", "sound Audio/EnemyDie", "sound Audio/Success", "music Music/In-Game L (Full)", "sound Audio/WhipCrack", "music Music/In-Game L (Loop)");
	}

	[Fact]
	public void NewLevelsTakeTheirConditionsAndTargets()
	{
		Game.Load("ADVENTURE");
		var levels = Game.Get<EndlessManager>("GameManager").levels;
		var targets = new[] { (WinCondition.POINTS, 1500), (WinCondition.LIGHT, 54), (WinCondition.OCCUPY, 33), (WinCondition.MAINTAIN, 30), (WinCondition.SURVIVAL, 48), (WinCondition.ELIMINATION, 58) };
		int n = 1;
		foreach (var (c, t) in targets) {
			foreach (var l in levels) l.GetComponent<Level>().winConditionsAllowed = new[] { c };
			Switch(n++);
			Assert.Contains("Level " + n + " (body) | " + c + ": 0/" + t + " (header)", Game.Screen);
		}
	}

	[Fact]
	public void VersusEndsAtFiveHundredPointsWithTheWinnerAndScoresThenRestartsAndLeavesForAnAdventure()
	{
		Game.Load("4PlayerVS");
		Game.Seconds(0.6f);
		var slimeys = Game.Tagged("Enemy");
		for (int i = 0; i < 4; i++) slimeys[i].transform.position = new Vector3(i - 2, 0, 0);
		Game.Play("2");
		Assert.Equal(400, GameManager.GetScores()[0]);
		Assert.Equal(GameState.PLAY, GameManager.State);
		slimeys[4].transform.position = Vector3.zero;
		Game.Play("2");
		Assert.Contains("PLAYER 1 IS WINNER (title)", Game.Screen);
		Assert.Contains("Player 1: 500 (header) | Player 2: 0 (header)", Game.Screen);
		Assert.Contains("sound Audio/GameOver", Game.Log);
		Game.Play("1 Action1-1");
		Game.Play("1");
		Assert.Equal(6, Game.Tagged("Enemy").Length);
		Game.Play("1 Start-1");
		Game.Play("1 Vertical-1=-1");
		Game.Play("1 Action1-1");
		Game.Seconds(1.2f);
		foreach (var line in new[] { "1 Action1-1", "1 Horizontal-1=-1", "1 Horizontal-2=1", "1 Start-1" }) Game.Play(line);
		Game.Play("2");
		Assert.Contains("Level 1 (body) | ELIMINATION: 0/34 (header)", Game.Screen);
		Game.Seconds(3.1f);
		InOrder("load 4PlayerVS", "load MainMenu", "load ADVENTURE", "sound Audio/EnemySpawn");
		Assert.DoesNotContain("exception", Game.Log);
	}
}
