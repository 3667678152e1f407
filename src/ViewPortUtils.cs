using UnityEngine;

public static class ViewPortUtils {
	/// <summary>
	/// The viewport point clamped into [margin, 1 - margin] on x and y.
	/// </summary>
	public static Vector3 GetPlayerLocatorViewPortPosition (Vector3 viewport, float marginX, float marginY) {
		viewport.x = Mathf.Clamp (viewport.x, marginX, 1f - marginX);
		viewport.y = Mathf.Clamp (viewport.y, marginY, 1f - marginY);
		return viewport;
	}
}
