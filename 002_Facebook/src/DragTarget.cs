using UnityEngine;

/// <summary>
/// Pans the camera it sits on while the pointer is dragged, so the café and the global map follow
/// the finger horizontally. Windows switch it off while they are shown.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DragTarget : MonoBehaviour
{
    [SerializeField] private float m_minX = -1000f;
    [SerializeField] private float m_maxX = 1000f;

    private Camera m_camera;
    private Vector3 m_lastPointer;
    private bool m_dragging;

    private void Awake()
    {
        m_camera = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        m_dragging = false;
    }

    private void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            m_dragging = false;
            return;
        }

        Vector3 pointer = Input.mousePosition;
        if (m_dragging)
        {
            // One screen pixel covers twice the orthographic size divided by the screen height in
            // world units; the camera moves against the finger so the view follows it.
            float worldPerPixel = 2f * m_camera.orthographicSize / Screen.height;
            Vector3 position = transform.position;
            position.x = Mathf.Clamp(position.x - (pointer.x - m_lastPointer.x) * worldPerPixel, m_minX, m_maxX);
            transform.position = position;
        }

        m_lastPointer = pointer;
        m_dragging = true;
    }
}
