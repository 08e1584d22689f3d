using System.Collections;
using UnityEngine;
using UserData.Progress;

/// <summary>
/// A visitor in the café: after its skeleton is set up it walks to its chair at its table and
/// sits down.
/// </summary>
public class VisitorRenderer : Bundle
{
    [SerializeField] private SkeletonAnimation m_skeleton;
    [SerializeField] private float m_walkTime = 1f;

    private Visitor m_visitor;
    private bool m_placed;

    public Visitor Visitor
    {
        get { return m_visitor; }
    }

    public bool Placed
    {
        get { return m_placed; }
    }

    /// <summary>
    /// skeletonInitDelay staggers the skeleton set-up of visitors shown together.
    /// </summary>
    public void Initialize(Visitor visitor, TableRenderer table, float skeletonInitDelay)
    {
        m_visitor = visitor;
        m_placed = false;
        StartCoroutine(GoToTable(table.GetPlacePosition(visitor.TablePlace), skeletonInitDelay));
    }

    private IEnumerator GoToTable(Vector3 place, float skeletonInitDelay)
    {
        yield return new WaitForSeconds(skeletonInitDelay);
        if (m_skeleton != null)
        {
            m_skeleton.Init();
            m_skeleton.AnimationName = "walk";
        }

        Vector3 start = Transform.position;
        for (float time = 0f; time < m_walkTime; time += Time.deltaTime)
        {
            Transform.position = Vector3.Lerp(start, place, time / m_walkTime);
            yield return null;
        }
        Transform.position = place;

        if (m_skeleton != null)
        {
            m_skeleton.AnimationName = "idle";
        }
        m_placed = true;
    }

    /// <summary>
    /// The visitor is served a cake worth reward coins.
    /// </summary>
    public void GetCake(int reward)
    {
        if (m_skeleton != null)
        {
            m_skeleton.AnimationName = "happy";
        }
    }
}
