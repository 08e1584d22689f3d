/*
 * Initializes the DevToDev analytics SDK when this Unity component awakens.
 */
using UnityEngine;

public class DevToDevInit : MonoBehaviour
{
    private void Awake()
    {
        DevToDev.Analytics.Initialize("YOUR_DEVTODEV_APP_ID",
            "YOUR_DEVTODEV_SECRET_KEY");
    }
}
