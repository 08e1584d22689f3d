using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Информационное окно о создании нового профайла(когда не автоматически создается новый)
/// </summary>

public class NewProfileWindow : SystemUI.Popup
{
    [SerializeField]
    private Text m_ownerName = null;
    [SerializeField]
    private Text m_newName = null;

    /// <summary>
    /// Both properties read and write the label text directly, so a getter returns whatever the
    /// label currently shows.
    /// </summary>
    public string OwnerName
    {
        get { return this.m_ownerName.text; }
        set { this.m_ownerName.text = value; }
    }

    public string NewName
    {
        get { return this.m_newName.text; }
        set { this.m_newName.text = value; }
    }
}
