// Stand-in for Unity's Camera: nothing renders; holds its settings and does a plain perspective
// projection between world and screen (Screen.width x Screen.height pixels, origin bottom-left).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] Color m_BackGroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;

        public Color backgroundColor { get => m_BackGroundColor; set => m_BackGroundColor = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }

        public int pixelWidth => Math.Max(1, Screen.width);
        public int pixelHeight => Math.Max(1, Screen.height);
        public float aspect => (float)pixelWidth / pixelHeight;

        // The first live camera named "Main Camera" (or tagged MainCamera), else the first live camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.name == "Main Camera" || c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Half the view height at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(local.z);
            if (Math.Abs(hh) < 1e-6f) hh = 1e-6f;
            float hw = hh * aspect;
            float sx = (local.x / hw * 0.5f + 0.5f) * pixelWidth;
            float sy = (local.y / hh * 0.5f + 0.5f) * pixelHeight;
            return new Vector3(sx, sy, local.z);
        }
    }
}
