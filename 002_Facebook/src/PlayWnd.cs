/*
 * Hides its own object when a left click's 2D raycast hits no collider carrying PlayWnd.
 */
using UnityEngine;
using UserData;

public class PlayWnd : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, 100000);
			
			bool hasPlayWnd = false;
			
			// A hit on any PlayWnd, including another one, keeps this window open.
			foreach (RaycastHit2D hit in hits)
			{
				if ((hit.collider != null) && (hit.collider.GetComponent<PlayWnd>() != null))
				{
					hasPlayWnd = true;
				}
			}
			
			if (!hasPlayWnd)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
