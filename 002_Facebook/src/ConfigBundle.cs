/*
 * Generic Bundle base holding an inspector-set icon and a main asset component of type TAsset;
 * TConfig appears only as a type constraint.
 */
using UnityEngine;
using UserData.Settings;

public abstract class ConfigBundle<TConfig, TAsset> : Bundle
    where TConfig : Config
    where TAsset : MonoBehaviour
{
    [SerializeField] private Sprite m_icon;
    [SerializeField] private TAsset m_mainAsset;

    public TAsset MainAsset {get { return m_mainAsset; }}
    public Sprite Icon {get { return m_icon; }}
}
