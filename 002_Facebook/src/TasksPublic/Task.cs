using System.Collections;
using UnityEngine;

namespace TasksPublic
{
    /// <summary>
    /// A coroutine that other coroutines can wait for. Tasks run on a hidden host object, created
    /// on first use and kept across scene loads, so a task outlives the behaviour that started it.
    /// </summary>
    public class Task
    {
        private static Host s_host;

        private readonly IEnumerator m_routine;

        private bool m_started;

        public Task(IEnumerator routine, bool autoStart)
        {
            m_routine = routine;
            if (autoStart)
            {
                Start();
            }
        }

        /// <summary>
        /// True from Start until the routine has run to its end.
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Starts the routine once; later calls do nothing.
        /// </summary>
        public void Start()
        {
            if (m_started)
            {
                return;
            }

            m_started = true;
            Running = true;
            GetHost().StartCoroutine(Run());
        }

        /// <summary>
        /// For `yield return task.Wait()`: ends once the task has finished. A task never started
        /// ends it at once.
        /// </summary>
        public IEnumerator Wait()
        {
            while (Running)
            {
                yield return null;
            }
        }

        private IEnumerator Run()
        {
            yield return m_routine;
            Running = false;
        }

        private static Host GetHost()
        {
            if (s_host == null)
            {
                GameObject gameObject = new GameObject("Tasks");
                Object.DontDestroyOnLoad(gameObject);
                s_host = gameObject.AddComponent<Host>();
            }
            return s_host;
        }

        private class Host : MonoBehaviour
        {
        }
    }
}
