using Core.Collections;
using Puzzle.Cells;

namespace Puzzle.Steps
{
    /// <summary>
    /// Шаг завершения игры.
    /// </summary>
    public class EndGameStep : Step
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EndGameStep"/>.
        /// </summary>
        /// <param name="chain">Цепочка шагов.</param>
        /// <param name="result">Результат игры.</param>
        public EndGameStep(StepChain chain, GameResult result) : base(chain)
        {
            // WinScore is not set here; it stays 0 until assigned.
            Result = result;
        }

        /// <summary>
        /// Результат игры.
        /// </summary>
        public GameResult Result { get; set; }

        /// <summary>
        /// Счет, получаемый при выигрыше.
        /// </summary>
        public int WinScore { get; set; }

    }
}
