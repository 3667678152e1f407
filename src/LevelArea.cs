/*
 * Holds a level's area as a convex polygon of hull points in the XZ plane and clamps world points
 * to it. GetPointInLevelArea tests which side of each hull edge a point lies on. When the point is
 * outside, it returns the nearest point on an edge or vertex. QuickHull, with HullSet, Distance
 * and Vector3Location, builds such a hull from a point set, and GetCentroid and GetRadius give a
 * centre and enclosing radius for a polygon. Start uses center and radius to size the dust
 * particle effect to the camera view.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelArea : MonoBehaviour 
{
	/// <summary>
	/// These are the centre and radius of the area in world space, from which Start places and
	/// sizes the dust effect.
	/// </summary>
	public Vector3 center;
	public float radius;

    [SerializeField]
    private GameObject levelCenterPointLight;

	/// <summary>
	/// The hull vertices must be in order around the polygon. GetPointInLevelArea reads only their
	/// x and z, treats fewer than three as no limit, and walks edges from each point to the next,
	/// wrapping the last back to the first.
	/// </summary>
	[SerializeField]
	private List<Vector3> hullPoints = new List<Vector3>();

	private List<Vector3> allLevelPositions = new List<Vector3>();

	// Gizmo debug
	private Vector3 gizmoWorldPointSearched;
	private Vector3 gizmoProjectionFound;
	private Vector3 gizmoProjectedLineStart;
	private Vector3 gizmoProjectedLineEnd;

    private ParticleSystem dust;

	private void Start()
	{
		dust = GetComponentInChildren<ParticleSystem> ();
		if (dust != null)
		{
			dust.transform.position = center;
			// Turns the emitter toward the main camera so its flat shape, only 0.1 deep, faces the
			// view.
			dust.transform.LookAt (Camera.main.transform.position);
			var dustShape = dust.shape;

			// Dividing by the sine of the camera's pitch stretches the shape to cover the area
			// seen at a slant. Radius 2 with a 30 degree pitch gives r = 4*2/0.5 = 16 and an
			// emission rate of 16*16/8 = 32 per second.
			float r = 4.0f * radius / Mathf.Sin (Camera.main.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
			dustShape.scale = new Vector3 (r, r, 0.1f);

			var dustEmission = dust.emission;
			dustEmission.rateOverTime = r * r / 8;
		}
	}

	/* Get closest point in level area - used for dragging bricks */
	public Vector3 GetPointInLevelArea(Vector3 worldPoint)
	{
		// With fewer than three hull points there is no area, so the point is returned unchanged.
		if (hullPoints.Count < 3) 
		{
			return worldPoint;
		}

		// The debug values are reset on each call. The projected line fields keep their old values
		// unless an edge projection wins below.
		gizmoWorldPointSearched = worldPoint;
		gizmoProjectionFound = Vector3.zero;
		bool positionIsInLevelArea = true;

		// Check if point is outside convex hull
		int leftCounter = 0, rightCounter = 0;
		var pointCount = hullPoints.Count;
		for (int i = 0; i < pointCount; ++i) 
		{
			// A point equal to a vertex leaves the loop early with the inside flag still set, so
			// it counts as inside.
			if (hullPoints [i] == worldPoint) 
			{
				break;
			}

			// Hull segments start and end points
			float x1 = hullPoints [i].x;
			float z1 = hullPoints [i].z;
			int cj = (i + 1) % pointCount;
			float x2 = hullPoints [cj].x;
			float z2 = hullPoints [cj].z;

			// Point in question
			float xp = worldPoint.x;
			float zp = worldPoint.z;

			// This is the 2D cross product of the edge and the vector to the point. Its sign tells
			// which side of the edge the point lies on, and zero, on the edge line, counts on
			// neither side.
			float value = (xp - x1) * (z2 - z1) - (zp - z1) * (x2 - x1);
			if (value > 0)
			{
				++leftCounter;
			}
			if (value < 0)
			{
				++rightCounter;
			}

			// In a convex polygon an inside point lies on the same side of every edge. Finding one
			// edge on each side proves the point is outside and ends the test early.
			if (leftCounter > 0 && rightCounter > 0)
			{
				positionIsInLevelArea = false;
				break;
			}
		}

		if (positionIsInLevelArea)
		{
			return worldPoint;
		}
		else 
		{
			Vector3 projection = worldPoint;
			Vector3 currentProjection;
			float currentProjectionDist;
			float minimalDist = float.MaxValue;
			// Check projection
			for (int i = 0; i < pointCount; ++i) 
			{
				// Projects the point onto the infinite line through this edge.
				currentProjection = hullPoints [i] + Vector3.Project (worldPoint - hullPoints [i], hullPoints [(i + 1) % pointCount] - hullPoints [i]);
				// The vectors from the projection to the two endpoints point opposite ways only
				// when the projection lies strictly between them, so projections beyond an end are
				// skipped.
				if (Vector3.Dot(hullPoints [i] - currentProjection, hullPoints [(i + 1) % pointCount] - currentProjection) < 0)
				{
					// Squared distances rank the same as true distances and need no square root.
					currentProjectionDist = (worldPoint - currentProjection).sqrMagnitude;
					if (currentProjectionDist < minimalDist) 
					{
						minimalDist = currentProjectionDist;
						projection = currentProjection;
						gizmoProjectionFound = projection;
						gizmoProjectedLineStart = hullPoints [i];
						gizmoProjectedLineEnd = hullPoints [(i + 1) % pointCount];
					}
				}
			}

			// Check points
			for (int i = 0; i < pointCount; ++i)
			{
				// Vertices are checked too, because a point beyond an edge's end is nearest to a
				// corner; if no edge projection was in range, the closest vertex wins.
				currentProjectionDist = (worldPoint - hullPoints [i]).sqrMagnitude;

				if (currentProjectionDist < minimalDist) 
				{
					minimalDist = currentProjectionDist;
					projection = hullPoints [i];
				}
			}

			// Example with the square hull (0,0), (0,2), (2,2), (2,0) in x,z: the point (3,1)
			// returns (2,1) on the right edge. The point (3,3) has no in-range edge projection and
			// returns the corner (2,2).
			return projection;
		}
	}

	/* http://answers.unity3d.com/questions/192634/convex-hull.html */
	private List<Vector3> QuickHull(List<Vector3> pointsOfTheSet)
	{
		// Builds an ordered hull by QuickHull. The points with the smallest and largest x start
		// the hull, and the rest are split by which side of the line between them they fall on.
		// HullSet then fills each side recursively between its two end points.
		List<Vector3> hullPoints = new List<Vector3>();

		// Fewer than three points come back as a new list holding all of them.
		if (pointsOfTheSet.Count < 3) 
		{
			return new List<Vector3>(pointsOfTheSet);
		}

		int rightmost = -1, leftmost = -1;
		float minimum = float.MaxValue;
		float maximum = float.MinValue;

		// rightmost ends as the index of the smallest x and leftmost as that of the largest; on
		// ties the first such point wins.
		for (int i = 0; i < pointsOfTheSet.Count; ++i) 
		{
			if (pointsOfTheSet [i].x < minimum) 
			{
				minimum = pointsOfTheSet [i].x;
				rightmost = i;
			}

			if (pointsOfTheSet [i].x > maximum) 
			{
				maximum = pointsOfTheSet [i].x;
				leftmost = i;
			}
		}

		Vector3 r = pointsOfTheSet [rightmost];
		Vector3 l = pointsOfTheSet [leftmost];

		hullPoints.Add (r);
		hullPoints.Add (l);

		// The two end points are removed from the caller's list, which is changed in place.
		pointsOfTheSet.Remove (r);
		pointsOfTheSet.Remove (l);

		List<Vector3> leftSet = new List<Vector3> ();
		List<Vector3> rightSet = new List<Vector3> ();

		for (int i = 0; i < pointsOfTheSet.Count; ++i) 
		{
			Vector3 p = pointsOfTheSet [i];

			// Vector3Location returns -1 for points on one side of r to l and for points exactly
			// on that line, and 1 for the other side.
			if (Vector3Location (r, l, p) == -1) 
			{
				leftSet.Add (p);
			} 
			else 
			{
				rightSet.Add (p);
			}
		}

		// The two sides are filled in opposite directions. Each call inserts its points between
		// its own end points in the hull list, which keeps the vertices in order around the
		// polygon.
		HullSet (r, l, rightSet, hullPoints);
		HullSet (l, r, leftSet, hullPoints);

		return hullPoints;
	}

	/// <summary>
	/// Returns the absolute 2D cross product of AB and AC in XZ, which is C's distance from line AB
	/// times the length of AB. Because AB stays fixed during one search, it ranks points as true
	/// distance would. Example: A (0,0), B (2,0), C (1,3) gives 6, that is distance 3 times length
	/// 2.
	/// </summary>
	float Distance(Vector3 A, Vector3 B, Vector3 C)
	{
		float ABx = B.x - A.x;
		float ABz = B.z - A.z;
		float num = ABx * (A.z - C.z) - ABz * (A.x - C.x);

		if (num < 0) 
		{
			num = -num;
		}
		return num;
	}

	void HullSet(Vector3 A, Vector3 B, List<Vector3> set, List<Vector3> hull)
	{
		// The index of B is taken before any insertion, so inserting there places the new point
		// just before B, between A and B in the hull.
		int insertPosition = hull.IndexOf(B);

		if (set.Count == 0) 
		{
			return;
		}

		// A single point left on this side must be a hull vertex, so it is inserted without a
		// search.
		if (set.Count == 1) 
		{
			Vector3 p = set[0];

			set.Remove(p);
			hull.Insert(insertPosition, p);

			return;
		}

		// Find furthest point W
		float dist = float.MinValue;
		int farthestPoint = -1;
		for (int i = 0; i < set.Count; ++i) 
		{
			Vector3 p = set[i];

			float distance = Distance(A, B, p);
			if (distance > dist) 
			{
				dist = distance;
				farthestPoint = i;
			}
		}

		// The point farthest from AB is a hull vertex. Points inside triangle A, w, B fall in
		// neither of the sets built next and are dropped.
		Vector3 w = set[farthestPoint];
		set.RemoveAt(farthestPoint);
		hull.Insert(insertPosition, w);

		// Determine who's to the left of AW
		List<Vector3> leftSetAW = new List<Vector3>();
		// Only points strictly on the positive side, where Vector3Location returns 1, are kept;
		// points on the lines AW or WB are dropped.
		for (int i = 0; i < set.Count; ++i)
		{
			Vector3 p = set[i];
			if (Vector3Location(A, w, p) == 1) 
			{
				leftSetAW.Add(p);
			}
		}

		// Determine who's to the left of WB
		List<Vector3> leftSetWB = new List<Vector3>();
		for (int i = 0; i < set.Count; ++i) 
		{
			Vector3 p = set[i];

			if (Vector3Location(w, B, p) == 1) 
			{
				leftSetWB.Add(p);
			}
		}

		// Each recursive call inserts before its own end point, so the order A, ..., w, ..., B is
		// kept.
		HullSet(A, w, leftSetAW, hull);
		HullSet(w, B, leftSetWB, hull);
	}

	/// <summary>
	/// This is the sign of the 2D cross product of AB and AP: 1 when positive, and -1 when negative
	/// or zero.
	/// </summary>
	float Vector3Location(Vector3 A, Vector3 B, Vector3 P)
	{
		float cp = (B.x - A.x) * (P.z - A.z) - (B.z - A.z) * (P.x - A.x);

		return (cp > 0f) ? 1 : -1;
	}

	/* Source http://answers.unity3d.com/questions/383804/calculate-convex-hull-in-2d-for-point-set.html */

	private Vector3 GetCentroid(List<Vector3> polygon)
	{
		float accumulatedArea = 0.0f;
		float centerX = 0.0f;
		float centerZ = 0.0f;

		// Applies the shoelace formula over the XZ plane. j trails i and starts at the last
		// vertex, so the closing edge is included. Each term is twice a signed triangle area and
		// weights the summed edge end points.
		for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
		{
			float temp = polygon [i].x * polygon [j].z - polygon [j].x * polygon [i].z;
			accumulatedArea += temp;

			centerX += (polygon [i].x + polygon [j].x) * temp;
			centerZ += (polygon [i].z + polygon [j].z) * temp;
		}

		// Any sum under 1E-7 returns Vector3.zero, and this includes negative sums from the
		// opposite vertex order.
		if (accumulatedArea < 1E-7f) 
		{
			return Vector3.zero;
		}

		// The sum is twice the area, so multiplying by 3 gives the divisor 6A. For (0,0), (0,2),
		// (2,2), (2,0) in x,z the sum is 8 and both coordinate sums are 24, giving centre (1,0,1).
		accumulatedArea *= 3f;

		return new Vector3(centerX / accumulatedArea, 0, centerZ / accumulatedArea);
	}

	/// <summary>
	/// Returns the largest distance from center to any vertex, compared squared and rooted once at
	/// the end; an empty list gives 0.
	/// </summary>
	private float GetRadius(Vector3 center, List<Vector3> polygon)
	{
		Vector3 worldPoint;
		float maxSquaredDistance = 0.0f;
		int length = polygon.Count;
		int i = 0;
		
		for (; i < length; ++i)
		{
			worldPoint = polygon [i];
			
			if ((center - worldPoint).sqrMagnitude > maxSquaredDistance) 
			{
				maxSquaredDistance = (center - worldPoint).sqrMagnitude;
			}
		}
		
		return Mathf.Sqrt(maxSquaredDistance);
	}
}
