/*
 * Provides the base for progress items. Item holds a status and raises OnItemChangeStatus only
 * when the value really changes. Item<T> exposes Config cast to its own config type. Items sets
 * Config, Balance and the profile, then calls InternalInitialize, and calls Update for every item
 * on each tick.
 */
namespace UserData.Progress
{
  using System;
  using Core.Utility;
  using FullSerializer;
  using GameData.Progress;
  using UserData.Settings;

  public abstract class Item<T> : Item where T : ItemConfig
  {
    [fsIgnore]
    public new T Config
    {
      // The cast throws InvalidCastException if Config holds a different ItemConfig type.
      get { return (T)base.Config; }
      set { base.Config = value; }
    }
  }

  public class Item : GameData.Progress.Progress<ItemConfig>
  {
    protected Profile m_profile = null;
    private ItemStatus m_status;
    internal event Action<Item, ItemStatus> OnItemChangeStatus;
    /// <summary>
    /// One static Random shared by every item, for example for CakeDevice's interval factor.
    /// </summary>
    protected static Random s_random = new Random();

    /// <summary>
    /// Starts with id -1; Items sets ConfigId after creating the item.
    /// </summary>
    public Item() : this(-1)
    { }

    private Item(int id) : base(id)
    {
      m_status = ItemStatus.NotAvailable;
    }

    [fsProperty]
    public ItemStatus Status
    {
      get
      {
        return m_status;
      }
      set
      {
        // Assigning the same value raises no event.
        if (m_status != value)
        {
          var old = m_status;
          m_status = value;
          ActionUtility.SafeInvoke(OnItemChangeStatus, this, old);
        }

      }
    }

    [fsIgnore]
    public new ItemConfig Config { get; set; }
    [fsIgnore]
    internal Balance Balance { get; set; }

    internal virtual void Update(float delta) { }
    internal virtual void InternalInitialize(bool loaded = false) { }


    internal void SetProfile(Profile profile)
    {
      m_profile = profile;
    }


  }
}
