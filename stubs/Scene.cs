// Stand-in for the Unity engine's camera, physics, rendering, audio, animation and resources. They
// keep their state and do the maths; nothing is drawn and nothing is heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The screen is always 480 by 800 pixels, where Unity reports the real window or device
        /// resolution.
        /// </summary>
        public static int width { get { return 480; } }
        public static int height { get { return 800; } }
        /// <summary>Unknown, as Unity reports on a device that does not tell.</summary>
        public static float dpi { get { return 0; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>A perspective camera looking along its forward axis; the screen origin is bottom left.</summary>
    public sealed class Camera : Behaviour
    {
        private const float FieldOfView = 60f;

        internal static readonly List<Camera> _all = new List<Camera>();

        /// <summary>The enabled camera on the active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return _all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"); }
        }

        private float FocalLength { get { return Screen.height * 0.5f / (float)Math.Tan(FieldOfView * Mathf.Deg2Rad * 0.5f); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, FocalLength);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>The pixel the point appears at; z is its depth in front of the camera.</summary>
        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.rotation.inverse * (position - transform.position);
            if (local.z <= 0) return new Vector3(-1, -1, local.z);
            float f = FocalLength / local.z;
            return new Vector3(Screen.width * 0.5f + local.x * f, Screen.height * 0.5f + local.y * f, local.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// A null camera throws here, because camera.WorldToScreenPoint is called on it, whereas
        /// Unity returns the position unchanged for a null camera, as used on overlay canvases.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 position) { return camera.WorldToScreenPoint(position); }
    }

    public static class LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Cube", "LateralTile", "GridCube", "Tile" };

        public static int NameToLayer(string name) { return Array.IndexOf(Names, name); }
        internal static string LayerToName(int layer) { return layer >= 0 && layer < Names.Length ? Names[layer] : ""; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component { }

    /// <summary>A unit box around its object's origin.</summary>
    public sealed class BoxCollider : Collider
    {

        /// <summary>Slab test in the collider's local space; the distance along the world ray.</summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformDirection(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z };
            const float half = 0.5f;
            Vector3 s = transform.lossyScale;
            if (s.x == 0 || s.y == 0 || s.z == 0) return false;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9)
                {
                    if (Math.Abs(origin[i]) > half) return false;
                    continue;
                }
                float t1 = (-half - origin[i]) / dir[i], t2 = (half - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0) return false;
            distance = Math.Max(near, 0);
            return true;
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }

        /// <summary>The nearest active box collider on a layer of the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var root in Player.Roots)
            {
                // Only box colliders are tested, each as a unit box around its object's origin,
                // whereas in Unity the box has a settable center and size and other collider
                // shapes are hit as well.
                foreach (var box in root.GetComponentsInChildren<BoxCollider>())
                {
                    if ((layerMask & (1 << box.gameObject.layer)) != 0
                        && box.Intersect(ray, out float distance) && distance <= maxDistance && distance < hit.distance)
                    {
                        hit = new RaycastHit { distance = distance, point = ray.origin + ray.direction * distance, collider = box };
                    }
                }
            }
            return hit.collider != null;
        }
    }

    public sealed class Mesh : Object { }

    public sealed class Material : Object
    {
        public Color color = Color.white;

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _instanced;

        public Material sharedMaterial { get { return _material; } set { _material = value; _instanced = false; } }

        /// <summary>The renderer's own copy, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && _material != null) { _material = new Material(_material); _instanced = true; }
                return _material;
            }
            set { _material = value; _instanced = true; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Sprite : Object { }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>RGBA pixels, rows from the bottom as in Unity.</summary>
    public sealed class Texture2D : Object
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            // The format and mipmap arguments are ignored: pixels are always stored as RGBA
            // colours, and EncodeToPNG always writes four channels.
            _pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }

        /// <summary>Nothing is drawn, so the screen reads back blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color(0, 0, 0, 1);
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, height - 1 - y);
                    int i = (y * width + x) * 4;
                    bytes[i] = (byte)(c.r * 255); bytes[i + 1] = (byte)(c.g * 255); bytes[i + 2] = (byte)(c.b * 255); bytes[i + 3] = (byte)(c.a * 255);
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(bytes, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        internal static Texture2D FromPNG(byte[] png)
        {
            var image = ImageResult.FromMemory(png, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var texture = new Texture2D(image.Width, image.Height, TextureFormat.RGBA32, false);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    texture._pixels[(image.Height - 1 - y) * image.Width + x] =
                        new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return texture;
        }
    }

    /// <summary>The game's resource folder beside the program, and the prefabs its start registers.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>Registers a prefab; it leaves the scene and gets no messages.</summary>
        public static void Register(string path, GameObject prefab)
        {
            Player.MakeAsset(prefab);
            _loaded[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (_loaded.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only .png and .xml files are found here; if neither exists, null is cached for the
            // path. Unity instead loads assets of any kind that were built from a Resources
            // folder.
            if (File.Exists(file + ".png"))
                asset = Texture2D.FromPNG(File.ReadAllBytes(file + ".png"));
            else if (File.Exists(file + ".xml"))
                asset = new TextAsset { text = File.ReadAllText(file + ".xml") };
            if (asset != null)
                asset.name = Path.GetFileName(path);
            return _loaded[path] = asset;
        }
    }

    public sealed class AudioClip : Object { }

    /// <summary>Keeps its play state; one-shots are printed as the sound heard.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// The delay is ignored and the source counts as playing at once, while Unity starts the
        /// sound only after the given number of seconds.
        /// </summary>
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot)
        {
            Player.Output.WriteLine("sound {0}", oneShot.name);
        }
    }

    public sealed class ParticleSystem : Component
    {
        internal bool Playing { get; private set; }
        public void Play() { Playing = true; }
    }

    public sealed class AnimationClip : Object
    {
        public float length = 1f;
    }

    public sealed class AnimationState
    {
        public float time;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        private readonly AnimationState _state = new AnimationState();

        internal bool Playing { get; private set; }

        public IEnumerator GetEnumerator() { return new[] { _state }.GetEnumerator(); }
        public void Sample() { }
        public void Play() { Playing = clip != null; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
    }
}
