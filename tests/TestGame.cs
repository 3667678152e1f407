using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test as a fresh run of the game: no objects, its own data folder, default statics.</summary>
public static class TestGame
{
	public static void Fresh()
	{
		Host.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		GameManager.DoLevelIntro = false;
		GameManager.SetGameSpeedMultiplier(1f);
		Advertisement.result = ShowResult.Finished;
		ForgetProgress();
	}

	/// <summary>Drops the loaded progress, as a new start of the game would.</summary>
	public static void ForgetProgress() =>
		typeof(PlayerDataSaveLoad).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

	/// <summary>Loads a level built by the given builder as build index 1, after the main menu.</summary>
	public static void Level(Action<LevelBuilder> build)
	{
		Fresh();
		Host.SetBuildSettings(Scenes.MainMenu, () => { var b = new LevelBuilder(); build(b); b.Build(); });
		SceneManager.LoadScene(1);
		Host.Frame();
		Host.Frame();
	}
}
