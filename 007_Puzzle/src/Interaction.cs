/*
 * Maps pairs of cell types to the CombineStep subclass that handles them and builds that step for
 * two grid positions. The static constructor scans every non-generic CombineStep subtype once and
 * finds the closed CombineStep<,> in its base chain. It registers that class's (StepChain,
 * Index2D, Index2D) constructor under both argument orders. At lookup time each cell's type is
 * widened to every type in its assembly that it can be assigned to, ordered most specific first.
 * The first registered pair found in that order decides the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;
using Core.Utility;
using Puzzle.Steps;

namespace Puzzle
{
    public static class Interaction
    {
        /// <summary>
        /// Orders types by descending specificity, so that GetTypeChain tries the most derived
        /// match first. Ties break on ordinal full name, which keeps the order stable between runs.
        /// </summary>
        private class TypeComparer : IComparer<Type>
        {
            public int Compare(Type x, Type y)
            {
                if (x == y)
                {
                    return 0;
                }
                
                int order = Specificity(y).CompareTo(Specificity(x));
                return order != 0 ? order : string.CompareOrdinal(x.FullName, y.FullName);
            }

            /// <summary>
            /// Counts implemented interfaces plus the depth of the base-class chain. Example: a
            /// class deriving from a class that derives from object, with one interface, scores 1 +
            /// 2 = 3. An interface has no BaseType, so only its inherited interfaces count.
            /// </summary>
            private static int Specificity(Type t)
            {
                int n = t.GetInterfaces().Length;
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                {
                    n++;
                }
                return n;
            }
        }

        private static Dictionary<Type, List<Type>> s_chainMap;
        private static Dictionary<Type, Dictionary<Type, ConstructorInfo>> s_interactions;
        private static TypeComparer s_comparer;

        static Interaction()
        {
            s_chainMap = new Dictionary<Type, List<Type>>();
            s_interactions = new Dictionary<Type, Dictionary<Type, ConstructorInfo>>();
            s_comparer = new TypeComparer();

            // Only non-generic subtypes can be instantiated through a plain constructor, so open
            // generic step types are skipped.
            Type[] stepsTypes = typeof (CombineStep).GetChildTypes().Where(c => !c.IsGenericType).ToArray();

            Type baseCombineType = typeof (CombineStep<,>);
            foreach (var stepType in stepsTypes)
            {
                bool success = false;
                Type baseType = stepType;
                while (baseType != null && baseType != typeof (object))
                {
                    // Generic bases are reduced to their definition so that any closed
                    // CombineStep<A,B> matches the open CombineStep<,>.
                    Type current = baseType.IsGenericType ? baseType.GetGenericTypeDefinition() : baseType;
                    if (baseCombineType == current)
                    {
                        success = true;
                        break;
                    }

                    baseType = baseType.BaseType;
                }

                if (success)
                {
                    // The two generic arguments of the matched base are the cell types this step
                    // combines.
                    Type cellType1 = baseType.GetGenericArguments()[0];
                    Type cellType2 = baseType.GetGenericArguments()[1];

                    // Types without this exact constructor signature are never registered, because
                    // CreateCombineStep invokes them with exactly these three arguments.
                    var info = stepType.GetConstructor(new Type[]
                    {
                        typeof (StepChain),
                        typeof (Index2D),
                        typeof (Index2D),
                    });

                    if (info != null)
                    {
                        AddInteraction(stepType, cellType1, cellType2, info);
                    }
                }
            }
        }

       
        private static void AddInteraction(Type stepType, Type t1, Type t2, ConstructorInfo ctor)
        {
            if (!s_interactions.ContainsKey(t1))
            {
                s_interactions[t1] = new Dictionary<Type, ConstructorInfo>();
            }
            if (!s_interactions.ContainsKey(t2))
            {
                s_interactions[t2] = new Dictionary<Type, ConstructorInfo>();
            }
            // The first step registered for a pair wins, in either order; later steps claiming the
            // same pair are ignored, so the outcome depends on the order in which subtypes are
            // scanned.
            if (s_interactions[t1].ContainsKey(t2) || s_interactions[t2].ContainsKey(t1))
            {
                return;
            }

            s_interactions[t1][t2] = ctor;
            s_interactions[t2][t1] = ctor;
        }


        public static CombineStep CreateCombineStep(StepChain chain, Index2D index1, Index2D index2)
        {
            Type t1, t2;
            if (CanCombine(chain.Grid, index1, index2, out t1, out t2))
            {
                // Both directions map to the same constructor, so it receives index1 and index2 in
                // the caller's order whichever way round the pair matched; null means no
                // registered pair.
                return s_interactions[t1][t2].Invoke(new object[] { chain, index1, index2 }) as CombineStep;
            }

            return null;
        }

        public static bool CanCombine(CellGrid grid, Index2D index1, Index2D index2)
        {
            return CanCombine(grid, index1, index2, out _, out _);
        }

        private static bool CanCombine(CellGrid grid, Index2D index1, Index2D index2, out Type t1, out Type t2)
        {
            List<Type> ch1 = GetTypeChain(grid[index1].GetType());
            List<Type> ch2 = GetTypeChain(grid[index2].GetType());

            // The outer loop runs over the first cell's types, so the first cell's most specific
            // type takes priority over the second's when several pairs are registered.
            for (int i = 0; i < ch1.Count; i++)
            {
                t1 = ch1[i];
                for (int j = 0; j < ch2.Count; j++)
                {
                    t2 = ch2[j];
                    if (s_interactions.ContainsKey(t1) && s_interactions[t1].ContainsKey(t2))
                    {
                        return true;
                    }
                }
            }

            t1 = null;
            t2 = null;
            return false;
        }


        private static List<Type> GetTypeChain(Type t)
        {
            List<Type> chain = null;
            if (!s_chainMap.TryGetValue(t, out chain))
            {
                // Collects the type itself plus its bases and interfaces defined in the same
                // assembly, then sorts and caches them per type; types from other assemblies never
                // appear.
                chain = t.Assembly.GetTypes().Where(c => c.IsAssignableFrom(t)).ToList();
                chain.Sort(s_comparer);
                s_chainMap[t] = chain;
            }
            return chain;
        }
    }
}
