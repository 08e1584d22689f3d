/*
 * Plays the puzzle model's steps on the board as animation, keeping the renderer table
 * m_data.Jewels and the board cells in line with each step's grids. ProcessSteps takes the steps
 * one at a time and hands each one through Process to a coroutine for its type; a game step first
 * runs its booster activations and then Clear, which starts the removal coroutines. Coroutines
 * share the Pause flag as a handshake: Match, the candy activations, WinStep and GameEnd set or
 * wait on it, and Destroy and DiagonalFill wait while it is set, so play continues only once
 * something clears it. A swap can be started early by FastStartReplacing, and ReplaceJewels then
 * takes over or skips it through the shared fast-start fields. Results leave through events raised
 * with ActionUtility.SafeInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Collections;
using Core.Utility;
using GameData.Progress;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Steps;
using TasksPublic;
using UnityEngine;
using UserData.Settings;
using Random = UnityEngine.Random;

namespace BoardModules
{
	/// <summary>
	/// Board module whose animation coroutines nearly all run on this component through
	/// StartCoroutine; rocket flights run on the rocket renderers instead.
	/// </summary>
	public class Handler : Board.Module
	{
		/// <summary>
		/// Carries score increments: a game step's Score, one converted jewel's score, or one
		/// friend bonus's ScoreByStep.
		/// </summary>
		public event Action<int> OnAddScore;
		/// <summary>
		/// Carries the running total score after each friend bonus is converted.
		/// </summary>
		public event Action<int> OnConvertFriendBonus;
		public event Action<GameResult> OnGameEnded;
		/// <summary>
		/// Raised after OnAddScore for every game step, with the same step.
		/// </summary>
		public event Action<GameStep> OnSpawnScoreTime;
		public event Action OnNewGame;
		/// <summary>
		/// Raised at the end of StartTurn and once for each jewel converted in ConvertToBooster.
		/// </summary>
		public event Action OnNextTurn;
		public event Action<Dictionary<int, int>> OnJewelsDestroyed;
		public event Action<MatchStep> OnMatchStep;
		public event Action<GameStep> OnGameStep;
		public event Action<ChocoCaptureStep> OnChocoStep;
		public event Action<StartGameStep> OnStartGame;
		/// <summary>
		/// Raised for each converted jewel with its index and the score it added.
		/// </summary>
		public event Action<Index2D, int> OnWinJewelConvert;
		/// <summary>
		/// Raised once for each destroy animation started here, just before it plays.
		/// </summary>
		public event Action OnJewelPlayDestroyAnim;
		public event Action OnWinStep;

		/// <summary>
		/// Reset to 0 whenever a game ends in defeat or is interrupted.
		/// </summary>
		private int m_currentRound;
		/// <summary>
		/// Handshake flag between coroutines; code that sets it relies on a popup, a later step or
		/// another coroutine to clear it before play goes on.
		/// </summary>
		private bool m_pause;
		/// <summary>
		/// Set false at defeat; read after Pause clears to choose between RestoreGame and ending
		/// the game.
		/// </summary>
		private bool m_resume;
		private bool m_waitForCandy;
		/// <summary>
		/// Becomes true once the start board has appeared and the down-jewel targets are drawn,
		/// just before the wave.
		/// </summary>
		private bool m_spawnStartBoard;
		/// <summary>
		/// True while a swap started by FastStartReplacing is still animating; ReplaceJewels clears
		/// it to take over the animation.
		/// </summary>
		private bool m_fastStartReplacing;
		/// <summary>
		/// Start distance of the early swap, which ReplaceJewels reuses for its scaling curve when
		/// it takes over.
		/// </summary>
		private float m_fastStartReplacingMaxDistance;
		/// <summary>
		/// Set when the early swap finished by itself, so the next ReplaceJewels consumes it and
		/// plays nothing.
		/// </summary>
		private bool m_fastStartReplacingComplete;
		/// <summary>
		/// Matches played since the last StartTurnStep; the third one triggers the excellent
		/// exclamation.
		/// </summary>
		private int m_matchCombo;

		public int CurrentRound { get { return m_currentRound; } }
		public bool Pause { get { return m_pause; } set { m_pause = value; } }

		public bool Resume { get { return m_resume; } set { m_resume = value; } }

		/// <summary>
		/// Extra moves passed to RestoreGame when a defeat is resumed.
		/// </summary>
		public int AdditSteps { get; set; }

		public AddMovesType ResumeFriend { get; set; }

		public bool SpawnStartBoard { get { return m_spawnStartBoard; } }

		/// <summary>
		/// Runs steps strictly in order. A game step first plays its boosters inline, then its own
		/// coroutine and what it cleared, and reports its score and destroyed jewels. Every other
		/// step goes to the coroutine of its type through Process.
		/// </summary>
		public IEnumerator ProcessSteps(IEnumerable<Step> steps)
		{
			// Each step is awaited in full before the next begins, so the board never shows two
			// steps at once.
			foreach (var step in steps)
			{
				if (step is EmptyStep)
				{
					continue;
				}

				if (step is GameStep)
				{
					var gameStep = (GameStep)step;
					var tasks = new List<Task>();

					// Each activated booster gets its own destroy list, built from the step's
					// Destroyed and Unlayered cells.
					foreach (var activator in gameStep.Activated)
					{
						var destroyed = new List<Index2D>();
						destroyed.AddRange(gameStep.Destroyed);
						destroyed.AddRange(gameStep.Unlayered);

						// For a destroyer booster, adds every cell whose start id equals that of
						// the first destroyed cell and that is not already listed, not another
						// destroyer, not activated, unfrozen or unlayered. For example, if
						// Destroyed[0] held id 3, every other plain id-3 cell on the board joins
						// the list. This branch reads Destroyed[0], so it needs at least one
						// destroyed index.
						if (m_data.Jewels[activator].Booster is DestroyerBoosterRenderer)
						{
							for (int i = 0; i < gameStep.EndGrid.Lines; i++)
							{
								for (int j = 0; j < gameStep.EndGrid.Columns; j++)
								{
									var a = new Index2D(j, i);
									if (gameStep.EndGrid.HasCell(a) && gameStep.StartGrid[a].Id == gameStep.StartGrid[gameStep.Destroyed[0]].Id && !destroyed.Contains(a) && !(m_data.Jewels[a].Booster is DestroyerBoosterRenderer) && !gameStep.Activated.Contains(a) && !gameStep.Unfreezed.Contains(a) && !gameStep.Unlayered.Contains(a))
									{
										destroyed.Add(a);
									}
								}
							}
						}

						// Hands the whole step to the destroyer renderer before its animation
						// starts.
						if (m_board.Data.Cells[activator].Jewel.Booster is DestroyerBoosterRenderer)
						{
							((DestroyerBoosterRenderer)m_board.Data.Cells[activator].Jewel.Booster).SetStep(gameStep);
						}

						// Every activation is wrapped in a Task; WaitAndActivate adds a random
						// delay of 0 to 0.15 s, so boosters do not all fire on the same frame.
						tasks.Add(new Task(WaitAndActivate(activator, (IBoosterCell)gameStep.StartGrid[activator], destroyed), true));
					}

					// All booster animations must end before their renderers are destroyed below.
					yield return TaskExt.WaitForAll(tasks);

					// Removes destroyed boosters from both the table and the cell; a null entry
					// means the renderer was already removed, and that throws.
					foreach (var index in gameStep.DestroyedBoosters)
					{
						if (m_data.Jewels[index] == null)
						{
							throw new Exception("Logic error. Jewel " + index + " already destroyed.");
						}

						Destroy(m_data.Jewels[index].gameObject);
						m_data.Jewels[index] = null;
						m_data.Cells[index].SetJewel(null, true);
					}

					// A match clears its cells before it makes its boosters in them; other game
					// steps play their own animation (rockets, candy sweeps) before their pieces go.
					if (step is MatchStep)
					{
						yield return StartCoroutine(Clear(gameStep));
						yield return StartCoroutine(Process(step));
					}
					else
					{
						yield return StartCoroutine(Process(step));
						yield return StartCoroutine(Clear(gameStep));
					}

					// Score and destroyed-jewel events fire only after the step's animations, so
					// listeners update after the visuals.
					ActionUtility.SafeInvoke(OnAddScore, gameStep.Score);
					ActionUtility.SafeInvoke(OnJewelsDestroyed, gameStep.DestroyedJewels);
					ActionUtility.SafeInvoke(OnGameStep, gameStep);
					ActionUtility.SafeInvoke(OnSpawnScoreTime, gameStep);
				}
				else
				{
					yield return StartCoroutine(Process(step));
				}
			}
		}

		/// <summary>
		/// Plays one step with the coroutine of its type below and raises the events that step
		/// feeds. A step type with nothing of its own to show plays nothing.
		/// </summary>
		private IEnumerator Process(Step step)
		{
			switch (step)
			{
				case StartTurnStep s:
					// Resetting at each turn start makes m_matchCombo count the cascade of matches
					// inside one turn.
					m_matchCombo = 0;
					yield return StartCoroutine(StartTurn(s));
					break;
				case StartGameStep s:
					yield return StartCoroutine(StartGame(s));
					ActionUtility.SafeInvoke(OnStartGame, s);
					break;
				case MatchStep s:
					// Pre-increment: the first match of a turn passes 1, the third passes 3, which
					// is the value Match checks for the exclamation.
					yield return StartCoroutine(Match(s, ++m_matchCombo));
					ActionUtility.SafeInvoke(OnMatchStep, s);
					break;
				case ActivateCandyStep s:
					yield return StartCoroutine(ActivateCandies(s));
					break;
				case ActivateBoosterAndCandyStep s:
					yield return StartCoroutine(ActivateBoosters(s));
					yield return StartCoroutine(ActivateCandies(s));
					break;
				case ActivateBoostersStep s:
					yield return StartCoroutine(ActivateBoosters(s));
					break;
				case ActivateRocketsStep s:
					yield return StartCoroutine(ActivateRockets(s));
					break;
				case DestroyJewelsStep s:
					yield return StartCoroutine(DestroyJewels(s));
					break;
				case ActivateBoomBonusStep s:
					yield return StartCoroutine(ActivateBoomBonus(s));
					break;
				case DiagonalFillStep s:
					yield return StartCoroutine(DiagonalFill(s));
					break;
				case ShuffleStep s:
					yield return StartCoroutine(Shuffle(s));
					break;
				case ChangeJewelStep s:
					yield return StartCoroutine(ChangeJewel(s));
					break;
				case ReplaceJewelStep s:
					yield return StartCoroutine(ReplaceJewels(s));
					break;
				case ChocoCaptureStep s:
					yield return StartCoroutine(ChocoCapture(s));
					ActionUtility.SafeInvoke(OnChocoStep, s);
					break;
				case CandyWithBoosterCombineStep s:
					yield return StartCoroutine(CombineToConverter(s));
					break;
				case CombineStep s:
					yield return StartCoroutine(CombineTo(s));
					break;
				case WinStep s:
					yield return StartCoroutine(WinStep(s));
					break;
				case ConvertToBoosterStep s:
					yield return StartCoroutine(ConvertToBooster(s));
					break;
				case ConvertFriendBonusToScoreStep s:
					yield return StartCoroutine(ConvertFriendBonus(s));
					break;
				case EndGameStep s:
					yield return StartCoroutine(GameEnd(s));
					break;
			}
		}

		/// <summary>
		/// Plays what a game step cleared, all at once: layers lost and ice broken, pieces gone
		/// (jewels, down jewels, opened boxes, chocolate), jelly worn or gone and the under-jelly
		/// objects it uncovered.
		/// </summary>
		private IEnumerator Clear(GameStep step)
		{
			// Distinct keeps an index that appears under two categories to one destroy animation;
			// Destroy clears the table entry on the first pass, so a second pass would find
			// nothing to animate.
			var gone = step.Destroyed.Concat(step.DestroyedWithoutScore).Concat(step.Unboxed).Concat(step.RandomBoxesUnboxed).Concat(step.Unchoco).Distinct().ToList();
			// All six coroutines start in the same frame and run side by side; the loop below
			// waits for each one, so Clear ends when the slowest does.
			var coroutines = new List<Coroutine>
			{
				StartCoroutine(UnlayerJewels(step.Unlayered, step.StartGrid)),
				StartCoroutine(UnfreezeJewels(step.Unfreezed, step.Activated)),
				StartCoroutine(Destroy(gone)),
				StartCoroutine(UnlayerJellyJewels(step.UnlayeredJelly, step.StartGrid)),
				StartCoroutine(DestroyBackJewels(step.Unjelled)),
				StartCoroutine(DestroyUnderJelly(step.UnUnderJelled))
			};

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
		}

		bool PlayDownJewelSound(ChangeGridStep step)
		{
			var masterLevelIndex = m_data.Level.MasterLevel;
			var masterLevel = m_data.Level.Config.MLevels[masterLevelIndex];
			if (!masterLevel.Goals.Contains(ConditionType.DownJewel))
				return true;

			var cell = step.EndGrid.FirstOrDefault(c => c is DownJewelCell);
			if (cell == null)
				return true;

			if(step.EndGrid.FindIndex(step.EndGrid.First(c=> c is DownJewelCell)).J == 0)
			return true;

			return false;
		}

		/// <summary>
		/// Starts the swap animation for a move before its ReplaceJewelStep arrives; the move's
		/// Index and Neighbor are the two cells swapped.
		/// </summary>
		public void FastStartReplacing(Side2D side, Index2D index)
		{
			StartCoroutine(FastStartReplacing(new Move(side, index)));
		}

		/// <summary>
		/// Swaps the two renderers at once and scales them while they pass, recording its state in
		/// the fast-start fields for ReplaceJewels.
		/// </summary>
		private IEnumerator FastStartReplacing(Move move)
		{
			m_fastStartReplacing = true;
			MusicManager.Inst.PlayOneShot(ChuzzleSoundType.Move);

			var c1 = m_data.Cells[move.Index];
			var c2 = m_data.Cells[move.Neighbor];

			// Because && binds tighter than ||, the early swap is skipped when either jewel is a
			// candy or when both carry boosters; the flag is cleared so ReplaceJewels plays the
			// swap normally.
			if (c1.Jewel is CandyJewelRenderer || c2.Jewel is CandyJewelRenderer || c1.Jewel.Booster != null && c2.Jewel.Booster != null)
			{
				m_fastStartReplacing = false;
				yield break;
			}

			// Swaps the renderers between the two cells; the loop below waits until both cells
			// report JewelIn.
			var temp = c1.Jewel;
			c1.SetJewel(c2.Jewel, true);
			c2.SetJewel(temp, true);

			// With equal sorting orders the two could draw in either order; one is pushed in front
			// so the overlap stays stable while they cross.
			if (c1.Jewel.Sprite.sortingOrder == c2.Jewel.Sprite.sortingOrder)
			{
				c1.Jewel.SetRenderOder((int)SortOrder.Magnetism);
				c2.Jewel.SetRenderOder((int)SortOrder.BehindMagnetism);
			}
			m_data.Jewels[move.Index] = c1.Jewel;
			m_data.Jewels[move.Neighbor] = c2.Jewel;

			var maxDistace = Vector3.Distance(c1.Jewel.transform.position, c2.Jewel.transform.position);

			m_fastStartReplacingMaxDistance = maxDistace;

			// The angle grows from 0 to π as the distance shrinks to 0. At the start both scales
			// are 1; halfway (π/2) the back jewel is 0.9 and the front about 1.18; at the end the
			// back is 0.8 and the front 1.25, before both are reset to 1.
			while (!c1.JewelIn || !c2.JewelIn)
			{
				yield return null;

				// ReplaceJewels clears the flag when it takes over, and this loop stops so that
				// only one loop drives the scale.
				if (!m_fastStartReplacing)
				{
					yield break;
				}

				var arg = Mathf.PI * (1 - Vector3.Distance(c1.Jewel.transform.position, c2.Jewel.transform.position) / maxDistace);
				var small = Vector3.one * (0.1f * Mathf.Cos(arg) + 0.9f);
				var big = Vector3.one * (0.25f * Mathf.Sin(arg / 2f) + 1);
				// The jewel with the lower sorting order, drawn behind, shrinks and the one in
				// front grows.
				c1.Jewel.transform.localScale = c1.Jewel.Sprite.sortingOrder < c2.Jewel.Sprite.sortingOrder ? small : big;
				c2.Jewel.transform.localScale = c1.Jewel.Sprite.sortingOrder < c2.Jewel.Sprite.sortingOrder ? big : small;
			}
			c1.Jewel.transform.localScale = Vector3.one;
			c2.Jewel.transform.localScale = Vector3.one;

			c2.Jewel.SetRenderOder((int)SortOrder.Magnetism);
			c1.Jewel.SetRenderOder((int)SortOrder.Magnetism);
			// Marks the swap as finished so the matching ReplaceJewels skips its own animation
			// once.
			m_fastStartReplacing = false;
			m_fastStartReplacingComplete = true;
		}

		/// <summary>
		/// What one falling piece does in one fill iteration.
		/// </summary>
		private struct IterStep
		{
			public IterType State;
			public DiagonalFillStep.Move Move;
			public DiagonalFillStep.Spawn Spawn;
		}

		/// <summary>
		/// NotExist is before the piece spawns, Spawn and Move place it, and Idle keeps it where
		/// its last Spawn or Move left it.
		/// </summary>
		enum IterType
		{
			NotExist,
			Spawn,
			Move,
			Idle
		}

		/// <summary>
		/// Timeline of one piece across every iteration of a diagonal fill, plus, for each
		/// iteration, the other timelines and the iteration each must reach before this one may
		/// play.
		/// </summary>
		class MoveProgress
		{
			private IterStep[] m_steps;
			private Index2D m_lastIndex;

			/// <summary>
			/// For each iteration, a list of (other timeline, iteration it must have reached),
			/// holding at most one entry per other timeline.
			/// </summary>
			private List<KeyValuePair<MoveProgress, int>>[] m_blockers;

			/// <summary>
			/// Last iteration filled in; -1 until the first Spawn or Move.
			/// </summary>
			private int m_current = -1;

			MoveProgress(int iterCount)
			{
				m_steps = new IterStep[iterCount];

				m_blockers = new List<KeyValuePair<MoveProgress, int>>[iterCount];
				for (int i = 0; i < iterCount; i++)
				{
					m_blockers[i] = new List<KeyValuePair<MoveProgress, int>>();
				}
			}

			/// <summary>
			/// A spawned piece is NotExist for every iteration before it appears.
			/// </summary>
			public MoveProgress(int iterCount, int iterStart, DiagonalFillStep.Spawn spawn) : this(iterCount)
			{
				for (int i = 0; i < iterStart; i++)
				{
					m_steps[i] = new IterStep { State = IterType.NotExist };
				}
				m_steps[iterStart] = new IterStep { State = IterType.Spawn, Spawn = spawn };
				m_current = iterStart;
				m_lastIndex = spawn.Index;
			}

			/// <summary>
			/// Since m_current starts at -1, Move fills iterations 0 to iterStart-1 with Idle, so a
			/// piece already on the board counts as sitting at its start cell.
			/// </summary>
			public MoveProgress(int iterCount, int iterStart, DiagonalFillStep.Move move) : this(iterCount)
			{
				Move(move, iterStart);
			}

			public Index2D LastIndex { get { return m_lastIndex; } }

			public IterStep GetStep(int iteration)
			{
				return m_steps[iteration];
			}

			/// <summary>
			/// Walks back to the latest Spawn or Move, so Idle iterations inherit that position.
			/// For example, with [Spawn (2,0), Idle, Move (2,0)-&gt;(2,1), Idle], iteration 1 gives
			/// (2,0) and iteration 3 gives (2,1); reaching NotExist gives Index2D.MinValue.
			/// </summary>
			public Index2D GetPosition(int iter)
			{
				for (int i = iter; i >= 0; i--)
				{
					var currentIter = GetStep(i);
					switch (currentIter.State)
					{
						case IterType.NotExist:
							return Index2D.MinValue;
						case IterType.Spawn:
							return currentIter.Spawn.Index;
						case IterType.Move:
							return currentIter.Move.To;
					}
				}

				return Index2D.MinValue;
			}

			public List<KeyValuePair<MoveProgress, int>> GetBlockers(int iter)
			{
				return m_blockers[iter];
			}

			/// <summary>
			/// Keeps one entry per blocker with the highest iteration seen: adding (B,1) and then
			/// (B,3) leaves (B,3), and adding (B,0) afterwards changes nothing.
			/// </summary>
			public void AddBlocker(int thisIter, MoveProgress blocker, int blockerIter)
			{
				int index = m_blockers[thisIter].FindIndex(c => c.Key == blocker);

				if (index == -1)
				{
					m_blockers[thisIter].Add(new KeyValuePair<MoveProgress, int>(blocker, blockerIter));
				}
				else
				{
					KeyValuePair<MoveProgress, int> pairs = m_blockers[thisIter][index];
					if (pairs.Value < blockerIter)
					{
						m_blockers[thisIter].RemoveAt(index);
						m_blockers[thisIter].Add(new KeyValuePair<MoveProgress, int>(blocker, blockerIter));
					}

				}
			}

			/// <summary>
			/// The iteration must come strictly after the last one filled, or this throws; skipped
			/// iterations become Idle.
			/// </summary>
			public void Move(DiagonalFillStep.Move move, int iter)
			{
				if (iter <= m_current)
				{
					throw new Exception("error");
				}

				for (int i = m_current + 1; i < iter; i++)
				{
					m_steps[i] = new IterStep { State = IterType.Idle };
				}
				m_steps[iter] = new IterStep { State = IterType.Move, Move = move };
				m_current = iter;
				m_lastIndex = move.To;
			}

			/// <summary>
			/// Pads the iterations after the last Spawn or Move with Idle, so every iteration has a
			/// state before the blockers are computed.
			/// </summary>
			public void CompleteWithIdle()
			{
				for (int i = m_current + 1; i < m_steps.Length; i++)
				{
					m_steps[i] = new IterStep { State = IterType.Idle };
					m_current++;
				}
			}

			/// <summary>
			/// Debug text: one brace group per iteration showing [X:X] for NotExist, From-&gt;To
			/// for a move, and the position otherwise.
			/// </summary>
			public string ToSmallString()
			{
				var msg = string.Empty;
				for (int i = 0; i < m_steps.Length; i++)
				{
					var step = m_steps[i];
					msg += "{";
					switch (step.State)
					{
						case IterType.NotExist:
							msg += "[X:X]";
							break;
						case IterType.Move:
							msg += step.Move.From + "->" + step.Move.To;
							break;
						default:
							msg += GetPosition(i);
							break;
					}
					msg += "}   ";
				}

				return msg;
			}

			public override string ToString()
			{
				var msg = ToSmallString();
				for (int i = 0; i < m_steps.Length; i++)
				{
					foreach (var blocker in m_blockers[i])
					{
						msg += "\n iter " + i + " blocked by " + blocker.Key.ToSmallString() + " iter " + blocker.Value;
					}
				}

				return msg;
			}
		}

		IEnumerator DiagonalFill(DiagonalFillStep step)
		{
			var moveProgresses = new List<MoveProgress>();

			// The fill starts only after Pause clears, so it never overlaps match or candy
			// animations that hold it.
			while (Pause)
			{
				yield return null;
			}

			// The mask renderer is shown only for the length of the fill and hidden again at the
			// end.
			m_board.Data.Mask.Mesh.Renderer.enabled = true;

			for (int iterIndex = 0; iterIndex < step.Iterations.Count; iterIndex++)
			{
				var iter = step.Iterations[iterIndex];

				// A move continues the timeline whose last position is its From, otherwise it
				// starts a new one. A move listed after another in the same iteration must not
				// start where that move ended, because it would join that timeline at the same
				// iteration and Move would throw.
				foreach (var move in iter.Moves)
				{
					var progress = moveProgresses.Find(c => c.LastIndex == move.From);

					if (progress == null)
					{
						progress = new MoveProgress(step.Iterations.Count, iterIndex, move);
						moveProgresses.Add(progress);
					}
					else
					{
						progress.Move(move, iterIndex);
					}
				}

				// A spawn into a cell that is still some timeline's last position throws.
				foreach (var spawn in iter.Spawns)
				{
					var s = moveProgresses.Find(c => c.LastIndex == spawn.Index);

					if (s != null)
					{
						throw new Exception("error");
					}
					s = new MoveProgress(step.Iterations.Count, iterIndex, spawn);
					moveProgresses.Add(s);
				}
			}

			moveProgresses.ForEach(c => c.CompleteWithIdle());

			// For each Spawn or Move of a timeline at iteration t, every other timeline that
			// spawns at, rests on, moves from or moves to the same cell at any iteration up to t
			// blocks it, keeping that timeline's latest such iteration. Example: if B leaves (3,2)
			// at iteration 1 and A moves into (3,2) at iteration 2, A waits at iteration 2 until B
			// reaches iteration 1.
			foreach (var moveProgress in moveProgresses)
			{
				for (int iterIndex = 0; iterIndex < step.Iterations.Count; iterIndex++)
				{
					var currentStep = moveProgress.GetStep(iterIndex);
					var currentIndex = Index2D.Zero;

					switch (currentStep.State)
					{
						case IterType.NotExist:
						case IterType.Idle:
							continue;
						case IterType.Spawn:
							currentIndex = currentStep.Spawn.Index;
							break;
						case IterType.Move:
							currentIndex = currentStep.Move.To;
							break;
					}

					foreach (var anotherMoveProgress in moveProgresses)
					{
						if (anotherMoveProgress == moveProgress)
						{
							continue;
						}

						for (int anotherIter = 0; anotherIter <= iterIndex; anotherIter++)
						{
							var anotherStep = anotherMoveProgress.GetStep(anotherIter);

							switch (anotherStep.State)
							{
								// NotExist has no position yet, so it adds no blocker.
								case IterType.NotExist:
									break;
								case IterType.Spawn:
									if (anotherStep.Spawn.Index == currentIndex)
									{
										moveProgress.AddBlocker(iterIndex, anotherMoveProgress, anotherIter);
									}
									break;
								case IterType.Idle:
									if (anotherMoveProgress.GetPosition(anotherIter) == currentIndex)
									{
										moveProgress.AddBlocker(iterIndex, anotherMoveProgress, anotherIter);
									}
									break;
								case IterType.Move:
									if (anotherStep.Move.From == currentIndex || anotherStep.Move.To == currentIndex)
									{
										moveProgress.AddBlocker(iterIndex, anotherMoveProgress, anotherIter);
									}
									break;
							}
						}
					}
				}
			}

			// Current iteration of each timeline; each Move coroutine writes -1 before its first
			// yield, advances it, and finally writes the iteration count when done.
			Dictionary<MoveProgress, int> totalProgress = new Dictionary<MoveProgress, int>();
			moveProgresses.ForEach(c => StartCoroutine(Move(c, totalProgress, step.Iterations.Count)));

			// StartCoroutine runs each Move up to its first yield at once, so every timeline has
			// an entry before this check first runs.
			while (totalProgress.Any(c => c.Value < step.Iterations.Count))
			{
				yield return null;
			}

			m_board.Data.Mask.Mesh.Renderer.enabled = false;
		}

		IEnumerator Move(MoveProgress move, Dictionary<MoveProgress, int> totalProgress, int iterCount)
		{
			// Registering before the first yield makes every key exist before any timeline reads
			// another's progress.
			totalProgress[move] = -1;
			yield return null;
			for (int i = 0; i < iterCount; i++)
			{
				// Progress rises to i before this timeline waits on its own blockers, so a
				// timeline waiting on this one at iteration i may go as soon as this one begins i;
				// the empty-cell waits below stop pieces from landing on each other.
				totalProgress[move] = i;
				var blockers = move.GetBlockers(i);
				foreach (var blocker in blockers)
				{
					while (totalProgress[blocker.Key] < blocker.Value)
					{
						yield return null;
					}
				}

				var step = move.GetStep(i);

				switch (step.State)
				{
					case IterType.Spawn:
						// A spawn waits until its cell's renderer has moved out.
						while (m_data.Cells[step.Spawn.Index].Jewel != null)
						{
							yield return null;
						}

						// Spawn point is the column's centre, one row past the last line. With
						// size 1, 8 columns and 8 lines, the grid at the origin and transform.y 0:
						// xOffset = -3.5, so column 2 spawns at x = -1.5; yOffset = -3.5 and y =
						// -3.5 + 8 = 4.5.
						float size = transform.lossyScale.x * m_data.Size;
						float xOffset = m_data.Grid.transform.position.x - size * m_board.Columns * 0.5f + size * 0.5f;
						float yOffset = m_data.Grid.transform.position.y - size * m_board.Lines * 0.5f + transform.position.y + size * 0.5f;
						var x = xOffset + size * step.Spawn.Index.I;
						var y = yOffset + size * m_board.Lines;
						Vector3 positon = new Vector3(x, y);

						var jewel = m_data.Spawner.Spawn(positon, step.Spawn.Cell);

						m_data.Jewels[step.Spawn.Index] = jewel;

						// hasNext is true when the next iteration moves straight on in the same
						// column (same I); SetJewel then receives false, and the drop sound and
						// landing animation wait for the final cell, so a piece falling several
						// cells lands once.
						bool hasNext = false;
						if (i < iterCount - 1)
						{
							var nextStep = move.GetStep(i + 1);
							if (nextStep.State == IterType.Move && nextStep.Move.From.I == nextStep.Move.To.I)
							{
								hasNext = true;
							}
						}

						m_data.Cells[step.Spawn.Index].SetJewel(jewel, !hasNext);
						StartCoroutine(m_data.Cells[step.Spawn.Index].Jewel.FallSliming());

						// The next iteration starts only after the cell stops moving.
						while (m_data.Cells[step.Spawn.Index].Moving)
						{
							yield return null;
						}

						if (!hasNext)
						{
							MusicManager.Inst.PlayOneShot(ChuzzleSoundType.Drop);
							jewel.PlayLanded();
						}


						break;
					case IterType.Move:
						// A move waits until its destination is empty, so a piece never arrives in
						// a cell that still holds one.
						while (m_data.Cells[step.Move.To].Jewel != null)
						{
							yield return null;
						}

						hasNext = false;
						if (i < iterCount - 1)
						{
							var nextStep = move.GetStep(i + 1);
							if (nextStep.State == IterType.Move && nextStep.Move.From.I == nextStep.Move.To.I)
							{
								hasNext = true;
							}
						}

						// The renderer moves in the cells and in the table together; both must
						// agree for later steps.
						m_data.Cells[step.Move.To].SetJewel(m_data.Cells[step.Move.From].Jewel, !hasNext);
						m_data.Cells[step.Move.From].SetJewel(null, true);

						m_data.Jewels[step.Move.To] = m_data.Jewels[step.Move.From];
						m_data.Jewels[step.Move.From] = null;
						StartCoroutine(m_data.Jewels[step.Move.To].FallSliming());

						while (m_data.Cells[step.Move.To].Moving)
						{
							yield return null;
						}
						if (!hasNext)
						{
							MusicManager.Inst.PlayOneShot(ChuzzleSoundType.Drop); ;
							m_data.Jewels[step.Move.To].PlayLanded();
						}
						break;
				}
			}

			// Reaching the iteration count marks this timeline done; DiagonalFill ends when every
			// timeline has reached it.
			totalProgress[move] = iterCount;
		}

		private IEnumerator Shuffle(ShuffleStep step)
		{
			// The mask is hidden while jewels fly outside the board.
			m_data.Mask.gameObject.SetActive(false);
			Vector3 center = m_data.Grid.transform.position;
			float smoothTime = 0.2f;

			var velocity = new Dictionary<Index2D, Vector3>();
			var target = new Dictionary<Index2D, Vector3>();
			// Each source jewel gets a random target within 100 units of the grid centre on both
			// axes, with its own SmoothDamp velocity.
			for (int i = 0; i < step.Source.Count; ++i)
			{
				const float range = 100f;
				float x = Random.Range(center.x - range, center.x + range);
				float y = Random.Range(center.y - range, center.y + range);
				velocity[step.Source[i]] = Vector3.zero;
				target[step.Source[i]] = new Vector3(x, y);
			}

			// First phase: SmoothDamp with a 0.2 s smooth time, until every jewel is within 40
			// units of its scatter target.
			var move = true;
			while (move)
			{
				move = false;
				for (int i = 0; i < step.Source.Count; ++i)
				{
					var tr = m_data.Cells[step.Source[i]].Jewel.Transform;
					var v = velocity[step.Source[i]];
					tr.position = Vector3.SmoothDamp(tr.position, target[step.Source[i]], ref v, smoothTime);
					velocity[step.Source[i]] = v;
					if (!Utilites.IsNear(tr.position, target[step.Source[i]], 40f))
					{
						move = true;
					}
				}
				yield return null;
			}

			// Shuffled is read as a permutation of Source: the jewel at Shuffled[i] gets
			// Source[i]'s cell position. With Source [A,B] and Shuffled [B,A], the jewel at A
			// flies to B and the one at B flies to A.
			for (int i = 0; i < step.Shuffled.Count; ++i)
			{
				velocity[step.Source[i]] = Vector3.zero;
				target[step.Shuffled[i]] = m_data.Cells[step.Source[i]].Position;
			}

			move = true;
			while (move)
			{
				move = false;
				for (int i = 0; i < step.Source.Count; ++i)
				{
					var tr = m_data.Cells[step.Source[i]].Jewel.Transform;
					var v = velocity[step.Source[i]];
					tr.position = Vector3.SmoothDamp(tr.position, target[step.Source[i]], ref v, smoothTime);
					velocity[step.Source[i]] = v;
					// The second phase settles with a tighter 3-unit tolerance before the cells
					// are reassigned.
					if (!Utilites.IsNear(tr.position, target[step.Source[i]], 3f))
					{
						move = true;
					}
				}
				yield return null;
			}

			// Cells are reassigned from the old table first and the table is rebuilt from the
			// cells in a second loop, so no read of Jewels[Shuffled[i]] sees a value already
			// overwritten.
			for (int i = 0; i < step.Source.Count; ++i)
			{
				m_data.Cells[step.Source[i]].SetJewel(m_data.Jewels[step.Shuffled[i]], true);
			}

			for (int i = 0; i < step.Source.Count; ++i)
			{
				m_data.Jewels[step.Source[i]] = m_data.Cells[step.Source[i]].Jewel;
			}

			// The mask returns only when every cell's jewel is in place or the cell is empty.
			while (!IsReady())
			{
				yield return null;
			}
			m_data.Mask.gameObject.SetActive(true);
		}

		private IEnumerator ChangeJewel(ChangeJewelStep step)
		{
			ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
			// The old renderer plays its destroy animation first; the new jewel from the end grid
			// then spawns in the same cell and plays its appear animation.
			yield return StartCoroutine(m_data.Jewels[step.Index].PlayDestroyAnim(0.5f));

			// Checked after the half-second animation, because other coroutines clear table
			// entries while this one waits.
			if (m_data.Jewels[step.Index] == null)
			{
				throw new Exception("Logic error. Jewel " + step.Index + " already destroyed.");
			}

			Destroy(m_data.Jewels[step.Index].gameObject);
			m_data.Jewels[step.Index] = null;
			m_data.Cells[step.Index].SetJewel(null, true);

			var jewel = m_data.Spawner.Spawn(m_data.Cells[step.Index].Position, step.EndGrid[step.Index]);
			m_data.Jewels[step.Index] = jewel;
			m_data.Cells[step.Index].SetJewel(jewel, true);
			yield return StartCoroutine(jewel.PlayAppear(true, true));
		}
		/// <summary>
		/// Only a fixed 0.1 s pause; nothing on the board changes here.
		/// </summary>
		private IEnumerator DestroyJewels(DestroyJewelsStep step)
		{
			yield return new WaitForSeconds(0.1f);
		}

		private IEnumerator ActivateBoomBonus(ActivateBoomBonusStep step)
		{
			yield return new WaitForSeconds(0.1f);
		}


		/// <summary>
		/// Plays the swap of a ReplaceJewelStep, or takes over or skips a swap that
		/// FastStartReplacing already started.
		/// </summary>
		private IEnumerator ReplaceJewels(ReplaceJewelStep replaceStep)
		{
			// The early swap has already ended: the flag is consumed and nothing plays.
			if (m_fastStartReplacingComplete)
			{
				m_fastStartReplacingComplete = false;
				yield break;
			}

			BoardCell c1;
			BoardCell c2;
			float maxDistace;

			if (!m_fastStartReplacing)
			{
				// An invalid swap plays the no-move sound but is still animated as a swap here.
				if (!replaceStep.Valid)
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.NoMove);
				else
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.Move);

				c1 = m_data.Cells[replaceStep.Index1];
				c2 = m_data.Cells[replaceStep.Index2];
				var temp = c1.Jewel;
				c1.SetJewel(c2.Jewel, true);
				c2.SetJewel(temp, true);

				if (c1.Jewel.Sprite.sortingOrder == c2.Jewel.Sprite.sortingOrder)
				{
					c1.Jewel.SetRenderOder((int)SortOrder.Magnetism);
					c2.Jewel.SetRenderOder((int)SortOrder.BehindMagnetism);
				}
				m_data.Jewels[replaceStep.Index1] = c1.Jewel;
				m_data.Jewels[replaceStep.Index2] = c2.Jewel;

				 maxDistace = Vector3.Distance(c1.Jewel.transform.position, c2.Jewel.transform.position);
			}
			else
			{
				m_fastStartReplacing = false;
				c2 = m_data.Cells[replaceStep.Index1];
				c1 = m_data.Cells[replaceStep.Index2];
				maxDistace = m_fastStartReplacingMaxDistance;
			}

			while (!c1.JewelIn || !c2.JewelIn)
			{
				yield return null;
				var arg = Mathf.PI * (1 - Vector3.Distance(c1.Jewel.transform.position, c2.Jewel.transform.position) / maxDistace);
				var small = Vector3.one * (0.1f * Mathf.Cos(arg) + 0.9f);
				var big = Vector3.one * (0.25f * Mathf.Sin(arg / 2f) + 1);
				c1.Jewel.transform.localScale = c1.Jewel.Sprite.sortingOrder < c2.Jewel.Sprite.sortingOrder ? small : big;
				c2.Jewel.transform.localScale = c1.Jewel.Sprite.sortingOrder < c2.Jewel.Sprite.sortingOrder ? big : small;
			}
			c1.Jewel.transform.localScale = Vector3.one;
			c2.Jewel.transform.localScale = Vector3.one;

			// Only a valid swap puts both jewels back on the Magnetism order; an invalid one keeps
			// its front and back orders.
			if (replaceStep.Valid)
			{
				c2.Jewel.SetRenderOder((int)SortOrder.Magnetism);
				c1.Jewel.SetRenderOder((int)SortOrder.Magnetism);
			}
		}

		private IEnumerator ChocoCapture(ChocoCaptureStep chocoCaptureStep)
		{
			if (chocoCaptureStep.Index.I < 0) yield break;
			 MusicManager.Inst.PlayOneShot(ChuzzleSoundType.ChocoAppear);

			var c1 = m_data.Cells[chocoCaptureStep.Index];

			// The old renderer is destroyed and replaced in both the table and the cell by the end
			// grid's piece.
			Destroy(c1.Jewel.gameObject);

			var jewel = m_data.Spawner.Spawn(m_data.Cells[chocoCaptureStep.Index].Position, chocoCaptureStep.EndGrid[chocoCaptureStep.Index]);
			m_data.Jewels[chocoCaptureStep.Index] = jewel;
			m_data.Cells[chocoCaptureStep.Index].SetJewel(jewel, true);

			while (!c1.JewelIn) { yield return null; }
		}

		/// <summary>
		/// Logs the win, waits for any exclamation text to close, then pauses and shows the level
		/// goal popup; the do-while yields at least one frame and then waits for something else to
		/// clear Pause.
		/// </summary>
		private IEnumerator WinStep(WinStep step)
		{
			PuzzleAnalyticsManager.Inst.LogNumberCombinations(GameResult.Victory);
			ActionUtility.SafeInvoke(OnWinStep);
			while (m_board.ExclamText != null && m_board.ExclamText.IsShown)
			{
				yield return null;
			}
			Pause = true;
			var popup = PopupManager.Inst.ShowPopup<LevelGoalPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.LevelGoalPopup, null);
			// The last exclamation is enabled unless this is the last win step.
			popup.EnableLastExclam(!step.LastStep);
			do
			{
				yield return null;
			} while (Pause);
		}

		/// <summary>
		/// Converts each jewel in step.Scores to a booster, one after another, after the wave has
		/// played and any popups have been waited out.
		/// </summary>
		private IEnumerator ConvertToBooster(ConvertToBoosterStep step)
		{
			PuzzleAnalyticsManager.Inst.StartWinConverts();
			yield return StartCoroutine(PlayWave(true));
			var coroutines = new List<Coroutine>();
			var totalScore = m_board.Game.Progress.Score - step.Score;
			foreach (var pair in step.Scores)
			{
				var index = pair.Key;
				var score = pair.Value;
				if (m_data.Jewels[index] == null)
				{
					throw new Exception("Logic error. Jewel " + index + " already destroyed.");
				}
				// Critic levels play a boom effect for 0.45 s and add the booster here; other
				// levels start the HUD round item's conversion and stagger the next jewel by 0.2
				// s, and those coroutines are awaited at the end.
				if (m_board.Data.Level.Config.IsCritic)
				{
					var boom = (GameObject)Instantiate(m_board.Boom.gameObject, m_board.Data.Jewels[index].transform.position, m_board.Boom.transform.rotation);
					boom.SetActive(true);
					yield return new WaitForSeconds(0.45f);
					Destroy(boom);
					var jewel = GameManager.Inst.Board.Data.Jewels[index];
					GameManager.Inst.Board.Data.Spawner.AddBoosterToJewel(jewel, (IBoosterCell)step.EndGrid[index]);
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.AppearBooster);
				}
				else
				{
					coroutines.Add(StartCoroutine(Interface.Inst.GameHud.RoundItem.StartConvertation(index, step)));
					yield return new WaitForSeconds(0.2f);
				}

				// Outside critic levels every conversion uses up one move: with three entries,
				// TurnBalance drops by 3 and analytics are updated three times.
				if (!m_data.Level.Config.IsCritic)
				{
					PuzzleAnalyticsManager.Inst.AddAvgMoves(Matching.FindMoves(GameManager.Inst.Board.Game.Grid).Count);
					PuzzleAnalyticsManager.Inst.CheckConditions();
					m_data.TurnBalance--;
				}
				ActionUtility.SafeInvoke(OnNextTurn);
				totalScore += score;

				ActionUtility.SafeInvoke(OnAddScore, score);
				ActionUtility.SafeInvoke(OnWinJewelConvert, index, score);
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
		}

		/// <summary>
		/// Pause stays set while the boosters made by this match appear, so Destroy and
		/// DiagonalFill wait for them.
		/// </summary>
		private IEnumerator Match(MatchStep step, int comboStep = 1)
		{
			var coroutines = new List<Coroutine>();
			Pause = true;
			foreach (var pair in step.Boosters)
			{
				coroutines.Add(StartCoroutine(MatchHandler(pair, step)));
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}

			Pause = false;

			// Only the third match of a turn shows the exclamation; the fourth and later do not.
			if (comboStep == 3)
			{
				GameManager.Inst.Board.ShowExclam(ChuzzleSoundType.ExclamExcellentVoice, true);
			}
		}

		private IEnumerator MatchHandler(KeyValuePair<Index2D, ICell> pair, MatchStep step)
		{
			// Single needs exactly one match containing this index; none or several throw.
			yield return StartCoroutine(m_board.CombineBooster(pair.Key, step.StartGrid[pair.Key], step.Matches.Single(m => m.Indices.Contains(pair.Key))));
			var jewel = m_data.Spawner.Spawn(m_data.Cells[pair.Key].Position, pair.Value);
			// When the cell ends frozen, the old renderer's ice block moves onto the new jewel
			// before the old renderer is destroyed.
			if (step.EndGrid[pair.Key] is FreezedCell && m_data.Jewels[pair.Key] != null)
			{
				var block = m_data.Jewels[pair.Key].Block;
				block.transform.SetParent(null);
				Destroy(m_data.Jewels[pair.Key].gameObject);
				jewel.SetBlock(block);
			}
			m_data.Cells[pair.Key].SetJewel(jewel, true);
			m_data.Jewels[pair.Key] = jewel;

			// A candy waits for its full appear animation; other boosters wait half their clip
			// while the appear animation continues.
			if (jewel is CandyJewelRenderer)
			{
				yield return StartCoroutine(jewel.PlayAppear(true, true));
				Pause = true;
			}
			else
			{
				StartCoroutine(jewel.PlayAppearBooster());
				yield return new WaitForSeconds(jewel.Animation.clip.length / 2f);
			}
		}

		/// <summary>
		/// Each candy cell gets a clone of the first DestroyerBoosterRenderer template, marked
		/// EndGame and given the step, which destroys that candy's cells; all clones are destroyed
		/// after every animation ends, and Pause is cleared.
		/// </summary>
		private IEnumerator ActivateCandies(ActivateCandyStep step)
		{
			var coroutines = new List<Coroutine>();
			var candyBoosters = new List<DestroyerBoosterRenderer>();
			foreach (var index in step.CandiesDestroy.Keys)
			{
				var sourceBooster = m_data.Spawner.Boosters.Values.First(v => v is DestroyerBoosterRenderer);
				var boosterObjedt = (GameObject)Instantiate(sourceBooster.gameObject, m_data.Cells[index].Position, Quaternion.identity);
				var booster = boosterObjedt.GetComponent<DestroyerBoosterRenderer>();
				booster.EndGame = true;
				candyBoosters.Add(booster);
				booster.SetStep(step);
				coroutines.Add(StartCoroutine(booster.Activate(index, m_board, step.CandiesDestroy[index])));
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
			foreach (var candyBooster in candyBoosters)
			{
				Destroy(candyBooster.gameObject);
			}
			Pause = false;
		}

		/// <summary>
		/// Same as the plain candy version, but each candy's list leaves out cells that are in
		/// Activated.
		/// </summary>
		private IEnumerator ActivateCandies(ActivateBoosterAndCandyStep step)
		{
			var coroutines = new List<Coroutine>();
			var candyBoosters = new List<DestroyerBoosterRenderer>();
			foreach (var index in step.CandiesDestroy.Keys)
			{
				Pause = true;
				var sourceBooster = m_data.Spawner.Boosters.Values.First(v => v is DestroyerBoosterRenderer);
				var boosterObject = (GameObject)Instantiate(sourceBooster.gameObject, m_data.Cells[index].Position, Quaternion.identity);
				var booster = boosterObject.GetComponent<DestroyerBoosterRenderer>();
				booster.EndGame = true;

				candyBoosters.Add(booster);
				var dest = new List<Index2D>();
				dest.AddRange(step.CandiesDestroy[index].Where(ind => !step.Activated.Contains(ind)).ToList());
				booster.SetStep(step);
				coroutines.Add(StartCoroutine(booster.Activate(index, m_board, dest)));
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
			foreach (var candyBooster in candyBoosters)
			{
				Destroy(candyBooster.gameObject);
			}
			m_waitForCandy = false;
			Pause = false;
		}

		private IEnumerator ActivateBoosters(ActivateBoostersStep step)
		{
			yield return new WaitForSeconds(0.3f);
		}


		/// <summary>
		/// Rockets and Targets are paired by position; each flight runs on the rocket renderer
		/// itself, and all flights are awaited.
		/// </summary>
		private IEnumerator ActivateRockets(ActivateRocketsStep step)
		{
			var coroutines = new List<Coroutine>();
			for (int i = 0; i < step.Rockets.Count; i++)
			{
				var rocket = step.Rockets[i];
				var target = step.Targets[i];
				var startPos = m_data.Cells[rocket].Position;
				var endPos = m_data.Cells[target].Position;
				var r = m_data.Cells[rocket].Jewel as RocketRenderer;
				coroutines.Add(r.StartCoroutine(r.FlyToTarget(startPos, endPos, 10, 4)));

			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
		}

		/// <summary>
		/// Only a fixed 0.3 s pause before the candies of this step play.
		/// </summary>
		private IEnumerator ActivateBoosters(ActivateBoosterAndCandyStep step)
		{
			yield return new WaitForSeconds(0.3f);
		}

		private IEnumerator StartGame(StartGameStep step)
		{
			float time = 0;
			var spawns = new Dictionary<Index2D, float>();
			var jellySpawns = new Dictionary<Index2D, float>();

			// Index2D takes the column first: i runs over columns and j over lines.
			for (int j = 0; j < step.EndGrid.Lines; j++)
			{
				for (int i = 0; i < m_board.Columns; i++)
				{
					var index = new Index2D(i, j);
					if (!step.EndGrid[index].IsVoid())
					{
						// Every spawn delay is 0, so time stays 0 and the wait below is 0.5 s.
						spawns.Add(index, 0);
						time = Mathf.Max(time, spawns[index]);
					}
				}
			}

			for (int j = 0; j < step.EndGrid.JellyLayer.Lines; j++)
			{
				for (int i = 0; i < m_board.Columns; i++)
				{
					var index = new Index2D(i, j);
					if (step.EndGrid.HasJelly(index))
					{
						jellySpawns.Add(index, 0);
						time = Mathf.Max(time, jellySpawns[index]);
					}
				}
			}

			foreach (var spawn in spawns)
			{
				StartCoroutine(WaitAndSpawn(step.EndGrid[spawn.Key], spawn.Key, spawn.Value));
			}

			foreach (var spawn in jellySpawns)
			{
				StartCoroutine(WaitAndSpawnBackJewel(step.EndGrid.JellyLayer[spawn.Key], spawn.Key, spawn.Value));
			}

			// Under-jelly objects wait a fixed 0.1 s of their own.
			foreach (var spawn in step.EndGrid.UnderJellyLayer)
			{
				StartCoroutine(WaitAndSpawnUnderJellyJewel(spawn));
			}


			// Coroutines started above are not awaited one by one; this timed wait covers them
			// before targets are drawn and the wave plays.
			yield return new WaitForSeconds(time + 0.5f);
			DrawDownJewelTargets(step);
			m_spawnStartBoard = true;
			yield return StartCoroutine(PlayWave(false));
			m_data.Spawner.RevertBackground();
		}

		/// <summary>
		/// Loads the target template through the settings id, its config's Guid and the bundle,
		/// then puts one instance on every down-target cell of the current master level.
		/// </summary>
		public void DrawDownJewelTargets(StartGameStep step)
		{
			var id = m_data.Settings.JewelsSettings.GetId("DownJewelTarget");
			var guid = BalanceWrapper.Inst.GetConfig<UserData.Settings.Config>(id).Guid;
			var template = DataManager.GetBundleByGuid<DownJewelTargetRenderer>(guid);

			var masterLevelIndex = m_data.Level.MasterLevel;
			var masterLevel = m_data.Level.Config.MLevels[masterLevelIndex];
			int a = 0;
			foreach (var index in masterLevel.DownTargets())
			{
				var pos = m_data.Cells[index].Position;
				GameObject target = (GameObject)Instantiate(template.gameObject, pos, Quaternion.identity);
				target.transform.SetParent(m_data.Spawner.transform);
				// The parent change keeps the world scale, so the template's local scale is set
				// again afterwards; names are numbered from 0.
				target.transform.localScale = template.transform.localScale;
				target.name = "DownJewelTarget" + (a++);
			}
		}

		private IEnumerator WaitAndSpawn(ICell cell, Index2D index, float time)
		{
			yield return new WaitForSeconds(time);

			var jewel = m_data.Spawner.Spawn(m_data.Cells[index].Position, cell);
			m_data.Jewels[index] = jewel;
			m_data.Cells[index].SetJewel(jewel, true);

			// Layered cells show their counter: a frozen cell on its ice block, any other on the
			// renderer itself.
			if (cell is ILayeredCell)
			{
				if (!(cell is FreezedCell))
				{
					((SpecJewelLayeredRenderer)jewel).SetLayer(((ILayeredCell)cell).LayerCounter);
				}
				else
				{
					jewel.SetBlockLayer(((ILayeredCell)cell).LayerCounter);
				}
			}

			// Void cells get a renderer but no appear animation.
			if (!cell.IsVoid())
			{
				yield return StartCoroutine(jewel.PlayAppear(true, true));
			}
		}

		private IEnumerator WaitAndSpawnBackJewel(ICell cell, Index2D index, float time)
		{
			yield return new WaitForSeconds(time);

			// Jelly renderers go only into the JellyJewels table; no board cell holds them.
			var jewel = m_data.Spawner.Spawn(m_data.Cells[index].Position, cell);
			m_data.JellyJewels[index] = jewel;
			if (cell is ILayeredCell)
			{
				((SpecJewelLayeredRenderer)jewel).SetLayer(((ILayeredCell)cell).LayerCounter);
			}

			if (!cell.IsVoid())
			{
				yield return StartCoroutine(jewel.PlayAppear(true, true));
			}
		}

		private IEnumerator WaitAndSpawnUnderJellyJewel(UnderJellyObject underJellyObject)
		{
			yield return new WaitForSeconds(0.1f);

			var index = new Index2D(underJellyObject.ObjectInfo.UpLeftPoint.I, underJellyObject.ObjectInfo.UpLeftPoint.J);

			// Anchored at the object's up-left cell and moved half a cell left and half a cell up
			// from that cell's centre, then sized from the object info.
			var jewel = m_data.Spawner.Spawn(m_data.Cells[index].Position + new Vector3(-m_data.Size / 2f, m_data.Size / 2f), underJellyObject);
			m_data.UnderJellyJewels[index] = jewel;
			(jewel as UnderJellyRenderer).SetSize(underJellyObject.ObjectInfo.Size);

			if (!((ICell)underJellyObject).IsVoid())
			{
				yield return StartCoroutine(jewel.PlayAppear(true, true));
			}
		}

		/// <summary>
		/// Moves j1 into the Index2 cell; once it arrives, the candy plays its destroy animation
		/// while a destroyer clone sweeps the Converted cells and each of those jewels gets its
		/// booster 0.1 s apart. Afterwards the candy is destroyed and the non-candy renderer stays
		/// in Index2.
		/// </summary>
		private IEnumerator CombineToConverter(CandyWithBoosterCombineStep step)
		{
			var j1 = m_data.Cells[step.Index1].Jewel;
			var j2 = m_data.Cells[step.Index2].Jewel;
			var noCandy = j1 is CandyJewelRenderer ? j2 : j1;
			m_data.Cells[step.Index1].SetJewel(null, false);
			m_data.Cells[step.Index2].SetJewel(null, false);
			m_data.Jewels[step.Index1] = null;
			m_data.Jewels[step.Index2] = null;
			m_data.Cells[step.Index2].SetJewel(j1, true);
			while (!m_data.Cells[step.Index2].JewelIn) { yield return null; }
			var coroutines = new List<Coroutine>();
			ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
			j1.Index = step.Index1;
			j2.Index = step.Index2;
			var j = j1 is CandyJewelRenderer ? j1 : j2;
			coroutines.Add(StartCoroutine(j.PlayDestroyAnim(0.5f)));
			var sourceBooster = m_data.Spawner.Boosters.Values.First(v => v is DestroyerBoosterRenderer);
			var boosterObjedt = (GameObject)Instantiate(sourceBooster.gameObject, j.transform.position, Quaternion.identity);
			var booster = boosterObjedt.GetComponent<DestroyerBoosterRenderer>();
			coroutines.Add(StartCoroutine(booster.Activate(j.Index, m_board, step.Converted.ToList())));
			foreach (var index in step.Converted)
			{
				if (m_data.Jewels[index] == null)
				{
					throw new Exception("Logic error. Jewel " + index + " already destroyed.");
				}
				var jewel = m_data.Jewels[index];
				m_data.Spawner.AddBoosterToJewel(jewel, (IBoosterCell)step.EndGrid[index]);
				yield return new WaitForSeconds(0.1f);
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}
			Destroy(j.gameObject);
			m_data.Cells[step.Index2].SetJewel(noCandy, false);
			m_data.Jewels[step.Index2] = noCandy;
			Destroy(booster.gameObject);
			m_board.ShowExclam(ChuzzleSoundType.ExclamExcellentVoice, true);
		}

		/// <summary>
		/// Brings j1 into the Index2 cell, then destroys both jewels together and spawns the end
		/// grid's piece at Index2.
		/// </summary>
		private IEnumerator CombineTo(CombineStep step)
		{
			var j1 = m_data.Cells[step.Index1].Jewel;
			var j2 = m_data.Cells[step.Index2].Jewel;
			m_data.Cells[step.Index1].SetJewel(null, false);
			m_data.Cells[step.Index2].SetJewel(null, false);
			m_data.Jewels[step.Index1] = null;
			m_data.Jewels[step.Index2] = null;
			m_data.Cells[step.Index2].SetJewel(j1, true);
			while (!m_data.Cells[step.Index2].JewelIn) { yield return null; }
			m_data.Cells[step.Index2].SetJewel(null, false);
			var coroutines = new List<Coroutine>();
			ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
			j1.Index = step.Index1;
			j2.Index = step.Index2;
			// Particles are sent only when both jewels carry boosters.
			if (j1.Booster == null || j2.Booster == null)
			{
				j1.SendParticle = false;
				j2.SendParticle = false;
			}
			coroutines.Add(StartCoroutine(j1.PlayDestroyAnim(0.5f)));
			coroutines.Add(StartCoroutine(j2.PlayDestroyAnim(0.5f)));
			foreach (var coroutine in coroutines)
			{

				yield return coroutine;
			}

			Destroy(j1.gameObject);
			Destroy(j2.gameObject);

			var jewel = m_data.Spawner.Spawn(m_data.Cells[step.Index2].Position, step.EndGrid[step.Index2]);

			m_data.Cells[step.Index2].SetJewel(jewel, true);
			m_data.Jewels[step.Index2] = jewel;
			yield return StartCoroutine(jewel.PlayAppear(true, true));
		}

		/// <summary>
		/// End-of-game flow. Defeat (out of moves) is the one branch that may resume play: it shows
		/// the add-moves or redeem popup and waits for the pause to clear. An interrupt is logged to
		/// analytics here, while a win is logged in WinStep.
		/// </summary>
		private IEnumerator GameEnd(EndGameStep step)
		{
			if (step.Result == GameResult.Interrupt)
			{
				PuzzleAnalyticsManager.Inst.LogNumberCombinations(step.Result);
			}
			MusicManager.Inst.HalfVolume();

			// The previous statistics are copied before any outcome is handled, so every result
			// keeps a snapshot of this game.
			m_data.PrevStatistics = new Progress(m_data.CurrStatistics);

			switch (step.Result)
			{
				case GameResult.Victory:
					ActionUtility.SafeInvoke(OnGameEnded, step.Result);
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.GameWin);
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.LevelWinVoice,ChuzzleSoundType.LevelWinVoice1);
					yield return null;
					break;
				case GameResult.Defeat:
					Pause = true;
					Resume = false;
					// A forced fail ends at once, with no popup.
					if (m_board.Game.GameData.Fail.ForceDone)
					{
						MusicManager.Inst.PlayOneShot(ChuzzleSoundType.GameFail);
						MusicManager.Inst.PlayOneShot(ChuzzleSoundType.LevelFailVoice,ChuzzleSoundType.LevelFailVoice1);
						m_currentRound = 0;
						ActionUtility.SafeInvoke(OnGameEnded, step.Result);
					}
					else
					{
						// The add-moves window opens only once no other popup is showing.
						while (PopupManager.Inst.IsShowingPopup)
						{
							yield return null;
						}

						// Critic levels get the redeem-bar form of the window; others get
						// add-moves with the current grid's goals.
						if (!m_data.Level.Config.IsCritic)
						{
							m_board.StartSadAnimation();
							var addMovesPopup = PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.AddMovesWindow);
							((AddMovesWindow)addMovesPopup).InitAsAddMoves();
							((AddMovesWindow)addMovesPopup).SetGoalAddMove(m_board.Game.Grid);
						}
						else
						{
							m_board.StartSadAnimation();
							var addMovesPopup = PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.AddMovesWindow);
							((AddMovesWindow)addMovesPopup).InitAsRedeemBar();
							((AddMovesWindow)addMovesPopup).SetGoalRedeemBar();
						}

						while (Pause)
						{
							yield return null;
						}

						// Whatever clears Pause must set Resume first: true resumes with
						// AdditSteps and ResumeFriend, false ends the game as a defeat.
						if (Resume)
						{
							m_board.RestoreGame(AdditSteps, ResumeFriend);
						}
						else
						{
							m_currentRound = 0;
							ActionUtility.SafeInvoke(OnGameEnded, step.Result);
							MusicManager.Inst.PlayOneShot(ChuzzleSoundType.GameFail);
							MusicManager.Inst.PlayOneShot(ChuzzleSoundType.LevelFailVoice,ChuzzleSoundType.LevelFailVoice1);
						}
					}
					break;
				case GameResult.Interrupt:
					m_currentRound = 0;
					ActionUtility.SafeInvoke(OnGameEnded, step.Result);
					MusicManager.Inst.PlayOneShot(ChuzzleSoundType.GameFail);
					break;
			}
		}

		private IEnumerator StartTurn(StartTurnStep step)
		{
			//Decrease turn count
			if (step.TurnDecreased)
			{
				PuzzleAnalyticsManager.Inst.AddAvgMoves(Matching.FindMoves(GameManager.Inst.Board.Game.Grid).Count);
				PuzzleAnalyticsManager.Inst.CheckConditions();
				m_data.TurnBalance--;
			}

			// One frame passes between the decrement and OnNextTurn.
			yield return null;
			//Start next turn
			ActionUtility.SafeInvoke(OnNextTurn);
		}

		/// <summary>
		/// True when every cell either holds its jewel in place or is empty.
		/// </summary>
		private bool IsReady()
		{
			return m_data.Cells.All(c => c.JewelIn || c.Jewel == null);
		}

		private bool IsMoving()
		{
			return m_data.Cells.Any(c => c.Moving);
		}

		/// <summary>
		/// Starts an ice-break coroutine for each cell, with 0.2 to 0.4 s extra for cells that were
		/// also activated, then returns after a fixed 0.1 s while those coroutines keep running.
		/// </summary>
		private IEnumerator UnfreezeJewels(List<Index2D> unfreezed, List<Index2D> activated)
		{
			if (unfreezed.Count == 0)
			{
				yield break;
			}
			var coroutines = new List<Coroutine>();

			foreach (var index in unfreezed)
			{
				coroutines.Add(StartCoroutine(WaitAndUnfreeze(index, activated.Contains(index))));
			}

			yield return new WaitForSeconds(0.1f);
		}

		/// <summary>
		/// Shows each cell's layer counter from the start grid minus one: a counter of 3 shows as
		/// 2. A select animation still playing is stopped first.
		/// </summary>
		private IEnumerator UnlayerJewels(List<Index2D> unlayered, CellGrid grid)
		{
			if (unlayered.Count == 0)
			{
				yield break;
			}
			foreach (var index in unlayered)
			{
				if (m_data.Jewels[index].Animation.isPlaying)
				{
					m_data.Jewels[index].StopSelectAnim();
				}
				if (!(grid[index] is FreezedCell))
				{
					((SpecJewelLayeredRenderer)m_data.Jewels[index]).SetLayer(((ILayeredCell)grid[index]).LayerCounter - 1);
				}
				else
				{
					m_data.Jewels[index].SetBlockLayer(((ILayeredCell)grid[index]).LayerCounter - 1);
				}
			}

			yield return new WaitForSeconds(0.3f);
		}

		/// <summary>
		/// Same as UnlayerJewels for jelly renderers, with no pause afterwards.
		/// </summary>
		private IEnumerator UnlayerJellyJewels(List<Index2D> unlayered, CellGrid grid)
		{
			if (unlayered.Count == 0)
			{
				yield break;
			}

			foreach (var index in unlayered)
			{
				if (m_data.JellyJewels[index].Animation.isPlaying)
				{
					m_data.JellyJewels[index].StopSelectAnim();
				}
				var countdown = ((ILayeredCell)grid.JellyLayer[index]).LayerCounter - 1;
				((SpecJewelLayeredRenderer)m_data.JellyJewels[index]).SetLayer(countdown);
			}
		}

		private IEnumerator Destroy(List<Index2D> indices)
		{
			// Waits one frame and then until Pause clears, so boosters being made by a match are
			// in place before jewels vanish.
			yield return null;
			while (Pause)
			{
				yield return null;
			}
			if (indices.Count == 0)
			{
				yield break;
			}
			var coroutines = new List<Coroutine>();
			var jewels = new List<JewelRenderer>();

			// Table and cell are cleared at once so later steps see empty cells, while the
			// renderer keeps playing its animation.
			foreach (var index in indices)
			{
				ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
				m_data.Jewels[index].Index = index;
				coroutines.Add(StartCoroutine(m_data.Jewels[index].PlayDestroyAnim(0.5f)));
				jewels.Add(m_data.Jewels[index]);
				m_data.Jewels[index] = null;
				m_data.Cells[index].SetJewel(null, true);
			}

			// Not awaited: Clear can finish while the destroy animations still run.
			StartCoroutine(PostDestroy(coroutines, jewels));
		}

		/// <summary>
		/// After every destroy animation ends, candies are destroyed and other renderers play
		/// PlayAppear(false, true).
		/// </summary>
		private IEnumerator PostDestroy(List<Coroutine> coroutines, List<JewelRenderer> jewels)
		{
			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}

			foreach (var jewel in jewels)
			{
				if (jewel is CandyJewelRenderer)
				{
					Destroy(jewel.gameObject);
					continue;
				}
				StartCoroutine(jewel.PlayAppear(false, true));
			}
		}

		private IEnumerator DestroyBackJewels(List<Index2D> indices)
		{
			if (indices.Count == 0)
			{
				yield break;
			}
			var coroutines = new List<Coroutine>();
			foreach (var index in indices)
			{
				ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
				m_data.JellyJewels[index].Index = index;
				// Animations run for their clip length, but each object is destroyed after 0.1 s
				// and its entry cleared.
				coroutines.Add(StartCoroutine(m_data.JellyJewels[index].PlayDestroyAnim(m_data.JellyJewels[index].DestroyAnim.length)));
			}

			yield return new WaitForSeconds(0.1f);

			foreach (var index in indices)
			{
				if (m_data.JellyJewels[index] == null)
				{
					throw new Exception("Logic error. Jewel " + index + " already destroyed.");
				}

				Destroy(m_data.JellyJewels[index].gameObject);
				m_data.JellyJewels[index] = null;
			}
		}

		private IEnumerator DestroyUnderJelly(List<UnderJellyObject> objects)
		{
			if (objects.Count == 0)
			{
				yield break;
			}
			var coroutines = new List<Coroutine>();
			foreach (var obj in objects)
			{
				var index = new Index2D(obj.ObjectInfo.UpLeftPoint.I, obj.ObjectInfo.UpLeftPoint.J);
				ActionUtility.SafeInvoke(OnJewelPlayDestroyAnim);
				// Each object waits 0.4 s before its animation starts, so they go one after
				// another; all are then awaited and removed from the dictionary.
				yield return new WaitForSeconds(0.4f);
				m_data.UnderJellyJewels[index].Index = index;
				coroutines.Add(StartCoroutine(m_data.UnderJellyJewels[index].PlayDestroyAnim(0.5f)));
			}

			foreach (var coroutine in coroutines)
			{
				yield return coroutine;
			}

			foreach (var obj in objects)
			{
				var index = new Index2D(obj.ObjectInfo.UpLeftPoint.I, obj.ObjectInfo.UpLeftPoint.J);
				Destroy(m_data.UnderJellyJewels[index].gameObject);
				m_data.UnderJellyJewels.Remove(index);
			}
		}


		/// <summary>
		/// Runs the same booster activation and booster removal as the start of ProcessSteps'
		/// game-step branch, as a standalone coroutine.
		/// </summary>
		IEnumerator Activate(GameStep step)
		{
			var tasks = new List<Task>();

			foreach (var activator in step.Activated)
			{
				var destroyed = new List<Index2D>();
				destroyed.AddRange(step.Destroyed);
				destroyed.AddRange(step.Unlayered);

				if (m_data.Jewels[activator].Booster is DestroyerBoosterRenderer)
				{
					for (int i = 0; i < step.EndGrid.Lines; i++)
					{
						for (int j = 0; j < step.EndGrid.Columns; j++)
						{
							var a = new Index2D(j, i);
							if (step.EndGrid.HasCell(a) && step.StartGrid[a].Id == step.StartGrid[step.Destroyed[0]].Id && !destroyed.Contains(a) &&
								!(m_data.Jewels[a].Booster is DestroyerBoosterRenderer) && !step.Activated.Contains(a) && !step.Unfreezed.Contains(a) && !step.Unlayered.Contains(a) )
							{
								destroyed.Add(a);
							}
						}
					}
				}

				if (m_board.Data.Cells[activator].Jewel.Booster is DestroyerBoosterRenderer)
				{
					((DestroyerBoosterRenderer)m_board.Data.Cells[activator].Jewel.Booster).SetStep(step);
				}

				tasks.Add(new Task(WaitAndActivate(activator, (IBoosterCell)step.StartGrid[activator], destroyed), true));
			}

			yield return TaskExt.WaitForAll(tasks);

			foreach (var index in step.DestroyedBoosters)
			{
				if (m_data.Jewels[index] == null)
				{
					throw new Exception("Logic error. Jewel " + index + " already destroyed.");
				}

				Destroy(m_data.Jewels[index].gameObject);
				m_data.Jewels[index] = null;
				m_data.Cells[index].SetJewel(null, true);
			}
		}


		private IEnumerator ConvertFriendBonus(ConvertFriendBonusToScoreStep step)
		{
			// Converts each remaining PlusNFriendSteps bonus into ScoreByStep points, 0.2 s apart.
			// For example, 3 bonuses at 500 each add 1500 over 0.6 s, with OnAddScore raised three
			// times with 500 and OnConvertFriendBonus with the running total.
			while (ProfileWrapper.Inst.Bonuses[BonusType.PlusNFriendSteps].Count > 0)
			{
				var friendBonusSettings = BalanceWrapper.Inst.Settings.General.BonusesSettings.Bonuses.First(a => a.BonusType == BonusType.PlusNFriendSteps);

				m_board.Game.Progress.Score += ((FriendBonusSettings)friendBonusSettings).ScoreByStep;
				ActionUtility.SafeInvoke(OnAddScore, ((FriendBonusSettings)friendBonusSettings).ScoreByStep);
				ProfileWrapper.Inst.Bonuses[BonusType.PlusNFriendSteps].Count--;
				ActionUtility.SafeInvoke(OnConvertFriendBonus, m_board.Game.Progress.Score);
				yield return new WaitForSeconds(0.2f);
			}
			yield return null;
		}

		private IEnumerator WaitAndActivate(Index2D index, IBoosterCell boosterCell, List<Index2D> list)
		{
			// A random 0 to 0.15 s delay spreads the booster animations out.
			yield return new WaitForSeconds(Random.Range(0f, 0.15f)); 
			yield return StartCoroutine(m_data.Jewels[index].PlayDestroyAnim(boosterCell, index, m_board, list));
		}

		IEnumerator WaitAndUnfreeze(Index2D index, bool needDelay)
		{
			float waitFor;

			// The ice animation reports its length through waitFor, which sets how long this
			// coroutine lasts.
			m_data.Jewels[index].Block.GetComponent<IceRenderer>().PlayDestroyAnimation(index, out waitFor, true);

			if (needDelay)
			{
				waitFor += Random.Range(0.2f, 0.4f);
			}

			yield return new WaitForSeconds(waitFor);
		}

		public int MatchCombo
		{
			get
			{
				return m_matchCombo;
			}
		}

		/// <summary>
		/// Plays the can-match animation in diagonal sweeps. Diagonal iter visits (k, iter-k) for k
		/// from 0 to iter; on 3 columns by 3 lines there are 5 diagonals, and diagonal 2 visits
		/// (0,2), (1,1), (2,0). Indices off the grid are filtered by HasCell.
		/// </summary>
		IEnumerator PlayWave(bool waitPopup)
		{
			// With waitPopup set, waits while the level goal popup and the exclamation popup are
			// both visible, then shows the exclamation.
			while (waitPopup && (PopupManager.Inst.IsPopupVisible(BalanceWrapper.Inst.Settings.General.PopupSettings.LevelGoalPopup) && PopupManager.Inst.IsPopupVisible(BalanceWrapper.Inst.Settings.General.PopupSettings.ExclampText)))
			{
				yield return null;
			}
			if (waitPopup)
			GameManager.Inst.Board.ShowExclam(ChuzzleSoundType.ExclamRecipesPassionVoice, false);
			var count = m_board.Columns + m_board.Lines - 1;
			for (int iter = 0; iter < count; iter++)
			{
				int i = 0;
				int j = iter;
				bool was = false;
				for (int k = 0; k < iter + 1; k++)
				{
					var index = new Index2D(i, j);
					// Void, box and chocolate cells and cells with no renderer are skipped.
					if (m_board.Game.Grid.HasCell(index) && !(m_board.Game.Grid[index] is VoidCell) && !(m_board.Game.Grid[index] is Box) && !(m_board.Game.Grid[index] is ChocolateCell) && m_board.Data.Jewels[index] != null)
					{
						was = true;
						m_board.Data.Jewels[index].PlayCanMatchAnim(1);
					}
					i++;
					j--;
				}
				// The 0.05 s pause follows only diagonals that played something, so empty
				// diagonals cost no time.
				if (was)
				{
					yield return new WaitForSeconds(0.05f);
				}
			}
		}
	}
}
