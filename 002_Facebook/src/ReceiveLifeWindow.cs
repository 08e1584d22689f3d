/*
 * Handles received social items, and the first item's type decides the layout. For lives it shows
 * the send button and at once sends a LifeThank to every sender. For LifeThank it hides the
 * button. The send button repeats that thank-you to the same senders and closes the window.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ReceiveLifeWindow : Interface.Part
{
    [SerializeField] private GameObject m_sendButton;

    private List<SocialItem> m_list = null;

    public void Init(List<SocialItem> list)
    {
        m_list = list;
        // Indexing [0] throws on an empty list, and a mixed list is handled as the first item's
        // type.
        switch (m_list[0].Type)
        {
            case SocialItemType.Life:
                {
                    m_sendButton.SetActive(true);
                    MainManager.Inst.SocialManager.SendItem(SocialItemType.LifeThank,
                                                            "Thank you",
                                                            string.Empty,
                                                            m_list.Select(a => a.From).ToArray());
                }
                break;
            case SocialItemType.LifeThank:
                m_sendButton.SetActive(false);
                break;
        }
    }

    public void OkButtonClick()
    {
        Hide();
    }

    public void SendButtonClick()
    {
        MainManager.Inst.SocialManager.SendItem(SocialItemType.LifeThank, "Thank you", string.Empty, m_list.Select(a => a.From).ToArray());
        Hide();
    }
}
