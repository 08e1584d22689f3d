/*
 * Shows a scrollable postbox list of pending real gifts, received wear grouped by type, and social
 * items, reusing pooled element objects across refreshes. Show creates the pools and starts a
 * coroutine that fills each pool in turn, rebinding existing elements, instantiating new ones when
 * a pool is too short, and hiding any surplus. Update re-runs that fill whenever the client item
 * count changes. After an item action, Update also restores the scroll offset captured by
 * OnActionHandler. Moving stays disabled while the list is built and is enabled after the third
 * message or once the fill ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static GameData.Progress.Wear;
using UnityEngine;
using Object = UnityEngine.Object;

public class PostboxWindow : Interface.Part
{
    [SerializeField] private GameObject m_messagePrefab;
    [SerializeField] private GameObject m_realGiftMessagePrefab;
    [SerializeField] private GameObject m_wearMessagePrefab;
    [SerializeField] private Transform m_elementsParent;
    [SerializeField] private UnityEngine.UI.ScrollRect m_scrollRect;
    [SerializeField] private Vector3 m_firstElementPlace = Vector3.zero;
    [SerializeField] private Vector3 m_delta = Vector3.one;
    private List<PostboxWindowMessageElement> m_elements;
    private List<PostboxWindowRealGiftMessageElement> m_realGiftsElements;
    private List<PostboxWindowWearMessageElement> m_wearElements;
    /// <summary>
    /// A value of -100 or less means no scroll restore is pending; anything above it is a distance
    /// in content units from the top of the list.
    /// </summary>
    private float m_pos = -101f;
    /// <summary>
    /// Makes the restore wait one extra Update, so the offset is applied against the content height
    /// of a later frame.
    /// </summary>
    private bool m_setPosNextTick;
    /// <summary>
    /// Set to -1 so the first Update after showing always triggers a refresh, since no real item
    /// count is negative.
    /// </summary>
    private int m_prevItemsCount = -1;

    public override void Show()
    {
        EnableMove = false;
        base.Show();
        if (m_elements == null)
            m_elements = new List<PostboxWindowMessageElement>();
        if (m_realGiftsElements == null)
            m_realGiftsElements = new List<PostboxWindowRealGiftMessageElement>();
        if (m_wearElements == null)
            m_wearElements = new List<PostboxWindowWearMessageElement>();
        // Scrolls to the top of the list.
        m_scrollRect.verticalNormalizedPosition = 1f;
        SingleBehaviour<Interface>.Inst.CafeHud.PostboxButton.Check();
        Init();
    }

    private void Init()
    {
        StartCoroutine(InitCoroutine());
    }

    private IEnumerator InitCoroutine()
    {
        // Defers the fill by one frame after Show.
        yield return null;
        var messagesCounter = 0;
        var i = 0;
        // Real Gifts
        for (; i < ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList.Count; i++)
        {
            // The pool only grows; its elements are positioned only when created, so reused
            // elements keep their original place.
            if (i >= m_realGiftsElements.Count)
            {
                var newGo = Object.Instantiate(m_realGiftMessagePrefab);
                newGo.SetActive(true);
                newGo.transform.SetParent(m_elementsParent);
                newGo.transform.localScale = Vector3.one;
                // Elements step down from the first place by m_delta, e.g. with first place
                // (0,0,0) and delta (0,100,0) index 2 lands at (0,-200,0).
                newGo.transform.localPosition = m_firstElementPlace - i * m_delta;
                var element = newGo.GetComponent<PostboxWindowRealGiftMessageElement>();
                element.Init(ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList[i]);
                m_realGiftsElements.Add(element);
            }
            else
            {
                m_realGiftsElements[i].Init(ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList[i]);
                m_realGiftsElements[i].gameObject.SetActive(true);
            }

            messagesCounter++;
        }
        // Deactivates pooled elements left over from a longer previous list.
        for (; i < m_realGiftsElements.Count; i++)
            m_realGiftsElements[i].gameObject.SetActive(false);

        // Wear
        i = 0;
        // The anonymous-type key compares by Type, so there is one wear element per distinct type.
        var groups = ProfileWrapper.Inst.Wear.Received.GroupBy(a => new { a.Type });
        foreach (var group in groups)
        {
            if (i >= m_wearElements.Count)
            {
                var newGo = Object.Instantiate(m_wearMessagePrefab);
                newGo.SetActive(true);
                newGo.transform.SetParent(m_elementsParent);
                newGo.transform.localScale = Vector3.one;
                newGo.transform.localPosition = m_firstElementPlace - i * m_delta;
                var element = newGo.GetComponent<PostboxWindowWearMessageElement>();
                element.Init(group.ToList());
                // Subscribed only when the element is created, so each element triggers at most
                // one refresh per deletion.
                element.OnDeleteItem += Init;
                m_wearElements.Add(element);
            }
            else
            {
                m_wearElements[i].Init(group.ToList());
                m_wearElements[i].gameObject.SetActive(true);
            }

            i++;
            messagesCounter++;
        }
        for (; i < m_wearElements.Count; i++)
            m_wearElements[i].gameObject.SetActive(false);

        // Social Items
        i = 0;

        var messageGroups = ClientManager.Inst.Items.GroupBy(a => new { ItemType = a.Type });
        foreach (var messageGroup in messageGroups)
        {
            // Overtake and Egg items are left out of grouping here and get one element each in the
            // loop below.
            if (messageGroup.Key.ItemType == SocialItemType.Overtake || messageGroup.Key.ItemType == SocialItemType.Egg)
                continue;
            var messageList = messageGroup.ToList();
            if (i >= m_elements.Count)
            {
                var newGo = Object.Instantiate(m_messagePrefab);
                newGo.SetActive(true);
                newGo.transform.SetParent(m_elementsParent);
                newGo.transform.localScale = Vector3.one;
                newGo.transform.localPosition = m_firstElementPlace - i * m_delta;
                var element = newGo.GetComponent<PostboxWindowMessageElement>();
                element.Init(messageList);
                element.OnAction += OnActionHandler;
                m_elements.Add(element);
                // Waits one frame after each newly instantiated element, spreading creation over
                // frames; reused elements cost no wait.
                yield return null;
            }
            else
            {
                m_elements[i].Init(messageList);
                m_elements[i].gameObject.SetActive(true);
            }

            i++;
            messagesCounter++;
            // Counts messages from every category, so the list becomes movable as soon as three
            // have been placed.
            if (messagesCounter == 3)
                EnableMove = true;
        }

        // Keeps i running from the grouped loop, so these single items share and continue the same
        // element pool.
        var messages = ClientManager.Inst.Items.Where(a => a.Type == SocialItemType.Egg || a.Type == SocialItemType.Overtake);
        foreach (var item in messages)
        {
            if (i >= m_elements.Count)
            {
                var newGo = Object.Instantiate(m_messagePrefab);
                newGo.SetActive(true);
                newGo.transform.SetParent(m_elementsParent);
                newGo.transform.localScale = Vector3.one;
                newGo.transform.localPosition = m_firstElementPlace - i * m_delta;
                var element = newGo.GetComponent<PostboxWindowMessageElement>();
                element.Init(new List<SocialItem> { item });
                element.OnAction += OnActionHandler;
                m_elements.Add(element);
                yield return null;
            }
            else
            {
                m_elements[i].Init(new List<SocialItem> { item });
                m_elements[i].gameObject.SetActive(true);
            }

            i++;
            messagesCounter++;
            if (messagesCounter == 3)
                EnableMove = true;
        }

        for (; i < m_elements.Count; i++)
            m_elements[i].gameObject.SetActive(false);

        // Enables moving even when fewer than three messages exist.
        EnableMove = true;
    }

    private void OnActionHandler(List<SocialItem> list)
    {
        ClientManager.Inst.DeleteItems(list.Select(a => a.Id).ToArray());
        // Removes the handled items from the local list by Contains; the changed count makes
        // Update refresh the list.
        ClientManager.Inst.Items.RemoveAll(list.Contains);
        // Stores the distance scrolled from the top, e.g. normalized position 0.75 with content
        // height 2000 gives (1 - 0.75) * 2000 = 500.
        m_pos = (1f - m_scrollRect.verticalNormalizedPosition) * m_scrollRect.content.rect.height;
    }

    public override void Hide()
    {
        m_prevItemsCount = -1;
        base.Hide();
        SingleBehaviour<Interface>.Inst.CafeHud.PostboxButton.Check();
    }

    private void Update()
    {
        if (m_pos > -100)
        {
            if (m_setPosNextTick)
            {
                // Converts the stored distance back against the current height, e.g. 500 over a
                // shrunk height of 1600 gives 1 - 0.3125 = 0.6875.
                m_scrollRect.verticalNormalizedPosition = 1f - m_pos / m_scrollRect.content.rect.height;
                m_setPosNextTick = false;
                m_pos = -101;
            }
            else
                m_setPosNextTick = true;
        }

        // Polls the item count every frame; any change, from an action or elsewhere, restarts the
        // fill coroutine.
        if (m_prevItemsCount != ClientManager.Inst.Items.Count)
        {
            m_prevItemsCount = ClientManager.Inst.Items.Count;
            Init();
        }
    }
}
