/*
 * Play holds the tap and board-reading helpers the play tests share, and the movement tests check
 * hero taps. A tap on a neighbouring tile moves the hero and starts the enemies' turn, while taps
 * off the neighbours, during the intro or with the menu open are ignored. A tap further along a
 * straight line walks there step by step, and a break in the line drops the target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Character.CharacterClass;

/// <summary>Taps and board reading shared by the play tests.</summary>
static class Play
{
	/// <summary>
	/// Positions are rounded to whole x and z, so a character still moving reads as the nearest
	/// cell.
	/// </summary>
	public static (int, int) Cell(Component c) => (Mathf.RoundToInt(c.transform.position.x), Mathf.RoundToInt(c.transform.position.z));
	public static Direction Facing(Component c) => DirectionUtils.GetDirection(c.transform.rotation);
	public static Animator Marker(string name) => Host.FindAll<Animator>().First(a => a.name == name);

	public static void Tap(int x, int z, float seconds = 1.5f)
	{
		// Session.Tap only issues the tap; running 1.5 s by default gives the hero and enemies
		// time to finish their moves.
		Session.Tap(x, z);
		Host.Run(seconds);
	}
}

public class MovementTests
{
	[Fact]
	public void TapOnNeighbourMovesHeroAndStartsTheEnemiesTurn()
	{
		Player hero = null;
		BasicEnemy patrol = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) { b.Tile(0, z); b.Tile(2, z); }
			hero = b.Hero(0, 0, Knight, Direction.Up);
			patrol = b.Enemy(2, 0, Knight, Direction.Up, Behavior.StraightLine);
		});

		Play.Tap(0, 1);

		Assert.Equal((0, 1), Play.Cell(hero));
		Assert.Equal((2, 1), Play.Cell(patrol));
		Assert.Contains("sound: characterRun", Host.Log);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TapIsIgnoredOffTheNeighboursDuringTheIntroAndWithTheMenuOpen()
	{
		Player hero = null;
		BasicEnemy patrol = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) { b.Tile(0, z); b.Tile(1, z); b.Tile(3, z); }
			hero = b.Hero(0, 0, Knight, Direction.Up);
			patrol = b.Enemy(3, 0, Knight, Direction.Up, Behavior.StraightLine);
		});

		// (1,1) is diagonal to the hero, so it is not a neighbour and the tap is ignored.
		Play.Tap(1, 1);
		GameManager.DoLevelIntro = true;
		Play.Tap(0, 1);
		GameManager.DoLevelIntro = false;
		GameManager.Instance.menuOpen = true;
		Play.Tap(0, 1);

		// None of the three taps moved the hero or started the patrol.
		Assert.Equal((0, 0), Play.Cell(hero));
		Assert.Equal((3, 0), Play.Cell(patrol));
		GameManager.Instance.menuOpen = false;
		Play.Tap(0, 1);
		Assert.Equal((0, 1), Play.Cell(hero));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TapThreeTilesAlongALineWalksThereStepByStep()
	{
		Player hero = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 3; z++) b.Tile(0, z);
			hero = b.Hero(0, 0, Knight, Direction.Up);
		});
		Animator marker = Play.Marker("PlayerDestination");

		// Session.Tap does not run time, so the destination marker can be checked before the hero
		// starts walking.
		Session.Tap(0, 3);
		Assert.True(marker.GetBool("Active"));
		Assert.Equal((0, 3), Play.Cell(marker));
		var visited = new List<(int, int)> { (0, 0) };
		for (int i = 0; i < 180; i++)
		{
			Host.Frame();
			// A cell is recorded only while the hero stands still, so each step must stop on its
			// tile before the next.
			if (!hero.IsMoving() && !visited.Contains(Play.Cell(hero))) visited.Add(Play.Cell(hero));
		}

		Assert.Equal(new[] { (0, 0), (0, 1), (0, 2), (0, 3) }, visited);
		Assert.False(marker.GetBool("Active"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BreakInTheLineDropsTheTarget()
	{
		Player hero = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 3; z++) b.Tile(0, z);
			hero = b.Hero(0, 0, Knight, Direction.Up);
			// Separating (0,2) from (0,3) breaks the line, so the tap on (0,3) is ignored.
			b.Separate(0, 2, 0, 3);
		});

		Play.Tap(0, 3);
		Assert.Equal((0, 0), Play.Cell(hero));

		MoveWaypoint bridge = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); b.Tile(0, 1); b.Tile(0, 3);
			// The bridge fills the gap at (0,2) until the floor switch at (0,1) sends it to (5,2).
			bridge = b.Mover(0, 2, 5, 2);
			b.FloorSwitch(0, 1, bridge);
			hero = b.Hero(0, 0, Knight, Direction.Up);
		});
		Animator marker = Play.Marker("PlayerDestination");

		Play.Tap(0, 3, 3f);

		// Stepping on the switch moves the bridge away, so the walk stops at (0,1) and the marker
		// is cleared.
		Assert.Equal((0, 1), Play.Cell(hero));
		Assert.Equal((5, 2), Play.Cell(bridge));
		Assert.False(marker.GetBool("Active"));
		Assert.Empty(Host.Errors);
	}
}
