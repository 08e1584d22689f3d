/*
 * Slides a dragged transform sideways towards a computed x position, but only while the game is in
 * the cafe or global state, the screen is portrait and no blocking UI is open. One of three
 * ActivateDrag overloads stores the dragged, source and target transforms and fixes the target
 * position, keeping the dragged object's own y and z. Update then eases the object towards that
 * position and snaps it there when close. Any touch that begins cancels the slide. Each frame the
 * orientation is checked: in landscape this object is held at its centre position, and entering
 * portrait recalculates values from the screen size.
 */
using UnityEngine;

[RequireComponent(typeof(DragTarget))]
public class AutomaticDrag : MonoBehaviour
{
    private const float ASPECT_MAX = 1.777f;

    [SerializeField] private float m_automaticDragSpeed = 10f;
    [SerializeField] private float m_atomaticDragStopDistance = 0.01f;
    [SerializeField] private float m_borderMultiplyer = 2700f;

    private ScreenOrientation m_curOrientation;

    private Transform m_dragObject;
    private Transform m_sourceObject;
    private Transform m_targetObject;

    private Vector3 m_targetPosition = Vector3.zero;
    private Vector3 m_centerPos = Vector3.zero;
    private Vector3 m_centerScreen;

    private bool m_portrait;
    private float m_borderWorld;

    private void Start()
    {
        // Only y and z are copied, so the centre position keeps x at zero; recentring puts this
        // object at world x 0 at its starting height and depth.
        m_centerPos.y = transform.position.y;
        m_centerPos.z = transform.position.z;
    }

    private void Update()
    {
        if (SingleBehaviour<GameManager>.Inst.State != GameState.Cafe && SingleBehaviour<GameManager>.Inst.State != GameState.Global)
            return;

        if (SingleBehaviour<GameManager>.Inst.State == GameState.Cafe)
            if (SingleBehaviour<Interface>.Inst.GameShop.IsShown || SingleBehaviour<Interface>.Inst.GameShop.IsMoved)
                return;

        // This runs before the portrait and popup checks, so the landscape recentring still
        // happens while a popup is open.
        CheckOrientation();

        if (!m_portrait || SingleBehaviour<Interface>.Inst.RecipeBook.IsShowProcess || PopupManager.Inst.IsShowingPopup)
            return;

        // A new touch clears the slide before the move step below, so the player's own touch takes
        // over in the same frame.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                Clear();
            }
        }

        if (m_dragObject != null)
        {
            // The remaining distance shrinks by a fixed fraction each frame. With speed 10 at
            // 0.016 s per frame, 16% of the gap is covered, so the object never lands exactly,
            // which is why the snap below is needed. Vector3.Lerp clamps its factor, so a factor
            // of 1 or more jumps straight to the target.
            m_dragObject.position = Vector3.Lerp(m_dragObject.position, m_targetPosition, Time.deltaTime * m_automaticDragSpeed);

            if (Vector3.Distance(m_dragObject.position, m_targetPosition) < m_atomaticDragStopDistance)
            {
                m_dragObject.position = m_targetPosition;
                Clear();
            }
        }
    }

    private void Clear()
    {
        m_dragObject = null;
        m_sourceObject = null;
        m_targetObject = null;
    }

    /// <summary>
    /// Активировать драг с учётом действительной позиции цели
    /// </summary>
    /// <param name="dragObject"></param>
    public void ActivateDrag(Transform dragObject)
    {
        m_dragObject = dragObject;
        m_sourceObject = dragObject;
        m_targetObject = transform;
        // The target x is taken from this object directly, without recentring it. For example,
        // this object at x 3 and the dragged object at (1, 2, 0) give a target of (3, 2, 0).
        m_targetPosition = new Vector3(m_targetObject.position.x , m_dragObject.position.y, m_dragObject.position.z);
    }

    /// <summary>
    /// Активировать драг с учётом действительной позиции источника
    /// </summary>
    /// <param name="dragObject"></param>
    public void ActivateDrag(Transform dragObject, Transform sourceObject)
    {
        // Recentring runs first, so the offset below is measured from this object's centre
        // position rather than wherever it last stood.
        RescaleVals();

        m_dragObject = dragObject;
        m_sourceObject = sourceObject;
        m_targetObject = transform;
        // The dragged object moves by the distance that would bring the source onto this object.
        // For example, with this object at x 0, the source at x 2 and the dragged object at x 5,
        // the target x is 3.
        m_targetPosition = new Vector3(m_dragObject.position.x + m_targetObject.position.x - m_sourceObject.position.x, m_dragObject.position.y, m_dragObject.position.z);
    }

    /// <summary>
    /// Активировать драг с учётом действительной позиции источника и фантомной позиции цели
    /// </summary>
    /// <param name="dragObject"></param>
    public void ActivateDrag(Transform dragObject, Transform sourceObject, Transform targetObject)
    {
        m_dragObject = dragObject;
        m_sourceObject = sourceObject;
        m_targetObject = targetObject;
        // Same offset as the two-argument overload, but measured to the given target transform,
        // and this object is not recentred.
        m_targetPosition = new Vector3(m_dragObject.position.x + m_targetObject.position.x - m_sourceObject.position.x, m_dragObject.position.y, m_dragObject.position.z);
    }

    private void CheckOrientation()
    {
        // A square screen counts as landscape.
        SetOrientation = Screen.width < Screen.height ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;

        if (!m_portrait)
            transform.position = m_centerPos;
    }

    private void RescaleVals()
    {
        transform.position = m_centerPos;

        // Width always ends up as the shorter screen side and height as the longer one. For a
        // 1080x1920 portrait screen, worldWidth is about 3411.8, percent about 0.342, and the
        // border about 922.7.
        float width = m_portrait ? Screen.width : Screen.height;
        float height = m_portrait ? Screen.height : Screen.width;

        m_centerScreen = new Vector3(width * 0.5f, height * 0.5f, 0);

        float worldWidth = height * ASPECT_MAX;
        float percent = (1f - width / worldWidth) / 2f;

        m_borderWorld = percent * m_borderMultiplyer;
    }

    private ScreenOrientation SetOrientation
    {
        set
        {
            // Repeated values are ignored, so RescaleVals runs only on a change into portrait, not
            // every frame.
            if (value == m_curOrientation)
                return;

            m_curOrientation = value;

            switch (m_curOrientation)
            {
                case ScreenOrientation.Landscape:
                    m_portrait = false;
                    break;
                case ScreenOrientation.Portrait:
                    m_portrait = true;
                    RescaleVals();
                    break;
            }
        }
    }
}
