/*
 * Fakes gizmo line width by stacking parallel thin gizmo lines, offset sideways in the XZ plane.
 */
using UnityEngine;

public static class GizmosUtils
{
	public static void DrawLine(Vector3 p1, Vector3 p2, float width)
	{
		int count = Mathf.CeilToInt(width);
		if (count <= 1) 
		{
			Gizmos.DrawLine(p1, p2);
		}
		else 
		{
			Vector3 d = (p2 - p1).normalized;
			// This is perpendicular to the line in XZ, at 0.001 units per step. Width 3 gives
			// offsets -1, 0 and 1, and width 4 gives five lines from -2 to 2.
			Vector3 x = new Vector3(-d.z, 0.0f, d.x) / 1000;
			for (int i = -count / 2; i <= count / 2; ++i)
			{
				Vector3 v = i * x;
				Gizmos.DrawLine(p1 + v, p2 + v);
			}
		}
	}
}
