/*
 * Base component for a shop entry: it holds the shared icon, buy button and text references, plus
 * the click event that GameShop subscribes to.
 */
using System;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using UserData.Settings;

public class ShopItem : MonoBehaviour
{
    [SerializeField]
    protected Image m_icon;
    [SerializeField]
    protected Button m_buyButton;
    [SerializeField]
    protected Text m_boughtName;
    [SerializeField]
    protected Text m_description;
    [SerializeField]
    protected Text m_closeDescription;

    public event Action<ShopItem> OnItemClick;
    public event Action<ShopItem> OnBigItemClick;
}
