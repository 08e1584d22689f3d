/*
 * Keeps the postbox button in step with pending items. Every m_timer seconds, and on social login
 * or logout, Check counts client items, waiting gifts and received wear. A non-zero total swaps in
 * the active sprite and shows the counter; if the counter was hidden, it also switches the
 * animator to the full controller. An empty state does the reverse, and without internet the
 * button shows its default look.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PostboxButton : MonoBehaviour
{
	[SerializeField] private Image m_buttonImage;
	[SerializeField] private Sprite m_activeSprite;
	private Sprite m_defaultSprite;
	[SerializeField] private Text m_counter;
	[SerializeField] private GameObject m_counterBack;
	[SerializeField] private Animator m_animator;
	[SerializeField] private RuntimeAnimatorController m_animatorEmptyController;
	[SerializeField] private RuntimeAnimatorController m_animatoFullController;
	[SerializeField] private int m_timer = 10;
    private bool m_destroyed;

	private void Start()
	{
	    // The default sprite is captured here, so Check should not run before Start.
	    m_defaultSprite = m_buttonImage.sprite;
	    
		m_counterBack.SetActive(false);
		m_counter.text = string.Empty;

        StartCoroutine(CheckCoroutine());

	    m_destroyed = false;
        MainManager.Inst.SocialManager.OnLogout += Check;
        MainManager.Inst.SocialManager.OnLogin += Check;
	}

    private void OnDestroy()
    {
        StopAllCoroutines();
        // Unsubscribes from the social manager; m_destroyed makes a later Check skip the
        // online-branch UI updates.
        MainManager.Inst.SocialManager.OnLogout -= Check;
        MainManager.Inst.SocialManager.OnLogin -= Check;
        m_destroyed = true;
    }

    private IEnumerator CheckCoroutine()
    {
        while (true)
        {
            Check();
            yield return new WaitForSeconds(m_timer);
        }
    }

    public void Check()
    {
        if (InternetConnection.IsAvailable == true)
        {
            bool gifts = ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList.Count > 0;
            bool hasReceivedWear = ProfileWrapper.Inst.Wear.Received.Count > 0;

            if (m_destroyed == false)
            {
                if (ClientManager.Inst.Items.Count > 0 || gifts || hasReceivedWear)
                {
                    // The controller changes only on the empty-to-full transition, so repeated
                    // polls do not reassign it.
                    if (m_counterBack.activeInHierarchy == false)
                    {
                        m_animator.runtimeAnimatorController = m_animatoFullController;
                    }

                    m_buttonImage.sprite = m_activeSprite;
                    m_counterBack.SetActive(true);
                    // Example: 2 client items, 1 waiting gift and a wear short count of 3 show 6.
                    // Wear adds ShortCount here, while the visibility test above uses
                    // Received.Count.
                    m_counter.text = (ClientManager.Inst.Items.Count +
                                 ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList.Count + ProfileWrapper.Inst.Wear.ShortCount).ToString();
                }
                else
                {
                    if (m_counterBack.activeInHierarchy == true)
                    {
                        m_animator.runtimeAnimatorController = m_animatorEmptyController;
                    }

                    m_buttonImage.sprite = m_defaultSprite;
                    m_counterBack.SetActive(false);
                    m_counter.text = string.Empty;
                }
            }
        }
        else
        {
            m_buttonImage.sprite = m_defaultSprite;
            m_counterBack.SetActive(false);
            m_counter.text = string.Empty;
        }
    }

    public void Click()
	{
		SingleBehaviour<Interface>.Inst.PostboxWindow.Show();
	}
}
