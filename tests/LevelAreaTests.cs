/*
 * Checks LevelArea geometry: clamping a point to a hull given as a list of corners, and placing
 * the Dust particle child at the level centre facing the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelAreaTests
{
	[Fact]
	public void PointOutsideTheHullComesBackOnItsClosestEdgeOrCorner()
	{
		TestGame.Fresh();
		var area = new GameObject("LevelArea").AddComponent<LevelArea>();
		// The hull is the square from 0 to 2 on x and z, listed corner by corner around its edge.
		Scenes.Set(area, "hullPoints", new List<Vector3> { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 0, 2), new Vector3(0, 0, 2) });

		Assert.Equal(new Vector3(1, 0, 1), area.GetPointInLevelArea(new Vector3(1, 0, 1)));
		// (3,0,1) lies past the right edge and is projected onto it at (2,0,1); (1.5,0,-4) goes
		// straight up to the bottom edge at (1.5,0,0).
		Assert.Equal(new Vector3(2, 0, 1), area.GetPointInLevelArea(new Vector3(3, 0, 1)));
		Assert.Equal(new Vector3(1.5f, 0, 0), area.GetPointInLevelArea(new Vector3(1.5f, 0, -4)));
		// (3,0,4) lies beyond both edges of a corner, so the result is the corner (2,0,2).
		Assert.Equal(new Vector3(2, 0, 2), area.GetPointInLevelArea(new Vector3(3, 0, 4)));
	}

	[Fact]
	public void DustIsPlacedOnTheLevelCentreFacingTheCamera()
	{
		TestGame.Fresh();
		var camera = Scenes.Obj("Main Camera", null, new Vector3(0, 10, -8), "MainCamera");
		camera.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		camera.AddComponent<Camera>();
		var area = Scenes.Obj("LevelArea").AddComponent<LevelArea>();
		area.center = new Vector3(2, 0, 3);
		ParticleSystem dust = Scenes.Child<ParticleSystem>(area.gameObject, "Dust");
		// One frame lets the LevelArea place its dust.
		Host.Frame();

		Assert.Equal(area.center, dust.transform.position);
		// The direction from the centre to the camera must match the dust's forward axis within
		// 1e-4.
		Assert.True(((camera.transform.position - area.center).normalized - dust.transform.forward).magnitude < 1e-4f);
		Assert.Empty(Host.Errors);
	}
}
