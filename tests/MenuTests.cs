/*
 * Checks with scripted input that the main menu highlight moves down, wraps past the last entry,
 * and that Start quits.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void MainMenuMovesTheHighlightWrappingAndQuits()
	{
		Game.Load("MainMenu");
		Game.Seconds(1.2f);
		Assert.Contains("<logo> | ", Game.Screen);
		Assert.Contains("PLAY (active) | QUIT (title) | 0.5 PRE-ALPHA DEMO (body)", Game.Screen);
		Game.Play("1 Vertical-1=-1");
		Game.Play("1");
		Assert.Contains("PLAY (title) | QUIT (active)", Game.Screen);
		// A second down step, from QUIT, wraps back to PLAY.
		Game.Play("1 VerticalKey-2=-1");
		Game.Play("1");
		Assert.Contains("PLAY (active) | QUIT (title)", Game.Screen);
		Game.Play("1 Vertical-2=1");
		Game.Play("1 Start-1");
		Assert.True(Host.quit);
	}
}
