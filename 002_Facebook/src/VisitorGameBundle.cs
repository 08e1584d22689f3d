/*
 * Unity component that exposes an inspector-assigned SkeletonAnimation through a read-only
 * property.
 */
using UnityEngine;

public class VisitorGameBundle : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation m_animator;
    public SkeletonAnimation Animator
    {
        get { return m_animator; }
    }
}
