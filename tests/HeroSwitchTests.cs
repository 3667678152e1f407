/*
 * Checks switching the controlled hero: tapping the other hero's tile highlights it and sends
 * later taps to it, and a hero outside the camera view gets an on-screen locator that switches to
 * it when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Character.CharacterClass;

public class HeroSwitchTests
{
	[Fact]
	public void TapOnTheOtherHeroSwitchesToIt()
	{
		Player knight = null, thief = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 1; z++) { b.Tile(0, z); b.Tile(2, z); }
			knight = b.Hero(0, 0, Knight, Direction.Up);
			// start: false makes the thief the hero that is not controlled at first, as the
			// highlight check below shows.
			thief = b.Hero(2, 0, Thief, Direction.Up, start: false);
		});
		Assert.True(knight.highlighted && !thief.highlighted);

		Play.Tap(2, 0);
		Assert.True(thief.highlighted && !knight.highlighted);
		Assert.Contains("sound: playerSwitch", Host.Log);
		// After the switch this tap moves only the thief; the knight stays at (0,0).
		Play.Tap(2, 1);

		Assert.Equal((2, 1), Play.Cell(thief));
		Assert.Equal((0, 0), Play.Cell(knight));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HeroOutsideTheCameraGetsALocatorThatSwitchesToIt()
	{
		Player knight = null, thief = null;
		TestGame.Level(b =>
		{
			// The thief stands twenty tiles away from the knight so that it is outside the camera
			// view.
			for (int x = 0; x <= 1; x++) { b.Tile(x, 0); b.Tile(x + 20, 0); }
			knight = b.Hero(0, 0, Knight, Direction.Up);
			thief = b.Hero(20, 0, Thief, Direction.Up, start: false);
		});
		// Half a second of play lets the locator appear; there is just one, for the thief.
		Host.Run(0.5f);
		PlayerLocator locator = Assert.Single(Host.FindAll<PlayerLocator>());
		Assert.Equal("thief", locator.transform.Find("playerIcon").GetComponent<Image>().sprite.name);

		Session.Click("PlayerLocator.SelectPlayer");
		Host.Run(2f);

		Assert.True(thief.highlighted && !knight.highlighted);
		// After the switch the knight is now the far hero, so the single locator shows the knight
		// icon.
		Assert.Equal("knight", Assert.Single(Host.FindAll<PlayerLocator>()).transform.Find("playerIcon").GetComponent<Image>().sprite.name);
		Play.Tap(21, 0);
		Assert.Equal((21, 0), Play.Cell(thief));
		Assert.Empty(Host.Errors);
	}
}
