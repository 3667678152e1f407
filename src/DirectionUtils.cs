/*
 * Static helpers that turn, reverse and convert Direction values. They treat the enum as four
 * integer steps, 0 to 3, that wrap with modulo 4. They also map a yaw rotation to that index, or a
 * Direction to a unit world vector.
 */
using UnityEngine;

public static class DirectionUtils
{
	public static Direction GetOppositeDirection(Direction dir)
	{
		return (Direction) (((int)dir + 2) % 4);
	}

	public static Direction GetTurnRightDirection(Direction dir)
	{
		return (Direction) (((int)dir + 1) % 4);
	}

	public static Direction GetTurnLeftDirection(Direction dir)
	{
		// Adding 3 is one step back, so 0 becomes 3.
		return (Direction) (((int)dir + 3) % 4);
	}

	public static Direction GetDirection(Quaternion rotation)
	{
		// Each 90 degrees of yaw is one step, so 180 gives 2; 315 and above round to 4, which is 0.
		return (Direction)(Mathf.RoundToInt((rotation.eulerAngles.y % 360) / 90.0f) % 4);
	}

	public static Vector3 GetDirectionVector3(Direction dir)
	{
		// Any value other than Down, Right and Left keeps Vector3.forward.
		Vector3 vec3 = Vector3.forward;

		switch (dir)
		{
		case (Direction.Down):
			vec3 = Vector3.back;
			break;

		case (Direction.Right):
			vec3 = Vector3.right;
			break;

		case (Direction.Left):
			vec3 = Vector3.left;
			break;
		}

		return vec3;
	}
}
