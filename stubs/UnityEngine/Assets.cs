// Stand-in for Unity's assets (textures, fonts, skins, styles), Resources and PlayerPrefs. Not Unity itself.
// Art is not shipped: every texture is a blank placeholder named after its path or field.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width = 64;
        public int height = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int w, int h) { width = w; height = h; }

        /// <summary>Reads the image size from PNG or JPEG bytes; pixels are not kept. A texture with no name
        /// is named after its size, so that the screen shows that an image is there.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity decodes the pixels into the texture. This stub keeps only the width and
            // height, and it also renames an unnamed texture, which Unity does not do.
            if (name == string.Empty) name = "image";
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                if (name == "image") name = "image " + width + "x" + height;
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        if (name == "image") name = "image " + width + "x" + height;
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleCenter }
    public enum TextClipping { Overflow, Clip }
    public enum FontStyle { Normal }
    public enum ImagePosition { ImageLeft, ImageAbove }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public TextAnchor alignment;
        public TextClipping clipping;
        public FontStyle fontStyle;
        public ImagePosition imagePosition;
        public Font font;
        public float fixedHeight;
        public bool wordWrap;

        public static implicit operator GUIStyle(string styleName) { return GUI.skin.GetStyle(styleName); }
    }

    public class GUIContent
    {
        public string text = string.Empty;
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle button = new GUIStyle { name = "button" };
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        /// <summary>One style per name, made on first use.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            lock (styles)
            {
                GUIStyle s;
                if (!styles.TryGetValue(styleName, out s)) styles[styleName] = s = new GUIStyle { name = styleName };
                return s;
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>Textures/... and Fonts/... are blank placeholders; a TextAsset is read from the
        /// real file under Resources/; anything else is a GUISkin.</summary>
        public static Object Load(string path, Type type)
        {
            // Unity returns null for a path with no asset and only returns assets of the requested
            // type. Here only a missing TextAsset gives null; any other path gives a placeholder
            // texture, font or skin.
            lock (loaded)
            {
                Object o;
                if (loaded.TryGetValue(path, out o)) return o;
                if (type == typeof(TextAsset))
                {
                    string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
                    string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
                    if (files.Length == 0) return null;
                    o = new TextAsset { name = path, text = File.ReadAllText(files[0]) };
                }
                else if (path.StartsWith("Textures/")) o = new Texture2D(480, 80) { name = path };
                else if (path.StartsWith("Fonts/")) o = new Font { name = path };
                else o = new GUISkin { name = path };
                loaded[path] = o;
                return o;
            }
        }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>(); public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>(); }

        static Store store;
        static string storePath;
        static readonly object sync = new object();

        static Store Get()
        {
            string p = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (store == null || storePath != p)
            {
                storePath = p;
                store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p)) : new Store();
            }
            return store;
        }

        public static int GetInt(string key, int def) { lock (sync) { int v; return Get().ints.TryGetValue(key, out v) ? v : def; } }
        public static void SetInt(string key, int value) { lock (sync) Get().ints[key] = value; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string def) { lock (sync) { string v; return Get().strings.TryGetValue(key, out v) ? v : def; } }
        public static void SetString(string key, string value) { lock (sync) Get().strings[key] = value; }
        public static void DeleteKey(string key) { lock (sync) { Get().ints.Remove(key); Get().strings.Remove(key); } }
        public static void Save() { lock (sync) { Store s = Get(); File.WriteAllText(storePath, JsonSerializer.Serialize(s)); } }
    }
}
