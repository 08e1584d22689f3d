using UnityEngine;

/// <summary>
/// A popup that shows one tutorial step. Its type comes from the prefab, from PopupManager's
/// argument or from SetType; closing it with Ok, or skipping it, marks that step as done in the
/// profile.
/// </summary>
public class TutorialPopup : Popup
{
    [SerializeField]
    private TutorialType m_type;

    public void SetType(TutorialType type)
    {
        m_type = type;
    }

    public override void HideOk()
    {
        ProfileWrapper.Inst.Tutorial[m_type] = true;
        base.HideOk();
    }

    protected void SkipButtonClick()
    {
        ProfileWrapper.Inst.Tutorial[m_type] = true;
        HideCancel();
    }
}
