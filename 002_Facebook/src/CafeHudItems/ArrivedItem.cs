/*
 * Destroys its own game object on the second left-button release anywhere on screen, counted from
 * when it starts updating.
 */
using UnityEngine;

namespace CafeHudItems
   {
       public class ArrivedItem : MonoBehaviour
       {
           private int m_count;

           private void Update()
           {
               if (Input.GetMouseButtonUp(0))
               {
                   ++this.m_count;
                   if (this.m_count == 2)
                       Object.Destroy((Object) this.gameObject);
               }
           }
       }
   }
