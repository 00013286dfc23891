// A plain stand-in of UnityEngine (for running the game without Unity): rendering, animation and UI property bags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always a new shader with the given name, even for one that does not exist, whereas Unity
        /// returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source._properties) _properties[p.Key] = p.Value;
        }
        public void SetColor(string name, Color value) => _properties[name] = value;
        public void SetFloat(string name, float value) => _properties[name] = value;
    }

    /// <summary>material/materials give this renderer its own copies on first use; shared ones are the assets.</summary>
    public class Renderer : Component
    {
        Material[] _materials = new Material[1];
        [NonSerialized] readonly HashSet<Material> _owned = new HashSet<Material>();

        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set => sharedMaterials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }
        public Material material
        {
            get => materials.FirstOrDefault();
            set { sharedMaterial = value; if (value != null) _owned.Add(value); }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                    if (_materials[i] != null && !_owned.Contains(_materials[i]))
                    {
                        _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                        _owned.Add(_materials[i]);
                    }
                return (Material[])_materials.Clone();
            }
            set { _materials = (Material[])value.Clone(); _owned.UnionWith(value.Where(m => m != null)); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class RenderSettings
    {
        public static Color ambientLight { get; set; } = Color.black;
        public static Color fogColor { get; set; } = Color.gray;
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Blends between its keys (white, opaque by default).</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys.OrderBy(k => k.time).Select(k => (k.time, k.color)).ToList(), time, Color.white, Color.Lerp);
            c.a = Blend(alphaKeys.OrderBy(k => k.time).Select(k => (k.time, k.alpha)).ToList(), time, 1f, Mathf.Lerp);
            return c;
        }

        static T Blend<T>(List<(float time, T value)> keys, float t, T fallback, Func<T, T, float, T> lerp)
        {
            if (keys.Count == 0) return fallback;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Count; i++)
                if (t <= keys[i].time) return lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Count - 1].value;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Hermite interpolation of its keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            Keyframe[] k = keys.OrderBy(x => x.time).ToArray();
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (time > k[i].time) i++;
            Keyframe a = k[i - 1], b = k[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }

    /// <summary>Stores its parameters; a trigger stays set until reset.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public bool keepAnimatorStateOnDisable { get; set; }
        /// <summary>
        /// Any name is accepted and only stored, with no state machine; Unity warns about a
        /// parameter that is not defined and drives its animation states from these values.
        /// </summary>
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
    }

    public class Sprite : Object { }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which rebuilds the layout of every canvas here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    /// <summary>Two levels (0 normal, 1 high), each with its render pipeline asset.</summary>
    public class QualitySettings
    {
        static int _level;
        static readonly Rendering.RenderPipelineAsset[] _pipelines = new Rendering.RenderPipelineAsset[2];
        public static int GetQualityLevel() => _level;
        /// <summary>
        /// There are only two levels here and applyExpensiveChanges is ignored; Unity uses the
        /// levels set up in the project's quality settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = Mathf.Clamp(index, 0, _pipelines.Length - 1);
        public static Rendering.RenderPipelineAsset renderPipeline { get => _pipelines[_level]; set => _pipelines[_level] = value; }
        internal static void Reset() { _level = 0; Array.Clear(_pipelines); }
    }
}
