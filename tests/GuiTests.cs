using UnityEngine;
using Xunit;

public class GuiTests
{
	static Level Level { get { return Game.Tagged("LevelContainer")[0].GetComponent<Level>(); } }
	static GameObject Slimey { get { return Level.spawnGroupsAllowed[0].GetComponent<SpawnGroup>().enemyTypes[0]; } }
	/// <summary>
	/// Objects are looked up by name, and a name need not match the player number the object ends
	/// up with.
	/// </summary>
	static Player P(int n) { return Game.Get<Player>("Player" + n); }

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		Game.Load("MainMenu");
		// The three links are clicked top to bottom, so the log must hold them in that order.
		Game.Play("1 click=1020,955");
		Game.Play("1 click=1020,995");
		Game.Play("1 click=1020,1035");
		Assert.EndsWith("open https://social.example/studio\nopen https://profile.example/studio\nopen http://games.example/bramblelash", Game.Log);
	}

	[Fact]
	public void CharacterSelectTakesEachCharacterOnceThenStarts()
	{
		Game.Load("MainMenu");
		var m1 = Game.Get<Animator>("PlayerModel1");
		var m2 = Game.Get<Animator>("PlayerModel2");
		// Opens character select; arrows around a name mean that player is still choosing.
		Game.Play("1 Action1-1");
		Assert.Contains("< Player 1 > (title) | < Player 2 > (title)", Game.Screen);
		Game.Play("1 Horizontal-1=1");
		Assert.Contains("Player 1 (title) | < Player 2 > (title)", Game.Screen);
		// Taking a character closes its model's head, and the other stays open.
		Assert.Equal(new[] { "HeadClose" }, m1.triggers);
		Assert.Equal(new[] { "HeadOpen" }, m2.triggers);
		Game.Play("1 HorizontalKey-2=1");
		Game.Play("1 Start-2");
		Assert.Contains("< Player 2 > (title)", Game.Screen);
		Game.Play("1 Horizontal-2=-1");
		Assert.Equal(new[] { "HeadOpen" }, m1.triggers);
		Assert.Equal(new[] { "HeadOpen" }, m2.triggers);
		Assert.Contains("Player 1 (title) | Player 2 (title)", Game.Screen);
		Assert.DoesNotContain("load ADVENTURE", Game.Log);
		Game.Play("1 Start-1");
		// The scene load only shows in the log one frame after both players have started.
		Game.Play("1");
		Assert.Contains("load ADVENTURE", Game.Log);
		// Each controller ended on the other side, so Player1 carries number 2 and Player2 number
		// 1.
		Assert.Equal(2, P(1).playerNumber);
		Assert.Equal(1, P(2).playerNumber);
	}

	[Fact]
	public void WinningLevelTenEndsTheDemo()
	{
		Game.Load("ADVENTURE");
		Level.InputLevelData(10, WinCondition.SURVIVAL, 1);
		Game.Seconds(1.1f);
		// Both players are put near the right edge so that walking right leaves the arena within
		// 3.2 s.
		P(1).transform.position = new Vector3(34, 0, 2);
		P(2).transform.position = new Vector3(36, 0, -2);
		Game.Seconds(3.2f, "Horizontal-1 Horizontal-2");
		Assert.Contains("YOU WON THE DEMO! (centered) | <endDemoImage> | MENU (active) | QUIT (body)", Game.Screen);
		Assert.Contains("music Music/Boss (Loop)", Game.Log);
	}

	[Fact]
	public void HudShowsLevelConditionPowerupsAndFadesTheHint()
	{
		Game.Load("ADVENTURE");
		// The count starts at 0 and the goal text sits under a centered heading.
		Assert.Contains("Level 1 (body) | ELIMINATION: 0/34 (header) | ELIMINATION (centered) | All slimeys must die! (body) | <NONE> | <HUD1> | <NONE> | <HUD2> | BRAMBLELASH 0.5 PRE-ALPHA (alpha)", Game.Screen);
		// An enemy at the origin lies on the tether between the players, which raises the count to
		// 1/34.
		Object.Instantiate(Slimey, new Vector3(0, 0, 0), Quaternion.identity);
		// Each powerup is placed on a player, so it is picked up without moving.
		Object.Instantiate(Level.powerup, P(1).transform.position, Quaternion.identity);
		Object.Instantiate(Level.powerup, P(2).transform.position, Quaternion.identity);
		Game.Seconds(2.1f);
		Assert.NotEqual(PowerupName.NONE, P(1).powerupHeld);
		Assert.Contains("ELIMINATION: 1/34 (header) | <" + P(1).powerupHeld + "> | <HUD1> | " + P(1).powerupUses + " (title) | <" + P(2).powerupHeld + "> | <HUD2> | " + P(2).powerupUses + " (title) | BRAMBLELASH", Game.Screen);
		// After two seconds the centered goal heading is gone.
		Assert.DoesNotContain("centered", Game.Screen);
	}

	[Fact]
	public void PauseStopsTimeResumesAndReturnsToTheMenu()
	{
		Game.Load("ADVENTURE");
		Game.Play("1 Start-1");
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("PAUSED (centered) | RESUME (active) | MENU (body) | QUIT (body) | BRAMBLELASH 0.5 PRE-ALPHA (alpha)", Game.Screen);
		var at = P(1).transform.position;
		// With time scale 0, ten frames of held input must leave the player where they were.
		Game.Play("10 Horizontal-1");
		Assert.Equal(at, P(1).transform.position);
		// Either player may resume, not only the one who paused.
		Game.Play("1 Action1-2");
		Game.Play("2");
		Assert.Equal(GameState.PLAY, GameManager.State);
		Game.Play("10 Horizontal-1");
		Assert.True(P(1).transform.position.x > at.x);
		// Pause from the keyboard, step down from RESUME to MENU and choose it.
		Game.Play("1 StartKey-2");
		Game.Play("1 VerticalKey-1=-1");
		Game.Play("1 Action1Key-1");
		Game.Play("2");
		Assert.Contains("load MainMenu", Game.Log);
		Assert.Equal(GameState.MENU, GameManager.State);
	}

	[Fact]
	// Rules: Action1 (pull) and Action3 (partner powerup) do nothing while paused.
	public void PausedGameRefusesActions()
	{
		Game.Load("ADVENTURE");
		// Player 1 collects a powerup first, so the refused Action3 has something to use.
		Object.Instantiate(Level.powerup, P(1).transform.position, Quaternion.identity);
		Game.Seconds(0.6f);
		Game.Play("1 Start-1");
		Assert.NotEqual(PowerupName.NONE, P(1).powerupHeld);
		Game.Play("1 Action1-1 Action3-1");
		Assert.False(P(2).powerupArray[(int)P(1).powerupHeld].Active);
		Assert.Equal(LayerMask.NameToLayer("Player"), P(2).gameObject.layer);
	}

	[Fact]
	public void BothPlayersDeadIsGameOverAndRestartReloads()
	{
		Game.Load("ADVENTURE");
		// Each enemy is placed 1.8 ahead of a player so both die within 0.6 s.
		Object.Instantiate(Slimey, P(1).transform.position + new Vector3(0, 0, 1.8f), Quaternion.identity);
		Object.Instantiate(Slimey, P(2).transform.position + new Vector3(0, 0, 1.8f), Quaternion.identity);
		Game.Seconds(0.6f);
		Assert.Contains("sound Audio/GameOver", Game.Log);
		Assert.Contains("GAME OVER (title) | Succumbed to the slime at:  (centered) | Level 1 (centered) | RESTART (active) | MENU (body) | QUIT (body)", Game.Screen);
		Game.Play("1 Action1-1");
		Game.Play("1");
		// Three pieces mean two load entries since the log was cleared.
		Assert.Equal(3, Game.Log.Split("load ADVENTURE").Length);
		Assert.Equal(GameState.PLAY, GameManager.State);
		// Restarting has to undo the stopped time of the game over.
		Assert.Equal(1, Time.timeScale);
	}
}
