/*
 * Checks which classes can kill which, and at what distance, and that a separation between two
 * tiles blocks a melee stab.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Character.CharacterClass;

public class KillRulesTests
{
	static readonly Character.CharacterClass[] Classes = { Knight, Thief, Wizard };

	[Fact]
	public void EachClassKillsByRange()
	{
		var pairs = new List<(Character victim, Character attacker, int range)>();
		TestGame.Level(b =>
		{
			// The hero gets its own tile well below the rows of test pairs.
			b.Tile(0, -2);
			b.Hero(0, -2, Knight, Direction.Up);
			// z numbers the 18 combinations of victim, attacker and range (3 × 3 × 2); each gets
			// its own row at z * 2, so rows never touch.
			int z = 0;
			foreach (var victim in Classes)
				foreach (var attacker in Classes)
					for (int range = 1; range <= 2; range++, z++)
					{
						for (int x = 0; x <= range; x++) b.Tile(x, z * 2);
						var v = b.Enemy(0, z * 2, victim, Direction.Up, Behavior.DontMove);
						var a = b.Enemy(range, z * 2, attacker, Direction.Up, Behavior.DontMove);
						pairs.Add((v, a, range));
					}
		});

		// Verdict makes a three-letter string for one victim class and range: the attacker's
		// initial when CanBeKilledBy holds, '-' otherwise, in the order the pairs were added. For
		// example, Verdict(Knight, 2) is "--W" because only a wizard kills a knight from two
		// tiles.
		string Verdict(Character.CharacterClass victim, int range) => string.Concat(pairs
			.Where(p => p.victim.characterClass == victim && p.range == range)
			.Select(p => p.victim.CanBeKilledBy(p.attacker) ? p.attacker.characterClass.ToString()[0] : '-'));
		// Attackers in the order knight, thief, wizard.
		Assert.Equal("KT-", Verdict(Knight, 1));
		Assert.Equal("--W", Verdict(Knight, 2));
		Assert.Equal("KT-", Verdict(Thief, 1));
		Assert.Equal("-TW", Verdict(Thief, 2));
		Assert.Equal("KT-", Verdict(Wizard, 1));
		Assert.Equal("-TW", Verdict(Wizard, 2));
	}

	[Fact]
	public void ThiefCannotStabAKnightAcrossAnUnlinkedTile()
	{
		Character knight = null, thief = null;
		TestGame.Level(b =>
		{
			b.Tile(0, 0); b.Tile(1, 0);
			b.Separate(0, 0, 1, 0);
			knight = b.Hero(0, 0, Knight, Direction.Up);
			thief = b.Enemy(1, 0, Thief, Direction.Left, Behavior.DontMove);
		});

		// The thief's stab is blocked across the separated pair of tiles, while the knight still
		// counts as able to kill the thief.
		Assert.False(knight.CanBeKilledBy(thief));
		Assert.True(thief.CanBeKilledBy(knight));
	}
}
