/*
 * Groups a visitor's cafe and game bundles. VisitorCafeBundle is a plain component holding the
 * cafe icon and a VisitorRenderer main asset.
 */
using UnityEngine;

public class VisitorBundle : Bundle
{
    [SerializeField] private VisitorCafeBundle m_cafe;
    [SerializeField] private VisitorGameBundle m_game;

    public VisitorCafeBundle Cafe {get { return m_cafe; }}
    public VisitorGameBundle Game {get { return m_game; }}
}


public class VisitorCafeBundle : MonoBehaviour
{
    [SerializeField] private Sprite m_icon;
    [SerializeField] private VisitorRenderer m_mainAsset;
    public VisitorRenderer MainAsset {get { return m_mainAsset; }}
    public Sprite Icon {get { return m_icon; }}
}
