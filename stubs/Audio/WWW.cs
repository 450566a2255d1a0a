// Stand-in for the engine's WWW download: "file:" URLs only, read at once; GetAudioClip reads the sizes from a RIFF WAVE header.
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class WWW {
        readonly string url;
        readonly byte[] data = new byte[0];

        public WWW(string url) {
            this.url = url;
            string path = null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = url.Substring(7);
            else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = url.Substring(5);
            if (path == null) {
                // Unity's WWW also fetches http and https; here any other URL only sets error, and
                // bytes stay empty.
                error = "Only file: URLs can be read here: " + url;
            } else {
                if (!File.Exists(path) && path.Contains("%")) path = Uri.UnescapeDataString(path);
                try {
                    data = File.ReadAllBytes(path);
                } catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                    error = "Cannot read " + path + ": " + e.Message;
                }
            }
            // isDone is true as soon as the constructor returns; Unity's download finishes over
            // later frames.
            isDone = true;
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }

        /// <summary>
        /// threeD, stream and audioType are ignored: only WAV data is read, where Unity decodes
        /// each supported type.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) {
            string name = Path.GetFileNameWithoutExtension(url);
            if (error == null) {
                string problem = ReadWave(data, out int channels, out int rate, out int bits, out long dataSize);
                if (problem == null) {
                    int frameBytes = channels * bits / 8;
                    float length = (float)((double)dataSize / ((double)rate * frameBytes));
                    return new AudioClip(name, length, (int)(dataSize / frameBytes), rate, channels);
                }
                Debug.LogError("Can't make an audio clip of " + url + ": " + problem);
            } else {
                Debug.LogError(error);
            }
            return new AudioClip(name, 0f, 0, 0, 0);
        }

        // Walks the RIFF chunks for "fmt " and "data"; gives an error message or null.
        static string ReadWave(byte[] b, out int channels, out int rate, out int bits, out long dataSize) {
            channels = rate = bits = 0;
            dataSize = -1;
            if (b.Length < 12 || Tag(b, 0) != "RIFF" || Tag(b, 8) != "WAVE") return "not a RIFF WAVE file";
            bool haveFormat = false;
            long pos = 12;
            while (pos + 8 <= b.Length) {
                string id = Tag(b, (int)pos);
                long size = BitConverter.ToUInt32(b, (int)pos + 4);
                long body = pos + 8;
                long available = Math.Min(size, b.Length - body);
                if (id == "fmt ") {
                    if (available < 16) return "format chunk too short";
                    channels = BitConverter.ToUInt16(b, (int)body + 2);
                    rate = (int)BitConverter.ToUInt32(b, (int)body + 4);
                    bits = BitConverter.ToUInt16(b, (int)body + 14);
                    haveFormat = true;
                } else if (id == "data") {
                    dataSize = available;
                }
                pos = body + size + (size & 1);
            }
            if (!haveFormat) return "no format chunk";
            if (dataSize < 0) return "no data chunk";
            if (channels <= 0 || rate <= 0 || bits <= 0 || bits % 8 != 0) return "unsupported format";
            return null;
        }

        static string Tag(byte[] b, int at) { return Encoding.ASCII.GetString(b, at, 4); }
    }
}
