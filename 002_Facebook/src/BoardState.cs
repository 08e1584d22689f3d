/// <summary>
/// Unknown comes first, so it is the zero default.
/// </summary>
public enum BoardState
{
	Unknown,
	Prepare,	// Doing some pre work (animations etc)
	Idle,		// Nothing to done here
	WaitForDestroy,
	Ended,		// It should be destroyed
	Lock // Ten stan nie jest wazny, wazne jest to, zeby nie nalezaly do niczeho
}
