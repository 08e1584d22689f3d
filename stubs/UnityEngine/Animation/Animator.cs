// Stands in for Unity's Animator: it holds its values and a current state; with no state graph, a trigger moves it straight to a state named after the trigger.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash) { this.shortNameHash = shortNameHash; }

        public int shortNameHash { get; }
        // No clips are held, so a state lasts no time.
        public float length { get { return 0f; } }
    }

    public struct AnimatorTransitionInfo
    {
        internal AnimatorTransitionInfo(int nameHash) { this.nameHash = nameHash; }

        public int nameHash { get; }
    }

    public class Animator : Behaviour
    {
        string m_state = "";
        int m_transition;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_transition = 0;
        }

        // The transition "<state> -> <trigger>" begins and the animator is in the trigger's state.
        public void SetTrigger(string name)
        {
            m_transition = (m_state + " -> " + name).GetHashCode();
            m_state = name;
        }

        // Play takes effect at once here, so there is nothing left to evaluate.
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_state.GetHashCode()); }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(m_transition); }
    }
}
