/*
 * Checks level mechanisms: levers and floor switches moving a tile between two cells and relinking
 * it with its neighbours, a rotating tile turning its rider, breakable tiles, collectibles, and
 * the colours a lever shares with its targets. Each test builds the mechanism with the builder and
 * triggers it through Play.Tap. The wait is usually longer than the default so a moving tile can
 * finish. The test then reads cells, tile links, switch state and the log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Character.CharacterClass;

public class MechanismTests
{
	[Fact]
	public void LeverMovesItsTileToTheFarEndAndBackRelinkingItAtEachEnd()
	{
		MoveWaypoint bridge = null;
		Waypoint near = null, below = null;
		Player hero = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); near = b.Tile(1, 0); b.Tile(3, 0);
			// The bridge starts at (2,-2), linked to below at (2,-3), and moves to (2,0), the gap
			// between near at (1,0) and the tile at (3,0).
			bridge = b.Mover(2, -2, 2, 0);
			below = b.Tile(2, -3); b.Tile(3, -2);
			// The bridge and (3,-2) are neighbours but unlinked at the start.
			b.Separate(2, -2, 3, -2);
			// The handle stands ahead of the hero and a little to its left.
			b.Lever(0, 0, bridge).GetComponentInChildren<MeshRenderer>().transform.position = new Vector3(-0.2f, 0f, 0.5f);
			hero = b.Hero(0, 0, Knight, Direction.Right);
		});
		Waypoint tile = bridge.GetComponent<Waypoint>();

		// Tapping the hero's own tile pulls the lever under it; the handle lies mostly along +z,
		// so the hero turns to face up.
		Play.Tap(0, 0, 2f);
		Assert.Contains("sound: leverActivated", Host.Log);
		Assert.Equal(Direction.Up, Play.Facing(hero));
		Assert.Equal((2, 0), Play.Cell(bridge));
		// At the far end the bridge links to both neighbours, and below loses its link up.
		Assert.True(near.waypointRight == tile && tile.waypointLeft == near && tile.waypointRight != null);
		Assert.Null(below.waypointUp);

		Play.Tap(0, 0, 2f);
		Assert.Equal((2, -2), Play.Cell(bridge));
		Assert.Null(near.waypointRight);
		// Back at the start the bridge's link down to below is restored.
		Assert.Same(below, tile.waypointDown);
		// Unlinked at the start, so not relinked on return.
		Assert.Null(tile.waypointRight);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RotatingTileTurnsItsOccupantByAQuarterAndAnEnemyTurnedToTheHeroAttacks()
	{
		Player hero = null;
		RotateWaypoint turntable = null;
		BasicEnemy rider = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); b.Tile(1, 0);
			turntable = b.Rotator(2, 0);
			b.Lever(0, 0, turntable);
			hero = b.Hero(0, 0, Knight, Direction.Up);
			// The wizard rides the turntable two tiles from the hero, facing right, away from it.
			rider = b.Enemy(2, 0, Wizard, Direction.Right, Behavior.DontMove);
		});

		Play.Tap(0, 0, 2f);
		// Each pull turns the rider a quarter, from right to down, and the turntable turns with
		// it.
		Assert.Equal(Direction.Down, Play.Facing(rider));
		Assert.Equal(Direction.Right, Play.Facing(turntable));
		Assert.False(hero.IsDead());
		Play.Tap(0, 0, 2f);
		Assert.Equal(Direction.Left, Play.Facing(rider));
		// After the second quarter turn the wizard faces left toward the hero two tiles away,
		// within its range, and kills it.
		Assert.True(hero.IsDead());
		Assert.Contains("sound: magicSpell", Host.Log);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FloorSwitchFiresOnArrivalAndAgainOnLeaving()
	{
		Switch plate = null;
		MoveWaypoint block = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			// The block starts at (3,0); each firing of the plate sends it to its other end.
			block = b.Mover(3, 0, 3, 2);
			plate = b.FloorSwitch(0, 1, block);
			b.Hero(0, 0, Knight, Direction.Up);
		});

		Play.Tap(0, 1, 2f);
		Assert.True(plate.isActivated);
		Assert.Equal((3, 2), Play.Cell(block));
		// Leaving the plate fires it again and the block returns to (3,0).
		Play.Tap(0, 2, 2f);
		Assert.False(plate.isActivated);
		Assert.Equal((3, 0), Play.Cell(block));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FloorSwitchStaysDownUnderAStartingCharacterAndWhileAnotherHeadsThere()
	{
		Switch plate = null;
		MoveWaypoint block = null;
		BasicEnemy walker = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) { b.Tile(0, z); b.Tile(1, z); }
			block = b.Mover(3, 0, 3, 2);
			plate = b.FloorSwitch(0, 1, block);
			// The hero starts on the plate, so it is down from the first frame.
			b.Hero(0, 1, Knight, Direction.Up);
			walker = b.Enemy(0, 2, Wizard, Direction.Down, Behavior.StraightLine);
		});
		Assert.True(plate.isActivated);

		// The hero steps off as the walker heads onto the plate, so it stays down and the block
		// does not move.
		Play.Tap(1, 1, 2f);
		Assert.Equal((0, 1), Play.Cell(walker));
		Assert.True(plate.isActivated);
		Assert.DoesNotContain("sound: blockMoving", Host.Log);
		Play.Tap(1, 2, 2f);
		Assert.Equal((0, 0), Play.Cell(walker));
		// When the walker leaves, the plate releases and fires once, moving the block from (3,0)
		// to (3,2).
		Assert.False(plate.isActivated);
		Assert.Equal((3, 2), Play.Cell(block));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KillOnAFloorSwitchFiresItOnlyFromAfarEvenWhileAnotherHeadsThere()
	{
		foreach (var (attacker, fired) in new[] { (Wizard, true), (Knight, false) })
		{
			Switch plate = null;
			BasicEnemy guard = null;
			TestGame.Level(b =>
			{
				for (int z = 0; z <= 3; z++) b.Tile(0, z);
				plate = b.FloorSwitch(0, 2, b.Mover(3, 0, 3, 2));
				// The wizard starts two tiles from the guard and the knight one, each at its
				// killing range.
				b.Hero(0, attacker == Knight ? 1 : 0, attacker, Direction.Up);
				guard = b.Enemy(0, 2, Thief, Direction.Up, Behavior.DontMove);
				// This walker heads for the plate during the same turn the guard dies.
				b.Enemy(0, 3, Wizard, Direction.Down, Behavior.StraightLine);
			});

			Play.Tap(0, 2, 4f);

			Assert.True(guard.IsDead());
			// A wizard's kill from afar releases the plate once even though the walker is heading
			// there; a knight's melee kill leaves it down with no block sound.
			Assert.Equal(!fired, plate.isActivated);
			Assert.Equal(fired ? 1 : 0, Host.Log.Count(l => l == "sound: blockMoving"));
			Assert.Empty(Host.Errors);
		}
	}

	[Fact]
	public void BreakableTileDropsOnTheSecondArrivalAndTheHeroFalls()
	{
		Player hero = null;
		Waypoint cracked = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); b.Tile(0, 2);
			// The cracked tile starts with two hit points and loses one on each arrival.
			cracked = b.Tile(0, 1, hitPoints: 2);
			hero = b.Hero(0, 0, Knight, Direction.Up);
		});
		Player first = hero;

		Play.Tap(0, 1);
		Play.Tap(0, 2);
		Assert.Equal(1, cracked.hitPoints);
		Assert.False(first.IsDead());
		// below is read now because the break clears its link up.
		Waypoint below = cracked.waypointDown;
		// The second arrival drops hit points to 0, the tile breaks and the hero falls and dies.
		Play.Tap(0, 1, 1f);

		Assert.Equal(0, cracked.hitPoints);
		Assert.True(first.IsDead());
		Assert.Null(below.waypointUp);
		Assert.Contains("sound: blockBreaking", Host.Log);
		Host.Run(2f);
		// The reload runs the builder again, which assigns a new hero.
		Assert.NotSame(first, hero);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CollectibleIsCollectedOnce()
	{
		Collectible gem = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			gem = b.Collectible(0, 1);
			b.Hero(0, 0, Knight, Direction.Up);
		});
		GameObject model = gem.transform.Find("Model").gameObject, particles = gem.transform.Find("Particles").gameObject;

		Play.Tap(0, 1, 1f);
		// On collection the model hides and the particles play; three seconds later the particles
		// are off.
		Assert.True(particles.activeSelf && !model.activeSelf);
		Host.Run(3f);
		Assert.False(particles.activeSelf);
		Play.Tap(0, 2);
		// Coming back onto the tile does not start the particles again.
		Play.Tap(0, 1);

		Assert.False(particles.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EachLeverAndItsTargetsGetOneColourAndTheLeverUnderTheHeroOscillates()
	{
		Switch near = null, far = null;
		MoveWaypoint block = null;
		RotateWaypoint turntable = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); b.Tile(1, 0); b.Tile(4, 0);
			turntable = b.Rotator(5, 0);
			block = b.Mover(6, 0, 6, 2);
			far = b.Lever(4, 0, turntable);
			near = b.Lever(0, 0, block);
			b.Hero(1, 0, Knight, Direction.Up);
		});
		var (orange, blue) = (new Color(1f, 0.5f, 0f), new Color(0.3f, 0.6f, 1f));
		SpriteRenderer arrow = block.GetComponent<WaypointConnectors>().moveDirection.GetComponent<SpriteRenderer>();
		// The near lever, its block and the block's move arrow share orange; the far lever and the
		// turntable share blue.
		Assert.Equal(new[] { orange, orange, orange, blue, blue }, new[] { near.coloredSprite.color, block.coloredSprite.color, arrow.color, far.coloredSprite.color, turntable.coloredSprite.color });

		// Tapping (0,0) moves the hero from (1,0) onto the near lever's tile.
		Play.Tap(0, 0);
		var alphas = new List<float>();
		for (int i = 0; i < 60; i++, Host.Frame())
		{
			alphas.Add(near.coloredSprite.color.a);
			Assert.Equal(near.coloredSprite.color, block.coloredSprite.color);
		}
		// Over 60 frames the lever's alpha swings below 0.2 and above 0.9 while its red stays
		// orange, and the block mirrors every frame.
		Assert.True(alphas.Min() < 0.2f && alphas.Max() > 0.9f);
		Assert.Equal(orange.r, near.coloredSprite.color.r);
		// Once the hero steps off, both levers are back to their steady colours.
		Play.Tap(1, 0);
		Assert.Equal(orange, near.coloredSprite.color);
		Assert.Equal(blue, far.coloredSprite.color);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TargetsOwnColourWinsAndLeversBeyondTheColoursStayWhite()
	{
		var levers = new List<Switch>();
		var targets = new List<RotateWaypoint>();
		TestGame.Level(b =>
		{
			b.Tile(0, -2);
			b.Hero(0, -2, Knight, Direction.Up);
			// Building from x = 3 down with Insert(0) leaves both lists in ascending x order.
			for (int x = 3; x >= 0; x--)
			{
				b.Tile(x, 0);
				targets.Insert(0, b.Rotator(x, 2));
				levers.Insert(0, b.Lever(x, 0, targets[0]));
			}
			targets[1].coloredSprite.color = Color.green;
		});

		// Lever 1 and its target take the target's own green; lever 3 is past the palette, stays
		// white and logs a warning.
		var expected = new[] { new Color(1f, 0.5f, 0f), Color.green, new Color(0.8f, 0.3f, 0.9f), Color.white };
		Assert.Equal(expected, levers.Select(l => l.coloredSprite.color));
		Assert.Equal(expected, targets.Select(t => t.coloredSprite.color));
		Assert.Contains(Host.Log, l => l.StartsWith("Warning: Ran out of colors"));
		Assert.Empty(Host.Errors);
	}
}
