/*
 * Records everything one grid-changing move does to the board and scores it. That covers jewels
 * destroyed, layers and boxes stripped, chocolate and jelly removed, and boosters and candies
 * triggered. Subclasses call Destroy while building EndGrid. The sealed ApplyEndGrid then runs
 * Activate, Unfreeze, Unlayer, CreateBoosters and CalculateScore in that order, and each stage
 * reads the lists the earlier ones filled. StepChain.AddStep reads Score, DestroyedJewels,
 * DestroyedWithoutScore and ActivatedCandies after the step is applied, so all of them must be
 * final once ApplyEndGrid returns.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Helpers;
using DownJewelCell = Puzzle.Cells.DownJewelCell;

namespace Puzzle.Steps
{
    public abstract class GameStep : ChangeGridStep
    {
        /// <summary>
        /// Plain jewels and rockets emptied by Destroy, each index at most once; scored with the
        /// modifier and counted per Id in DestroyedJewels.
        /// </summary>
        private readonly List<Index2D> m_destroyed = null;
        /// <summary>
        /// Down jewels emptied by Destroy; StepChain adds their count to CompletedDownJewels and
        /// they earn no score.
        /// </summary>
        private readonly List<Index2D> m_destroyedWithoutScore = null;
        private readonly List<Index2D> m_unfreezed = null;
        /// <summary>
        /// Indices whose outer layer Unlayer peels off once; filled by Destroy for layered cells
        /// and by AddIfBox for boxes next to a removed cell.
        /// </summary>
        private readonly List<Index2D> m_unlayered = null;
        private readonly List<Index2D> m_unboxed = null;
        /// <summary>
        /// Chocolate already emptied by Destroy or AddIfBox; an index listed here is also kept out
        /// of m_destroyed if Destroy hits it again.
        /// </summary>
        private readonly List<Index2D> m_unchoco = null;
        private readonly List<Index2D> m_randomBoxesUnboxed = null;
        private readonly List<Index2D> m_unlayeredJelly = null;
        private readonly List<Index2D> m_unjelled = null;
        /// <summary>
        /// Boosters to fire in Activate, in list order; Activate inserts a mergeable booster right
        /// after the one it is processing, and CalculateScore pays each entry by its StartGrid
        /// booster id.
        /// </summary>
        private readonly List<Index2D> m_activated = null;
        private readonly List<Index2D> m_destroyedBoosters = null;
        /// <summary>
        /// Candies hit by Destroy; StepChain forwards them to StepHelper.ActivateBoosterOrCandy
        /// after the step is applied.
        /// </summary>
        private readonly List<Index2D> m_activatedCandies = null;
        private readonly List<UnderJellyObject> m_unUnderJelled = null;
        private Dictionary<int, int> m_destroyedJewels = null;
        private readonly Dictionary<Index2D, int> m_scores = null;
        private int m_score = 0;
        /// <summary>
        /// Copied from the chain when the step is built, so the increment StepChain adds while
        /// adding this step only affects later steps.
        /// </summary>
        private float m_modifier = 1.0f;

        public List<Index2D> Destroyed
        {
            get { return m_destroyed; }
        }

        public List<Index2D> DestroyedWithoutScore
        {
            get { return m_destroyedWithoutScore; }
        }

        public List<Index2D> Unlayered
        {
            get { return m_unlayered; }
        }

        public List<Index2D> UnlayeredJelly
        {
            get { return m_unlayeredJelly; }
        }

        public List<Index2D> Unboxed
        {
            get { return m_unboxed; }
        }

        public List<Index2D> Unchoco
        {
            get { return m_unchoco; }
        }

        public List<Index2D> Unjelled
        {
            get { return m_unjelled; }
        }
        public List<UnderJellyObject> UnUnderJelled
        {
            get { return m_unUnderJelled; }
        }
    
        public List<Index2D> RandomBoxesUnboxed
        {
            get { return m_randomBoxesUnboxed; }
        }

        public List<Index2D> Unfreezed
        {
            get { return m_unfreezed; }
        }

        /// <summary>
        /// Each read builds a new dictionary, so only ids found in Destroyed and DestroyedBoosters
        /// become keys. Ids come from StartGrid because EndGrid at those indices has been emptied
        /// or replaced. Example: two destroyed cells with Id 3 and one destroyed booster with Id 7
        /// give {3: 2, 7: 1}.
        /// </summary>
        public Dictionary<int, int> DestroyedJewels
        {
            get
            {
                m_destroyedJewels = new Dictionary<int, int>();
                foreach (Index2D dest in m_destroyed)
                {
                    if (!m_destroyedJewels.ContainsKey(StartGrid[dest].Id))
                    {
                        m_destroyedJewels.Add(StartGrid[dest].Id, 0);
                    }
                    m_destroyedJewels[StartGrid[dest].Id]++;
                }
                foreach (Index2D dest in m_destroyedBoosters)
                {
                    if (!m_destroyedJewels.ContainsKey(StartGrid[dest].Id))
                    {
                        m_destroyedJewels.Add(StartGrid[dest].Id, 0);
                    }
                    m_destroyedJewels[StartGrid[dest].Id]++;
                }
                return m_destroyedJewels;
            }
        }

        public Dictionary<Index2D, int> Scores
        {
            get { return m_scores; }
        }

        public List<Index2D> Activated
        {
            get { return m_activated; }
        }
    
        public List<Index2D> DestroyedBoosters
        {
            get { return m_destroyedBoosters; }
        }

        public List<Index2D> ActivatedCandies
        {
            get { return m_activatedCandies; }
        }


        public Progress Progress { get; set; }
        public bool LastUserStep { get; set; }

        public int Score {
            get { return m_score; }
        }

        protected GameStep(StepChain chain) : base(chain)
        {
            m_chain = chain;
            m_modifier = chain.ScoreModifier;
            m_destroyed = new List<Index2D>();
            m_destroyedWithoutScore = new List<Index2D>();
            m_unfreezed = new List<Index2D>();
            m_unlayered = new List<Index2D>();
            m_unlayeredJelly = new List<Index2D>();
            m_destroyedJewels = new Dictionary<int, int>();
            m_scores = new Dictionary<Index2D, int>();
            m_unboxed = new List<Index2D>();
            m_unchoco = new List<Index2D>();
            m_unjelled = new List<Index2D>();
            m_unUnderJelled = new List<UnderJellyObject>();
            m_randomBoxesUnboxed = new List<Index2D>();
            m_activated = new List<Index2D>();
            m_activatedCandies = new List<Index2D>();
            m_destroyedBoosters = new List<Index2D>();

            // These zero entries only last until the first read of DestroyedJewels, which replaces
            // the dictionary.
            foreach (int id in m_chain.Data.Settings.Types)
            {
                m_destroyedJewels[id] = 0;
            }
            foreach (KeyValuePair<int,string> specJewel in m_chain.Data.Settings.Container.JewelsSettings.SpecJewelsIdMap)
            {
                m_destroyedJewels[specJewel.Key] = 0;
            }
        }

        /// <summary>
        /// Order matters: boosters blast before layers are peeled, so a box hit by both Destroy and
        /// a blast sits once in m_unlayered. Match boosters are placed after unlayering so they are
        /// not stripped. Scoring runs last, over the completed lists.
        /// </summary>
        protected sealed override void ApplyEndGrid()
        {
            Activate();
            Unfreeze();
            Unlayer();
            CreateBoosters();
            CalculateScore();
        }

        /// <summary>
        /// Applies one hit to EndGrid according to the cell type. Boosters and candies are only
        /// queued, layered cells are queued for Unlayer, and plain cells, rockets, down jewels and
        /// chocolate are emptied at once. The index must be on the grid and not void.
        /// </summary>
        protected void Destroy(Index2D index, bool destroyNeighborBox = true)
        {
            if (!EndGrid.HasCell(index) || EndGrid[index].IsVoid())
                throw new System.Exception("can't destroy index " + index);

            ICell cell = EndGrid[index];

            // A booster is not removed here; Activate fires it later and decides what replaces it.
            if (cell is IBoosterCell)
            {
                if (!m_activated.Contains(index))
                {
                    m_activated.Add(index);
                }
            }
            else if (cell is Puzzle.Cells.Cell ||
                     cell is Puzzle.Cells.RocketCell)
            {
                // A cell that is already Empty is skipped, so a second hit on the same index
                // records nothing.
                if (EndGrid[index] != Puzzle.Cells.Cell.Empty)
                {
                    EndGrid[index] = Puzzle.Cells.Cell.Empty;

                    if (!m_destroyed.Contains(index) && !m_unchoco.Contains(index))
                    {
                        m_destroyed.Add(index);
                    }
                }
            }
            else if (cell is ILayeredCell)
            {
                // Only queued; Unlayer removes exactly one layer per queued index, however many
                // hits it took.
                if (!m_unlayered.Contains(index))
                {
                    m_unlayered.Add(index);
                }
            }
            else if (cell is DownJewelCell)
            {
                // Down jewels go to the unscored list and never into m_destroyed.
                EndGrid[index] = Puzzle.Cells.Cell.Empty;
                m_destroyedWithoutScore.Add(index);
            }
            else if (cell is CandyCell)
            {
                m_activatedCandies.Add(index);
            }
            else if (cell is ChocolateCell)
            {
                // Chocolate empties right away, unlike boxes, which lose a layer in Unlayer.
                EndGrid[index] = Puzzle.Cells.Cell.Empty;
                m_unchoco.Add(index);
            }

            // If we destroyed element:
            // Check box above
            // Check box below
            // Check box on left
            // Check box on right
            // Check jelly below
            if ((EndGrid[index].IsFree() || EndGrid[index] is IBoosterCell || EndGrid[index] is CandyCell) &&
                !(StartGrid[index] is DownJewelCell) &&
                !(StartGrid[index] is RocketCell) &&
                !(StartGrid[index] is Puzzle.Cells.Box) &&
                !(StartGrid[index] is ChocolateCell))
            {
                // Runs only when the cell is now free, a booster or a candy, and did not start as
                // a down jewel, rocket, box or chocolate. Activate passes false, so cells caught
                // in a blast do not chip the boxes around them, though their jelly is still hit.
                if (destroyNeighborBox)
                {
                    AddIfBox(index.Up);
                    AddIfBox(index.Bottom);
                    AddIfBox(index.Left);
                    AddIfBox(index.Right);
                }
                AddIfJelly(index);
            }
        }

        /// <summary>
        /// Handles a neighbour of a removed cell. Boxes and random boxes are queued to lose a
        /// layer, unless already unboxed. Adjacent chocolate is emptied immediately. Off-grid or
        /// void indices are ignored.
        /// </summary>
        private void AddIfBox(Index2D index)
        {
            if (EndGrid.HasCell(index) && !EndGrid[index].IsVoid() && !m_unboxed.HasIndex(index) && (EndGrid[index] is Puzzle.Cells.Box || EndGrid[index] is RandomBoxCell))
            {
                if (!m_unlayered.Contains(index))
                {
                    m_unlayered.Add(index);
                }
            }
            else if (EndGrid.HasCell(index) && !EndGrid[index].IsVoid() && !m_unchoco.HasIndex(index) && EndGrid[index] is ChocolateCell)
            {
                m_unchoco.Add(index);
                EndGrid[index] = Puzzle.Cells.Cell.Empty;
            }
        }

        /// <summary>
        /// Queues the jelly at index at most once; Unlayer removes one jelly layer per queued
        /// index.
        /// </summary>
        private void AddIfJelly(Index2D index)
        {
            if (EndGrid.HasJelly(index) && !m_unlayeredJelly.Contains(index))
            {
                m_unlayeredJelly.Add(index);
            }
        }

        /// <summary>
        /// Fires every queued booster in order, destroying what each blast covers. A blast can
        /// chain into further boosters, by merging or through ShouldActivate. Afterwards each
        /// booster's own index is set to its activated form, or restored if a merge replaced it,
        /// and its neighbouring boxes and jelly are hit.
        /// </summary>
        private void Activate()
        {
            if (m_activated.Count == 0)
            {
                return;
            }

            // Copy list to anow enumerator exception while we are iterate over it and add new actived cell indices
            List<Index2D> alreadyActivated = new List<Index2D>(m_activated);
            // Indexed loop because merges insert into m_activated while it is being walked; Count
            // is re-read on every pass.
            for (int boosterIndex = 0; boosterIndex < m_activated.Count; boosterIndex++)
            {
                Index2D index = m_activated[boosterIndex];

                // Add to already activated just to prevent unnecessary activation
                alreadyActivated.Add(index);

                // Copy values to be cause we may reassign grid index value with new booster id
                ICell cell = EndGrid[index];
                // The booster's behaviour comes from StartGrid, because EndGrid at this index may
                // already hold a different cell placed by the step.
                IBoosterCell booster = (IBoosterCell)StartGrid[index];

                // Indices the blast reaches; the loop below removes entries it skips and keeps the
                // ones left occupied.
                List<Index2D> indices = booster.Activate(EndGrid, index);
                // i advances only when the entry is kept; every removal leaves i in place, because
                // the next entry slides into slot i.
                for (int i = 0; i < indices.Count;)
                {
                    Index2D toDestroy = indices[i];

                    // Cell that we should destroy may be empty or
                    if (!(!EndGrid[toDestroy].IsFree() && !alreadyActivated.Contains(toDestroy)) ||
                        // we added it earlier in this method (because we can and we shold)
                        ShouldActivate.Contains(toDestroy))
                    {
                        // A free target still loses a jelly layer even though there is nothing to
                        // destroy.
                        if (EndGrid[toDestroy].IsFree())
                        {
                            AddIfJelly(toDestroy);
                        }
                        indices.RemoveAt(i);

                        // do nothing
                        continue;
                    }
                    // A booster in the blast is never destroyed directly: it is either merged into
                    // this activation or queued in ShouldActivate for StepChain to fire.
                    if (EndGrid[toDestroy] is IBoosterCell)
                    {
                        // Try to merge boosters

                        if (CanMerge(booster, EndGrid[toDestroy]))
                        {
                            // Shoult to, activate it as usually as we activate boosters from top to bottom activating
                            // new boosters will work fine - we will reach it very soon
                            if (!m_activated.Contains(toDestroy))
                            {
                                // Inserting at boosterIndex + 1 makes the merged booster the very
                                // next one processed by the outer loop.
                                m_activated.Insert(boosterIndex + 1, toDestroy);
                            }

                            // indices for second booster will be calculated in next iteration 
                            // of cycle with specific code for booster merging
                            indices.RemoveAt(i);

                            // do nothing
                            continue;
                        }

                        // Suppose that we will activate this booster really soon
                        if (!ShouldActivate.Contains(toDestroy))
                        {
                            ShouldActivate.Add(toDestroy);
                        }
                    }
                    else
                    {
                        // false keeps boxes next to each blasted cell intact; only the booster's
                        // own neighbours are chipped after the blast.
                        Destroy(toDestroy, false);
                    }

                    // Cells still occupied, such as a layered cell or a queued booster, are
                    // remembered so a later blast in this pass skips them.
                    if (EndGrid[toDestroy].IsFree())
                    {
                        indices.RemoveAt(i);
                    }
                    else
                    {
                        alreadyActivated.Add(toDestroy);
                        ++i;
                    }
                }
                // Reference comparison: true when EndGrid at this index still holds the same
                // object as StartGrid, meaning the step did not place something else there.
                if (cell == booster)
                {
                    // Booster wasn't merged/replaced by merge operation
                    EndGrid[index] = booster.Activated;
                    // An activated form with Id -1 counts the booster as destroyed, for
                    // DestroyedJewels.
                    if (booster.Activated.Id == -1 && !m_destroyedBoosters.Contains(index))
                    {
                        m_destroyedBoosters.Add(index);
                    }

                    AddIfBox(index.Up);
                    AddIfBox(index.Bottom);
                    AddIfBox(index.Left);
                    AddIfBox(index.Right);
                    AddIfJelly(index);
                }
                else
                {
                    // Booster was merged/replaced by merge operation
                    EndGrid[index] = cell;
                    // The cell the step had placed here, such as a booster created by a combine,
                    // is put back. The original booster is still counted as destroyed.
                    if (!m_destroyedBoosters.Contains(index))
                    {
                        m_destroyedBoosters.Add(index);
                    }

                    AddIfBox(index.Up);
                    AddIfBox(index.Bottom);
                    AddIfBox(index.Left);
                    AddIfBox(index.Right);
                    AddIfJelly(index);
                }
            }
        }

        /// <summary>
        /// Runs before Unlayer, so it converts only indices already in m_unfreezed; frozen cells
        /// that lose their last layer in Unlayer are converted there directly.
        /// </summary>
        private void Unfreeze()
        {
            foreach (Index2D index in m_unfreezed)
            {
                EndGrid[index] = ((FreezedCell)EndGrid[index]).Unfreezed;
            }
        }

        /// <summary>
        /// Peels one layer from each queued cell, then one from each queued jelly. When nothing
        /// remains, boxes and random boxes become Empty, and a random box's Id is stored in the
        /// chain's progress. Frozen cells turn into their inner cell. Each removal is recorded for
        /// scoring.
        /// </summary>
        private void Unlayer()
        {
            foreach (Index2D index in m_unlayered)
            {
                ILayeredCell layered = (ILayeredCell)EndGrid[index];
                ICell layer = layered.DestroyLayer();

                // A non-null result is the cell with one layer fewer, written back so the next hit
                // starts from it.
                if (layer != null)
                {
                    // Some layers still remained
                    EndGrid[index] = layer;
                    continue;
                }

                // Unlayer Box/RandomBox/Freeze

                if (EndGrid[index] is Puzzle.Cells.Box)
                {
                    m_unboxed.Add(index);
                    EndGrid[index] = Puzzle.Cells.Cell.Empty;
                }
                
                if (EndGrid[index] is Puzzle.Cells.RandomBoxCell)
                {
                    m_chain.Progress.RandomBoxId = EndGrid[index].Id;
                    m_randomBoxesUnboxed.Add(index);
                    EndGrid[index] = Puzzle.Cells.Cell.Empty;
                }

                if (EndGrid[index] is FreezedCell)
                {
                    m_unfreezed.Add(index);
                    EndGrid[index] = ((FreezedCell)EndGrid[index]).Unfreezed;
                }
            }
            // Jelly lives in EndGrid.JellyLayer, apart from the cell, so a jewel and its jelly are
            // peeled independently.
            foreach(Index2D index in m_unlayeredJelly)
            {
                ILayeredCell layeredJelly = (ILayeredCell)EndGrid.JellyLayer[index];
                ICell layerJelly = layeredJelly.DestroyLayer();
                
                if (layerJelly != null)
                {
                    // Some layers still remained
                    EndGrid.JellyLayer[index] = layerJelly;
                    continue;
                }
                
                // Only a fully removed jelly is counted and can free an object lying under it.
                if(EndGrid.HasJelly(index))
                {
                    m_unjelled.Add(index);
                    EndGrid.JellyLayer[index] = null;

                    // For specific goal
                    CheckUnderJelly();
                }
                EndGrid.JellyLayer[index] = null;
            }
        }

        /// <summary>
        /// Only a MatchStep creates boosters. Each one is written after unlayering, and a cell that
        /// is still frozen keeps its remaining layer count around the new booster.
        /// </summary>
        private void CreateBoosters()
        {
            MatchStep step = this as MatchStep;
            if (step != null)
            {
                foreach (KeyValuePair<Index2D, ICell> booster in step.Boosters)
                {
                    if (EndGrid[booster.Key] is FreezedCell)
                    {
                        EndGrid[booster.Key] = new FreezedCell(booster.Value, ((FreezedCell)EndGrid[booster.Key]).LayerCounter);
                    }
                    else
                    {
                        EndGrid[booster.Key] = booster.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Removes, and records for scoring, every under-jelly object whose whole area no longer
        /// has jelly. Every object is checked, not only those under the jelly just removed.
        /// </summary>
        private void CheckUnderJelly()
        {
            for (int i = 0; i<EndGrid.UnderJellyLayer.Count; i++)
            {
                bool haveJelly = false;
                
                for(int x = 0;x<EndGrid.UnderJellyLayer[i].ObjectInfo.Size.I; x++)
                {
                    for(int y = 0; y<EndGrid.UnderJellyLayer[i].ObjectInfo.Size.J; y++)
                    {
                        Index2D point = new Index2D(EndGrid.UnderJellyLayer[i].ObjectInfo.UpLeftPoint.I+x, EndGrid.UnderJellyLayer[i].ObjectInfo.UpLeftPoint.J-y);
                        if(EndGrid.HasJelly(point))
                        {
                            haveJelly = true;
                            break;
                        }
                    }
                    if(haveJelly)
                    {
                        break;
                    }
                }
                if(!haveJelly)
                {
                    m_unUnderJelled.Add(EndGrid.UnderJellyLayer[i]);
                    // After RemoveAt the next object slides into slot i, so i steps back to check
                    // it on the next pass.
                    EndGrid.UnderJellyLayer.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Only destroyed jewels get the combo modifier; frosts, boxes, chocolate, jelly, freed
        /// under-jelly objects and boosters score their flat settings value. A freed under-jelly
        /// object is scored at its UpLeftPoint.
        /// </summary>
        private void CalculateScore()
        {
            IScoreSettings settings = GameBridge.ScoreSettings;

            foreach (Index2D index in m_destroyed)
            {
                AddScore(index, settings.ScorePerJewel, true);
            }
            foreach (Index2D index in m_unfreezed)
            {
                AddScore(index, settings.ScorePerFrost);
            }
            foreach (Index2D index in m_unboxed)
            {
                AddScore(index, settings.ScorePerBox);
            }
            foreach (Index2D index in m_unchoco)
            {
                AddScore(index, settings.ScorePerChoco);
            }
            foreach (Index2D index in m_unjelled)
            {
                AddScore(index, settings.ScorePerJelly);
            }
            foreach (UnderJellyObject underJellyObject in m_unUnderJelled)
            {
                Index2D index = new Index2D(underJellyObject.ObjectInfo.UpLeftPoint.I, underJellyObject.ObjectInfo.UpLeftPoint.J);
                AddScore(index, settings.ScorePerJelly);
            }
            foreach (Index2D index in m_randomBoxesUnboxed)
            {
                AddScore(index, settings.ScorePerBox);
            }
            foreach (Index2D index in m_activated)
            {
                // Booster score uses the StartGrid booster, because EndGrid now holds its
                // activated form.
                AddScore(index, settings.GetBoosterScore(((IBoosterCell)StartGrid[index]).BoosterId));
            }
        }

        /// <summary>
        /// Adds score to both the per-cell map and the step total; several removals at one index
        /// accumulate.
        /// </summary>
        private void AddScore(Index2D index, int score, bool allowModifier = false)
        {
            int realScore = score;
            if (allowModifier)
            {
                float modScore = score * m_modifier;
                // Rounds to the nearest multiple of 5 using Math.Round's default to-even midpoint
                // rule. Example: 20 × 1.3 = 26 gives 26 / 5 = 5.2, which rounds to 5, so 25. An
                // exact half such as 22.5 gives 4.5, which rounds to 4, so 20.
                realScore = (int) System.Math.Round(modScore / 5d) * 5;
            }
            if (!m_scores.ContainsKey(index))
            {
                m_scores[index] = 0;
            }
            m_scores[index] += realScore;
            m_score += realScore;
        }

        /// <summary>
        /// Decides whether a booster caught in a blast joins the current activation. Two lines
        /// merge only on the same axis, and a cross merges with a line or another cross in either
        /// order. Any other pair returns false.
        /// </summary>
        private bool CanMerge(ICell c1, ICell c2)
        {
            if (c1 is LineBooster && c2 is LineBooster)
            {
                LineBooster lb1 = (LineBooster) c1;
                LineBooster lb2 = (LineBooster) c2;

                // Lines on different axes fall through to false.
                if (lb1.Axis == lb2.Axis)
                    return true; 
            }
            else if (c1 is CrossBooster && c2 is LineBooster)
            {
                return true;
            }
            else if (c1 is LineBooster && c2 is CrossBooster)
            {
                return true;
            }
            else if (c1 is CrossBooster && c2 is CrossBooster)
            {
                return true;
            }

            return false;
        }
    }
}
