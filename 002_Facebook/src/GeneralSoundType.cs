/// <summary>
/// Shared sound ids, set by hand with a gap after ButtonClick.
/// </summary>
public enum GeneralSoundType
{
	ButtonClick = 0,
	PopupAppear = 5,
	PlayButtonVoice = 6,
	PlayButtonVoice1 = 7,
}
