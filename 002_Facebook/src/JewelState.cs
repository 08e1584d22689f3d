/// <summary>
/// A jewel is either at rest or moving.
/// </summary>
public enum JewelState
{
	Idle,
	Move,
}
