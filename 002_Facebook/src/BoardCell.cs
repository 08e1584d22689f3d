using Core;
using UnityEngine;

/// <summary>
/// One slot of the board: its world position and the jewel renderer in it. A jewel set into the
/// slot travels to it at the jewel's fall speed, moved by Update, which Board calls every frame.
/// </summary>
public class BoardCell
{
    private Vector3 m_position;
    private JewelRenderer m_jewel;
    private bool m_land;
    private bool m_arrived;

    public BoardCell(Vector3 position)
    {
        m_position = position;
    }

    public Index2D Index { get; set; }

    public Vector3 Position
    {
        get { return m_position; }
    }

    public JewelRenderer Jewel
    {
        get { return m_jewel; }
    }

    /// <summary>
    /// True while a jewel is on its way to this slot.
    /// </summary>
    public bool Moving
    {
        get { return m_jewel != null && !m_arrived; }
    }

    /// <summary>
    /// True once the jewel of this slot has reached it.
    /// </summary>
    public bool JewelIn
    {
        get { return m_jewel != null && m_arrived; }
    }

    /// <summary>
    /// A jewel already resting in the slot moves with it at once.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        m_position = position;
        if (JewelIn)
        {
            m_jewel.transform.position = position;
        }
        else
        {
            m_arrived = false;
        }
    }

    /// <summary>
    /// Null empties the slot. With land set the jewel stops here (back to Idle, so its next fall
    /// starts slow); without it the jewel keeps its Move state and speed for the next slot it
    /// falls into.
    /// </summary>
    public void SetJewel(JewelRenderer jewel, bool land)
    {
        m_jewel = jewel;
        m_land = land;
        m_arrived = false;
        if (jewel != null)
        {
            jewel.State = JewelState.Move;
        }
        Update();
    }

    public void Update()
    {
        if (m_jewel == null || m_arrived)
        {
            return;
        }

        Transform jewel = m_jewel.transform;
        jewel.position = Vector3.MoveTowards(jewel.position, m_position, m_jewel.Speed * Time.deltaTime);
        if (jewel.position == m_position)
        {
            m_arrived = true;
            if (m_land)
            {
                m_jewel.State = JewelState.Idle;
            }
        }
    }
}
