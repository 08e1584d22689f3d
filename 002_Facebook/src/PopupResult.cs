/// <summary>
/// Popup outcome: confirmed, cancelled, or no choice made.
/// </summary>
public enum PopupResult
{
	Ok,
	Cancel,
	None
}
