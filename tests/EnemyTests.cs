/*
 * Checks how enemies take their turn after a hero tap: the next step of each movement behaviour, a
 * follower spotting and trailing the hero, the order enemies move in within one turn, and enemy
 * kills that reload the level. Each test builds a small grid with TestGame.Level and taps a tile
 * through Play.Tap, which also runs time so the turn can finish. It then reads positions and
 * facings with Play.Cell and Play.Facing. Every test ends by asserting that Host.Errors is empty,
 * so any logged error fails it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Character.CharacterClass;

public class EnemyTests
{
	[Fact]
	public void EachBehaviorTakesItsNextStep()
	{
		BasicEnemy straight = null, left = null, right = null, still = null;
		TestGame.Level(b =>
		{
			// The hero's column is at x = 0 and each enemy gets its own island at x = 3, 6, 10 and
			// 13, far enough apart that no two characters meet.
			for (int z = 0; z <= 4; z++) b.Tile(0, z);
			b.Tile(3, 0); b.Tile(3, 1);
			// The side tiles at (5,1) and (7,1) around the cell ahead let the turning enemies show
			// which way they turned; (9,1) and (11,1) below do the same.
			b.Tile(6, 0); b.Tile(6, 1); b.Tile(5, 1); b.Tile(7, 1);
			b.Tile(10, 0); b.Tile(10, 1); b.Tile(9, 1); b.Tile(11, 1);
			b.Tile(13, 0); b.Tile(13, 1);
			b.Hero(0, 0, Knight, Direction.Up);
			straight = b.Enemy(3, 0, Wizard, Direction.Up, Behavior.StraightLine);
			left = b.Enemy(6, 0, Wizard, Direction.Up, Behavior.TurnLeft);
			right = b.Enemy(10, 0, Wizard, Direction.Up, Behavior.TurnRight);
			still = b.Enemy(13, 0, Wizard, Direction.Up, Behavior.DontMove);
		});

		Play.Tap(0, 1);
		// After one tap the straight-line enemy stands on the last tile of its strip and faces
		// back down, the turners arrive at the crossing facing left and right, and the DontMove
		// enemy stays.
		Assert.Equal(new[] { (3, 1), (6, 1), (10, 1), (13, 0) }, new[] { straight, left, right, still }.Select(Play.Cell));
		Assert.Equal(new[] { Direction.Down, Direction.Left, Direction.Right, Direction.Up }, new[] { straight, left, right, still }.Select(Play.Facing));
		Play.Tap(0, 2);
		// On the second tap the straight-line enemy walks back to (3,0) and the turners step onto
		// the side tiles they now face, (5,1) and (11,1).
		Assert.Equal(new[] { (3, 0), (5, 1), (11, 1), (13, 0) }, new[] { straight, left, right, still }.Select(Play.Cell));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FollowerSpotsTheHeroTwoTilesAheadAndTrailsIt()
	{
		BasicEnemy follower = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 3; z++) b.Tile(0, z);
			for (int x = 1; x <= 3; x++) b.Tile(x, 1);
			b.Hero(0, 0, Knight, Direction.Up);
			// The follower starts at (0,3) facing down; once the hero reaches (0,1) it stands two
			// tiles ahead of the follower.
			follower = b.Enemy(0, 3, Knight, Direction.Down, Behavior.FollowPlayer);
		});

		Play.Tap(0, 1);
		Assert.True(follower.IsFollowingPlayer());
		Assert.Contains("sound: exclamationMark", Host.Log);
		// Tracing the trail: the hero goes (1,1), (2,1), (3,1) and the follower goes (0,2), (0,1),
		// (1,1), so it walks the hero's path two cells behind.
		Play.Tap(1, 1);
		Assert.Equal((0, 2), Play.Cell(follower));
		Play.Tap(2, 1);
		Assert.Equal((0, 1), Play.Cell(follower));
		Play.Tap(3, 1);
		Assert.Equal((1, 1), Play.Cell(follower));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemiesMoveFollowersFirstThenByXThenZ()
	{
		BasicEnemy byX = null, byZ = null, follower = null, chain = null;
		TestGame.Level(b =>
		{
			for (int x = 0; x <= 3; x++) b.Tile(x, 0);
			b.Tile(1, 1); b.Tile(2, -1);
			for (int z = -1; z <= 1; z++) b.Tile(6, z);
			for (int x = 9; x <= 11; x++) b.Tile(x, 0);
			for (int x = 13; x <= 15; x++) b.Tile(x, 0);
			// Each pair heads for the same tile; the one created first would win in scene order.
			b.Enemy(2, -1, Wizard, Direction.Up, Behavior.StraightLine);
			b.Enemy(11, 0, Wizard, Direction.Left, Behavior.StraightLine);
			// byX at x = 9 and the enemy at x = 11 both head for (10,0); byX moves first because
			// it has the lower x.
			byX = b.Enemy(9, 0, Wizard, Direction.Right, Behavior.StraightLine);
			b.Enemy(6, 1, Wizard, Direction.Down, Behavior.StraightLine);
			// With equal x at 6, byZ at z = -1 moves before the enemy at z = 1 and takes (6,0).
			byZ = b.Enemy(6, -1, Wizard, Direction.Up, Behavior.StraightLine);
			// A line of two: the one behind moves once the one ahead has gone.
			chain = b.Enemy(13, 0, Wizard, Direction.Right, Behavior.StraightLine);
			b.Enemy(14, 0, Wizard, Direction.Right, Behavior.StraightLine);
			b.Hero(1, 0, Knight, Direction.Up);
			// The hero at (1,0) is two tiles ahead of this enemy facing left, so it already
			// follows when the level starts.
			follower = b.Enemy(3, 0, Wizard, Direction.Left, Behavior.FollowPlayer);
		});
		Assert.True(follower.IsFollowingPlayer());

		Play.Tap(1, 1);

		// The chain enemy ends on (14,0), the cell its leader left, even though x order would move
		// it before the leader.
		Assert.Equal(new[] { (10, 0), (6, 0), (2, 0), (14, 0) }, new[] { byX, byZ, follower, chain }.Select(Play.Cell));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyKillsTheHeroInMeleeOrFromAfarAndTheLevelReloads()
	{
		// The knight waits at z = 2, next to (0,1), and the wizard waits at z = 3, two tiles from
		// it, so one tap kills in melee in one case and from afar in the other.
		foreach (var (attacker, z, sound) in new[] { (Knight, 2, "swordSlash"), (Wizard, 3, "magicSpell") })
		{
			Player hero = null;
			TestGame.Level(b =>
			{
				for (int i = 0; i <= 3; i++) b.Tile(0, i);
				hero = b.Hero(0, 0, Knight, Direction.Up);
				b.Enemy(0, z, attacker, Direction.Down, Behavior.DontMove);
			});
			Player first = hero;

			Play.Tap(0, 1);
			Assert.True(first.IsDead() && GameManager.Instance.IsPlayerDead());
			Assert.Contains("sound: " + sound, Host.Log);
			// Three seconds lets the death play out and the scene reload.
			Host.Run(3f);

			// The builder callback runs again on reload and assigns hero anew, so a different
			// instance shows the level was rebuilt.
			Assert.NotSame(first, hero);
			Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
			Assert.Equal((0, 0), Play.Cell(hero));
			Assert.False(GameManager.Instance.IsPlayerDead());
			Assert.Empty(Host.Errors);
		}
	}
}
