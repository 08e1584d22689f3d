using UnityEngine;

/// <summary>
/// A table of the café scene with its chairs; a visitor sits on the chair of its table place.
/// </summary>
public class TableRenderer : ItemRenderer
{
    [SerializeField] private Transform[] m_places = new Transform[0];

    /// <summary>
    /// A place with no chair set is the table itself.
    /// </summary>
    public Vector3 GetPlacePosition(int place)
    {
        return place >= 0 && place < m_places.Length && m_places[place] != null ? m_places[place].position : Transform.position;
    }
}
