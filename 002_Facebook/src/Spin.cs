using UnityEngine;

/// <summary>
/// A loading spinner: while enabled it turns its object about z. Prepare starts a turn from the
/// rest rotation; Reset puts the rest rotation back.
/// </summary>
public class Spin : MonoBehaviour
{
    [SerializeField] private float m_degreesPerSecond = 360f;

    private Quaternion m_restRotation = Quaternion.identity;

    public void Prepare()
    {
        m_restRotation = transform.localRotation;
    }

    public void Reset()
    {
        transform.localRotation = m_restRotation;
    }

    private void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, -m_degreesPerSecond * Time.deltaTime);
    }
}
