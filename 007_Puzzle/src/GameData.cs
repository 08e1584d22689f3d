/*
 * Bundles one level's settings with the win and fail conditions built from them, plus a map of
 * jewel fall values. Game creates it once per session and hands it to every StepChain.
 */
using System.Collections.Generic;
using Puzzle.Conditions;

namespace Puzzle
{
    public class GameData
    {
        private WinCondition m_win = null;
        public WinCondition Win { get { return m_win; } }

        private FailCondition m_fail = null;
        public FailCondition Fail { get { return m_fail; } }

        private Settings m_settings = null;
        public Settings Settings { get { return m_settings; } }

        private Dictionary<int, int> m_jewelsFall = null;
        public Dictionary<int, int> JewelsFall { get { return m_jewelsFall; } }

        public GameData(Settings settings, Dictionary<int, int> jewelsFall)
        {
            m_settings = settings;
            m_win = new WinCondition(m_settings);
            m_fail = new FailCondition(m_settings);
            // Game's shorter constructor passes null here, so JewelsFall is never null, just
            // empty.
            m_jewelsFall = jewelsFall ?? new Dictionary<int, int>();
        }
    }
}
