/*
 * Wraps an IGameBridge. The constructor throws for fewer than two jewels, a ScoreGoal below 1 or a
 * TurnsLimit below 1, and copies the jewel list into Types. The id lookups all pass a type's full
 * name, or a given name, to JewelsSettings.GetId.
 */
using System;
using System.Linq;

namespace Puzzle {
    public class Settings {
        public IGameBridge Container {
            get {
                return m_container;
            }
        }
        
        public int[] Types { get; set; }

        private IGameBridge m_container = null;
        public Settings(IGameBridge container) {
            m_container = container;

            if (container.JewelsSettings.Jewels.Count() < 2) {
                throw new Exception("Too small JewelCount (minimum 2): " + container.JewelsSettings.Jewels.Count());
            }

            if(container.GoalsSettings.ScoreGoal < 1) {
                throw new Exception("Too small ScoreGoal (minimum 1): " + container.GoalsSettings.ScoreGoal);
            }

            if(container.TurnsLimit < 1) {
                throw new Exception("Too small TurnsLimit (minimum 1): " + container.TurnsLimit);
            }

            Types = container.JewelsSettings.Jewels.ToArray();
        }

        public int GetCellId<T>() where T : ICell {
            return m_container.JewelsSettings.GetId(typeof(T).FullName);
        }

        public int GetCellId(string name) {
            return m_container.JewelsSettings.GetId(name);
        }

        /// <summary>
        /// Uses the booster's runtime type, so a derived booster class is looked up under its own
        /// full name.
        /// </summary>
        public int GetBehaviourId(IBoosterCell booster) {
            return m_container.JewelsSettings.GetId(booster.GetType().FullName);
        }

        public int GetBehaviourId(Type behaviour) {
            return m_container.JewelsSettings.GetId(behaviour.FullName);
        }
    }
}
