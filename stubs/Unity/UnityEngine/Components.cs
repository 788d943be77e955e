// Stand-in for the Unity engine's built-in components and assets that the game touches: renderers, text meshes,
// colliders, cameras, sprites, materials, particles. Plain: they hold their values; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        [SerializeField] Material[] m_Materials;

        /// <summary>
        /// Here material and sharedMaterial are the same object. In Unity, reading material gives
        /// this renderer its own copy.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
        public Material sharedMaterial { get { return material; } }
        public Material[] sharedMaterials { get { return materials; } }
        public Material[] materials
        {
            get
            {
                if (m_Materials == null)
                    m_Materials = new Material[] { new Material { name = name } };
                return m_Materials;
            }
        }

        /// <summary>The size of what it draws: a text's lines and letters, a sprite's bounds, else one unit.</summary>
        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                SpriteRenderer sprite = this as SpriteRenderer;
                Vector3 size = Vector3.one;
                if (text != null)
                    size = TextMesh.Measure(text.text, text.characterSize);
                else if (sprite != null && sprite.sprite != null)
                    size = sprite.sprite.bounds.size;
                size = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position, size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;

        internal override void OnAttached()
        {
            if (GetComponent<Renderer>() == null)
                gameObject.AddComponent(typeof(MeshRenderer));
        }

        /// <summary>Letters are a unit wide and a line is a unit high.</summary>
        internal static Vector3 Measure(string text, float size)
        {
            string[] lines = (text ?? "").Split('\n');
            int width = 0;
            foreach (string line in lines)
                width = Math.Max(width, line.Length);
            return new Vector3(width * size, lines.Length * size, 0);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject root in Player.Roots())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (c.tag == "MainCamera")
                            return c;
                return null;
            }
        }

        /// <summary>The UI is laid out in screen units, so a screen point is a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class AudioSource : Behaviour { }

    public class Animator : Behaviour { }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty: unlike Unity, nothing is played, stopped or emitted.
        /// </summary>
        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }
    }

    public class TextAsset : Object
    {
        public string text;
        public byte[] bytes;
    }

    /// <summary>A blank placeholder for the game's art.</summary>
    public class Sprite : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always a new shader. Unity gives null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        /// <summary>
        /// Only _Color is kept and SetFloat keeps nothing, while Unity stores any property the
        /// shader has.
        /// </summary>
        public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
        public void SetFloat(string propertyName, float value) { }
    }
}
