/*
 * Holds an inspector-set array of jewel renderers, empty by default.
 */
using UnityEngine;

public class JewelSet : Bundle {
    [SerializeField] private JewelRenderer[] m_jewels = new JewelRenderer[0];
    public JewelRenderer[] Jewels {
        get { return m_jewels; }
    }
}
