// The host: plays the engine's part for the game's scripts. It registers the scenes, loads the
// one named on the command line, then reads commands from standard input, one a line, until its
// end: frames N, key NAME down|up, mouse X Y, touch ID X Y, touchon ID PATH, lift ID, click PATH,
// press PATH, release PATH, enter PATH, exit PATH, slide PATH VALUE, apppause, text PATH,
// tree [PATH], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost {
    /// <summary>
    /// Runs a session of the game driven entirely by text. Main parses the command line, Host.Start
    /// prepares the engine and loads the named scene, and then each line of standard input goes to
    /// Host.Execute until input ends or a quit command returns false. Execute splits a line into
    /// words with Split and resolves object paths through Find. It then turns each command into
    /// engine frames, simulated input, pointer events or printed output. Lookup failures and
    /// unknown commands are reported on standard output and do not stop the session.
    /// </summary>
    public static class Program {
        public static int Main(string[] args) {
            // Each flag consumes the argument after it through ++i. Any other argument is taken as
            // the scene name, so when several are given the last one wins.
            string scene = null, data = null, platform = null;
            int? seed = null;
            for (int i = 0; i < args.Length; i++) {
                switch (args[i]) {
                    case "--data": data = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i]); break;
                    case "--platform": platform = args[++i]; break;
                    default: scene = args[i]; break;
                }
            }
            // A missing scene returns 2; a completed run returns 0 whether input ended or quit was
            // read.
            if (scene == null) {
                Console.Error.WriteLine("usage: host [--data DIR] [--seed N] [--platform NAME] SCENE");
                return 2;
            }
            Host.Start(scene, data, seed, platform);
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                if (!Host.Execute(line)) break;
            }
            return 0;
        }
    }

    public static class Host {
        /// <summary>
        /// Keeps the scenes from being registered twice if Start runs again in the same process;
        /// later calls only load a scene.
        /// </summary>
        static bool scenesRegistered;

        /// <summary>Sets up the engine's paths, seed and platform and loads the first scene.</summary>
        public static void Start(string scene, string dataDir = null, int? seed = null, string platform = null) {
            // Path, seed and platform are applied before the first scene loads, so its scripts see
            // them from the start. Enum.Parse here is case-sensitive and throws on a name that
            // RuntimePlatform does not define.
            if (dataDir != null) Application.persistentDataPath = Path.GetFullPath(dataDir);
            if (seed != null) UnityEngine.Random.InitState(seed.Value);
            if (platform != null) Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
            if (!scenesRegistered) {
                scenesRegistered = true;
                Scenes.Register();
            }
            Engine.LoadScene(scene);
        }

        /// <summary>Runs one command; false when the command is quit.</summary>
        public static bool Execute(string line) {
            List<string> a = Split(line);
            // Blank lines, and lines whose first word begins with #, are skipped, so input files
            // can hold comments.
            if (a.Count == 0 || a[0].StartsWith("#")) return true;
            switch (a[0]) {
                case "frames":
                    // Runs exactly N engine frames in a row; zero or a negative N runs none.
                    int n = int.Parse(a[1]);
                    for (int i = 0; i < n; i++) Engine.Frame();
                    break;
                // Only the literal word down presses the key; up or any other word releases it.
                case "key": Input.SetKey(a[1], a[2] == "down"); break;
                case "mouse": Input.SetMousePosition(new Vector2(F(a[1]), F(a[2]))); break;
                case "touch": Input.SetTouch(int.Parse(a[1]), new Vector2(F(a[2]), F(a[3]))); break;
                // Puts touch ID at the object's screen position from ScreenPoint, so no
                // coordinates are needed. If the path resolves to nothing, nothing happens,
                // because Find has already printed why.
                case "touchon": {
                    GameObject go = Find(a[2]);
                    if (go != null) Input.SetTouch(int.Parse(a[1]), ScreenPoint(go));
                    break;
                }
                case "lift": Input.LiftTouch(int.Parse(a[1])); break;
                case "click": Pointer(a[1], PointerInput.Click); break;
                case "press": Pointer(a[1], PointerInput.Down); break;
                case "release": Pointer(a[1], PointerInput.Up); break;
                case "enter": Pointer(a[1], PointerInput.Enter); break;
                case "exit": Pointer(a[1], PointerInput.Exit); break;
                case "slide": {
                    GameObject go = Find(a[1]);
                    if (go != null) go.GetComponent<Slider>().value = F(a[2]);
                    break;
                }
                // Sends a pause and then a resume to listeners back to back, with no frame run in
                // between.
                case "apppause":
                    Engine.Broadcast("OnApplicationPause", true);
                    Engine.Broadcast("OnApplicationPause", false);
                    break;
                case "text": {
                    GameObject go = Find(a[1]);
                    if (go != null) Console.Out.WriteLine(go.GetComponent<Text>().text);
                    break;
                }
                // With a path, only that object's subtree is printed; without one, every root of
                // the scene is printed in Engine.Roots order.
                case "tree":
                    if (a.Count > 1) {
                        GameObject go = Find(a[1]);
                        if (go != null) Tree(go.transform, 0);
                    } else {
                        foreach (GameObject root in Engine.Roots()) Tree(root.transform, 0);
                    }
                    break;
                case "quit": return false;
                // An unknown word is reported, and the session goes on.
                default: Console.Out.WriteLine("unknown command: " + a[0]); break;
            }
            return true;
        }

        enum PointerInput { Click, Down, Up, Enter, Exit }

        /// <summary>
        /// Maps the command's kind onto the matching PointerEvents call. An unresolved path does
        /// nothing beyond Find's message.
        /// </summary>
        static void Pointer(string path, PointerInput kind) {
            GameObject go = Find(path);
            if (go == null) return;
            switch (kind) {
                case PointerInput.Click: PointerEvents.Click(go); break;
                case PointerInput.Down: PointerEvents.Down(go); break;
                case PointerInput.Up: PointerEvents.Up(go); break;
                case PointerInput.Enter: PointerEvents.Enter(go); break;
                case PointerInput.Exit: PointerEvents.Exit(go); break;
            }
        }

        /// <summary>
        /// With the invariant culture, 1.5 parses as one and a half whatever the machine's locale,
        /// including locales that use a comma as the decimal separator.
        /// </summary>
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>The object at a path of names from a root object of the scene.</summary>
        public static GameObject Find(string path) {
            // The first segment is compared with root names, and the rest is passed whole to
            // Transform.Find. For Canvas/Pause/Panel, each root named Canvas is tried in turn with
            // Find("Pause/Panel"), and the first hit wins. A bare name returns the root itself.
            // With no match it prints a line and returns null, which every caller checks.
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in Engine.Roots()) {
                if (root.name != rootName) continue;
                Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                if (t != null) return t.gameObject;
            }
            Console.Out.WriteLine("no object at " + path);
            return null;
        }

        /// <summary>Where an object is on the screen: UI objects are placed in screen pixels.</summary>
        public static Vector2 ScreenPoint(GameObject go) {
            // UI objects already carry screen-pixel positions, so their position is used as is.
            // Anything else is projected through Camera.main, the camera tagged MainCamera.
            if (go.transform is RectTransform) return go.transform.position;
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        static void Tree(Transform t, int depth) {
            // Each line has two spaces per depth, the name, [inactive] when the object's own
            // active flag is off (an inactive parent does not mark it), and world x and y to two
            // decimals. Children follow depth-first in sibling order.
            Vector3 p = t.position;
            Console.Out.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " [inactive]")
                + string.Format(CultureInfo.InvariantCulture, " ({0:0.00}, {1:0.00})", p.x, p.y));
            foreach (Transform child in t) Tree(child, depth + 1);
        }

        /// <summary>
        /// Splits on whitespace outside double quotes; the quotes only group and are dropped. For
        /// click "Canvas/Play Button" the result is click and Canvas/Play Button. A pair of quotes
        /// with nothing between them gives an empty word, because a quote starts a word. An
        /// unclosed quote runs to the end of the line.
        /// </summary>
        static List<string> Split(string line) {
            List<string> parts = new List<string>();
            StringBuilder current = null;
            bool quoted = false;
            foreach (char c in line.Trim()) {
                if (c == '"') { quoted = !quoted; current = current ?? new StringBuilder(); continue; }
                if (char.IsWhiteSpace(c) && !quoted) {
                    if (current != null) { parts.Add(current.ToString()); current = null; }
                    continue;
                }
                (current = current ?? new StringBuilder()).Append(c);
            }
            if (current != null) parts.Add(current.ToString());
            return parts;
        }
    }
}
