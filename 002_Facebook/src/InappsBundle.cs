/*
 * Maps string keys to sprites: the inspector fills a list of key and icon pairs, and the indexer
 * returns the sprite of the first pair whose key equals the requested one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InappsBundle : Bundle
{
    [SerializeField] private List<KeyToIcon> m_icons;

    public List<KeyToIcon> Icons { get { return m_icons; } }

    public Sprite this[string key]
    {
        get
        {
            // This is a linear scan, so with duplicate keys the earliest entry wins, and a key
            // with no entry gives null rather than throwing.
            var icon = m_icons.FirstOrDefault(a => a.Key == key);
            return icon == null ? null : icon.Icon;
        }
    }

    [System.Serializable]
    public class KeyToIcon
    {
        [SerializeField] private string m_key = string.Empty;
        [SerializeField] private Sprite m_icon;

        public string Key { get { return m_key; } set { m_key = value; } }

        public Sprite Icon { get { return m_icon; } set { m_icon = value; } }

        public override string ToString()
        {
            return " Key: " + Key + " Icon: " + Icon;
        }
    }
}
