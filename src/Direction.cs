/// <summary>
/// Facing in turning order; the value times 90 degrees is the yaw (Up faces +z, Right +x).
/// North, East, South and West name the same four values.
/// </summary>
public enum Direction {
	Up = 0,
	Right = 1,
	Down = 2,
	Left = 3,
	North = Up,
	East = Right,
	South = Down,
	West = Left
}
