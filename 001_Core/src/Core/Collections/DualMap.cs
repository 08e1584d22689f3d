using System.Collections;
using System.Collections.Generic;

namespace Core.Collections
{
  /// <summary>
  /// A dictionary that also indexes its values, so a value is found as fast as a key.
  /// </summary>
  public class DualMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    private readonly Dictionary<TKey, TValue> m_forward = new Dictionary<TKey, TValue>();
    private readonly Dictionary<TValue, TKey> m_reverse = new Dictionary<TValue, TKey>();

    public int Count
    {
      get { return m_forward.Count; }
    }

    public void Add(TKey key, TValue value)
    {
      m_forward.Add(key, value);
      m_reverse.Add(value, key);
    }

    public bool ContainsValue(TValue value)
    {
      return m_reverse.ContainsKey(value);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      return m_forward.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
