using System;
using Core.Utility;
using UnityEngine;

/// <summary>
/// A tap target in the 2-D world: the engine calls OnMouseDown when a press lands on the object's
/// collider, and the press is passed on as OnDown.
/// </summary>
public class Item2D : MonoBehaviour
{
    public event Action<Item2D> OnDown;

    private void OnMouseDown()
    {
        ActionUtility.SafeInvoke(OnDown, this);
    }
}
