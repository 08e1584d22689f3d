/*
 * Holds a game's running totals: turns, score, collected jewel counts per key, completed down
 * jewels and random box state. The copy constructor and operator + both build a new
 * CollectedJewels dictionary, so the result never shares that dictionary with its sources.
 */
using System;
using System.Collections.Generic;

namespace Puzzle {
    public class Progress {
        public int Turn { get; set; }

        public int Score { get; set; }

        public Dictionary<int, int> CollectedJewels { get; set; }

        public int CompletedDownJewels { get; set; }

        public bool RandomBoxCanBeCreated { get; set; }

        public int RandomBoxId { get; set; }

        public Progress() {
            Turn = 0;
            Score = 0;
            CollectedJewels = new Dictionary<int, int>();
            CompletedDownJewels = 0;
            RandomBoxCanBeCreated = false;
            // -1 marks an unset random box id; operator + treats any value above -1 as set.
            RandomBoxId = -1;
        }
        
        public Progress(Progress source) {
            Turn = source.Turn;
            Score = source.Score;
            CollectedJewels = new Dictionary<int, int>();
            // Copies each count into the new dictionary, so later changes to the copy's counts
            // leave the source untouched.
            foreach (var jewel in source.CollectedJewels) {
                if (!CollectedJewels.ContainsKey(jewel.Key)) {
                    CollectedJewels[jewel.Key] = 0;
                }

                CollectedJewels[jewel.Key] += source.CollectedJewels[jewel.Key];
            }
            CompletedDownJewels = source.CompletedDownJewels;
            RandomBoxCanBeCreated = source.RandomBoxCanBeCreated;
            RandomBoxId = source.RandomBoxId;
        }

        /// <summary>
        /// Subtracts turns from Turn, so a positive argument lowers it.
        /// </summary>
        public void AddTurns(int turns) {
            Turn -= turns;
        }

        /// <summary>
        /// Sums Turn, Score and CompletedDownJewels and adds jewel counts key by key; e.g. {5:2}
        /// plus {5:1, 7:4} gives {5:3, 7:4}. Neither operand is changed.
        /// </summary>
        public static Progress operator +(Progress c1, Progress c2) {
            Progress n = new Progress();
            n.Turn = c1.Turn + c2.Turn;
            n.Score = c1.Score + c2.Score;
            foreach (var jewel in c1.CollectedJewels) {
                if (!n.CollectedJewels.ContainsKey(jewel.Key)) {
                    n.CollectedJewels[jewel.Key] = 0;
                }

                n.CollectedJewels[jewel.Key] += c1.CollectedJewels[jewel.Key];
            }

            foreach (var jewel in c2.CollectedJewels) {
                if (!n.CollectedJewels.ContainsKey(jewel.Key)) {
                    n.CollectedJewels[jewel.Key] = 0;
                }

                n.CollectedJewels[jewel.Key] += c2.CollectedJewels[jewel.Key];
            }
            n.CompletedDownJewels = c1.CompletedDownJewels + c2.CompletedDownJewels;
            // Takes the random box id and flag together from c1 when its id is set (above -1),
            // otherwise from c2, so c1 wins when both are set.
            if (c1.RandomBoxId > -1) {
                n.RandomBoxId = c1.RandomBoxId;
                n.RandomBoxCanBeCreated = c1.RandomBoxCanBeCreated;
            } else {
                n.RandomBoxId = c2.RandomBoxId;
                n.RandomBoxCanBeCreated = c2.RandomBoxCanBeCreated;
            }
            return n;
        }
    }
}
