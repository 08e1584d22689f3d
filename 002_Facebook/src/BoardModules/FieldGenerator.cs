using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;

namespace BoardModules
{
    /// <summary>
    /// Board module that lays the field: one tile under every cell of the level's board that is
    /// not a hole, at the cell's position. A new field replaces the tiles of the last one.
    /// </summary>
    public class FieldGenerator : Board.Module
    {
        [SerializeField] private Sprite m_cellSprite;

        private readonly List<GameObject> m_tiles = new List<GameObject>();

        public void GenerateField()
        {
            m_tiles.ForEach(Destroy);
            m_tiles.Clear();

            List<Index2D> holes = m_data.Level.Config.MLevels[m_data.Level.MasterLevel].OfType(CellType.Empty).ToList();
            foreach (Index2D index in m_data.Cells.Indices())
            {
                if (holes.Contains(index))
                {
                    continue;
                }

                GameObject tile = new GameObject("cell_" + index.I + "_" + index.J);
                tile.transform.SetParent(transform);
                tile.transform.position = m_data.Cells[index].Position;
                tile.AddComponent<SpriteRenderer>().sprite = m_cellSprite;
                m_tiles.Add(tile);
            }
        }
    }
}
