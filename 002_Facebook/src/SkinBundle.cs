/*
 * Skin bundle holding an icon, a desk icon and a set of place sprites: a table and two chairs,
 * each with its own shadow sprite.
 */
using UnityEngine;
using UserData.Settings;

public class SkinBundle : Bundle
{
    [System.Serializable]
    public class PlaceSettings
    {
        public Sprite m_table;
        public Sprite m_leftChair;
        public Sprite m_rightChair;

        public Sprite m_tableShadow;
        public Sprite m_leftChairShadow;
        public Sprite m_rightChairShadow;
    }

    [SerializeField] private Sprite m_icon;
    [SerializeField] private Sprite m_deskIcon;
    [SerializeField] private PlaceSettings m_placeSettings;

    public Sprite Icon {get { return m_icon; }}
    public Sprite DeskIcon { get { return m_deskIcon; } }
    public PlaceSettings PSettings { get { return m_placeSettings; } }
}
