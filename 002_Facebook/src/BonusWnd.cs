/*
 * Hides its own game object whenever the primary mouse button is pressed and the 2D raycast from
 * the pointer hits no collider carrying a BonusWnd, so a click outside the window closes it.
 */
using UnityEngine;

public class BonusWnd : MonoBehaviour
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
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            var raycastHits = Physics2D.RaycastAll(ray.origin, ray.direction, 100000);

            var flag = false;

            foreach (var item in raycastHits)
            {
                var collider = item.collider;

                if (collider == null) {
                    continue;
                }

                // Any BonusWnd component counts as a hit, not only this one.
                if (collider.GetComponent<BonusWnd>() != null) {
					flag = true;
				}
            }

            if (!flag) {
				gameObject.SetActive(false);
			}
        }
    }
}
