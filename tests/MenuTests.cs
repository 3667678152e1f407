/*
 * Checks the main menu and level selection: the New Game or Continue label, speed reset, intro
 * sound and title colour sweep, which level Continue loads, the ad on every twentieth level load,
 * level entry states, and the level-select and quit panels. Menu and Press are also used by
 * PauseMenuTests. Session.Execute returns a text dump of the game state, which the tests search.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>A new start of the game on the main menu, with the given level saved as the last cleared one.</summary>
	internal static Session Menu(int cleared = 0)
	{
		TestGame.Fresh();
		// A cleared value of 0 leaves the save untouched, as on a first start.
		if (cleared > 0) PlayerDataSaveLoad.Instance.SetClearedLevel(cleared);
		var session = new Session();
		session.Start();
		return session;
	}

	/// <summary>Presses and releases the mouse at a screen point, then settles.</summary>
	internal static string Press(float x, float y)
	{
		// The press and the release fall in separate frames, so the click is seen as a full mouse
		// press.
		Input.SetMouse(new Vector3(x, y), true);
		Host.Frame();
		Input.SetMouse(new Vector3(x, y), false);
		Host.Frame();
		Session.Settle();
		return Session.State(true);
	}

	static Text Label(string name) => Host.FindAll<Text>().First(t => t.name == name);

	[Fact]
	public void MenuOffersNewGameOrContinueResetsSpeedPlaysIntroAndSweepsTheTitle()
	{
		TestGame.Fresh();
		// The speed is set to 3 before the menu loads, to show that the menu resets it to 1.
		GameManager.SetGameSpeedMultiplier(3f);
		Host.SetBuildSettings(Scenes.BuildSettings);
		SceneManager.LoadScene(0);
		Host.Frame();
		Host.Frame();
		Assert.Equal("New Game", Label("NewGameContinue").text);
		Assert.Equal(1f, GameManager.GetGameSpeedMultiplier());
		Assert.Contains("sound: menuIntro", Host.Log);

		var early = new HashSet<string>();
		var sweep = new HashSet<string>();
		for (int i = 0; i < 300; i++)
		{
			Host.Frame();
			(Time.time < 2.4f ? early : sweep).Add(Label("Title").text);
		}
		Assert.Equal(new[] { "Tactics Puzzle" }, early);
		Assert.Contains("Tactics <color=#FFCC00>P</color>uzzle", sweep);
		// "Tactics Puzzle" has 13 letters besides the space; one highlighted variant for each
		// letter, plus the plain title, gives 14 texts.
		Assert.Equal(14, sweep.Count);
		Assert.Equal("Tactics Puzzle", Label("Title").text);

		PlayerDataSaveLoad.Instance.SetClearedLevel(1);
		SceneManager.LoadScene(0);
		Host.Frame();
		Host.Frame();
		Assert.Equal("Continue", Label("NewGameContinue").text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TitleSweepSkipsSpacesAndRichTextTags()
	{
		TestGame.Fresh();
		var title = new GameObject("Title").AddComponent<Text>();
		title.text = "<b>Hi</b> X";
		title.gameObject.AddComponent<GameTitleColorAnimator>();
		var seen = new HashSet<string>();
		for (int i = 0; i < 300; i++)
		{
			Host.Frame();
			seen.Add(title.text);
		}

		// Only H, i and X are highlighted; the space and the <b> tags are skipped, and the colour
		// tag wraps just the letter inside the bold tag.
		Assert.Equal(new[] { "<b>Hi</b> X", "<b><color=#000000>H</color>i</b> X", "<b>H<color=#000000>i</color></b> X", "<b>Hi</b> <color=#000000>X</color>" }, seen);
	}

	[Fact]
	public void ContinueLoadsTheLevelAfterTheLastClearedOneOrTheLastLevelAgain()
	{
		// After clearing level 1, Continue loads level 2; after clearing level 3, the last in the
		// build, it loads level 3 again.
		foreach ((int cleared, int level) in new[] { (1, 2), (3, 3) })
		{
			string state = Menu(cleared).Execute("click MainMenuManager.ContinueGame");
			Assert.StartsWith("scene " + level + " ", state);
			Assert.Contains("log: analytics: level start Level " + level, state);
			Assert.Empty(Host.Errors);
		}
	}

	[Fact]
	public void TwentiethLevelLoadShowsAnAdAndRestartsTheCount()
	{
		Session session = Menu();
		// With the count at 18, Continue makes it the 19th load, with no ad.
		PlayerPrefs.SetInt("LEVEL_LOAD_COUNT", 18);
		Assert.DoesNotContain("log: ad:", session.Execute("click MainMenuManager.ContinueGame"));
		Assert.Equal(19, PlayerPrefs.GetInt("LEVEL_LOAD_COUNT"));

		// Retry is the 20th load, so an ad plays, analytics logs it and the count goes back to 0.
		string state = session.Execute("click LevelMenuManager.Retry");
		Assert.Contains("log: ad: video Finished", state);
		Assert.Contains("log: analytics: Ad viewed", state);
		Assert.Equal(0, PlayerPrefs.GetInt("LEVEL_LOAD_COUNT"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ProgressBeyondTheBuildSendsContinueBackToTheMenuUncounted()
	{
		// Level 5 is past the build, so Continue stays on scene 0 and never writes the load count.
		string state = Menu(5).Execute("click MainMenuManager.ContinueGame");

		Assert.StartsWith("scene 0 ", state);
		Assert.DoesNotContain("level start", state);
		Assert.False(PlayerPrefs.HasKey("LEVEL_LOAD_COUNT"));
	}

	[Fact]
	public void LevelEntriesShowClearedUnlockedAndLockedAndLoadTheirLevel()
	{
		string fresh = Menu().Execute("click MainMenuManager.ToggleLevelSelect");
		// With nothing cleared, levels 1 and 2 are playable and level 3 is locked; clearing level
		// 1 unlocks level 3.
		Assert.Contains("Level 1: unlocked\n  Level 2: unlocked\n  Level 3: locked (button hidden)\n", fresh);

		Session session = Menu(1);
		Assert.Contains("Level 1: cleared\n  Level 2: unlocked\n  Level 3: unlocked\n", session.Execute("click MainMenuManager.ToggleLevelSelect"));
		Color gold = Host.FindAll<LevelSelectionPanel>().First().GetComponentInChildren<Text>().color;
		// The cleared entry's text is gold: red 1, green 206/255, blue 0.
		Assert.Equal(new Color(1f, 206f / 255f, 0f), gold);

		// LoadLevel takes a zero-based index, so index 2 loads scene 3, level 3.
		string loaded = session.Execute("click LevelSelectionPanel.LoadLevel 2");
		Assert.StartsWith("scene 3 ", loaded);
		Assert.Contains("log: analytics: level start Level 3", loaded);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LevelSelectOpensAndClosesByToggleOrEscapeAndHoldsOffContinue()
	{
		Session session = Menu();
		Assert.Contains("open panels: LevelSelectPanel", session.Execute("click MainMenuManager.ToggleLevelSelect"));
		Assert.Contains("open panels: none", session.Execute("key Escape"));
		Assert.Contains("open panels: LevelSelectPanel", session.Execute("click MainMenuManager.ToggleLevelSelect"));
		// Continue does nothing while level select is open.
		Assert.StartsWith("scene 0 ", session.Execute("click MainMenuManager.ContinueGame"));
		Assert.Contains("open panels: none", session.Execute("click MainMenuManager.ToggleLevelSelect"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void QuitPanelOpensOnEscapeHidesOnEscapeClickOutsideOrDontQuitAndQuitQuits()
	{
		Session session = Menu();
		Assert.Contains("open panels: QuitPanel", session.Execute("key Escape"));
		Assert.Contains("open panels: none", session.Execute("key Escape"));
		Assert.Contains("open panels: QuitPanel", session.Execute("key Escape"));
		// A click at the centre lands on the panel and keeps it open; a click in the corner closes
		// it.
		Assert.Contains("open panels: QuitPanel", Press(960, 600));
		Assert.Contains("open panels: none", Press(100, 100));
		session.Execute("key Escape");
		// Continue also does nothing while the quit panel is open.
		Assert.StartsWith("scene 0 ", session.Execute("click MainMenuManager.ContinueGame"));
		Assert.Contains("open panels: none", session.Execute("click MainMenuManager.DontQuitGame"));

		session.Execute("click MainMenuManager.QuitGame");
		Assert.True(Host.QuitRequested);
		Assert.Empty(Host.Errors);
	}
}
