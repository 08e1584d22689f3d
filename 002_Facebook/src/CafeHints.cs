/*
 * Holds the cafe screen's hint panels and keeps at most one of the stars, level-progress or
 * all-cleared hints open at a time, closing it on the next key press. The class is a plain
 * serializable object rather than a MonoBehaviour, so its owner must call Update every frame for
 * that closing to happen.
 */
using UnityEngine;

[System.Serializable]
public class CafeHints
{
    [SerializeField]
    private GameObject m_boosterDeviceBlock;

    [SerializeField]
    private GameObject m_coffeeMashineBlock;

    [SerializeField]
    private GameObject m_coinsMachineBlock;

    [SerializeField]
    private GameObject m_liveRespawnDeviceBlock;

    [SerializeField]
    private GameObject m_gameStarsBlock;

    [SerializeField]
    private GameObject m_gameLevelBlock;

    [SerializeField]
    private GameObject m_gameAllLevelBlock;

    private GameObject m_showed;

    public void Show(ItemRenderer itemRenderer)
    {
        m_boosterDeviceBlock.SetActive(false);
        m_coffeeMashineBlock.SetActive(false);
        m_coinsMachineBlock.SetActive(false);
        m_liveRespawnDeviceBlock.SetActive(false);
        // The name is matched with the "(Clone)" suffix that Unity adds to instantiated copies
        // removed.
        switch (itemRenderer.name.Replace("(Clone)", string.Empty))
        {
        }
    }

    public void ShowGameStar()
    {
        m_gameStarsBlock.SetActive(true);
        SetShowed(m_gameStarsBlock);
    }

    public void ShowLevelProgress()
    {
        m_gameLevelBlock.SetActive(true);
        SetShowed(m_gameLevelBlock);
    }

    public void ShowLevelAllCleared()
    {
        m_gameAllLevelBlock.SetActive(true);
        SetShowed(m_gameAllLevelBlock);
    }

    public void Update()
    {
        if (m_showed != null)
        {
            // Input.anyKeyDown also fires for mouse buttons, so any click dismisses the open hint.
            if (Input.anyKeyDown)
            {
                m_showed.SetActive(false);
                m_showed = null;
            }
        }
    }

    /// <summary>
    /// Hides whichever hint was open before and records the new one, which the caller has already
    /// activated.
    /// </summary>
    private void SetShowed(GameObject current)
    {
        if (m_showed != null)
        {
            m_showed.SetActive(false);
            m_showed = null;
        }

        m_showed = current;
    }
}
