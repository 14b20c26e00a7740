// The engine stand-in (UnityEngine): renderers. They keep their materials and state and give world bounds; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        [System.NonSerialized] private bool m_OwnsMaterial;
        private MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_OwnsMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_OwnsMaterial = false; }
        }

        // The engine gives the renderer its own copies of its materials on first use (a blank one if it has none).
        public Material material
        {
            get { MakeOwnMaterials(); return m_Materials[0]; }
            set { sharedMaterial = value; m_OwnsMaterial = true; }
        }

        public Material[] materials
        {
            get { MakeOwnMaterials(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_OwnsMaterial = true; }
        }

        private void MakeOwnMaterials()
        {
            if (m_OwnsMaterial && m_Materials.Length > 0) return;
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material source = m_Materials[i];
                Material copy = source != null ? new Material(source) : new Material(Shader.Find("Diffuse"));
                copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                m_Materials[i] = copy;
            }
            m_OwnsMaterial = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_Block = null; return; }
            if (m_Block == null) m_Block = new MaterialPropertyBlock();
            m_Block.properties.CopyFrom(properties.properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (m_Block == null) dest.Clear();
            else dest.properties.CopyFrom(m_Block.properties);
        }

        // The world box around what the renderer draws (a point at the transform when it draws nothing known).
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds WorldBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null) return base.WorldBounds();
            Bounds mb = filter.sharedMesh.bounds;
            return Bounds.FromLocalBox(transform, mb.center, mb.size);
        }
    }

    public class LineRenderer : Renderer
    {
        // A new line renderer has two points, as in the engine.
        private readonly List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.forward };

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        /// <summary>
        /// The box spans only the line's points and leaves out its width, unlike Unity, where the
        /// line width widens the bounds.
        /// </summary>
        internal override Bounds WorldBounds()
        {
            if (m_Positions.Count == 0) return base.WorldBounds();
            Bounds b = new Bounds(Point(0), Vector3.zero);
            for (int i = 1; i < m_Positions.Count; i++) b.Encapsulate(Point(i));
            return b;
        }

        private Vector3 Point(int i) { return useWorldSpace ? m_Positions[i] : transform.TransformPoint(m_Positions[i]); }
    }
}
