/*
 * Owns every item of a profile. InternalInitialize creates or reuses one item for each ItemConfig
 * in the balance and drops items that have no config. It then initializes the items, marks the
 * starting items Bought, moves Bought and Obsolete items to the front of ItemOder, and makes the
 * fourth ordered item Available. Only after that does it subscribe, so OnItemStatusChanged
 * forwards later changes only. CreateItem uses reflection to pick the Item<T> subclass that
 * matches the config type.
 */
namespace UserData.Progress
{
  using System;
  using System.Linq;
  using FullSerializer;
  using GameData.Progress;
  using UserData.Settings;
  using System.Collections.Generic;
  using Core.Utility;
  using System.Runtime.CompilerServices;

  public class Items
  {
    /// <summary>
    /// Config ids in display order, copied from the balance settings on every initialize and then
    /// reordered.
    /// </summary>
    public List<int> ItemOder { get; set; }

    private Balance m_balance = null;
    private Type[] m_itemsTypes = null;
    private Profile m_profile = null;
    public event Action<Item, ItemStatus> OnItemStatusChanged;
    public event Action<ItemConfig> OnItemOrder;
    public List<Item> All { get; set; }

    public Item this[int deviceId]
    {
      get
      {
        // Returns null when no item has that config id.
        return All.Find(c => c.ConfigId == deviceId);
      }
    }

    public Item this[ItemConfig config]
    {
      get
      {
        return this[config.Id];
      }
    }

    public IEnumerable<Item> this[params ItemStatus[] itemStatus]
    {
      get
      {
        // Filtered lazily, so the result reflects statuses at the moment it is enumerated.
        return All.Where(c => itemStatus.Contains(c.Status));
      }
    }


    public const int MusicDeviceId = 92;

    public Items()
    {
      All = new List<Item>();
    }

    ~Items()
    {
      foreach (var item in All)
      {
        item.OnItemChangeStatus -= OnItemChangeStatusHandler;
      }
    }


    internal void InternalInitialize(Balance balance, Profile profile, bool loaded)
    {
      m_balance = balance;
      m_profile = profile;
      ItemOder = new List<int>(m_balance.Settings.ItemOder);
      DeviceCoinsPercentage = 0;
      foreach (var itemConfig in balance.GetConfigs<ItemConfig>())//создаем\восстанавливаем приборы из каталога
      {
        Item item = All.Find(c => c.ConfigId == itemConfig.Id);
        if (item == null)
        {
          item = CreateItem(itemConfig);
          All.Add(item);
        }
        item.Config = itemConfig;
        item.Balance = m_balance;
        item.SetProfile(m_profile);
      }

      All.RemoveAll(c => balance.GetConfig<ItemConfig>(c.ConfigId) == null);

      // Runs before the starting items are set to Bought below, so handlers that items subscribe
      // in their own InternalInitialize see that change.
      All.ForEach(c => c.InternalInitialize(loaded));
   
      foreach(var itemConfig in balance.GetConfigs<ItemConfig>().Where(c => c.Bought && c.PrevLevelId == -1))//ставим статусы куплено на первом уровне приборов, а остальные - не доступно
      {
        // Only moves items up from Available or NotAvailable; items already Bought or Obsolete
        // keep their status.
        if (this[itemConfig].Status == ItemStatus.Available || this[itemConfig].Status == ItemStatus.NotAvailable)
        {
          this[itemConfig].Status = ItemStatus.Bought;
        }
      }

      List<Item> boughtItems = this[ItemStatus.Bought, ItemStatus.Obsolete].ToList();// при запуске вывести обновленный список
      
      // Example: ItemOder [5, 7, 9] with bought items in All order 7, 5. At i = 0, 7 is moved to
      // the front, giving [7, 5, 9]; at i = 1, 5 is already in place.
      for (int i = 0; i < boughtItems.Count; i++)
      {
        Item currentItem = boughtItems[i];
        Item orderItem = this[ItemOder[i]];

        if (currentItem != orderItem)
        {
          ItemOder.Remove(currentItem.ConfigId);
          ItemOder.Insert(i, currentItem.ConfigId);
        }
      }

      // Index 3 is the fourth entry of the reordered list; it is opened for purchase if it is
      // still locked.
      if (this[ItemOder[3]].Status == ItemStatus.NotAvailable)
      {
        this[ItemOder[3]].Status = ItemStatus.Available;
      }

      foreach (var item in All)
      {
        item.OnItemChangeStatus += OnItemChangeStatusHandler;
      }
    }

    private void OnItemChangeStatusHandler(Item item, ItemStatus old)
    {
      ActionUtility.SafeInvoke(OnItemStatusChanged, item, old);
    }


    public IEnumerable<T> OfType<T>(params ItemStatus[] itemStatus) where T : Item
    {
      if (itemStatus.Length == 0)
      {
        return All.OfType<T>();
      }

      return this[itemStatus].OfType<T>();
    }

    [fsIgnore]
    public float DeviceCoinsPercentage { get; set; }

    internal void BuyItem(ItemConfig config)
    {
      // OnItemOrder and the BuyDevice achievement run before the Available check, so they happen
      // even when the purchase then throws.
      ActionUtility.SafeInvoke(OnItemOrder, config);
      m_profile.AchievementsData.Increment(AchievementType.BuyDevice, 1);

      Item item = this[config];
      if (item.Status != ItemStatus.Available)
      {
        throw new Exception("Item '" + config.Name + "'can not be purchased!");
      }
      item.Status = ItemStatus.Bought;
    }

    internal void Update(float delta)
    {
      foreach (var item in All)
      {
        item.Update(delta);
      }
    }

    private Item CreateItem(ItemConfig itemConfig)
    {
      if (m_itemsTypes == null)
      {
        // Scanned once and cached: every type in Item's assembly that derives from Item<>.
        m_itemsTypes = typeof(Item).Assembly.GetTypes().Where(t => TypeUtility.IsSubclassOfGeneric(t, typeof(Item<>))).ToArray();
      }

      foreach (var type in m_itemsTypes)
      {
        if (type.BaseType != null)
        {
          var args = type.BaseType.GetGenericArguments();

          if (args.Length == 1)
          {
            // The config type must equal the generic argument exactly; for example, a
            // CakeDeviceConfig gives a CakeDevice. Only direct Item<T> subclasses match, because
            // BaseType is what gets checked.
            if (itemConfig.GetType() == args[0])
            {
              var item = (Item)Activator.CreateInstance(type);
              item.ConfigId = itemConfig.Id;

              return item;
            }
          }
        }
      }

      // When no subclass matches, the item is a plain Item.
      var it = new Item();
      it.ConfigId = itemConfig.Id;
      return it;
    }

    public List<Item> GetItems<T>()
    {
      // Unlike OfType, returns the items as a List<Item>, filtered with "is T".
      return All.Where(a => a is T).ToList();
    }
  }
}
