using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a row of page indicator dots: Init sets how many are shown, and ChangePage gives one dot
/// the active sprite.
/// </summary>
public class RecipeDescriptionPagesMap : MonoBehaviour {
       [SerializeField]
       private Image m_pointPrefab;
       [SerializeField]
       private System.Collections.Generic.List<Image> m_points;
       private Image m_currentPoint;
       [SerializeField]
       private Sprite m_activeSprite;
       [SerializeField]
       private Sprite m_nonactiveSprite;

       /// <summary>
       /// Missing dots are cloned from the prefab under its parent, and surplus dots are hidden,
       /// not destroyed. With 5 dots and count 3, dots 0–2 show and 3–4 hide. Any highlight is
       /// cleared, so ChangePage must follow.
       /// </summary>
       public void Init( int count ) {
           int i = 0;
           for( i = 0; i < count; i++ ) {
               if( m_points.Count <= i ) {
                   Image point = Instantiate( m_pointPrefab );
                   point.transform.SetParent( m_pointPrefab.transform.parent );
                   point.transform.localScale = m_pointPrefab.transform.localScale;
                   m_points.Add( point );
               }
               m_points[i].gameObject.SetActive( true );
           }
           for( ; i < m_points.Count; i++ ) {
               m_points[i].gameObject.SetActive( false );
           }
           if( m_currentPoint != null ) {
               m_currentPoint.sprite = m_nonactiveSprite;
               m_currentPoint = null;
           }
       }

       public void ChangePage( int index ) {
           if( m_currentPoint != null ) {
               m_currentPoint.sprite = m_nonactiveSprite;
           }
           // The index must be below the list's count; it isn't checked against the count passed
           // to Init.
           m_currentPoint = m_points[index];
           m_currentPoint.sprite = m_activeSprite;
       }
   }
