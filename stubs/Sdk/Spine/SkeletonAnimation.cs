// Stands in for spine-unity's skeleton components: they hold the skeleton and the current animation's name and draw nothing.
using Spine;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    private SkeletonData m_skeletonData;
    private Skeleton m_skeleton;

    public bool Inited { get; private set; }

    public Skeleton Skeleton
    {
        get
        {
            if (m_skeleton == null)
                Reset();
            return m_skeleton;
        }
    }

    /// <summary>
    /// Rebuilds the skeleton in its setup pose; after it the component counts as initialised.
    /// </summary>
    public virtual void Reset()
    {
        if (m_skeletonData == null)
            m_skeletonData = new SkeletonData();
        m_skeleton = new Skeleton(m_skeletonData);
        Inited = true;
    }

    public void Init()
    {
        if (!Inited)
            Reset();
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    /// <summary>
    /// An animation's length when nothing else tells it.
    /// </summary>
    public const float DefaultDuration = 1f;

    private string m_animationName;

    /// <summary>
    /// The animation playing. Setting a name the skeleton data does not know adds an animation of
    /// that name lasting DefaultDuration.
    /// </summary>
    public string AnimationName
    {
        get { return m_animationName; }
        set
        {
            m_animationName = value;
            if (value != null && !Skeleton.Data.Animations.Exists(a => a.Name == value))
                Skeleton.Data.Animations.Add(new Spine.Animation(value, DefaultDuration));
        }
    }
}

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
