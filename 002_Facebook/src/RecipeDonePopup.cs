/// <summary>
/// Popup subtype with no members of its own beyond those of Popup.
/// </summary>
public class RecipeDonePopup : Popup
{
}
