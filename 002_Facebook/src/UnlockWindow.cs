/*
 * Exposes the image and two text fields of an unlock panel so other code can read or replace them.
 * It does no work of its own; all three references start as assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockWindow : MonoBehaviour
{

    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Text m_header;
    [SerializeField]
    private Text m_description;

    public Image Image
    {
        get
        {
            return this.m_image;
        }

        set
        {
            this.m_image = value;
        }
    }

    public Text Header
    {
        get
        {
            return this.m_header;
        }

        set
        {
            this.m_header = value;
        }
    }

    public Text Description
    {
        get
        {
            return this.m_description;
        }

        set
        {
            this.m_description = value;
        }
    }
}
