using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icons of the current real gifts, by their addresses. The engine here downloads nothing,
/// so they are asked of the engine's resources; an icon that is not there stays null.
/// </summary>
public class RealGiftWebRef
{
    private readonly List<string> m_urls;
    private readonly Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

    public RealGiftWebRef(List<string> urls)
    {
        m_urls = urls;
    }

    public IEnumerator LoadAsync()
    {
        foreach (string url in m_urls)
        {
            ResourceRequest request = Resources.LoadAsync<Sprite>(url);
            yield return request;
            m_sprites[url] = request.asset as Sprite;
        }
    }

    public Sprite GetSprite(string url)
    {
        Sprite sprite;
        m_sprites.TryGetValue(url, out sprite);
        return sprite;
    }
}
