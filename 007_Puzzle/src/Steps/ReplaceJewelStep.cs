using Core;
using Core.Collections;
using Puzzle.Cells;

namespace Puzzle.Steps
{
    /// <summary>
    /// Шаг замены ячеек местами.
    /// </summary>
    public class ReplaceJewelStep : ChangeGridStep
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ReplaceJewelStep"/>.
        /// </summary>
        /// <param name="chain">Цепочка шагов.</param>
        /// <param name="index1">Индекс первой ячейки.</param>
        /// <param name="index2">Индекс другой ячейки.</param>
        public ReplaceJewelStep(StepChain chain, Index2D index1, Index2D index2) : base(chain)
        {
            m_index1 = index1;
            m_index2 = index2;
            Valid = true;
        }
        /// <summary>
        /// Индекс первой ячейки.
        /// </summary>
        public Index2D Index1
        {
            get { return m_index1; }
        }

        /// <summary>
        /// Индекс второй ячейки.
        /// </summary>
        public Index2D Index2
        {
            get { return m_index2; }
        }

        /// <summary>
        /// Первая ячейка.
        /// </summary>
        public ICell Cell1
        {
            get { return m_cell1; }
        }

        /// <summary>
        /// Вторая ячейка.
        /// </summary>
        public ICell Cell2
        {
            get { return m_cell2; }
        }

        /// <summary>
        /// Индекс, соответствующий первой ячейке.
        /// </summary>
        private Index2D m_index1;

        /// <summary>
        /// Индекс, соответствующий второй ячейке.
        /// </summary>
        private Index2D m_index2;

        /// <summary>
        /// Первая ячейка.
        /// </summary>
        private ICell m_cell1;

        /// <summary>
        /// Вторая ячейка.
        /// </summary>
        private ICell m_cell2;

        /// <summary>
        /// Можно ли выполнить ход или он не приводит к появлению совпадений.
        /// </summary>
        public bool Valid { get; internal set; }

        /// <summary>
        /// Вычисляет результат шага в EndGrid.
        /// </summary>
        protected override void CalculateEndGrid()
        {
            // Both cells are read before writing, so the swap does not read a value it just
            // overwrote.
            ICell cell1 = StartGrid[m_index1];
            ICell cell2 = StartGrid[m_index2];

            EndGrid[m_index1] = cell2;
            EndGrid[m_index2] = cell1;

            // Cell1 is the cell that ends up at Index1, which is the old cell from Index2; Cell2
            // likewise.
            m_cell1 = cell2;
            m_cell2 = cell1;
        }
    }
}
