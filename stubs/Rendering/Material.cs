// Stand-in for the engine's shaders and materials: one shader per name, stable property IDs, property values in dictionaries.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIDs = new Dictionary<string, int>();

        Shader() { }

        /// <summary>
        /// Any name gives a shader, made on the first request and kept for later calls; Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) {
            if (!byName.TryGetValue(name, out Shader shader) || shader == null) {
                shader = new Shader { name = name };
                byName[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name) {
            if (!propertyIDs.TryGetValue(name, out int id)) {
                id = propertyIDs.Count + 1;
                propertyIDs[name] = id;
            }
            return id;
        }
    }

    public class Material : Object {
        [SerializeField] Shader m_Shader;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();

        internal Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source) {
            m_Shader = source.m_Shader;
            name = source.name;
            foreach (KeyValuePair<int, float> p in source.floats) floats[p.Key] = p.Value;
            foreach (KeyValuePair<int, Color> p in source.colors) colors[p.Key] = p.Value;
            foreach (KeyValuePair<int, Texture> p in source.textures) textures[p.Key] = p.Value;
            foreach (KeyValuePair<int, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public Texture mainTexture {
            get { return textures.TryGetValue(Shader.PropertyToID("_MainTex"), out Texture t) ? t : null; }
            set { textures[Shader.PropertyToID("_MainTex")] = value; }
        }
        public Color color {
            get { return colors.TryGetValue(Shader.PropertyToID("_Color"), out Color c) ? c : Color.white; }
            set { colors[Shader.PropertyToID("_Color")] = value; }
        }

        /// <summary>
        /// This sets up nothing for drawing and always reports success.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float v) ? v : 0f; }

        public void SetTextureOffset(string name, Vector2 value) { offsets[Shader.PropertyToID(name)] = value; }
    }
}
