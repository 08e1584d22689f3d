// Stands in for Unity's UnityEvent and UnityAction: a real listener list; Invoke (a click, when the host or a test makes one) calls the listeners in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_listeners.Add(call); }

        public void Invoke() { foreach (UnityAction call in m_listeners.ToArray()) call(); }
    }
}
