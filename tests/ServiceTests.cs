/*
 * Drives a running game through Session commands and direct calls to check rewarded ads, sound
 * throttling, the sound and music toggles, and the rotation lock. Host.TakeLog empties the
 * collected log, so each check sees only what happened since the last take. Advertisement.result
 * and the Screen fields are static and are set before the code under test reads them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ServiceTests
{
	/// <summary>
	/// Opens the menu and continues into level 2, checking that no solution marker is shown yet.
	/// </summary>
	static Session Level2()
	{
		Session session = MenuTests.Menu(1);
		Assert.Contains("solution marker: none", session.Execute("click MainMenuManager.ContinueGame"));
		return session;
	}

	/// <summary>
	/// True when the Animator named SolutionNextStep has its Active flag set.
	/// </summary>
	static bool MarkerShown() => Host.FindAll<Animator>(true).First(a => a.name == "SolutionNextStep").GetBool("Active");

	[Fact]
	public void FinishedRewardedAdReloadsTheLevelWithTheSolutionShownOnce()
	{
		Session session = Level2();
		// Advertisement.result is still Finished from TestGame.Fresh, so the ad completes: it is
		// sent to analytics, level 2 starts again, and the marker points at (1,0).
		string state = session.Execute("click AdsManager.ShowRewardedAd");
		Assert.Contains("log: ad: rewardedVideo Finished", state);
		Assert.Contains("log: analytics: Rewarded Ad viewed Level=2", state);
		Assert.Contains("log: analytics: level start Level 2", state);
		Assert.Contains("solution marker: (1,0)", state);
		Assert.True(MarkerShown());

		// Retry reloads the level without the marker, so one watched ad shows the solution only
		// once.
		Assert.Contains("solution marker: none", session.Execute("click LevelMenuManager.Retry"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SkippedOrFailedRewardedAdGivesNoSolution()
	{
		Session session = Level2();
		GameManager game = GameManager.Instance;
		// Neither result may reload the level, which the unchanged GameManager instance shows, or
		// leave the solution flag or marker on. Only the failure reaches analytics.
		Advertisement.result = ShowResult.Skipped;
		string skipped = session.Execute("click AdsManager.ShowRewardedAd");
		Advertisement.result = ShowResult.Failed;
		string failed = session.Execute("click AdsManager.ShowRewardedAd");

		Assert.DoesNotContain("analytics:", skipped);
		Assert.Contains("log: analytics: Rewarded Ad failed", failed);
		Assert.DoesNotContain("level start", skipped + failed);
		Assert.Same(game, GameManager.Instance);
		Assert.False(MarkerShown());
		Assert.False(PlayerPreferences.IsShowSolution());
	}

	[Fact]
	public void ThrottledRepeatIsDroppedFxOffSilencesEffectsAndMusicOffMutes()
	{
		Session session = MenuTests.Menu();
		session.Execute("click MainMenuManager.ContinueGame");
		// The second call falls inside the throttle window, so only one clip is logged.
		SoundManager.Instance.PlayCharacterRun(Vector3.zero);
		SoundManager.Instance.PlayCharacterRun(Vector3.zero);
		Assert.Equal(new[] { "sound: characterRun" }, Host.TakeLog());

		AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
		Assert.Equal(0.5f, music.volume);
		session.Execute("click LevelMenuManager.ToggleMenu");
		// With effects and music off, the volume drops from 0.5 to 0 and moving the hero logs no
		// sound.
		session.Execute("toggle SoundFX");
		session.Execute("toggle Music");
		Assert.Equal(0f, music.volume);
		session.Execute("click LevelMenuManager.ToggleMenu");
		string moved = session.Execute("tap 0 1");
		Assert.Contains("hero: Knight at (0,1)", moved);
		Assert.DoesNotContain("sound:", moved);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OnlyThrottledSoundsAreDroppedAndOnlyForATenthOfASecond()
	{
		MenuTests.Menu();
		SoundManager sound = SoundManager.Instance;
		var plays = new (string clip, Action play)[]
		{
			("blockMoving", () => sound.PlayBlockMoving(Vector3.zero)),
			("characterRun", () => sound.PlayCharacterRun(Vector3.zero)),
			("characterTurn", () => sound.PlayCharacterTurn(Vector3.zero)),
			("blockBreaking", () => sound.PlayBlockBreaking(Vector3.zero, 0)),
			("blockBreakingShort", () => sound.PlayBlockBreaking(Vector3.zero, 1)),
			("swordSlash", () => sound.PlaySwordSlash(Vector3.zero)),
		};
		// Each round first runs 0.2 s so the previous window is over. For a clip first played at
		// t, the plays at t and t+0.05 are dropped, though swordSlash logs all three. A play at
		// t+0.15 is past the 0.1 s window and logs once.
		foreach (var (clip, play) in plays)
		{
			Host.Run(0.2f);
			Host.TakeLog();
			play();
			play();
			Host.Run(0.05f);
			play();
			int expected = clip == "swordSlash" ? 3 : 1;
			Assert.Equal(Enumerable.Repeat("sound: " + clip, expected), Host.TakeLog());
			Host.Run(0.1f);
			play();
			Assert.Equal(new[] { "sound: " + clip }, Host.TakeLog());
		}
	}

	[Fact]
	public void MusicOffAtStartSkipsTheIntroAndMusicOnRestoresTheSetVolume()
	{
		TestGame.Fresh();
		// Music is off before start, so the intro is skipped and the volume stays at 0 until
		// enabling restores 0.5.
		PlayerPreferences.SetMusicEnabled(false);
		string menu = new Session().Start();
		AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();

		Assert.DoesNotContain("sound: menuIntro", menu);
		Assert.Equal(0f, music.volume);
		SoundManager.Instance.SetMusicEnabled(true);
		Assert.Equal(0.5f, music.volume);
	}

	[Fact]
	public void RotationLockAllowsEveryOrientationWithoutAndroidAtStartOnFocusAndOnResume()
	{
		TestGame.Fresh();
		SetLock(false);
		new Session().Start();
		AssertAllowed(true);
		Screen.deviceOrientation = ScreenOrientation.Portrait;
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);

		foreach ((string message, bool wakes) in new[] { ("OnApplicationFocus", true), ("OnApplicationPause", false) })
		{
			// The losing value (focus lost, pause) keeps the lock. The waking value (focus gained,
			// resume) allows all four orientations again, and the screen follows the device back
			// to portrait.
			SetLock(false);
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Host.Broadcast(message, !wakes);
			AssertAllowed(false);
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			Host.Broadcast(message, wakes);
			AssertAllowed(true);
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		}
		Assert.Empty(Host.Errors);
	}

	static void SetLock(bool allowed) =>
		Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = allowed;

	static void AssertAllowed(bool allowed) =>
		Assert.Equal(new[] { allowed, allowed, allowed, allowed }, new[] { Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown, Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight });
}
