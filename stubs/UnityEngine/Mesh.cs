// The engine stand-in (UnityEngine): meshes and the component holding one. The geometry is kept; bounds follow the vertices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        // All triangle indices of all sub-meshes, in order.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < m_SubMeshes.Count; i++)
                    if (m_Topologies[i] == MeshTopology.Triangles) all.AddRange(m_SubMeshes[i]);
                return all.ToArray();
            }
            set { subMeshCount = 1; SetIndices(value ?? new int[0], MeshTopology.Triangles, 0); }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count > Math.Max(1, value)) { m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1); m_Topologies.RemoveAt(m_Topologies.Count - 1); }
                while (m_SubMeshes.Count < value) { m_SubMeshes.Add(new int[0]); m_Topologies.Add(MeshTopology.Triangles); }
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new ArgumentOutOfRangeException("submesh");
            foreach (int i in indices)
                if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Mesh.SetIndices: index out of the vertex range");
            m_SubMeshes[submesh] = (int[])indices.Clone();
            m_Topologies[submesh] = topology;
        }

        public int[] GetIndices(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    /// <summary>
    /// Only sharedMesh is kept here; Unity's MeshFilter also has mesh, which on first read gives
    /// the filter its own copy of the shared mesh.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
