/*
 * Base for goals built by type: GetGoal creates an instance of the given Goal subtype through its
 * parameterless constructor and lets the subtype's Init choose Type and Config.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UserData.Progress;
using UserData.Settings;

namespace GameData.Progress
{
    public abstract class Goal
    {
        protected abstract void Init(List<Goal> except, Visitor visitor, Balance balance, Random random);

        public int Type { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Config is excluded from serialization, so after loading only Type and Count remain.
        /// </summary>
        [fsIgnore]
        public Config Config { get; set; }

        public static Goal GetGoal(List<Goal> except, Visitor visitor, Balance balance, Type type, Random rnd)
        {
            Goal g = (Goal)Activator.CreateInstance(type);
            g.Init(except, visitor, balance, rnd);
            return g;
        }
    }
}
