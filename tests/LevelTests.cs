/*
 * Checks how a level ends and guides the player: reaching the goal saves the clear and loads the
 * next scene, or the menu after the last level; the tutorial marker and text follow the solution
 * steps; recording keeps every tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Character.CharacterClass;

public class LevelTests
{
	[Fact]
	public void GoalSavesTheLevelAndLoadsTheNextOneOrAfterTheLastTheMenu()
	{
		TestGame.Fresh();
		Action level = () =>
		{
			var b = new LevelBuilder();
			b.Tile(0, 0); b.Goal(0, 1); b.Tile(3, 0); b.Tile(3, 1);
			b.Hero(0, 0, Knight, Direction.Up);
			b.Enemy(3, 0, Wizard, Direction.Up, Behavior.StraightLine);
			b.Build();
		};
		// Scene 0 is the main menu and scenes 1 and 2 are both built from the same level action.
		Host.SetBuildSettings(Scenes.MainMenu, level, level);
		SceneManager.LoadScene(1);
		Host.Frame();

		// Stepping onto the goal clears the level before the patrol moves.
		Play.Tap(0, 1, 1f);
		Assert.True(GameManager.Instance.levelCleared);
		// The goal ends the turn: the patrol stays.
		Assert.Equal((3, 0), Play.Cell(Host.FindAll<BasicEnemy>().Single()));
		// Two seconds let the clear be saved, analytics logged and scene 2 loaded.
		Host.Run(2f);
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(1));
		Assert.Contains("analytics: level end Level 1", Host.Log);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		// Ten seconds let the level intro finish, so DoLevelIntro is false and taps are accepted
		// again.
		Host.Run(10f);
		Assert.False(GameManager.DoLevelIntro);

		Play.Tap(0, 1, 3f);
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(2));
		// Level 2 is the last scene in the build, so clearing it loads scene 0.
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TutorialMarkerShowsTheFirstStepAndMovesOnWhenItIsDone()
	{
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			b.Hero(0, 0, Knight, Direction.Up);
			// The two solution cells pair with the two tutorial lines added below.
			b.Steps(0, 1, 0, 2);
			b.tutorial.AddRange(new[] { "Walk.", "Walk again." });
		});
		Host.Frame();
		Animator marker = Play.Marker("SolutionNextStep");
		Text text = Host.FindAll<Text>().First(t => t.name == "TutorialText");
		Assert.True(marker.GetBool("Active"));
		// The marker sits on the first solution cell, (0,1), raised 0.04 on y.
		Assert.Equal(new Vector3(0, 0.04f, 1), marker.transform.position);
		Assert.Equal("Walk.", text.text);

		Play.Tap(0, 1);

		Assert.True(marker.GetBool("Active"));
		Assert.Equal(new Vector3(0, 0.04f, 2), marker.transform.position);
		Assert.Equal("Walk again.", text.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RecordingAddsEachTap()
	{
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 1; z++) b.Tile(0, z);
			b.Hero(0, 0, Knight, Direction.Up);
		});
		LevelSolutionManager.Instance.isRecording = true;

		Play.Tap(0, 1);
		// (3,3) is not on the board, yet it is still recorded: recording keeps each tap whether or
		// not the hero moves.
		Play.Tap(3, 3);

		// The recorded solution is only kept in the serialized field the editor shows.
		var steps = (List<Vector3>)typeof(LevelSolutionManager).GetField("levelSolution", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LevelSolutionManager.Instance);
		Assert.Equal(new[] { new Vector3(0, 0, 1), new Vector3(3, 0, 3) }, steps);
	}
}
