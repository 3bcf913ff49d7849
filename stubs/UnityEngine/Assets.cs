// Stands in for the Unity engine's assets and the components that draw or play them: Resources (text files
// under Resources/ beside the program; art and prefabs come back as blank placeholders), textures, sprites,
// materials, fonts, audio, animation, particles, lights, cameras, GL/Graphics. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // A text asset is read from Resources/<path>.txt (or .json, .bytes) in the program's folder; null when absent.
        // Any other asset is a blank placeholder named after the path, the same one on every load; without a
        // type, a path that is no text file is taken as a prefab (a GameObject outside the scene).
        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in new[] { ".txt", ".json", ".bytes" })
                    if (File.Exists(baseName + ext))
                        return new TextAsset(File.ReadAllBytes(baseName + ext)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(Object)) type = typeof(GameObject);
            lock (placeholders)
            {
                Object o;
                if (placeholders.TryGetValue((path, type), out o)) return o;
                string n = Path.GetFileName(path);
                if (type == typeof(GameObject)) o = new GameObject(n, false);
                else if (typeof(Component).IsAssignableFrom(type)) o = new GameObject(n, false).AddComponent(type);
                else if (!type.IsAbstract) { o = (Object)Activator.CreateInstance(type, true); o.name = n; }
                placeholders[(path, type)] = o;
                return o;
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    // Keeps its pixels in memory; coordinates outside the texture wrap around (Unity's default repeat mode).
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        internal Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public bool Resize(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = new Color[width * height];
            return true;
        }

        int Index(int x, int y) { return ((y % height + height) % height) * width + ((x % width + width) % width); }
        public Color GetPixel(int x, int y) { return pixels.Length == 0 ? Color.clear : pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }
        /// <summary>
        /// Apply does nothing here, whereas Unity uploads the pixels to the graphics card; the
        /// pixels only stay in the array that GetPixel reads.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Four bytes a pixel, in the texture's byte order (RGBA32 or ARGB32).
        public void LoadRawTextureData(byte[] data)
        {
            bool argb = format == TextureFormat.ARGB32;
            // Unity throws when data is shorter than the texture needs; this stub instead fills
            // only the pixels that have four whole bytes present and leaves the rest as they were.
            for (int i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++)
            {
                Color32 c = argb ? new Color32(data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3], data[i * 4])
                                 : new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
                pixels[i] = c;
            }
        }

        // Reads from the render target, where nothing is ever drawn: the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? string.Empty : texture.name };
        }
    }

    public class Material : Object
    {
        internal Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
        public Color color { get; set; } = Color.white;
    }

    public class Font : Object { internal Font() { } }
    public class AudioClip : Object { internal AudioClip() { } }
    public class RuntimeAnimatorController : Object { internal RuntimeAnimatorController() { } }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public class Renderer : Component
    {
        Material[] mats;
        public Material[] materials
        {
            // Unity's materials getter returns a copy of the array on each call; this stub returns
            // the same array every time, so writing one of its elements changes the renderer.
            get { if (mats == null) mats = new[] { new Material() }; return mats; }
            set { mats = value; }
        }
        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (materials.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        // The first enabled camera of the scene (no tags are kept).
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    Camera c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour { }
    public class Light : Behaviour { public float intensity { get; set; } = 1f; }
    public class TextMesh : Component { public string text { get; set; } = string.Empty; }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public void Play() { }
        public void Stop() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    // Keeps its parameters; with no animation played, no state is ever entered and no transition runs.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char ch in name) h = (h ^ ch) * 16777619;
            return (int)h;
        }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        public bool IsInTransition(int layerIndex) { return false; }
        /// <summary>
        /// Unity reports the state the layer is in; this stub gives a blank state info, whose
        /// IsName is false for every name.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name; }
    }
}
