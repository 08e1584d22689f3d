/*
 * Shows one level goal in the game HUD as an icon, a remaining-count label and a completion icon.
 * Init reads the goal's target and cell id from the board settings and loads the icon. After each
 * grid change, UpdateGoal recomputes the remaining amount with GoalCount, and NeedDelay decides
 * whether the label is written at once or left for the fly-in started by StartUpdateAnim, which
 * ends in PlayUpdateGoalAnimation. m_lastCountValue and m_needActivateCompletIcon carry the
 * deferred value and the completion latch between those two paths, and m_goalHasAchive stops new
 * fly-ins once the completion icon is up. GetGoals is a separate coroutine that flies a goal piece
 * onto this item.
 */
namespace GameHudItems {
    using Core;
    using Puzzle;
    using Puzzle.Conditions;
    using Puzzle.Cells;
    using System.Collections;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class GoalItem : MonoBehaviour {
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private Image m_bcg;
        [SerializeField]
        private Text m_text;
        [SerializeField]
        private Image m_iconComplete;
        [SerializeField]
        private Transform m_dot;
        [SerializeField]
        private Animation m_animation;
        [SerializeField]
        private AnimationClip m_goalUpdate;
        /// <summary>
        /// Bundle guid of the goal's jewel renderer; stays empty for Score goals, so LoadGoalIcon
        /// leaves the icon sprite unchanged for them.
        /// </summary>
        private string m_guid = string.Empty;
        private ConditionType m_conditionType;
        private int m_cellId;
        /// <summary>
        /// Starting target: the number of goal cells for board goals, the required amount for
        /// Collect and DownJewel, and the score to reach for Score.
        /// </summary>
        private int m_count;
        /// <summary>
        /// Last count held back for the animation path. Starting at int.MaxValue means the first
        /// positive count NeedDelay sees is always smaller, so the first update always goes through
        /// the animation.
        /// </summary>
        private int m_lastCountValue = 0x7fffffff;
        /// <summary>
        /// One-shot guard so UpdateGoal starts the board's happy animation at most once per item.
        /// </summary>
        private bool m_soundPlayed;
        private Board m_board;
        /// <summary>
        /// Set once an animation path has shown the completion icon; StartUpdateAnim then starts no
        /// more fly-ins.
        /// </summary>
        private bool m_goalHasAchive;
        /// <summary>
        /// Latched by NeedDelay the first time the count reaches zero or below; nothing in this
        /// class clears it.
        /// </summary>
        private bool m_needActivateCompletIcon;

        /// <summary>
        /// Shows the icon, background and label together and sets the completion icon to the
        /// opposite state; each reference is null-checked, so unassigned slots are skipped.
        /// GetGoals calls it with true on arrival, which also hides the completion icon.
        /// </summary>
        public void ChangeVisible(bool visible) {
            if (this.m_icon != null) {
                this.m_icon.gameObject.SetActive(visible);
            }
            if (this.m_bcg != null) {
                this.m_bcg.gameObject.SetActive(visible);
            }
            if (this.m_text != null) {
                this.m_text.gameObject.SetActive(visible);
            }
            if (this.m_iconComplete != null) {
                this.m_iconComplete.gameObject.SetActive(!visible);
            }
        }

        /// <summary>
        /// Returns how many goal units remain. Grid-based goals count what is still on the board,
        /// while DownJewel and Collect subtract progress from the starting m_count; a value of zero
        /// or less means the goal is done.
        /// </summary>
        private int GoalCount(CellGrid grid, Progress progress) {
            int num = 0;
            switch (this.ConditionType) {
                // Counts jelly cells that carry this goal's id by scanning every column and line;
                // both loops run from the last index down to 0.
                case ConditionType.JellyCells: {
                    num = 0;
                    int columns = grid.Columns;
                    while (columns-- > 0) {
                        int lines = grid.Lines;
                        while (lines-- > 0) {
                            if (grid.HasJelly(columns, lines) && (grid.JellyLayer[columns, lines].Id == this.CellId)) {
                                num++;
                            }
                        }
                    }
                    return num;
                }
                // Box and chocolate goals count grid cells whose id equals CellId, so the result
                // falls as those cells are cleared.
                case ConditionType.BoxCells: {
                    num = 0;
                    int columns = grid.Columns;
                    while (columns-- > 0) {
                        int lines = grid.Lines;
                        while (lines-- > 0) {
                            if (grid[columns, lines].Id == this.CellId) {
                                num++;
                            }
                        }
                    }
                    return num;
                }
                case ConditionType.ChocolateCells: {
                    num = 0;
                    int columns = grid.Columns;
                    while (columns-- > 0) {
                        int lines = grid.Lines;
                        while (lines-- > 0) {
                            if (grid[columns, lines].Id == this.CellId) {
                                num++;
                            }
                        }
                    }
                    return num;
                }
                case ConditionType.DownJewel:
                    return this.m_count - progress.CompletedDownJewels;

                // Counted by type rather than by CellId: each non-null cell that is a FreezedCell
                // counts once.
                case ConditionType.FreezedCells: {
                    num = 0;
                    int columns = grid.Columns;
                    while (columns-- > 0) {
                        int lines = grid.Lines;
                        while (lines-- > 0) {
                            if ((grid[columns, lines] != null) && (grid[columns, lines] is FreezedCell)) {
                                num++;
                            }
                        }
                    }
                    return num;
                }
                // Score never decreases here. This case returns the target itself, writes the
                // target into the label and turns on the completion icon once progress.Score
                // reaches it. Because the return stays positive, NeedDelay never latches
                // completion for a positive score target.
                case ConditionType.Score:
                    num = this.m_count;
                    this.m_text.text = this.m_count.ToString();
                    if (progress.Score >= this.m_count) {
                        this.m_iconComplete.gameObject.SetActive(true);
                    }
                    return num;

                // A jewel id with no entry yet counts as zero collected. For example, a target of
                // 20 with 7 collected leaves 13; collecting more than the target gives a negative
                // result, which callers treat as done.
                case ConditionType.Collect:
                    num = 0;
                    if (progress.CollectedJewels.ContainsKey(this.CellId)) {
                        num = progress.CollectedJewels[this.CellId];
                    }
                    return (this.m_count - num);

                // Returns the size of the under-jelly layer, independent of CellId.
                case ConditionType.UnderJellyCondition:
                    return grid.UnderJellyLayer.Count;
            }
            return num;
        }

        /// <summary>
        /// Flies the goal piece from its slot to this item along an arc, then puts it back under
        /// parent and plays the update clip. The piece is re-parented to the board canvas
        /// while it moves.
        /// </summary>
        public IEnumerator GetGoals(Transform goalPiece, Transform parent) {
            // The target is converted to screen space because the piece moves under the board canvas
            // and uses screen coordinates.
            Vector3 endPos = Camera.main.WorldToScreenPoint(this.transform.position);
            Vector3 startPos = goalPiece.position;
            goalPiece.SetParent(SingleBehaviour<GameManager>.Inst.Board.Canvas.transform);
            // Random sideways arc size; Random.Range with ints excludes the upper bound, so the
            // value runs from -550 to 549.
            Vector3 offset = Vector3.right * (float) UnityEngine.Random.Range(-550, 550);
            float distToTarget = Vector3.Distance(startPos, endPos);
            float timeToMove = SingleBehaviour<Interface>.Inst.GameHud.GoalFlyTime;
            float timer = 0f;
            // The loop animation plays only for its first 0.2 s; StopAnim then disables the
            // Animator.
            goalPiece.GetComponent<Animator>().enabled = true;
            goalPiece.GetComponent<Animator>().Play("button_loop", 0, 0f);
            this.StartCoroutine(this.StopAnim(0.2f, goalPiece));
            // The loop always ends: Vector3.Lerp clamps perc to 1, and the sine term reaches zero
            // once timer passes timeToMove, so the piece lands on endPos. The sine is 0 at the
            // start, peaks at half time and returns to 0, bowing the path sideways by offset.
            while (distToTarget > 5f) {
                yield return null;
                timer += Time.deltaTime;
                // After the first 20% of the fly time, the piece shrinks linearly and stops
                // shrinking once its x scale is 0.4 or less. Example: with timeToMove 1 s and
                // timer 0.45 s, the scale is 1 - 0.65 * (0.25 / 0.5) = 0.675.
                if (timer > (0.2f * timeToMove)) {
                    if (goalPiece.localScale.x > 0.4f) {
                        goalPiece.localScale = (1f - (0.65f * ((timer - 0.2f) / (timeToMove / 2f)))) * Vector3.one;
                    }
                }
                float perc = timer / timeToMove;
                goalPiece.position = Vector3.Lerp(startPos, endPos, perc);
                goalPiece.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI);
                distToTarget = Vector3.Distance(goalPiece.position, endPos);
            }
            // Runs only after arrival: the HUD canvas sort order is set to 2, and
            // ChangeVisible(true) then brings back the icon, background and label.
            SingleBehaviour<Interface>.Inst.GameHud.GetComponent<Canvas>().sortingOrder = 2;
            this.ChangeVisible(true);
            goalPiece.gameObject.SetActive(false);
            // The scale is reset before re-parenting, so the piece returns at full size when it is
            // shown again after the wait.
            goalPiece.localScale = Vector3.one;
            goalPiece.SetParent(parent);
            // startPos was a world position; here it is written back as a world position under
            // parent.
            goalPiece.position = startPos;
            this.m_animation.clip = this.m_goalUpdate;
            this.m_animation.Play();
            // Waits 2 s before showing the piece again, which keeps the update clip visible while it
            // is hidden.
            yield return new WaitForSeconds(2f);
            goalPiece.gameObject.SetActive(true);
            this.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// For each cell type, the id comes from its jewel name and the target is how many such
        /// cells the level settings list. A type without a case here keeps whatever count and guid
        /// the item already had (0 and empty on a fresh item).
        /// </summary>
        public void Init(ConditionType conditionType, Board board) {
            this.m_conditionType = conditionType;
            switch (conditionType) {
                case ConditionType.Score:
                    this.m_count = board.Data.Settings.GoalsSettings.ScoreGoal;
                    this.m_guid = string.Empty;
                    break;

                case ConditionType.DownJewel:
                    // DownJewel takes its target from the goal settings rather than from a cell
                    // list.
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(DownJewelCell.Name);
                    this.m_count = board.Data.Settings.GoalsSettings.DownJewelGoal.Count;
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;

                case ConditionType.BoxCells:
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(Box.Name);
                    this.m_count = board.Data.Settings.JewelsSettings.BoxCells.Count();
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;

                case ConditionType.FreezedCells:
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(FreezedCell.Name);
                    this.m_count = board.Data.Settings.JewelsSettings.IceCells.Count();
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;

                case ConditionType.ChocolateCells:
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(ChocolateCell.Name);
                    this.m_count = board.Data.Settings.JewelsSettings.ChocoCells.Count();
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;

                case ConditionType.JellyCells:
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(JellyCell.Name);
                    this.m_count = board.Data.Settings.JewelsSettings.JellyCells.Count();
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;

                case ConditionType.UnderJellyCondition:
                    this.m_cellId = board.Data.Settings.JewelsSettings.GetId(UnderJellyObject.Name);
                    this.m_count = board.Data.Settings.JewelsSettings.UnderJellyObjects.Count();
                    this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
                    break;
            }
            this.m_board = board;
            this.LoadGoalIcon();
            this.m_text.text = this.m_count.ToString();
        }

        /// <summary>
        /// Collect goals come from a CollectGoal, whose ConfigId serves as both the cell id and the
        /// config key for the icon guid.
        /// </summary>
        public void Init(CollectGoal collectGoal, Board board) {
            this.m_conditionType = ConditionType.Collect;
            this.m_cellId = collectGoal.ConfigId;
            this.m_guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(this.CellId).Guid;
            this.m_count = collectGoal.Count;
            this.m_text.text = this.m_count.ToString();
            this.m_board = board;
            this.LoadGoalIcon();
        }

        /// <summary>
        /// Loads the icon only when a guid is set, which leaves out Score goals.
        /// </summary>
        private void LoadGoalIcon() {
            if (this.m_guid != string.Empty) {
                this.m_icon.sprite = DataManager.GetBundleByGuid<JewelRenderer>(this.m_guid).Icon;
            }
        }

        /// <summary>
        /// Decides whether UpdateGoal holds back the new number for the fly-in. It returns true
        /// when the count drops to a new positive low, which it stores in m_lastCountValue, or when
        /// the count first reaches zero or below, which latches m_needActivateCompletIcon. Example:
        /// counts 12, 12, 10, 0, 0 give true, false, true, true, false. Chocolate goals are never
        /// delayed.
        /// </summary>
        private bool NeedDelay(int count) {
            if (this.ConditionType == ConditionType.ChocolateCells) {
                return false;
            }
            if ((this.m_lastCountValue > count) && (count > 0)) {
                this.m_lastCountValue = count;
                return true;
            }
            // m_lastCountValue is not lowered here, so the deferred label still shows the last
            // positive count before it is swapped for the completion icon.
            if ((count <= 0) && !this.m_needActivateCompletIcon) {
                this.m_needActivateCompletIcon = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the deferred count saved by NeedDelay. If completion was latched and the label is
        /// still active, it swaps the label for the completion icon; it then replays the update
        /// clip.
        /// </summary>
        public void PlayUpdateGoalAnimation() {
            this.m_text.text = this.m_lastCountValue.ToString();
            if (this.m_needActivateCompletIcon && this.m_text.gameObject.activeInHierarchy) {
                this.m_text.gameObject.SetActive(false);
                this.m_iconComplete.gameObject.SetActive(true);
                this.m_goalHasAchive = true;
            }
            this.m_animation.clip = this.m_goalUpdate;
            this.m_animation.Play();
        }

        /// <summary>
        /// Pools five dot clones for UpdateGoalAnim and, for Collect goals only, five icon clones.
        /// This check reads ConditionType, so Init must run before Start for a Collect item to get
        /// its icon pool.
        /// </summary>
        private void Start() {
            if (this.m_dot != null) {
                ObjectPoolManager.Inst.InitPool<Transform>(this.m_dot, 5);
            }
            if ((this.m_icon != null) && (this.ConditionType == ConditionType.Collect)) {
                ObjectPoolManager.Inst.InitPool<Image>(this.m_icon, 5);
            }
        }

        private IEnumerator StopAnim(float time, Transform goalPiece) {
            yield return new WaitForSeconds(time);
            goalPiece.GetComponent<Animator>().enabled = false;
        }

        /// <summary>
        /// Flies a pooled dot from pos to this item's icon, then applies the deferred update.
        /// </summary>
        private IEnumerator UpdateGoalAnim(Core.Index2D index, Vector3 pos) {
            Canvas canvas = SingleBehaviour<GameManager>.Inst.Board.Canvas;
            // Round-trips through screen space with the main camera to get the icon's world
            // position as the target.
            Vector3 endPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(this.Icon.transform.position));
            Vector3 startPos = pos;
            Transform dot = ObjectPoolManager.Inst.Get<Transform>(this.m_dot, startPos, this.m_dot.rotation);
            // Vertical arc size runs from -170 to 169, and numberOfSpine stretches the sine. Above
            // 1, the sine is not zero at the start (1.5 gives sin(1.5π) = -1), so the dot starts
            // displaced. It is always zero at timeToMove, so the loop ends.
            Vector3 offset = Vector3.up * (float) UnityEngine.Random.Range(-170, 170);
            float numberOfSpine = UnityEngine.Random.Range(1f, 1.5f);
            float distToTarget = Vector3.Distance(startPos, endPos);
            float timeToMove = 0.75f;
            float timer = 0f;
            Image icon = null;
            // Collect goals also carry a copy of the goal icon on the board canvas. It sits at the
            // dot's screen position and shrinks from 2x to 0.7x as perc goes from 0 to 1; Lerp
            // holds it at 0.7 after that.
            if (this.ConditionType == ConditionType.Collect) {
                icon = ObjectPoolManager.Inst.Get<Image>(this.m_icon);
                icon.sprite = this.m_icon.sprite;
                icon.transform.SetParent(canvas.transform);
                icon.transform.position = Camera.main.WorldToScreenPoint(dot.transform.position);
            }
            while (distToTarget > 5f) {
                yield return null;
                timer += Time.deltaTime;
                float perc = timer / timeToMove;
                dot.position = Vector3.Lerp(startPos, endPos, perc);
                if (icon != null) {
                    icon.transform.localScale = Vector3.Lerp(Vector3.one * 2f, Vector3.one * 0.7f, perc);
                    icon.transform.position = Camera.main.WorldToScreenPoint(dot.transform.position);
                }
                dot.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI * numberOfSpine);
                distToTarget = Vector3.Distance(dot.position, endPos);
            }
            if (icon != null) {
                ObjectPoolManager.Inst.Release<Image>(icon);
            }
            // A completion latched by NeedDelay is applied here, before PlayUpdateGoalAnimation,
            // so that method's own swap check finds the label already hidden.
            if (this.m_needActivateCompletIcon) {
                this.m_text.gameObject.SetActive(false);
                this.m_iconComplete.gameObject.SetActive(true);
                this.m_goalHasAchive = true;
            }
            ObjectPoolManager.Inst.Release<Transform>(dot);
            this.PlayUpdateGoalAnimation();
            // Keeps the coroutine alive until the update clip has finished.
            yield return new WaitForSeconds(this.m_animation.clip.length);
        }

        /// <summary>
        /// When NeedDelay returns false, the label is written now and swapped for the completion
        /// icon at zero or below. When it returns true, the number is left for the animation path.
        /// </summary>
        public void UpdateGoal(CellGrid grid, Progress progress) {
            int count = this.GoalCount(grid, progress);
            if (!this.NeedDelay(count)) {
                this.m_text.text = count.ToString();
                if (count <= 0) {
                    this.m_text.gameObject.SetActive(false);
                    this.m_iconComplete.gameObject.SetActive(true);
                }
            }
            // The happy animation starts at most once, and only after the icon is active in the
            // hierarchy.
            if ((this.m_icon != null) && (this.m_icon.gameObject.activeInHierarchy && !this.m_soundPlayed)) {
                this.m_soundPlayed = true;
                this.m_board.StartHappyAnimation();
            }
        }

        /// <summary>
        /// Writes the current count directly without NeedDelay, leaving m_lastCountValue and the
        /// completion latch unchanged.
        /// </summary>
        public void UpdateAddMoveGoal(CellGrid grid, Progress progress) {
            int count = this.GoalCount(grid, progress);
            this.m_text.text = count.ToString();
            if (count <= 0) {
                this.m_text.gameObject.SetActive(false);
                this.m_iconComplete.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the completion icon with an empty label; the label's active state and the flags
        /// are left as they are.
        /// </summary>
        public void ForceGoalWin() {
            this.m_text.text = string.Empty;
            this.m_iconComplete.gameObject.SetActive(true);
        }

        /// <summary>
        /// Skipped for chocolate goals and once an animation path has shown the completion icon.
        /// </summary>
        public void StartUpdateAnim(Core.Index2D index, Vector3 pos) {
            if (this.ConditionType != ConditionType.ChocolateCells) {
                if (!this.m_goalHasAchive) {
                    base.StartCoroutine(this.UpdateGoalAnim(index, pos));
                }
            }
        }

        public int CellId {
            get {
                return this.m_cellId;
            }
        }

        public ConditionType ConditionType {
            get {
                return this.m_conditionType;
            }
        }

        /// <summary>
        /// Reads the completion icon's activeInHierarchy, so it is false while this item or any
        /// parent is inactive.
        /// </summary>
        public bool GoalComplite {
            get {
                return this.m_iconComplete.gameObject.activeInHierarchy;
            }
        }

        public Image Icon {
            get {
                return this.m_icon;
            }
        }
    }
}
