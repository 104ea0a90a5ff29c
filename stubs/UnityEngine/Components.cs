// Stand-in for the Unity engine's assets and built-in components: no rendering, physics or audio output; each keeps its values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Unlike Unity's, this clip holds no samples: only the name is kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name }; }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name gives a shader here, made once and reused; Unity returns null for a shader
            // it cannot find.
            if (!s_Shaders.TryGetValue(name, out Shader shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    [System.Serializable]
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    [System.Serializable]
    public sealed class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true, m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>Keeps its parameters; nothing is played.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

        /// <summary>A fixed 32-bit FNV-1a hash of the name, the same in every run.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(int id) { return m_Parameters.TryGetValue(id, out object v) && (bool)v; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
    }

    /// <summary>Keeps whether it is playing; no sound comes out.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        bool m_Paused;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// The delay is ignored and playing starts at once, unlike Unity.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void Pause() { m_Paused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying |= m_Paused; m_Paused = false; }
    }

    /// <summary>Keeps the values it is given; there is no physics solver.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public bool isKinematic { get; set; }
        /// <summary>
        /// A fixed unit tensor; Unity recomputes it from the colliders and mass.
        /// </summary>
        public void ResetInertiaTensor() { inertiaTensor = Vector3.one; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// Returns the stored material itself, or a blank one when none is set; Unity instead
        /// copies the shared material on first read.
        /// </summary>
        public Material material { get { return m_Material ?? (m_Material = new Material((Shader)null) { name = name }); } set { m_Material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public struct WheelHit { }
    public struct RaycastHit { }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;

        /// <summary>No physics: the wheel never touches the ground.</summary>
        public bool GetGroundHit(out WheelHit hit) { hit = default(WheelHit); return false; }
    }

    public enum QueryTriggerInteraction { Ignore }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>No physics world: nothing is ever hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>The built-in layers, then each other name gets the next user layer the first time it is asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added as the next layer, from 8 up to 31, with -1 only once 32
            // exist; Unity returns -1 for any undefined name.
            int layer = s_Layers.IndexOf(layerName);
            if (layer >= 0) return layer;
            if (s_Layers.Count >= 32) return -1;
            s_Layers.Add(layerName);
            return s_Layers.Count - 1;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Perspective projection onto the screen; z is the depth in front of the camera (negative behind it).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Abs(p.z) * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (h == 0) return new Vector3(Screen.width / 2f, Screen.height / 2f, p.z);
            float w = h * Screen.width / Screen.height;
            return new Vector3((p.x / w + 1) * Screen.width / 2, (p.y / h + 1) * Screen.height / 2, p.z);
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off and On; Unity also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Takes each custom event; nothing is sent.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
    }
}
