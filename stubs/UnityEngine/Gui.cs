// Stand-in for Unity's immediate-mode GUI. Nothing is rendered: each OnGUI records what it draws
// (labels, buttons, boxes, textures, windows with their screen rects and text), and GUILayout lays
// elements out simply. Not Unity itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One thing drawn in a frame, in screen coordinates.</summary>
    public class Drawn
    {
        public string kind;
        public Rect rect;
        public string text;
        public bool enabled = true;
        public string color;

        public override string ToString()
        {
            return kind + " \"" + text + "\" " + rect + (enabled ? string.Empty : " disabled") + (color != null ? " " + color : string.Empty);
        }
    }

    public sealed class GUILayoutOption
    {
        internal string kind;
        internal float value;
        internal GUILayoutOption(string k, float v) { kind = k; value = v; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin defaultSkin;
        public static GUISkin skin { get { return defaultSkin ?? (defaultSkin = new GUISkin { name = "builtin" }); } set { defaultSkin = value; } }
        /// <summary>
        /// Only a label style's text color reaches the record. These colors are stored and reset
        /// before each OnGUI, but nothing recorded is tinted by them, unlike Unity, where they tint
        /// what is drawn.
        /// </summary>
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        /// <summary>
        /// Stored but never applied to any recorded rect, unlike Unity, where this matrix
        /// transforms all GUI drawing and input.
        /// </summary>
        public static Matrix4x4 matrix;

        internal static readonly List<Action> windows = new List<Action>();
        internal static List<Drawn> record = new List<Drawn>();
        internal static Vector2? clickAt;

        internal static void BeginFrame()
        {
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            GUILayout.Reset();
        }

        internal static void Add(string kind, Rect local, string text, Color? c = null)
        {
            Vector2 o = GUILayout.Origin;
            Rect r = new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
            Drawn d = new Drawn { kind = kind, rect = r, text = text ?? string.Empty, enabled = enabled, color = c.HasValue ? c.Value.Name() : null };
            // A shadowed label is drawn several times over; only the last copy is kept.
            if (kind == "label" && record.Count > 0 && record[record.Count - 1].kind == "label" && record[record.Count - 1].text == d.text) record[record.Count - 1] = d;
            else record.Add(d);
        }

        static string Key(string text, Texture image, GUIStyle style)
        {
            if (!string.IsNullOrEmpty(text)) return text;
            if (image != null) return image.name;
            if (style != null && style.normal.background != null) return style.normal.background.name;
            return string.Empty;
        }

        /// <summary>The button clicked in this frame is the one drawn where the host's target was.</summary>
        internal static bool DoButton(Rect local, string text, Texture image, GUIStyle style)
        {
            Add("button", local, Key(text, image, style));
            Rect r = record[record.Count - 1].rect;
            // A click is matched when the button's top-left corner lies within one pixel of
            // clickAt, which the host sets. Unity instead reads mouse events inside the rect. A
            // matched click is cleared, so only one button a frame reacts.
            if (!enabled || !clickAt.HasValue || Math.Abs(r.x - clickAt.Value.x) > 1 || Math.Abs(r.y - clickAt.Value.y) > 1) return false;
            clickAt = null;
            return true;
        }

        public static bool Button(Rect r, string text, GUIStyle style) { return DoButton(r, text, null, style); }
        public static bool Button(Rect r, GUIContent content, GUIStyle style) { return DoButton(r, content.text, content.image, style); }
        public static bool Button(Rect r, Texture image, GUIStyle style) { return DoButton(r, null, image, style); }

        public static void Label(Rect r, string text, GUIStyle style) { Add("label", r, text, style != null ? style.normal.textColor : (Color?)null); }

        public static void DrawTexture(Rect r, Texture image) { Add("texture", r, image != null ? image.name : "null"); }

        /// <summary>Windows are drawn after the rest of OnGUI, on top, as in Unity.</summary>
        public static Rect Window(int id, Rect r, WindowFunction func, string text, GUIStyle style)
        {
            windows.Add(() =>
            {
                Add("window", r, text);
                GUILayout.BeginArea(r, style);
                func(id);
                GUILayout.EndArea();
            });
            // Always hands back the rect it was given, unlike Unity, which returns the window's
            // rect as moved by GUI.DragWindow.
            return r;
        }

        internal static void RunWindows()
        {
            while (windows.Count > 0)
            {
                Action w = windows[0];
                windows.RemoveAt(0);
                w();
            }
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return GUILayout.last; }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Text is sized with these fixed metrics rather than measured with a font as Unity does.
        /// For example, a 10-character label in a horizontal group is 100 wide plus the style's
        /// side padding, and one line is 20 high plus top and bottom padding.
        /// </summary>
        const float LineHeight = 20, CharWidth = 10;

        class Group
        {
            public bool horizontal;
            public Rect rect;
            public RectOffset pad;
            public float cx, cy, extent;
            public float fixedSum;
            public int expandCount;
            public string id;
            public bool scroll, expands;
            public Vector2 origin;
            public float clipBottom;
        }

        static readonly Stack<Group> groups = new Stack<Group>();
        static readonly Dictionary<string, float[]> lastFrame = new Dictionary<string, float[]>();
        internal static Rect last;
        internal static Vector2 Origin = new Vector2(0, 0);

        internal static void Reset()
        {
            groups.Clear();
            Origin = new Vector2(0, 0);
            groups.Push(new Group { rect = new Rect(0, 0, Screen.width, Screen.height), pad = new RectOffset(), id = "root", clipBottom = Screen.height });
        }

        static float? Opt(GUILayoutOption[] opts, string kind)
        {
            float? v = null;
            if (opts != null) foreach (GUILayoutOption o in opts) if (o.kind == kind) v = o.value;
            return v;
        }

        /// <summary>The width each expanding child of a horizontal group gets: the room the fixed children
        /// left in the last frame, shared out; null before the group has been measured.</summary>
        static float? Share(Group g)
        {
            float[] prev;
            // Unity lays out each frame in a Layout pass before drawing. Here an expanding child
            // gets its share only from the previous frame's figures, so in a group's first frame
            // it keeps its natural width. For example, with inner width 300 and fixed children
            // summing to 100, two expanders get 100 each.
            if (!lastFrame.TryGetValue(g.id, out prev) || prev[1] <= 0) return null;
            return Math.Max(0, (g.rect.width - g.pad.left - g.pad.right - prev[0]) / prev[1]);
        }

        /// <summary>Places an element of the given natural size in the current group.</summary>
        static Rect Place(float naturalW, float naturalH, GUILayoutOption[] opts, bool expandDefault)
        {
            Group g = groups.Peek();
            float innerW = g.rect.width - g.pad.left - g.pad.right;
            float? w = Opt(opts, "Width");
            float? ew = Opt(opts, "ExpandWidth");
            bool expand = w == null && (ew.HasValue ? ew.Value > 0 : expandDefault);
            float width;
            if (w.HasValue) width = w.Value;
            else if (!g.horizontal) width = expand ? innerW : Math.Min(naturalW, innerW);
            else if (expand) width = Share(g) ?? naturalW;
            else width = naturalW;
            float? mw = Opt(opts, "MinWidth");
            if (mw.HasValue && width < mw.Value) width = mw.Value;
            mw = Opt(opts, "MaxWidth");
            if (mw.HasValue && width > mw.Value) width = mw.Value;
            float? h = Opt(opts, "Height");
            float height = h ?? naturalH;
            float? mh = Opt(opts, "MaxHeight");
            // ExpandHeight options are never read here, so nothing stretches vertically, unlike
            // Unity.
            if (mh.HasValue && height > mh.Value) height = mh.Value;

            Rect r = new Rect(g.rect.x + g.pad.left + g.cx, g.rect.y + g.pad.top + g.cy, width, height);
            if (g.horizontal)
            {
                g.cx += width;
                g.extent = Math.Max(g.extent, height);
                if (expand) g.expandCount++; else g.fixedSum += width;
            }
            else
            {
                g.cy += height;
                g.extent = Math.Max(g.extent, width);
            }
            last = r;
            return r;
        }

        static float TextHeight(string text, GUIStyle s, float width)
        {
            if (s != null && s.fixedHeight > 0) return s.fixedHeight;
            int lines = 0;
            foreach (string line in (text ?? string.Empty).Split('\n'))
                lines += s != null && s.wordWrap && width > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width)) : 1;
            return lines * LineHeight + (s != null ? s.padding.top + s.padding.bottom : 0);
        }

        static float TextWidth(string text, GUIStyle s)
        {
            return (text ?? string.Empty).Length * CharWidth + (s != null ? s.padding.left + s.padding.right : 0);
        }

        static Rect PlaceText(string text, Texture image, GUIStyle s, GUILayoutOption[] opts)
        {
            Group g = groups.Peek();
            float guessW = Opt(opts, "Width") ?? (g.horizontal ? TextWidth(text, s) : g.rect.width);
            float nh = TextHeight(text, s, guessW);
            if (image != null && (s == null || s.fixedHeight <= 0)) nh += string.IsNullOrEmpty(text) ? 32 : 24;
            float nw = Math.Max(TextWidth(text, s), image != null ? 40 : 0);
            return Place(nw, nh, opts, true);
        }

        public static void Label(string text, params GUILayoutOption[] opts) { Label(text, GUI.skin.GetStyle("label"), opts); }
        public static void Label(string text, GUIStyle s, params GUILayoutOption[] opts) { GUI.Label(PlaceText(text, null, s, opts), text, s); }

        public static bool Button(string text, params GUILayoutOption[] opts) { return Button(text, GUI.skin.button, opts); }
        public static bool Button(string text, GUIStyle s, params GUILayoutOption[] opts) { return GUI.DoButton(PlaceText(text, null, s, opts), text, null, s); }
        public static bool Button(GUIContent c, params GUILayoutOption[] opts) { return Button(c, GUI.skin.button, opts); }
        public static bool Button(GUIContent c, GUIStyle s, params GUILayoutOption[] opts) { return GUI.DoButton(PlaceText(c.text, c.image, s, opts), c.text, c.image, s); }

        public static void Box(string text, params GUILayoutOption[] opts) { Box(text, GUI.skin.GetStyle("box"), opts); }
        public static void Box(string text, GUIStyle s, params GUILayoutOption[] opts)
        {
            Rect r = PlaceText(text, null, s, opts);
            GUI.Add("box", r, string.IsNullOrEmpty(text) && s != null && s.normal.background != null ? s.normal.background.name : text);
        }
        public static void Box(Texture image, params GUILayoutOption[] opts) { Box(image, GUI.skin.GetStyle("box"), opts); }
        public static void Box(Texture image, GUIStyle s, params GUILayoutOption[] opts)
        {
            Rect r = Place(image != null ? image.width : 0, image != null ? image.height : 0, opts, false);
            GUI.Add("box", r, image != null ? image.name : "null");
        }

        public static void Space(float px)
        {
            Group g = groups.Peek();
            if (g.horizontal) { g.cx += px; g.fixedSum += px; } else g.cy += px;
        }

        static void Begin(bool horizontal, GUIStyle s, GUILayoutOption[] opts)
        {
            Group parent = groups.Peek();
            float? w = Opt(opts, "Width");
            float width;
            if (w.HasValue) width = w.Value;
            else if (!parent.horizontal) width = parent.rect.width - parent.pad.left - parent.pad.right;
            else width = Share(parent) ?? Math.Max(0, parent.rect.width - parent.pad.left - parent.pad.right - parent.cx);
            float? mw = Opt(opts, "MinWidth");
            if (mw.HasValue && width < mw.Value) width = mw.Value;
            Group g = new Group
            {
                horizontal = horizontal,
                rect = new Rect(parent.rect.x + parent.pad.left + parent.cx, parent.rect.y + parent.pad.top + parent.cy, width, Opt(opts, "Height") ?? 0),
                pad = s != null ? s.padding : new RectOffset(),
                expands = !w.HasValue && Opt(opts, "ExpandWidth") != 0,
                clipBottom = parent.clipBottom
            };
            // Groups are known across frames by where they start, so that the widths measured in one
            // frame can share out the room in the next.
            g.id = groups.Count + ":" + (int)(Origin.x + g.rect.x) + ":" + (int)(Origin.y + g.rect.y) + ":" + horizontal;
            groups.Push(g);
        }

        static void End()
        {
            // An End with no open group is silently ignored, unlike Unity, which reports a
            // mismatched Begin and End as an error.
            if (groups.Count <= 1) return;
            Group g = groups.Pop();
            lastFrame[g.id] = new[] { g.fixedSum, g.expandCount };
            Group parent = groups.Peek();
            float contentH = g.horizontal ? g.extent : g.cy;
            float contentW = g.horizontal ? g.cx : g.extent;
            float h = g.rect.height > 0 ? g.rect.height : contentH + g.pad.top + g.pad.bottom;
            float w = g.rect.width > 0 ? g.rect.width : contentW + g.pad.left + g.pad.right;
            if (g.scroll)
            {
                Origin = g.origin;
                h = g.rect.height;
            }
            Rect r = new Rect(parent.rect.x + parent.pad.left + parent.cx, parent.rect.y + parent.pad.top + parent.cy, w, h);
            if (parent.horizontal)
            {
                parent.cx += w;
                parent.extent = Math.Max(parent.extent, h);
                if (g.expands) parent.expandCount++; else parent.fixedSum += w;
            }
            else
            {
                parent.cy += h;
                parent.extent = Math.Max(parent.extent, w);
            }
            last = r;
        }

        public static void BeginHorizontal(params GUILayoutOption[] opts) { Begin(true, null, opts); }
        public static void BeginHorizontal(GUIStyle s, params GUILayoutOption[] opts) { Begin(true, s, opts); }
        public static void BeginVertical(params GUILayoutOption[] opts) { Begin(false, null, opts); }
        public static void BeginVertical(GUIStyle s, params GUILayoutOption[] opts) { Begin(false, s, opts); }
        public static void EndHorizontal() { End(); }
        public static void EndVertical() { End(); }

        public static void BeginArea(Rect r) { BeginArea(r, null); }

        internal static void BeginArea(Rect r, GUIStyle s)
        {
            // No clipping is done, so content past the area's edges is still recorded, where Unity
            // clips it away.
            Group g = new Group { rect = new Rect(0, 0, r.width, r.height), pad = s != null ? s.padding : new RectOffset(), id = "area:" + (int)r.x + ":" + (int)r.y, scroll = true, origin = Origin, clipBottom = r.height };
            Origin = new Vector2(Origin.x + r.x, Origin.y + r.y);
            groups.Push(g);
        }

        public static void EndArea()
        {
            if (groups.Count <= 1) return;
            Group g = groups.Pop();
            lastFrame[g.id] = new[] { g.fixedSum, g.expandCount };
            Origin = g.origin;
        }

        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] opts) { return BeginScrollView(pos, null, null, opts); }

        /// <summary>The view takes its Height, else the room left below it; its content is offset by the scroll position.</summary>
        public static Vector2 BeginScrollView(Vector2 pos, GUIStyle h, GUIStyle v, params GUILayoutOption[] opts)
        {
            Group parent = groups.Peek();
            float top = parent.rect.y + parent.pad.top + parent.cy;
            float height = Opt(opts, "Height") ?? Math.Max(40, parent.clipBottom - top);
            Begin(false, null, new[] { Width(Opt(opts, "Width") ?? (parent.horizontal ? parent.rect.width - parent.pad.left - parent.pad.right - parent.cx : parent.rect.width - parent.pad.left - parent.pad.right)), Height(height) });
            Group g = groups.Peek();
            g.scroll = true;
            g.origin = Origin;
            Origin = new Vector2(Origin.x + g.rect.x - pos.x, Origin.y + g.rect.y - pos.y);
            g.rect = new Rect(0, 0, g.rect.width, height);
            g.clipBottom = float.MaxValue;
            g.fixedSum = 0;
            g.cy = 0;
            g.cx = 0;
            // The scroll position passes through unchanged. No drag or wheel moves it and no
            // scrollbars are recorded, unlike Unity, which returns the position as updated by
            // input.
            return pos;
        }

        public static void EndScrollView()
        {
            End();
        }

        public static GUILayoutOption Width(float v) { return new GUILayoutOption("Width", v); }
        public static GUILayoutOption Height(float v) { return new GUILayoutOption("Height", v); }
        public static GUILayoutOption MinWidth(float v) { return new GUILayoutOption("MinWidth", v); }
        public static GUILayoutOption MaxWidth(float v) { return new GUILayoutOption("MaxWidth", v); }
        public static GUILayoutOption MaxHeight(float v) { return new GUILayoutOption("MaxHeight", v); }
        public static GUILayoutOption ExpandWidth(bool b) { return new GUILayoutOption("ExpandWidth", b ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool b) { return new GUILayoutOption("ExpandHeight", b ? 1 : 0); }
    }
}
