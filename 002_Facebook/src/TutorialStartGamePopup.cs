/// <summary>
/// The tutorial popup shown when the game starts for the first time (PopupSettings'
/// StartGameTutorial); MainManager hands it its tutorial type.
/// </summary>
public class TutorialStartGamePopup : TutorialPopup
{
}
