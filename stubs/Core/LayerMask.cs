// Stand-in for the engine's layers and tags: names come from the project's settings file
// (ProjectSettings/TagManager.json beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public struct LayerMask {
        static Dictionary<int, string> layers;
        static HashSet<string> tags;

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        static void Load() {
            if (layers != null) return;
            layers = new Dictionary<int, string>();
            tags = new HashSet<string>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json")))) {
                foreach (JsonElement tag in doc.RootElement.GetProperty("tags").EnumerateArray()) tags.Add(tag.GetString());
                foreach (JsonProperty layer in doc.RootElement.GetProperty("layers").EnumerateObject()) layers[int.Parse(layer.Name)] = layer.Value.GetString();
            }
        }

        /// <summary>
        /// Tags come only from the settings file here, so a built-in Unity tag such as Untagged or
        /// MainCamera counts as defined only if the file lists it.
        /// </summary>
        internal static bool IsTag(string tag) { Load(); return tags.Contains(tag); }

        public static int NameToLayer(string layerName) {
            Load();
            foreach (KeyValuePair<int, string> pair in layers) if (pair.Value == layerName) return pair.Key;
            return -1;
        }

        public static int GetMask(params string[] layerNames) {
            int mask = 0;
            foreach (string name in layerNames) {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
