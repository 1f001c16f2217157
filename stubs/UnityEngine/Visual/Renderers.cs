// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter, TrailRenderer, Light and TextMesh:
// value holders, nothing is drawn. Values sit in [SerializeField] fields so Instantiate copies them.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial
        {
            get => m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material material
        {
            get { if (sharedMaterial == null) sharedMaterial = new Material(); return sharedMaterial; }
            set => sharedMaterial = value;
        }
        public Material[] sharedMaterials { get => m_Materials ?? new Material[0]; set => m_Materials = value; }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        // Unity's mesh getter makes an instance when there is none; here it is never null.
        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh { name = gameObject != null ? gameObject.name : "Mesh" }; return m_Mesh; }
            set => m_Mesh = value;
        }
        public Mesh sharedMesh { get => mesh; set => m_Mesh = value; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] float m_Time = 5f;

        public float time { get => m_Time; set => m_Time = value; }
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;

        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get => m_Text; set => m_Text = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }
}
