using System.Collections.Generic;
using UnityEngine;

namespace BoardModules
{
    /// <summary>
    /// Board module holding the board's mask: a mesh of one cell-sized quad per board cell, shown
    /// while pieces fall in so those still above the board stay hidden. ValueChanged marks it for
    /// a rebuild, which happens on the next frame the module has its board.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class Mask : Board.Module
    {
        /// <summary>
        /// The mask's geometry and the renderer that shows it.
        /// </summary>
        public class MaskMesh
        {
            public UnityEngine.Mesh Geometry { get; set; }

            public MeshRenderer Renderer { get; set; }
        }

        private MaskMesh m_mesh;
        private bool m_changed;

        public MaskMesh Mesh
        {
            get { return m_mesh; }
        }

        private void Awake()
        {
            m_mesh = new MaskMesh { Geometry = new UnityEngine.Mesh(), Renderer = GetComponent<MeshRenderer>() };
            GetComponent<MeshFilter>().mesh = m_mesh.Geometry;
            m_mesh.Renderer.enabled = false;
        }

        public void ValueChanged()
        {
            m_changed = true;
        }

        private void Update()
        {
            if (m_changed && m_data != null)
            {
                m_changed = false;
                Rebuild();
            }
        }

        private void Rebuild()
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            float half = m_data.Size * 0.5f;

            foreach (BoardCell cell in m_data.Cells)
            {
                Vector3 center = cell.Position - transform.position;
                int first = vertices.Count;
                vertices.Add(center + new Vector3(-half, -half));
                vertices.Add(center + new Vector3(-half, half));
                vertices.Add(center + new Vector3(half, half));
                vertices.Add(center + new Vector3(half, -half));
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }

            m_mesh.Geometry.Clear();
            m_mesh.Geometry.vertices = vertices.ToArray();
            m_mesh.Geometry.triangles = triangles.ToArray();
        }
    }
}
