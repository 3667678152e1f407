/*
 * Checks the in-level pause menu: opening and closing it by button, by clicking outside and by
 * Escape; Retry and MainMenu; speed and sound settings kept across a reload; the game rules panel;
 * taps blocked while it is open; and the menu closing itself on a clear or a death. Level1 starts
 * on the main menu and continues into level 1, so these tests run in a built scene rather than a
 * test grid.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Character.CharacterClass;

public class PauseMenuTests
{
	static Session Level1()
	{
		Session session = MenuTests.Menu();
		session.Execute("click MainMenuManager.ContinueGame");
		return session;
	}

	/// <summary>
	/// The true argument is needed to find PauseMenu while it is inactive, as it is before the menu
	/// first opens.
	/// </summary>
	static T Widget<T>(string name) where T : Component => Host.FindAll<T>(true).First(w => w.name == name);

	[Fact]
	public void PauseMenuOpensAndClosesByButtonClickOutsideAndEscape()
	{
		Session session = Level1();
		Assert.False(Widget<RectTransform>("PauseMenu").gameObject.activeSelf);
		string open = session.Execute("click LevelMenuManager.ToggleMenu");
		Assert.Contains("menu open: yes", open);
		Assert.Contains("open panels: PauseMenu", open);
		Assert.Contains("menu open: no", session.Execute("click LevelMenuManager.ToggleMenu"));

		session.Execute("click LevelMenuManager.ToggleMenu");
		// A click at the screen centre lands on the menu and keeps it open; a click in the corner
		// closes it.
		Assert.Contains("menu open: yes", MenuTests.Press(960, 540));
		Assert.Contains("menu open: no", MenuTests.Press(100, 100));
		session.Execute("click LevelMenuManager.ToggleMenu");
		Assert.Contains("open panels: none", session.Execute("key Escape"));
		Assert.False(Widget<RectTransform>("PauseMenu").gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RetryReloadsTheLevelAndMainMenuLoadsSceneZero()
	{
		Session session = Level1();
		Assert.Contains("hero: Knight at (0,1)", session.Execute("tap 0 1"));
		session.Execute("click LevelMenuManager.ToggleMenu");
		string retried = session.Execute("click LevelMenuManager.Retry");
		Assert.StartsWith("scene 1 ", retried);
		Assert.Contains("hero: Knight at (0,0)", retried);
		Assert.Contains("menu open: no", retried);
		Assert.Contains("log: analytics: level start Level 1", retried);

		session.Execute("click LevelMenuManager.ToggleMenu");
		Assert.StartsWith("scene 0 (main menu)", session.Execute("click LevelMenuManager.MainMenu"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SpeedSliderAndSoundTogglesApplyAndAreReadBackByTheNextMenu()
	{
		Session session = Level1();
		session.Execute("click LevelMenuManager.ToggleMenu");
		Assert.Contains("| speed 2 |", session.Execute("slide GameSpeed 2"));
		// Turning sound effects off plays no click; turning them back on plays menuClick.
		Assert.DoesNotContain("sound:", session.Execute("toggle SoundFX"));
		Assert.Equal(1, PlayerPrefs.GetInt("FX_DISABLED"));
		session.Execute("toggle Music");
		Assert.Equal(1, PlayerPrefs.GetInt("MUSIC_DISABLED"));
		// Turning the music off silences the sound manager's audio source.
		Assert.Equal(0f, SoundManager.Instance.GetComponent<AudioSource>().volume);
		Assert.Contains("sound: menuClick", session.Execute("toggle SoundFX"));
		Assert.Equal(0, PlayerPrefs.GetInt("FX_DISABLED"));

		string retried = session.Execute("click LevelMenuManager.Retry");
		// After Retry the new menu must read the saved settings back: effects on, music off, speed
		// 2.
		Assert.Single(Regex.Matches(retried, "sound: menuClick"));
		Assert.True(Widget<Toggle>("SoundFX").isOn);
		Assert.False(Widget<Toggle>("Music").isOn);
		Assert.Equal(2f, Widget<Slider>("GameSpeed").value);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GameRulesShowTheirContentAndEscapeClosesThemBeforeTheMenu()
	{
		Session session = Level1();
		session.Execute("click LevelMenuManager.ToggleMenu");
		string rules = session.Execute("click LevelMenuManager.ShowGameRules");
		Assert.Contains("open panels: PauseMenu, GameRules", rules);
		Assert.Contains("log: analytics: Show Game Rules", rules);
		// The first Escape closes only the rules panel and the second closes the pause menu.
		Assert.Contains("open panels: PauseMenu\n", session.Execute("key Escape"));
		Assert.Contains("open panels: none", session.Execute("key Escape"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TapsDoNotReachTheBoardWhileTheMenuIsOpen()
	{
		Session session = Level1();
		session.Execute("click LevelMenuManager.ToggleMenu");
		// The hero is still at (0,0) after the tap.
		Assert.Contains("hero: Knight at (0,0)", session.Execute("tap 0 1"));
	}

	[Fact]
	public void MenuClosesItselfOnClearOrDeathAndStaysShut()
	{
		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			b.Goal(0, 3);
			b.Hero(0, 0, Knight, Direction.Up);
		});
		// The goal is three tiles away, so the hero is still walking when the menu opens.
		Session.Tap(0, 3);
		Session.Click("LevelMenuManager.ToggleMenu");
		Assert.True(GameManager.Instance.menuOpen);
		// When the level is cleared the menu closes, and toggling it afterwards does nothing.
		Host.Run(2.5f);
		Assert.True(GameManager.Instance.levelCleared);
		Assert.False(GameManager.Instance.menuOpen);
		Session.Click("LevelMenuManager.ToggleMenu");
		Assert.False(GameManager.Instance.menuOpen);

		TestGame.Level(b =>
		{
			for (int z = 0; z <= 2; z++) b.Tile(0, z);
			b.Hero(0, 0, Knight, Direction.Up);
			// The enemy knight kills the hero as it arrives at (0,1), next to it.
			b.Enemy(0, 2, Knight, Direction.Down, Behavior.DontMove);
		});
		Session.Tap(0, 1);
		Session.Click("LevelMenuManager.ToggleMenu");
		Host.Run(1f);
		Assert.True(GameManager.Instance.IsPlayerDead());
		Assert.False(GameManager.Instance.menuOpen);
		Session.Click("LevelMenuManager.ToggleMenu");
		Assert.False(GameManager.Instance.menuOpen);
	}
}
