using System;
using Core;
using Core.Utility;
using Puzzle;
using UnityEngine;

namespace BoardModules
{
    /// <summary>
    /// Board module that turns the player's touches into swaps: pressing a jewel and dragging it
    /// a little toward a neighbour, or tapping a jewel and then a neighbour of it, asks to swap the
    /// two through OnMove (side seen from the first jewel). It listens only while the board is
    /// idle, and never asks for a swap off the board or with a hole.
    /// </summary>
    public class Input : Board.Module
    {
        public event Action<Side2D, Index2D> OnMove;

        /// <summary>
        /// How far, in screen pixels, a press must travel to count as a drag.
        /// </summary>
        [SerializeField] private float m_dragDistance = 20f;

        private Index2D? m_selected;
        private bool m_pressed;
        private Vector3 m_pressPosition;

        public override void Init()
        {
            m_data.Spawner.OnJewelSpawned += OnJewelSpawnedHandler;
        }

        private void OnJewelSpawnedHandler(JewelRenderer jewel)
        {
            jewel.Item.OnDown += OnJewelDownHandler;
        }

        private void OnJewelDownHandler(Item2D item)
        {
            if (m_board.State != BoardState.Idle)
            {
                return;
            }

            // A jewel on its way out or not yet in a cell is no swap target.
            BoardCell cell = m_data.Cells.FirstOrDefault(c => c.Jewel == JewelRenderer.Get(item));
            if (cell == null)
            {
                return;
            }

            if (m_selected.HasValue && m_selected.Value.IsNeighbor(cell.Index))
            {
                Index2D selected = m_selected.Value;
                Move(selected, SideOf(selected, cell.Index));
                return;
            }

            m_selected = cell.Index;
            m_pressed = true;
            m_pressPosition = UnityEngine.Input.mousePosition;
        }

        private void Update()
        {
            if (!m_pressed)
            {
                return;
            }

            // Released before it travelled: a tap, and the jewel stays selected.
            if (!UnityEngine.Input.GetMouseButton(0))
            {
                m_pressed = false;
                return;
            }

            Vector3 delta = UnityEngine.Input.mousePosition - m_pressPosition;
            if (Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)) < m_dragDistance)
            {
                return;
            }

            Side2D side = Mathf.Abs(delta.x) > Mathf.Abs(delta.y)
                ? (delta.x > 0 ? Side2D.Right : Side2D.Left)
                : (delta.y > 0 ? Side2D.Up : Side2D.Bottom);
            Move(m_selected.Value, side);
        }

        private void Move(Index2D index, Side2D side)
        {
            m_selected = null;
            m_pressed = false;

            CellGrid grid = m_board.Game.Grid;
            Index2D neighbor = index[side];
            if (m_board.State != BoardState.Idle || !grid.HasCell(neighbor) || grid[index].IsVoid() || grid[neighbor].IsVoid())
            {
                return;
            }

            ActionUtility.SafeInvoke(OnMove, side, index);
        }

        private static Side2D SideOf(Index2D from, Index2D to)
        {
            if (to.I != from.I)
            {
                return to.I > from.I ? Side2D.Right : Side2D.Left;
            }
            return to.J > from.J ? Side2D.Up : Side2D.Bottom;
        }
    }
}
