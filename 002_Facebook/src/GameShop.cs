/*
 * Runs the shop window's four tabs (gold and gems, devices, bonuses, skins), each a
 * CustomScrollRect filled from balance settings with pooled ShopItem views. Init and Show start
 * one coroutine per tab. Device, bonus and skin lists are built only in the Cafe game state, and
 * in-app products arrive later through an IapWrapper callback. Each DualMap pairs a spawned view
 * with its data, so a later refill updates the existing views instead of spawning more. The
 * devices tab also pages with arrow buttons: ScrollItem and Scroll animate between pages sized by
 * m_count, and Update keeps the arrows and wallet counters current every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Collections;
using UserData.Progress;
using GameData.Settings.Configs;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

public class GameShop : Interface.Part
{
    [SerializeField]
    private CustomScrollRect m_scrollDevices;
    [SerializeField]
    private CustomScrollRect m_scrollGoldAndGems;
    [SerializeField]
    private CustomScrollRect m_scrollBonuses;
    [SerializeField]
    private CustomScrollRect m_scrollSkins;

    [SerializeField]
    private ShopItem m_prot;
    [SerializeField]
    private ShopItem m_protBonus;
    [SerializeField]
    private ShopItem m_protSkin;

    [SerializeField]
    private Button m_left;
    [SerializeField]
    private Button m_right;
    [SerializeField]
    private float m_smoothTime = 0.3f;

    [SerializeField]
    private RectTransform m_placeholder;

    [SerializeField]
    private GameObject m_goalText;
    [SerializeField]
    private GameObject m_noNetText;

    [SerializeField]
    private Text m_goldCount;
    [SerializeField]
    private Text m_keysCount;
    [SerializeField]
    private Text m_gemsCount;

    [SerializeField]
    private Toggle m_devicesToggle;
    [SerializeField]
    private Toggle m_bonusesToggle;
    [SerializeField]
    private Toggle m_skinsToggle;
    [SerializeField] private Toggle m_goldToggle;

    [SerializeField]
    private InappShopWindowChildVariant m_currentVariant;

    /// <summary>
    /// These maps pair views with their data; the ContainsValue lookups in AddDevice, AddBonus and
    /// AddSkin reuse a view when the same data comes back on a refill.
    /// </summary>
    private DualMap<ShopItemDevice, Item> m_devices = new DualMap<ShopItemDevice, Item>();
    private DualMap<ShopItemBonus, BonusSettings> m_bonuses = new DualMap<ShopItemBonus, BonusSettings>();
    private DualMap<ShopItemSkin, SkinConfig> m_skins = new DualMap<ShopItemSkin, SkinConfig>();

    private GameObject m_holder;

    /// <summary>
    /// Holds the running page animation, if any. ScrollItem stops it before starting another, and
    /// Scroll clears it when it finishes.
    /// </summary>
    private Coroutine m_scrollCoroutine;
    private float m_targetValue;

    /// <summary>
    /// Number of page steps for the devices scroll. ShowDevicesCoroutine leaves it equal to
    /// m_devices.Count, but the bonus and skin coroutines also reset it to m_devices.Count - 1, so
    /// its value depends on which coroutine finished last.
    /// </summary>
    private float m_count;

    /// <summary>
    /// Set false when the device list starts rebuilding and true when any of the three list
    /// coroutines finishes.
    /// </summary>
    private bool m_devicesWasLoaded;

    /// <summary>
    /// Moves the devices list one page left or right. Drag is turned off so the player cannot fight
    /// the animation; Scroll turns it back on when it finishes.
    /// </summary>
    public void ScrollItem(bool right)
    {
        m_scrollDevices.horizontal = false;
        if (m_scrollCoroutine != null)
        {
            StopCoroutine(m_scrollCoroutine);
        }

        float norm = m_scrollDevices.horizontalNormalizedPosition;

        // Finds the page whose band, half a step on either side, holds the current position.
        // Example: with m_count 4 and position 0.3, page 1's band is 0.125 to 0.375, so moving
        // right targets 2 / 4 = 0.5. If no band matches, the previous target is kept.
        for (var i = 0; i <= m_count; i++)
        {
            if (norm < (i / m_count + 0.5f / m_count) && norm > (i / m_count - 0.5f / m_count))
            {
                m_targetValue = (i + (right ? 1 : -1)) / m_count;
            }
        }

        // Stops the first and last page from stepping past the ends; moving left from page 0 gives
        // -0.25, which is clamped to 0.
        m_targetValue = Mathf.Clamp(m_targetValue, 0f, 1f);

        m_scrollCoroutine = StartCoroutine(Scroll(m_targetValue));
    }

    /// <summary>
    /// The 0.01 and 0.99 margins enable each arrow only while there is room to move that way. With
    /// a single device, both arrows are off.
    /// </summary>
    private void ButtonCheck()
    {
        if (m_devices.Count != 1)
        {
            m_left.interactable = m_scrollDevices.horizontalNormalizedPosition > 0.01f;
            m_right.interactable = m_scrollDevices.horizontalNormalizedPosition < 0.99f;
        }
        else
        {
            m_left.interactable = false;
            m_right.interactable = false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Any item status change closes the shop; OnDestroy removes this subscription.
        ProfileWrapper.Inst.Items.OnItemStatusChanged += OnDeviceChangeStatusHandler;
    }

    /// <summary>
    /// Warms each pool to the size of its source list, shows only the gold and gems tab, then
    /// starts filling all tabs.
    /// </summary>
    public void Init()
    {
        ObjectPoolManager.Inst.InitPool<ShopItem>(m_prot, ProfileWrapper.Inst.Items.ItemOder.Count);
        ObjectPoolManager.Inst.InitPool<ShopItem>(m_protBonus, BalanceWrapper.Inst.Settings.General.BonusesSettings.Bonuses.Count);
        ObjectPoolManager.Inst.InitPool<ShopItem>(m_protSkin, BalanceWrapper.Inst.Settings.General.ShopSettings.Skins.Count);

        m_scrollBonuses.gameObject.SetActive(false);
        m_scrollDevices.gameObject.SetActive(false);
        m_scrollGoldAndGems.gameObject.SetActive(true);
        m_scrollSkins.gameObject.SetActive(false);

        ShowDevices();
        ShowBonuses();
        ShowSkines();
        ShowInapps();
    }

    private void ShowDevices()
    {
			// The device, bonus and skin lists are built only in the Cafe state; elsewhere those
			// tabs keep their old contents, and Show disables their toggles.
			if (GameManager.Inst.State == GameState.Cafe)
			{
				StartCoroutine(ShowDevicesCoroutine());

			}
    }

    private void ShowBonuses()
    {
    	if (GameManager.Inst.State == GameState.Cafe)
			{
				StartCoroutine(ShowBonusesCoroutine());
			}
			
    }
    
    /// <summary>
    /// Passing false still updates the skin views but keeps the current scroll position and skips
    /// the placeholder check.
    /// </summary>
    public void ShowSkines(bool refresh = true)
    {
			if (GameManager.Inst.State == GameState.Cafe)
			{
				StartCoroutine(ShowSkinesCoroutine(refresh));
			}
    }

    private void ShowInapps()
    {
      // Product info comes back through a callback, so the analytics call and the list fill happen
      // when the answer arrives, not during this call.
      IapWrapper.Instance.GetProductsInfo((List<InappProduct> inappsFromServer) =>
      {
          PuzzleAnalyticsManager.Inst.InappsWindowShow(inappsFromServer);
          StartCoroutine(ShowInappsCoroutine(inappsFromServer));
      });
    }

    /// <summary>
    /// Waits a frame before handing the products to the current variant and another before jumping
    /// the scroll to the start. Inertia is off only around that write and is then restored to its
    /// previous value.
    /// </summary>
    private IEnumerator ShowInappsCoroutine(List<InappProduct> inappsFromServer)
    {
        yield return null;
        m_currentVariant.DisplayInapps(inappsFromServer);
        yield return null;

        bool inertia = m_scrollGoldAndGems.inertia;
        m_scrollGoldAndGems.inertia = false;
        m_scrollGoldAndGems.horizontalNormalizedPosition = 0;
        m_scrollGoldAndGems.inertia = inertia;

        // Re-enables the movement that Show and ShowStartDevices turned off; every fill coroutine
        // does the same.
        EnableMove = true;
    }

    /// <summary>
    /// Builds or refreshes one device view for each entry in the balance item order whose config is
    /// not marked Bought, keeping that order.
    /// </summary>
    private IEnumerator ShowDevicesCoroutine()
    {
        m_devicesWasLoaded = false;
        yield return null;

        m_content.gameObject.SetActive(true);

        yield return null;

        m_count = 0;

        List<Item> items = new List<Item>();

        foreach (int id in BalanceWrapper.Inst.Settings.ItemOder)
        {
            ItemConfig config = BalanceWrapper.Inst.GetConfig<ItemConfig>(id);
            if (!config.Bought)
            {
                Item item = ProfileWrapper.Inst.Items[config];
                // All four listed statuses are shown. Any other status throws, which ends the
                // coroutine before the placeholder and page count are set.
                switch (item.Status)
                {
                    case ItemStatus.Bought:
                        items.Add(item);
                        break;
                    case ItemStatus.Available:
                        items.Add(item);
                        break;
                    case ItemStatus.Obsolete:
                    case ItemStatus.NotAvailable:
                        
                    	items.Add(item);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        int k = 0;
        foreach (Item item in items)
        {
            AddDevice(item, k);
            k++;
        }

        m_devicesWasLoaded = true;
        // The content holds two children besides the items, so childCount - 2 == k means the views
        // were just added. For 5 devices and 7 children, a placeholder is appended at the end. On
        // later refills the reused views plus that placeholder make k + 3 children, so no second
        // placeholder is added.
        if (m_scrollDevices.content.childCount - 2 == k)
        {
            AddPlaceholder(m_scrollDevices);
        }
        // m_count ends as m_devices.Count: for 6 devices, 0 + 1 + (6 - 1) = 6.
        m_count++;

        m_count += m_devices.Count - 1;

        EnableMove = true;

        yield return null;

        // The reset to the start comes one frame after the fill, with inertia off only around the
        // write.
        bool inertia = m_scrollDevices.inertia;
        m_scrollDevices.inertia = false;
        m_scrollDevices.horizontalNormalizedPosition = 0;
        m_scrollDevices.inertia = inertia;
    }
    
    private IEnumerator ShowBonusesCoroutine()
    {
        m_content.gameObject.SetActive(true);

        yield return null;

        m_count = 0;

        int k = 0;
        
        BonusesComparer mySorter = new BonusesComparer();
        // Sorts a copy, so the settings list keeps its own order.
        List<BonusSettings> myList = new List<BonusSettings>();
        myList.AddRange(BalanceWrapper.Inst.Settings.General.BonusesSettings.Bonuses);
        myList.Sort(mySorter);

        foreach (BonusSettings item in myList)
        {
            // Only the first shop entry with a matching type is used. A bonus without one is
            // skipped and takes no index, so k counts only bonuses that got a view.
            ShopSettings.BonusShopItem shopItemConfig = BalanceWrapper.Inst.Settings.General.ShopSettings.Bonuses
                .FirstOrDefault(s => s.Type == item.BonusType);
            if(shopItemConfig == null)
                continue;
            
            AddBonus(item, shopItemConfig, k);
            k++;
        }

        m_devicesWasLoaded = true;

        m_count += m_devices.Count - 1;

        EnableMove = true;

        // Same placeholder rule as the devices tab, applied to the bonus views.
        if (m_scrollBonuses.content.childCount - 2 == k)
        {
            AddPlaceholder(m_scrollBonuses);
        }

        bool inertia = m_scrollBonuses.inertia;
        m_scrollBonuses.inertia = false;
        m_scrollBonuses.horizontalNormalizedPosition = 0;
        m_scrollBonuses.inertia = inertia;
    }

    private IEnumerator ShowSkinesCoroutine(bool refresh = true)
    {
        m_content.gameObject.SetActive(true);

        yield return null;

        m_count = 0;


        int k = 0;
        // Every configured skin is shown, in settings order.
        foreach (SkinConfig skin in BalanceWrapper.Inst.Settings.General.ShopSettings.Skins)
        {
            AddSkin(skin, k);
            k++;
        }

        m_devicesWasLoaded = true;

        m_count += m_devices.Count - 1;

        EnableMove = true;
        if (refresh)
        {
            if (m_scrollSkins.content.childCount - 2 == k)
            {
                AddPlaceholder(m_scrollSkins);
            }

            bool inertia = m_scrollSkins.inertia;
            m_scrollSkins.inertia = false;
            m_scrollSkins.horizontalNormalizedPosition = 0;
            m_scrollSkins.inertia = inertia;
        }
    }

    /// <summary>
    /// Runs every frame. It lets the devices and bonuses lists overscroll by at most 0.03 past
    /// either end and refreshes the arrow buttons. It also keeps the BoxCollider2D enabled exactly
    /// while the Canvas is, and rewrites the coin, key and gem counters from the wallet.
    /// </summary>
    private void Update()
    {
        m_scrollDevices.horizontalNormalizedPosition = Mathf.Clamp(m_scrollDevices.horizontalNormalizedPosition, -0.03f, 1.03f);
        m_scrollBonuses.horizontalNormalizedPosition = Mathf.Clamp(m_scrollBonuses.horizontalNormalizedPosition, -0.03f, 1.03f);
        ButtonCheck();

        Canvas canvas = transform.GetComponent<Canvas>();
        BoxCollider2D collider2D = transform.GetComponent<BoxCollider2D>();
        if (canvas.enabled)
        {
            collider2D.enabled = true;
        }
        else
        {
            collider2D.enabled = false;
        }

        m_goldCount.text = ProfileWrapper.Inst.Wallet[Currency.Coins].ToString();
        m_keysCount.text = ProfileWrapper.Inst.Wallet[Currency.Keys].ToString();
        m_gemsCount.text = ProfileWrapper.Inst.Wallet[Currency.Dimonds].ToString();
    }

    /// <summary>
    /// Opens the shop on the gold and gems tab. EnableMove stays false until a fill coroutine
    /// finishes. The device, bonus and skin toggles work only in the Cafe state, which matches
    /// where their lists are built.
    /// </summary>
    public override void Show()
    {
        EnableMove = false;
        ShowDevices();
        ShowBonuses();
        ShowSkines();
        
        ShowInapps();

        ButtonCheck();
        base.Show();

        ButtonCheck();

        m_goldToggle.isOn = true;
        OnTabStateChanged(m_goldToggle);

			m_bonusesToggle.enabled = GameManager.Inst.State == GameState.Cafe;
			m_devicesToggle.enabled = GameManager.Inst.State == GameState.Cafe;
			m_skinsToggle.enabled = GameManager.Inst.State == GameState.Cafe;
    }

    /// <summary>
    /// Same as Show, but it opens on the devices tab and starts the device fill last.
    /// </summary>
    public void ShowStartDevices()
    {
        EnableMove = false;
        ShowBonuses();
        ShowSkines();
        
        ShowInapps();
        ShowDevices();
        base.Show();

        m_devicesToggle.isOn = true;
        OnTabStateChanged(m_devicesToggle);

			m_bonusesToggle.enabled = GameManager.Inst.State == GameState.Cafe;
			m_devicesToggle.enabled = GameManager.Inst.State == GameState.Cafe;
			m_skinsToggle.enabled = GameManager.Inst.State == GameState.Cafe;
    }

    /// <summary>
    /// Turns drag input on or off for all four lists at once.
    /// </summary>
    public void SetScrollActive(bool isActive)
    {
        m_scrollDevices.InteractiveDrag = isActive;
        m_scrollBonuses.InteractiveDrag = isActive;
        m_scrollGoldAndGems.InteractiveDrag = isActive;
        m_scrollSkins.InteractiveDrag = isActive;
    }

    /// <summary>
    /// Waits until a fill sets m_devicesWasLoaded, then one more frame. It centres the first
    /// Available device, or jumps to the end if none is Available, then enables drag.
    /// </summary>
    private IEnumerator ScrollToPos()
    {
        while (!m_devicesWasLoaded)
        {
            yield return null;
        }
        yield return null;

        ShopItemDevice current =
            m_devices.Where(a => a.Value.Status == ItemStatus.Available).Select(a => a.Key).FirstOrDefault();

        if (current == null)
        {
            m_scrollDevices.horizontalNormalizedPosition = 1f;
        }
        else
        {
            OnItemClickHandler(current);
        }

        SetScrollActive(true);

        yield return null;

        while (IsShowProcess)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns every device view to the pool and starts an empty map, so the next fill spawns fresh
    /// views.
    /// </summary>
    private void RefreshStore()
    {
        foreach (var item in m_devices)
        {
            ObjectPoolManager.Inst.Release(item.Key);
        }
        m_devices = new DualMap<ShopItemDevice, Item>();
    }

    protected override void OnDestroy()
    {
        ProfileWrapper.Inst.Items.OnItemStatusChanged -= OnDeviceChangeStatusHandler;
    }

    /// <summary>
    /// The previous status is not used; any change simply hides the shop.
    /// </summary>
    private void OnDeviceChangeStatusHandler(Item item, ItemStatus was)
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Reuses the view already paired with this item and updates it from the config. Otherwise it
    /// takes a view from the pool, parents it to the devices content and names it by its index.
    /// </summary>
    private void AddDevice(Item item, int number)
    {
        if (m_devices.ContainsValue(item))
        {
            var temp = m_devices.First(a => a.Value == item);
            temp.Key.SetItem(item.Config);
        }
        else
        {
            var instance = ObjectPoolManager.Inst.Get(m_prot).gameObject;
            instance.SetActive(true);
            instance.transform.SetParent(m_scrollDevices.content);
            instance.transform.localScale = m_prot.transform.localScale;
            instance.name = "shop_item_" + number;

            var temp = instance.GetComponent<ShopItemDevice>();
            temp.SetItem(item.Config);

            m_devices.Add(temp, item);
            // The click handler is attached only when a view is first created, so reuse adds no
            // duplicate subscription.
            temp.OnItemClick += OnItemClickHandler;
        }
    }

    /// <summary>
    /// Orders bonuses by AvailableFrom, ascending. Equal levels compare as 0, and List.Sort does
    /// not keep the original order of equal entries.
    /// </summary>
    public class BonusesComparer : IComparer<BonusSettings>
    {
        public int Compare(BonusSettings x, BonusSettings y)
        {
            if (x.AvailableFrom > y.AvailableFrom)
                return 1;
            else if (x.AvailableFrom < y.AvailableFrom)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Same reuse rule as AddDevice, applied to the bonuses list and its map.
    /// </summary>
    private void AddBonus(BonusSettings item, ShopSettings.BonusShopItem shopItemConfig, int number)
    {
        if (m_bonuses.ContainsValue(item))
        {
            var temp = m_bonuses.First(a => a.Value == item);
            temp.Key.SetItem(item, shopItemConfig);
        }
        else
        {
            var instance = ObjectPoolManager.Inst.Get(m_protBonus).gameObject;
            instance.SetActive(true);
            instance.transform.SetParent(m_scrollBonuses.content);
            instance.transform.localScale = m_prot.transform.localScale;
            instance.name = "shop_item_" + number;

            var temp = instance.GetComponent<ShopItemBonus>();
            temp.SetItem(item, shopItemConfig);

            m_bonuses.Add(temp, item);
            temp.OnItemClick += OnItemClickHandler;
        }
    }

    /// <summary>
    /// Same reuse rule as AddDevice, applied to the skins list and its map.
    /// </summary>
    private void AddSkin(SkinConfig item, int number)
    {
        if (m_skins.ContainsValue(item))
        {
            var temp = m_skins.First(a => a.Value == item);
            temp.Key.SetItem(item);
        }
        else
        {
            var instance = ObjectPoolManager.Inst.Get(m_protSkin).gameObject;
            instance.SetActive(true);
            instance.transform.SetParent(m_scrollSkins.content);
            instance.transform.localScale = m_prot.transform.localScale;
            instance.name = "shop_item_" + number;

            var temp = instance.GetComponent<ShopItemSkin>();
            temp.SetItem(item);

            m_skins.Add(temp, item);
            temp.OnItemClick += OnItemClickHandler;
        }
    }

    /// <summary>
    /// Instantiated directly rather than taken from a pool, and placed after all item views.
    /// </summary>
    private void AddPlaceholder(CustomScrollRect scroll)
    {
        var placeholder = Instantiate(m_placeholder.gameObject);
        placeholder.transform.SetParent(scroll.content);
        placeholder.transform.SetAsLastSibling();
        placeholder.transform.localScale = m_placeholder.transform.localScale;
        placeholder.SetActive(true);
    }

    /// <summary>
    /// Eases the devices list toward the target with SmoothDamp each frame until it is within
    /// 0.001. It then snaps to the exact value, restores drag and clears the handle so ScrollItem
    /// sees no animation running.
    /// </summary>
    private IEnumerator Scroll(float targetValue)
    {
        float velocity = 0;

        while (Mathf.Abs(m_scrollDevices.horizontalNormalizedPosition - targetValue) > 0.001f)
        {
            m_scrollDevices.horizontalNormalizedPosition =
                Mathf.SmoothDamp(m_scrollDevices.horizontalNormalizedPosition, targetValue, ref velocity, m_smoothTime);
            yield return null;
        }
        m_scrollDevices.horizontalNormalizedPosition = targetValue;
        m_scrollDevices.horizontal = true;
        m_scrollCoroutine = null;
    }

    /// <summary>
    /// Shifts the devices content so the clicked item's x position lands at the content's origin,
    /// keeping the content's y and z.
    /// </summary>
    private void OnItemClickHandler(ShopItem shopItem)
    {
        m_scrollDevices.content.localPosition = new Vector3(-shopItem.transform.localPosition.x, m_scrollDevices.content.localPosition.y, m_scrollDevices.content.localPosition.z);
    }

    /// <summary>
    /// Sets the changed toggle to y 0 when it is on and 35 when it is off. It activates only the
    /// scroll paired with that toggle, then resets all four lists to their start.
    /// </summary>
    public void OnTabStateChanged(Toggle toogle)
    {
        RectTransform rectTransform = toogle.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, toogle.isOn ? 0 : 35);

        Debug.Log(toogle.name);
        m_scrollBonuses.gameObject.SetActive(toogle == m_bonusesToggle);
        m_scrollDevices.gameObject.SetActive(toogle == m_devicesToggle);
        m_scrollSkins.gameObject.SetActive(toogle == m_skinsToggle);
        m_scrollGoldAndGems.gameObject.SetActive(toogle == m_goldToggle);


        var inertia = m_scrollDevices.inertia;
        m_scrollDevices.inertia = false;
        m_scrollDevices.horizontalNormalizedPosition = 0;
        m_scrollDevices.inertia = inertia;

        inertia = m_scrollBonuses.inertia;
        m_scrollBonuses.inertia = false;
        m_scrollBonuses.horizontalNormalizedPosition = 0;
        m_scrollBonuses.inertia = inertia;

        inertia = m_scrollGoldAndGems.inertia;
        m_scrollGoldAndGems.inertia = false;
        m_scrollGoldAndGems.horizontalNormalizedPosition = 0;
        m_scrollGoldAndGems.inertia = inertia;

        inertia = m_scrollSkins.inertia;
        m_scrollSkins.inertia = false;
        m_scrollSkins.horizontalNormalizedPosition = 0;
        m_scrollSkins.inertia = inertia;
    }
}
