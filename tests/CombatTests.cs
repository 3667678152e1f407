/*
 * Builds tiny one-column levels through LevelBuilder, keeping the hero and enemies it returns,
 * then taps an enemy's cell and checks the kill rules between character classes: whether the enemy
 * is highlighted as a target, dies and is deactivated, where the hero ends up and which sound is
 * logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Character.CharacterClass;

public class CombatTests
{
	[Fact]
	public void KnightKillsAnAdjacentEnemyAndStepsIn()
	{
		Player hero = null;
		BasicEnemy guard = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			hero = b.Hero(0, 0, Knight, Direction.Up);
			guard = b.Enemy(0, 1, Thief, Direction.Up, Behavior.DontMove);
		});
		Assert.True(guard.highlighted);

		Play.Tap(0, 1, 4f);

		Assert.True(guard.IsDead());
		Assert.False(guard.gameObject.activeSelf);
		// A knight's kill moves it into the victim's cell, unlike the ranged classes below, whose
		// hero stays at (0,0).
		Assert.Equal((0, 1), Play.Cell(hero));
		Assert.Contains("sound: swordSlash", Host.Log);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThiefOrWizardKillsAHighlightedEnemyTwoTilesAway()
	{
		foreach (var (attacker, sound) in new[] { (Thief, "knifeThrown"), (Wizard, "magicSpell") })
		{
			Player hero = null;
			BasicEnemy guard = null;
			TestGame.Level(b =>
			{
				for (int z = 0; z <= 2; z++) b.Tile(0, z);
				hero = b.Hero(0, 0, attacker, Direction.Up);
				guard = b.Enemy(0, 2, Thief, Direction.Up, Behavior.DontMove);
			});
			Assert.True(guard.highlighted);

			int projectiles = Host.FindAll<MoveThrownObject>(true).Count();
			Session.Tap(0, 2);
			bool thrown = false;
			// The check runs before each frame, the first before any frame at all, and notes
			// whether a projectile was active at any point within 240 frames; the count with true
			// must then equal the one taken before the tap, so no projectile is left over.
			for (int i = 0; i < 240; i++, Host.Frame()) thrown |= Host.FindAll<MoveThrownObject>().Any();

			Assert.True(thrown);
			Assert.Equal(projectiles, Host.FindAll<MoveThrownObject>(true).Count());
			Assert.True(guard.IsDead());
			Assert.False(guard.gameObject.activeSelf);
			Assert.Equal((0, 0), Play.Cell(hero));
			Assert.Contains("sound: " + sound, Host.Log);
			Assert.Empty(Host.Errors);
		}
	}

	[Fact]
	public void EnemyProtectedByTheClassRulesIsNeitherHighlightedNorKilled()
	{
		// A knight two tiles away from a thief, across a gap; a wizard next to a wizard; a knight two tiles away from a knight.
		foreach (var (attacker, victim, gap) in new[] { (Thief, Knight, true), (Wizard, Wizard, false), (Knight, Knight, true) })
		{
			BasicEnemy guard = null;
			TestGame.Level(b =>
			{
				b.Tile(0, 0); b.Tile(0, 2);
				// Leaving out (0,1) puts a hole between hero and enemy; the wizard case keeps it
				// and places the enemy right next to the hero.
				if (!gap) b.Tile(0, 1);
				b.Hero(0, 0, attacker, Direction.Up);
				guard = b.Enemy(0, gap ? 2 : 1, victim, Direction.Up, Behavior.DontMove);
			});
			Assert.False(guard.highlighted);

			Play.Tap(0, gap ? 2 : 1, 4f);

			Assert.False(guard.IsDead());
			Assert.True(guard.gameObject.activeSelf);
		}
	}

	[Fact]
	public void CharacterInBetweenShieldsTheOneBehindFromAfar()
	{
		BasicEnemy behind = null;
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			b.Hero(0, 0, Wizard, Direction.Up);
			// This wizard is itself protected from the wizard hero, and because it stands in the
			// line, the thief two tiles away, which a wizard can otherwise hit, is no target
			// either.
			b.Enemy(0, 1, Wizard, Direction.Up, Behavior.DontMove);
			behind = b.Enemy(0, 2, Thief, Direction.Up, Behavior.DontMove);
		});
		Assert.False(behind.highlighted);

		Play.Tap(0, 2, 4f);

		Assert.False(behind.IsDead());
		Assert.Empty(Host.Errors);
	}
}
