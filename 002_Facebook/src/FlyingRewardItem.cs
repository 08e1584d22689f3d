using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin reward that is pressed out of a bubble and flies to the coin counter.
/// </summary>
public class FlyingRewardItem : MonoBehaviour
{
    [SerializeField] private Text m_count;
    [SerializeField] private Animation m_animation;

    public void SetCoins(int coins)
    {
        if (m_count != null)
        {
            m_count.text = coins.ToString();
        }
    }

    public void Pressed()
    {
        if (m_animation != null)
        {
            m_animation.Play();
        }
    }

    public void StopAnimation()
    {
        if (m_animation != null)
        {
            m_animation.Stop();
        }
    }

    /// <summary>
    /// Each element is a running flight for the caller's coroutine to wait on; the coins reach end
    /// at endTime.
    /// </summary>
    public IEnumerable StartCoinsFlyCoroutines(Vector3 end, float endTime)
    {
        yield return StartCoroutine(Fly(end, endTime));
    }

    private IEnumerator Fly(Vector3 end, float endTime)
    {
        Vector3 start = transform.position;
        float startTime = Time.time;
        while (Time.time < endTime)
        {
            transform.position = Vector3.Lerp(start, end, (Time.time - startTime) / (endTime - startTime));
            yield return null;
        }
        transform.position = end;
    }
}
