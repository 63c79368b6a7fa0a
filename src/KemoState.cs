/// <summary>
/// Five values; None is zero, so an unset field holds it.
/// </summary>
public enum KemoState
{
	None,
	Absent,
	Misplaced,
	Correct,
	KeyboardKey
}
