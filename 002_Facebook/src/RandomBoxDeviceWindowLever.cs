/*
 * Drives a lever from drag input. While dragging, the handle follows the pointer. While the handle
 * is right of the pivot, the pivot turns by the angle between its lines to the start position and
 * to the handle, clamped to [m_minAngle, m_maxAngle], and the movable part shifts in proportion.
 * Releasing locks dragging and plays a coroutine that swings the pivot down to the minimum and
 * back up, resets every part and raises OnStartClick. m_startPos is captured when the window
 * finishes showing and m_startposHandle on the first drag update; ResetLeverPosition restores
 * both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System;

public class RandomBoxDeviceWindowLever : MonoBehaviour, IEndDragHandler, IDragHandler, IBeginDragHandler
{
    public Action OnStartClick;

    [SerializeField] private float m_minAngle = -130.0f;
    [SerializeField] private float m_maxAngle;
    [SerializeField] private Transform m_rotatableTransform;
    [SerializeField] private Transform m_handleTransform;
    [SerializeField] private Transform m_movableTransform;

    private float m_prevAngle;
    private Vector2 m_prevPos = Vector2.zero;
    private bool m_enableDrag = true;
    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_startposHandle = Vector3.zero;

    private void Start()
    {
        SingleBehaviour<Interface>.Inst.RandomBoxDeviceWindow.OnShowFinish += OnWindowShowFinishHandler;
        // Replaces the serialized handle reference with this object's own transform, so the
        // dragged object is always this one.
        m_handleTransform = transform;
    }

    private void OnWindowShowFinishHandler()
    {
        // The start position is recorded after the show animation, and the handler unsubscribes
        // itself so the position is captured only once.
        m_startPos = transform.position;
        SingleBehaviour<Interface>.Inst.RandomBoxDeviceWindow.OnShowFinish -= OnWindowShowFinishHandler;
    }

    public void ResetLeverPosition()
    {
        // Stops a swing in progress so it cannot overwrite the restored positions.
        StopAllCoroutines();

        // Vector3.zero marks "not yet captured": before the first drag there is no movable
        // position to restore.
        if (m_startposHandle != Vector3.zero)
        {
            m_movableTransform.position = m_startposHandle;
            Quaternion quaternion = new Quaternion();
            quaternion.eulerAngles = new Vector3(0f, 0f, 0f);
            m_rotatableTransform.rotation = quaternion;
        }

        m_handleTransform.position = m_startPos;
    }

    public void EnableDrag(bool value)
    {
        m_enableDrag = value;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if (!m_enableDrag)
        {
            return;
        }
        m_prevPos = data.position;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!m_enableDrag)
        {
            return;
        }
        // The delta is the pointer movement since the previous event; UpdateAngle applies it to
        // the handle.
        UpdateAngle(data.position, data.position - m_prevPos);
        m_prevPos = data.position;
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!m_enableDrag)
        {
            return;
        }
        CheckingStart();
        // After one release the lever stays locked until EnableDrag(true) is called.
        EnableDrag(false);
    }

    private void UpdateAngle(Vector2 pos, Vector2 delta)
    {
        if (m_startposHandle == Vector3.zero)
        {
            m_startposHandle = m_movableTransform.position;
        }

        // The handle follows the pointer even when the rotation update below is skipped.
        m_handleTransform.Translate(delta);

        // No rotation when vertical movement is zero or when the handle is left of the pivot.
        if (delta.y == 0f || m_handleTransform.position.x < m_rotatableTransform.position.x)
        {
            return;
        }

        // k0 and k1 are the slopes of the lines from the pivot to the start position and from the
        // pivot to the handle.
        float k0 = ((m_startPos.y - m_rotatableTransform.position.y) /
                    (m_startPos.x - m_rotatableTransform.position.x));

        float k1 = ((m_handleTransform.position.y - m_rotatableTransform.position.y) /
                    (m_handleTransform.position.x - m_rotatableTransform.position.x));


        // This is the tangent of the angle between the two lines; e.g. k0 = 0 and k1 = 1 give k2 =
        // 1 and an angle of 45 degrees.
        float k2 = ((k1 - k0) / (1f + k0 * k1));
        float angle = Mathf.Atan(k2) * 180.0f / Mathf.PI;

        // When the handle is below the pivot, a positive result is moved 180 degrees into the
        // lower half; e.g. k0 = -2 and k1 = -0.5 give about 36.9, which becomes -143.1.
        for (; angle > 0f && k1 < 0f; angle -= 180f)
        {
        }

        for (; angle < -180f; angle += 180f)
        {
        }

        if (angle > m_maxAngle)
        {
            angle = m_maxAngle;
        }

        if (angle < m_minAngle)
        {
            angle = m_minAngle;
        }

        Quaternion quaternion = m_rotatableTransform.rotation;
        // The offset is linear in the angle and is zero at 0; with the default m_minAngle of -130
        // the divisor is -70, so -130 degrees shifts by about (27.9, 9.3).
        m_movableTransform.position = m_startposHandle + new Vector3(15.0f * angle / (m_minAngle + 60f), 5.0f * angle / (m_minAngle + 60f), 0f);
        quaternion.eulerAngles = new Vector3(0f, 0f, angle);
        m_rotatableTransform.rotation = quaternion;
        m_prevAngle = angle;
    }

    private void CheckingStart()
    {
        StartCoroutine(PlayCoroutine());
    }

    private IEnumerator PlayCoroutine()
    {
        // eulerAngles.z is read back in [0, 360), so negative angles appear as 360 plus the angle;
        // this is why the loop limits add 360 and the offsets subtract it.
        float angle = 0f;
        do
        {
            Quaternion quaternion = m_rotatableTransform.rotation;
            quaternion.eulerAngles += new Vector3(0, 0, -5.0f);
            angle = quaternion.eulerAngles.z;
            m_rotatableTransform.rotation = quaternion;
            m_movableTransform.position = m_startposHandle + new Vector3(15.0f * (angle - 360f) / (m_minAngle + 60), 5.0f * (angle - 360f) / (m_minAngle + 60f), 0f);
            yield return null;
        }
        while (angle > m_minAngle + 360f);

        do
        {
            Quaternion quaternion = m_rotatableTransform.rotation;
            quaternion.eulerAngles += new Vector3(0, 0, 5.0f);
            // The position is computed before angle is re-read, so it uses the previous frame's
            // angle.
            m_movableTransform.position = m_startposHandle + new Vector3(15.0f * (angle - 360f) / (m_minAngle + 60f), 5.0f * (angle - 360f) / (m_minAngle + 60f), 0f);
            angle = quaternion.eulerAngles.z;
            m_rotatableTransform.rotation = quaternion;
            yield return null;
        }
        while (angle < m_maxAngle + 350f);

        m_movableTransform.position = m_startposHandle;
        m_handleTransform.position = m_startPos;
        Quaternion quaternion1 = m_rotatableTransform.rotation;
        quaternion1.eulerAngles = new Vector3(0f, 0f, 0f);
        m_rotatableTransform.rotation = quaternion1;
        // Raised only after the full swing and the reset.
        Core.Utility.ActionUtility.SafeInvoke(OnStartClick);
    }
}
