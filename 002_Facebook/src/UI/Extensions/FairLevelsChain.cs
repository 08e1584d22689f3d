using System;
using System.Collections.Generic;
using UnityEngine;
using UserData.Progress;

namespace UI.Extensions
{
    /// <summary>
    /// The chain of the fair's levels: one node per level, marked passed, current or locked.
    /// </summary>
    public class FairLevelsChain : MonoBehaviour
    {
        [Serializable]
        public class Node
        {
            public GameObject Root;
            public GameObject Passed;
            public GameObject Current;
            public GameObject Locked;
        }

        [SerializeField] private List<Node> m_nodes = new List<Node>();

        /// <summary>
        /// Levels before the given one are passed, those after it locked. On the result screen the
        /// given level shows as passed once it is cleared.
        /// </summary>
        public void Init(Level level, bool isResultScreen)
        {
            List<Level> levels = ProfileWrapper.Inst.Levels.FairLevels.All;
            int current = levels.IndexOf(level);

            for (int i = 0; i < m_nodes.Count; i++)
            {
                Node node = m_nodes[i];
                node.Root.SetActive(i < levels.Count);
                if (i >= levels.Count)
                {
                    continue;
                }

                bool passed = i < current || (i == current && isResultScreen && level.Status == LevelStatus.Cleard);
                node.Passed.SetActive(passed);
                node.Current.SetActive(i == current && !passed);
                node.Locked.SetActive(i > current);
            }
        }
    }
}
