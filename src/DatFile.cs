/*
 * Keeps a key-value store in memory as byte arrays and saves it to one binary file in a "data"
 * folder under the app's persistent data path. Typed getters and setters convert values through
 * BitConverter. Strings use a 2-byte length followed by 2 bytes per char. totalLen tracks the
 * exact size the file will have, so SaveValuesToDrive can allocate a single buffer. Each entry
 * counts 2 bytes of key length, 2 bytes per key char, 4 bytes of value length and the value
 * itself. Changes stay in memory until Flush, which writes only if something changed since the
 * last save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DatFile {

    string dirPath;
    string filePath;

    Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();

    /// <summary>
    /// Sum of all serialized entry sizes. SetBytes, ClearValue, ClearAll and DeleteFile keep it
    /// equal to the number of bytes SaveValuesToDrive writes.
    /// </summary>
    int totalLen = 0;

    bool unsavedChanges = false;

    public bool isEmpty {
        get {
            return values.Count <= 0;
        }
    }

    /// <summary>
    /// setDefaults runs before loading, so a value read from disk replaces a default with the same
    /// key. Loading goes through SetBytes, so unsavedChanges is true afterwards whenever any entry
    /// was set, and the next Flush rewrites the file.
    /// </summary>
    public DatFile(string name, Action setDefaults) {
        dirPath = Application.persistentDataPath + "/data/";
        filePath = dirPath + name;

        setDefaults();

        LoadValuesFromDrive();
    }

    public DatFile(string name)
        : this(name, () => { }) { }

    public void Flush() {
        if (unsavedChanges) {
            SaveValuesToDrive();
        }
    }

    /// <summary>
    /// Empties both the file and memory. unsavedChanges is left as it was.
    /// </summary>
    public void DeleteFile() {
        File.Delete(filePath);
        values.Clear();
        totalLen = 0;
    }

    /// <summary>
    /// Returns the stored array itself, so editing it changes the stored value without updating
    /// totalLen. A missing key gives null.
    /// </summary>
    public byte[] GetBytes(string key) {
        if (values.ContainsKey(key)) {
            return values[key];
        } else {
            return null;
        }
    }

    /// <summary>
    /// A missing key gives null rather than an empty reader, so callers check HasValue first.
    /// </summary>
    public ReaderWrapper GetReader(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return new ReaderWrapper(data);
        }

        return null;
    }

    /// <summary>
    /// Each typed getter reads from offset 0 and returns the type's default when the key is
    /// missing. A stored array shorter than the type makes BitConverter throw.
    /// </summary>
    public bool GetBoolean(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToBoolean(data, 0);
        }

        return false;
    }

    public char GetChar(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToChar(data, 0);
        }

        return '\0';
    }

    public double GetDouble(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToDouble(data, 0);
        }

        return 0;
    }

    public short GetShort(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToInt16(data, 0);
        }

        return 0;
    }

    public int GetInt(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToInt32(data, 0);
        }

        return 0;
    }

    public long GetLong(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToInt64(data, 0);
        }

        return 0;
    }

    public float GetFloat(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            return BitConverter.ToSingle(data, 0);
        }

        return 0;
    }

    /// <summary>
    /// A missing key gives null. Otherwise the 2-byte length prefix is followed by that many 2-byte
    /// chars.
    /// </summary>
    public string GetString(string key) {
        byte[] data = GetBytes(key);
        if (data != null) {
            int offset = 0;
            return DeserializeString(data, ref offset);
        }

        return null;
    }

    public bool HasValue(string key) {
        return values.ContainsKey(key);
    }

    public HashSet<string> GetKeys() {
        return new HashSet<string>(values.Keys);
    }

    /// <summary>
    /// Replacing a key first subtracts the old entry's size, so totalLen counts the key once.
    /// Example: key "xp" with a 4-byte value adds 2 + 2*2 + 4 + 4 = 14.
    /// </summary>
    public void SetBytes(string key, byte[] bytes) {
        //Clear any old instances of this key
        if (values.ContainsKey(key)) {
            int bytesToRemove = 0;
            bytesToRemove += 2 + key.Length * 2;
            bytesToRemove += 4;
            bytesToRemove += values[key].Length;
            totalLen -= bytesToRemove;

            values.Remove(key);
        }

        values.Add(key, bytes);

        unsavedChanges = true;

        // +2 key length +2*key key

        totalLen += 2 + key.Length * 2;

        // +4 bytes size declaration

        totalLen += 4;

        // +bytes

        totalLen += bytes.Length;
    }

    public void SetBool(string key, bool val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetChar(string key, char val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetDouble(string key, double val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetShort(string key, short val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetInt(string key, int val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetLong(string key, long val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    public void SetFloat(string key, float val) {
        SetBytes(key, BitConverter.GetBytes(val));
    }

    /// <summary>
    /// val must not be null, because its Length is read during serialization.
    /// </summary>
    public void SetString(string key, string val) {
        byte[] valueBytes = SerializeString(val);

        SetBytes(key, valueBytes);
    }

    /// <summary>
    /// Removing a missing key does nothing and leaves unsavedChanges unchanged.
    /// </summary>
    public void ClearValue(string key) {
        if (values.ContainsKey(key)) {
            int bytesToRemove = 0;
            //+2 key length +2*key key
            bytesToRemove += 2 + key.Length * 2;
            //+4 bytes size declaration
            bytesToRemove += 4;
            //+bytes
            bytesToRemove += values[key].Length;
            totalLen -= bytesToRemove;

            values.Remove(key);
            unsavedChanges = true;
        }
    }

    void ClearAll() {
        values.Clear();
        totalLen = 0;
        unsavedChanges = true;
    }

    /// <summary>
    /// Reads entries in the order they were written: a key string, a 4-byte length, then the value.
    /// Each entry goes through SetBytes, which rebuilds totalLen. A truncated file makes the reads
    /// throw.
    /// </summary>
    void LoadValuesFromDrive() {
        if (!File.Exists(filePath)) {
            return;
        }

        byte[] data = File.ReadAllBytes(filePath);

        int position = 0;
        while (position < data.Length) {
            string key = DeserializeString(data, ref position);

            int dataLength = BitConverter.ToInt32(data, position);
            position += 4;

            byte[] value = new byte[dataLength];
            Array.Copy(data, position, value, 0, dataLength);
            position += dataLength;

            SetBytes(key, value);
        }
    }

    /// <summary>
    /// The buffer is exactly totalLen bytes, and each entry advances position by the same amount
    /// SetBytes counted for it. The folder is created on the first save.
    /// </summary>
    void SaveValuesToDrive() {
        byte[] data = new byte[totalLen];

        int position = 0;
        foreach (KeyValuePair<string, byte[]> pair in values) {
            string key = pair.Key;
            byte[] value = pair.Value;
            byte[] valueLength = BitConverter.GetBytes(value.Length);

            SerializeString(key, data, ref position);

            Array.Copy(valueLength, 0, data, position, valueLength.Length);
            position += valueLength.Length;

            Array.Copy(value, 0, data, position, value.Length);
            position += value.Length;
        }

        if (!Directory.Exists(dirPath)) {
            Directory.CreateDirectory(dirPath);
        }

        File.WriteAllBytes(filePath, data);

        unsavedChanges = false;
    }

    /// <summary>
    /// Reads a 2-byte count, then that many 2-byte chars, and leaves offset just past the string.
    /// </summary>
    string DeserializeString(byte[] data, ref int offset) {
        short length = BitConverter.ToInt16(data, offset);
        offset += 2;
        char[] chars = new char[length];
        for (int i = 0; i < length; i++) {
            chars[i] = BitConverter.ToChar(data, offset);
            offset += 2;
        }

        return new string(chars);
    }

    /// <summary>
    /// Sizes the array as 2 + 2*length, so "abc" gives 8 bytes.
    /// </summary>
    static byte[] SerializeString(string s) {
        short length = (short)s.Length;
        int bytesLength = 2 + 2 * length;
        byte[] bytes = new byte[bytesLength];

        int index = 0;
        SerializeString(s, bytes, ref index);

        return bytes;
    }

    /// <summary>
    /// Writes in place and advances offset. The caller must have reserved 2 + 2*length bytes from
    /// offset.
    /// </summary>
    static void SerializeString(string s, byte[] data, ref int offset) {
        short length = (short)s.Length;

        //Serialization
        byte[] lengthBytes = BitConverter.GetBytes(length);

        data[offset++] = lengthBytes[0];
        data[offset++] = lengthBytes[1];

        for (int i = 0; i < length; i++) {
            //Figure out what each letter is

            byte[] charBytes = BitConverter.GetBytes(s[i]);

            data[offset++] = charBytes[0];
            data[offset++] = charBytes[1];
        }
    }
}
