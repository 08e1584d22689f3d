/// <summary>
/// Lifecycle marker: none, just created, or marked for destruction.
/// </summary>
public enum SpFlag
{
	None,
	JustCreated,
	MarkedForDestruction
}
