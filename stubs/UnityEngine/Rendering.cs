// Stand-in for the Unity engine (UnityEngine): meshes, renderers, materials, textures, sprites, audio clips
// and cameras as data; nothing is drawn (the host prints the scene as text). Not the engine or a renderer.
using System;
using System.IO;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] verts = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        /// <summary>A copy; setting it recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Fills normals with zero vectors, one per vertex; Unity's RecalculateNormals computes
        /// them from the triangles.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[verts.Length]; }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.verts = (Vector3[])verts.Clone();
            m.triangles = (int[])triangles.Clone();
            m.normals = (Vector3[])normals.Clone();
            m.uv = (Vector2[])uv.Clone();
            m.bounds = bounds;
            return m;
        }

        internal static Mesh UnitBox()
        {
            Mesh m = new Mesh();
            Vector3[] v = new Vector3[8];
            for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
            m.vertices = v;
            m.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return m;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        private Mesh ownMesh;

        /// <summary>The filter's own copy of the shared mesh, made on first access; it becomes the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (ownMesh == null || sharedMesh != ownMesh)
                {
                    ownMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    sharedMesh = ownMesh;
                }
                return ownMesh;
            }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name; Unity's Shader.Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material ownMaterial;

        /// <summary>The renderer's own copy of its material, made on first access.</summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null || sharedMaterial != ownMaterial)
                {
                    ownMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { sharedMaterial = value; ownMaterial = null; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size of a PNG or JPEG image; false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            // No pixels are stored, only the size; Unity decodes the image into the texture.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length; )
                {
                    if (data[i] != 0xFF) return false;
                    int marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot and pixelsPerUnit arguments are ignored here, while Unity uses them to
            // place and scale the sprite.
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            return s;
        }
    }

    public class AudioClip : Object
    {
        private float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = channels;
            c.frequency = frequency;
            c.data = new float[lengthSamples * channels];
            return c;
        }
        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 x 720 screen; in Unity these report the size of the current window or
        /// display.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>A perspective camera: ScreenPointToRay and WorldToScreenPoint are each the other's inverse.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllObjects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy && go.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        private float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float nx = l.x / (l.z * TanHalf * Aspect), ny = l.y / (l.z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
        }
    }
}
