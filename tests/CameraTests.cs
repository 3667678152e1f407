/*
 * Drives the camera through the test host and checks the level intro, drag panning bounded by the
 * LevelArea, pinch zoom limits and the field of view across screen rotations. Row builds a
 * five-tile strip with a knight at its left end, and ViewCentre gives the point on the ground that
 * the camera looks at, which the pan test measures against the level radius.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Character.CharacterClass;

public class CameraTests
{
	static Camera Cam => Camera.main;

	/// <summary>
	/// Follows the camera's forward ray down to the plane y = 0, since stepping by y / forward.y
	/// cancels the height: with the camera at y = 10 and forward.y = -0.5 the step is -20, giving
	/// position + 20 × forward at height 10 - 10 = 0. The camera must not look level, or forward.y
	/// is zero.
	/// </summary>
	static Vector3 ViewCentre()
	{
		Transform t = Cam.transform;
		return t.position - t.forward * (t.position.y / t.forward.y);
	}

	static void Row() => TestGame.Level(b =>
	{
		for (int x = 0; x <= 4; x++) b.Tile(x, 0);
		b.Hero(0, 0, Knight, Direction.Right);
	});

	[Fact]
	public void IntroBlocksTapsUntilItEnds()
	{
		MenuTests.Menu();
		Session.Click("MainMenuManager.ContinueGame");
		// Gives the scene load at most 60 frames to make build index 1 active, so a stuck load
		// fails the assertions below instead of hanging.
		for (int i = 0; i < 60 && SceneManager.GetActiveScene().buildIndex != 1; i++) Host.Frame();
		Host.Run(0.5f);
		Assert.True(GameManager.DoLevelIntro);
		Assert.True(Cam.fieldOfView > 25f);
		Session.Tap(0, 1);
		Host.Run(2f);

		Assert.False(GameManager.DoLevelIntro);
		Assert.Equal(25f, Cam.fieldOfView);
		Assert.Contains("hero: Knight at (0,0)", Session.State(false));
		Session.Tap(0, 1);
		Session.Settle();
		Assert.Contains("hero: Knight at (0,1)", Session.State(false));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MenuIntroEasesPositionAndFieldOfViewInStep()
	{
		// A main menu with a hero past the view's margin, so that its intro moves the camera.
		TestGame.Fresh();
		Host.SetBuildSettings(() =>
		{
			var b = new LevelBuilder();
			b.Tile(10, 0);
			b.Hero(10, 0, Knight, Direction.Up);
			Scenes.Managers(Vector3.zero, 5f, new List<Vector3>(), true);
		});
		SceneManager.LoadScene(0);
		Host.Frame();
		Host.Frame();
		Assert.True(GameManager.DoLevelIntro);
		Vector3 start = Cam.transform.position;
		var seen = new List<Vector3>();
		for (int i = 0; i < 1200 && GameManager.DoLevelIntro; i++)
		{
			Host.Frame();
			seen.Add(Cam.transform.position);
		}

		Vector3 end = Cam.transform.position;
		Assert.True((end - start).magnitude > 1f);
		// Each recorded position may be no further from the final one than the frame before, with
		// 1e-4 for rounding, so the camera closes in without overshooting or turning back.
		for (int i = 1; i < seen.Count; i++)
			Assert.True((seen[i] - end).magnitude <= (seen[i - 1] - end).magnitude + 1e-4f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DragPansTheCameraButKeepsTheViewCentreInsideTheLevelRadius()
	{
		Row();
		LevelArea area = Cam.GetComponent<LevelArea>();
		float startX = Cam.transform.position.x;
		Session.Drag(new Vector3(960, 540), new Vector3(700, 540));
		Host.Run(1f);
		Assert.True(Cam.transform.position.x > startX + 1f);

		// Ten drags of 1700 pixels each push far past the edge, and the view centre must then sit
		// on the rim of the level radius, at most 1.5 units inside.
		for (int i = 0; i < 10; i++)
		{
			Session.Drag(new Vector3(1800, 540), new Vector3(100, 540));
			Host.Run(1f);
		}
		float reach = (ViewCentre() - area.center).magnitude;
		Assert.InRange(reach, area.radius - 1.5f, area.radius);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DragStartingOnATileIsNoTap()
	{
		Row();
		Vector3 tile = Cam.WorldToScreenPoint(new Vector3(1, 0, 0));
		Session.Drag(tile, tile + new Vector3(30, 0, 0));
		Session.Settle();

		Assert.Contains("hero: Knight at (0,0)", Session.State(false));
	}

	[Fact]
	public void PinchZoomsWithinItsFieldOfViewLimits()
	{
		Row();
		// From the landscape 25°, these values mean 0.1° per unit (25 + 20 × 0.1 = 27); the next
		// two calls hit the ceiling of 30 and the floor of 10.
		Session.Pinch(20);
		Assert.Equal(27f, Cam.fieldOfView, 3);
		Session.Pinch(1000);
		Assert.Equal(30f, Cam.fieldOfView);
		Session.Pinch(-300);
		Assert.Equal(10f, Cam.fieldOfView);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TurningToPortraitAndBackGivesTheFieldOfViewBack()
	{
		Session session = MenuTests.Menu();
		session.Execute("click MainMenuManager.ContinueGame");
		string portrait = session.Execute("rotate portrait");
		Assert.Contains("screen Portrait 1080x1920", portrait);
		Assert.Contains("fov 43.0", portrait);
		string landscape = session.Execute("rotate landscape");
		Assert.Contains("screen LandscapeLeft 1920x1080", landscape);
		Assert.Contains("fov 25.0", landscape);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ZoomLimitsAndSpeedFollowTheOrientation()
	{
		Session session = MenuTests.Menu();
		session.Execute("click MainMenuManager.ContinueGame");
		session.Execute("rotate portrait");
		float portrait = Cam.fieldOfView;
		// In portrait a pinch of 10 adds 2°, twice the landscape rate. The floor 17.7° matches the
		// landscape floor of 10° at the same horizontal angle, since tan(5°) × 1920/1080 ≈
		// tan(8.85°), which is why rotating back gives exactly 10.
		Session.Pinch(10);
		Assert.Equal(portrait + 2f, Cam.fieldOfView, 3);
		Session.Pinch(-300);
		Assert.Equal(17.7f, Cam.fieldOfView, 1);

		session.Execute("rotate landscape");
		Assert.Equal(10f, Cam.fieldOfView, 3);
		Session.Pinch(1000);
		Assert.Equal(30f, Cam.fieldOfView, 3);
		Session.Pinch(-10);
		Assert.Equal(29f, Cam.fieldOfView, 3);
	}
}
