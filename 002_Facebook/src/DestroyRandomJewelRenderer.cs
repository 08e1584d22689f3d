using System.Collections;
using UnityEngine;

/// <summary>
/// One napkin of the napkin bonus: it flies from above the board onto its jewel, spinning.
/// </summary>
public class DestroyRandomJewelRenderer : MonoBehaviour
{
    [SerializeField] private float m_flyTime = 1f;
    [SerializeField] private SpriteRenderer m_sprite;

    /// <summary>
    /// Moves from "from" to "to" in the fly time, turning the given number of full spins. Later
    /// napkins (higher index) draw above earlier ones.
    /// </summary>
    public IEnumerator DestroyRandomJewelMove(Vector3 from, Vector3 to, float spins, int index)
    {
        gameObject.SetActive(true);
        m_sprite.sortingOrder = (int)SortOrder.Magnetism + 1 + index;
        transform.position = from;

        float timer = 0f;
        while (timer < m_flyTime)
        {
            yield return null;
            timer += Time.deltaTime;
            float perc = Mathf.Clamp01(timer / m_flyTime);
            transform.position = Vector3.Lerp(from, to, perc);
            transform.rotation = Quaternion.Euler(0f, 0f, -360f * spins * perc);
        }
    }
}
