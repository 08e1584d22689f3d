/*
 * Hides this window when a left mouse click lands anywhere outside it, judged by a 2D raycast
 * through the click point.
 */
using UnityEngine;

public class RewardWnd : MonoBehaviour
{
	void Start () 
    {}
	void Update () 
    {
	    if(Input.GetMouseButtonDown(0))
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Collects every 2D collider along the ray; the window stays open if any hit carries a
            // RewardWnd component.
            var hits = Physics2D.RaycastAll(ray.origin, ray.direction, 100000);
            bool flag = false;
            foreach (var item in hits)
            {
                if (item.collider != null && item.collider.GetComponent<RewardWnd>() != null)
                {
                    flag = true;
                }            
            }
            if (!flag)
            {
                gameObject.SetActive(false);
            }         
        }
	}
}
