/// <summary>
/// How an enemy picks its next waypoint on its turn.
/// </summary>
public enum Behavior {
	StraightLine,
	TurnLeft,
	TurnRight,
	FollowPlayer,
	DontMove
}
