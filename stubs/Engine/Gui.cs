// Stand-in for Unity's immediate-mode GUI: each OnGUI pass records what it draws (labels,
// buttons, textures, sliders, windows) with its screen rect after scroll views, windows and
// GUI.matrix. The mouse press makes the control under the pointer hot (the front-most by
// GUI.depth, and at one depth the first drawn, which sees the mouse event first); the release
// fires it if that same control is under the pointer then. The wheel scrolls the scroll view
// under the pointer that was ended with EndScrollView() or EndScrollView(true), as Unity's does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used }

    public class Font : Object { }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
        public TextAnchor alignment;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public int fontSize;
        public FontStyle fontStyle;
        public Font font;
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public float fixedWidth, fixedHeight;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name; alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText; fontSize = other.fontSize;
            fontStyle = other.fontStyle; font = other.font; padding = other.padding; margin = other.margin;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            // Unlike Unity's copy constructor, this one copies only the normal state. Hover,
            // active, focused, padding and margin are the same objects as in the source, so
            // changing them on the copy changes the source. onNormal, the fixed sizes and the
            // stretch flags are not copied at all.
            hover = other.hover; active = other.active; focused = other.focused;
        }
        public static GUIStyle none { get { return new GUIStyle(); } }
        public float lineHeight { get { return (fontSize > 0 ? fontSize : 13) * 1.2f; } }

        /// Height of the content laid out at this width: a line per wrapped run of text.
        public float CalcHeight(GUIContent content, float width)
        {
            // The height is estimated rather than measured with the font as Unity does: each
            // character counts as 0.55 of the font size, and lines break anywhere. For example,
            // with fontSize 0 (taken as 13) and width 100, 13 characters fit a line, so 30 wrapped
            // characters give 3 lines of 15.6, which is 46.8 in all.
            string text = GUI.StripTags(content.text ?? "");
            float charWidth = (fontSize > 0 ? fontSize : 13) * 0.55f;
            int perLine = Math.Max(1, (int)((width - padding.left - padding.right) / charWidth));
            int lines = 0;
            foreach (string line in text.Split('\n'))
                lines += wordWrap ? Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
            return lines * lineHeight + padding.top + padding.bottom;
        }
        public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" },
            textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, toggle = new GUIStyle { name = "toggle" },
            window = new GUIStyle { name = "window" }, horizontalSlider = new GUIStyle { name = "horizontalslider" },
            horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" }, verticalScrollbar = new GUIStyle { name = "verticalscrollbar" },
            horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle GetStyle(string name)
        {
            // The scrollbar styles are not searched, so asking for them by name gives a new style
            // rather than the skin's own.
            foreach (GUIStyle s in new[] { box, label, button, textField, textArea, toggle, window, horizontalSlider, horizontalSliderThumb })
                if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return s;
            foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return s;
            // An unknown name gives a new empty style, where Unity logs an error about the missing
            // style.
            return new GUIStyle { name = name };
        }
    }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition, delta;
        public int button, clickCount;
        public bool shift, control, alt;
        public static Event current { get; internal set; }
        public void Use() { type = EventType.Used; }
    }

    /// One thing an OnGUI pass drew, with its rect on the screen (GUI coordinates, top-left origin).
    public class GUIRecord
    {
        public string kind, text, tooltip, texture;
        public Rect rect;
        public int depth;
        public bool clickable;
        internal Rect clip;
        internal MonoBehaviour owner;
        internal int serial;
        internal string site;
        internal float clickX;
        public override string ToString() { return kind + " " + (text ?? "") + (tooltip != "" ? " [" + tooltip + "]" : "") + (texture != null ? " <" + texture + ">" : "") + " " + rect; }
    }

    public static class GUIUtility
    {
        public static int hotControl, keyboardControl;
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1))
                * Matrix4x4.TRS(-(Vector3)pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one)
                * Matrix4x4.TRS(-(Vector3)pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin defaultSkin, currentSkin;
        public static GUISkin skin { get { return currentSkin ?? (defaultSkin ?? (defaultSkin = new GUISkin { name = "default" })); } set { currentSkin = value; } }
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true, changed;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static int depth;
        public static string tooltip = "";

        /// What the last frame drew, in draw order.
        public static List<GUIRecord> Drawn = new List<GUIRecord>();
        static List<GUIRecord> drawing = new List<GUIRecord>();
        static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        static readonly Stack<Rect> clips = new Stack<Rect>();
        static Vector2 offset;
        static Rect clip;
        static MonoBehaviour owner;
        static int serial;
        static GUIRecord hot, target;
        static Vector2 Mouse { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }

        // A scroll view open in this pass, and the scroll positions the wheel set, handed back
        // by the view's next BeginScrollView.
        struct ScrollView { public KeyValuePair<MonoBehaviour, int> key; public Rect screen, position, view; public Vector2 scroll; }
        static readonly Stack<ScrollView> views = new Stack<ScrollView>();
        static readonly Dictionary<KeyValuePair<MonoBehaviour, int>, Vector2> wheeled = new Dictionary<KeyValuePair<MonoBehaviour, int>, Vector2>();
        static int viewSerial;

        internal static void Frame(Func<IEnumerable<MonoBehaviour>> behaviours)
        {
            // The press takes the control under the pointer on the screen the player sees.
            if (Input.GetMouseButtonDown(0)) hot = Under(Mouse);
            if (Input.mouseScrollDelta != Vector2.zero)
                Pass(behaviours, new Event { type = EventType.ScrollWheel, mousePosition = Mouse, delta = Input.mouseScrollDelta * -1 });
            if (Input.GetMouseButtonUp(0))
            {
                Pass(behaviours, new Event { type = EventType.Layout, mousePosition = Mouse });
                GUIRecord under = Under(Mouse);
                if (under != null && hot != null && under.owner == hot.owner && under.site == hot.site && under.rect == hot.rect)
                {
                    target = under;
                    target.clickX = Mouse.x;
                }
                hot = null;
                Pass(behaviours, new Event { type = EventType.MouseUp, mousePosition = Mouse, clickCount = 1 });
                target = null;
            }
            Pass(behaviours, new Event { type = EventType.Repaint, mousePosition = Mouse });
            Drawn = drawing;
        }

        // The front-most control the last pass drew under the point.
        static GUIRecord Under(Vector2 at)
        {
            GUIRecord found = null;
            foreach (GUIRecord r in drawing)
                if (r.clickable && r.rect.Contains(at) && r.clip.Contains(at) && (found == null || r.depth < found.depth))
                    found = r;
            return found;
        }

        static void Pass(Func<IEnumerable<MonoBehaviour>> behaviours, Event e)
        {
            drawing = new List<GUIRecord>();
            foreach (MonoBehaviour b in behaviours())
            {
                if (StandIn.Runtime.MethodNamed(b.GetType(), "OnGUI", null) == null) continue;
                owner = b; serial = 0; viewSerial = 0; offset = Vector2.zero; clip = new Rect(0, 0, Screen.width, Screen.height);
                offsets.Clear(); clips.Clear(); views.Clear();
                int d; depth = depths.TryGetValue(b, out d) ? d : 0;
                matrix = Matrix4x4.identity; color = backgroundColor = contentColor = Color.white; enabled = true; currentSkin = null; tooltip = "";
                Event.current = new Event { type = e.type, mousePosition = e.mousePosition, clickCount = e.clickCount, delta = e.delta };
                int first = drawing.Count;
                StandIn.Runtime.Invoke(b, "OnGUI", null);
                depths[b] = depth;
                for (int i = first; i < drawing.Count; i++) drawing[i].depth = depth;
            }
            owner = null;
        }

        static Rect ToScreen(Rect r)
        {
            r.x += offset.x; r.y += offset.y;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
            Vector3 c = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.y, 0)), d = matrix.MultiplyPoint3x4(new Vector3(r.x, r.yMax, 0));
            float x0 = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), x1 = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
            float y0 = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), y1 = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        static GUIRecord Record(string kind, Rect r, GUIContent content, bool clickable)
        {
            GUIRecord rec = new GUIRecord
            {
                kind = kind, rect = ToScreen(r), text = content.text ?? "", tooltip = content.tooltip ?? "",
                texture = content.image != null ? content.image.name : null, clickable = clickable && enabled, clip = clip, owner = owner, serial = serial++
            };
            if (rec.clickable && rec.rect.Contains(Mouse)) rec.site = Site();
            if (owner != null) drawing.Add(rec);
            if (rec.tooltip != "" && rec.rect.Contains(Mouse) && clip.Contains(Mouse)) tooltip = rec.tooltip;
            return rec;
        }

        // The line of game code that drew a control under the pointer: one control from press to release.
        static string Site()
        {
            foreach (System.Diagnostics.StackFrame f in new System.Diagnostics.StackTrace(false).GetFrames())
            {
                System.Reflection.MethodBase m = f.GetMethod();
                if (m != null && m.DeclaringType != null && m.DeclaringType.Assembly != typeof(GUI).Assembly)
                    return m.DeclaringType.FullName + "." + m.Name + "@" + f.GetILOffset();
            }
            return "";
        }

        static bool Clicked(GUIRecord rec)
        {
            return target != null && rec.clickable && target.owner == rec.owner && target.serial == rec.serial;
        }

        public static string StripTags(string s) { return System.Text.RegularExpressions.Regex.Replace(s ?? "", "</?(b|i|size|color)(=[^>]*)?>", ""); }

        public static void Label(Rect r, string text) { Record("label", r, new GUIContent(text), false); }
        /// <summary>
        /// Style arguments are ignored throughout this stub; only the rect and the content are
        /// recorded.
        /// </summary>
        public static void Label(Rect r, string text, GUIStyle style) { Label(r, text); }
        public static void Label(Rect r, GUIContent c) { Record("label", r, c, false); }
        public static void Label(Rect r, GUIContent c, GUIStyle style) { Label(r, c); }
        public static void Label(Rect r, Texture t) { Label(r, new GUIContent(t)); }
        public static void Label(Rect r, Texture t, GUIStyle style) { Label(r, new GUIContent(t)); }
        public static void Box(Rect r, string text) { Record("label", r, new GUIContent(text), false); }
        public static void Box(Rect r, string text, GUIStyle style) { Box(r, text); }

        public static bool Button(Rect r, GUIContent c) { return Clicked(Record("button", r, c, true)); }
        public static bool Button(Rect r, GUIContent c, GUIStyle style) { return Button(r, c); }
        public static bool Button(Rect r, string text) { return Button(r, new GUIContent(text)); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, new GUIContent(text)); }
        public static bool Button(Rect r, Texture t) { return Button(r, new GUIContent(t)); }
        public static bool Button(Rect r, Texture t, GUIStyle style) { return Button(r, new GUIContent(t)); }
        /// <summary>
        /// RepeatButton fires only on release, like Button, whereas Unity's returns true on every
        /// frame the button is held down.
        /// </summary>
        public static bool RepeatButton(Rect r, string text) { return Button(r, text); }
        public static bool RepeatButton(Rect r, string text, GUIStyle style) { return Button(r, text); }
        public static bool RepeatButton(Rect r, GUIContent c, GUIStyle style) { return Button(r, c); }
        public static bool RepeatButton(Rect r, Texture t, GUIStyle style) { return Button(r, t); }

        public static void DrawTexture(Rect r, Texture t) { if (t != null) Record("texture", r, new GUIContent(t), false); }
        public static void DrawTexture(Rect r, Texture t, ScaleMode mode) { DrawTexture(r, t); }
        public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend) { DrawTexture(r, t); }
        public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend, float aspect) { DrawTexture(r, t); }
        public static void DrawTextureWithTexCoords(Rect r, Texture t, Rect coords) { DrawTexture(r, t); }
        public static void DrawTextureWithTexCoords(Rect r, Texture t, Rect coords, bool alphaBlend) { DrawTexture(r, t); }

        /// A click on the slider's bar sets the value at that point.
        public static float HorizontalSlider(Rect r, float value, float left, float right)
        {
            GUIRecord rec = Record("slider", r, new GUIContent(value.ToString("0.##")), true);
            // The value moves only on a completed click and never while dragging, unlike Unity's
            // slider, which follows a press and drag.
            if (!Clicked(rec) || rec.rect.width <= 0) return value;
            changed = true;
            return left + (right - left) * Mathf.Clamp01((target.clickX - rec.rect.x) / rec.rect.width);
        }
        public static float HorizontalSlider(Rect r, float value, float left, float right, GUIStyle slider, GUIStyle thumb) { return HorizontalSlider(r, value, left, right); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view) { return BeginScrollView(position, scroll, view, false, false); }
        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view, bool alwaysH, bool alwaysV)
        {
            KeyValuePair<MonoBehaviour, int> key = new KeyValuePair<MonoBehaviour, int>(owner, viewSerial++);
            Vector2 moved;
            if (wheeled.TryGetValue(key, out moved)) { wheeled.Remove(key); scroll = moved; }
            offsets.Push(offset); clips.Push(clip);
            clip = Intersect(clip, ToScreen(position));
            views.Push(new ScrollView { key = key, screen = clip, position = position, view = view, scroll = scroll });
            offset = new Vector2(offset.x + position.x - view.x - scroll.x, offset.y + position.y - view.y - scroll.y);
            return scroll;
        }
        /// With handleScrollWheel, a wheel event over the view scrolls it 20 pixels a notch within its content.
        public static void EndScrollView(bool handleScrollWheel)
        {
            if (views.Count == 0) return;
            ScrollView v = views.Pop();
            EndGroup();
            Event e = Event.current;
            if (!handleScrollWheel || e == null || e.type != EventType.ScrollWheel || !v.screen.Contains(e.mousePosition)) return;
            wheeled[v.key] = new Vector2(Mathf.Clamp(v.scroll.x + e.delta.x * 20, 0, Mathf.Max(0, v.view.width - v.position.width)),
                Mathf.Clamp(v.scroll.y + e.delta.y * 20, 0, Mathf.Max(0, v.view.height - v.position.height)));
            e.Use();
        }
        public static void EndScrollView() { EndScrollView(true); }
        public static void BeginGroup(Rect position)
        {
            offsets.Push(offset); clips.Push(clip);
            clip = Intersect(clip, ToScreen(position));
            offset = new Vector2(offset.x + position.x, offset.y + position.y);
        }
        /// <summary>
        /// An unmatched EndGroup is ignored here, where Unity logs an error about popping more
        /// clips than were pushed.
        /// </summary>
        public static void EndGroup() { if (offsets.Count > 0) { offset = offsets.Pop(); clip = clips.Pop(); } }
        static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Mathf.Max(a.x, b.x), y0 = Mathf.Max(a.y, b.y), x1 = Mathf.Min(a.xMax, b.xMax), y1 = Mathf.Min(a.yMax, b.yMax);
            return new Rect(x0, y0, Mathf.Max(0, x1 - x0), Mathf.Max(0, y1 - y0));
        }

        public static Rect Window(int id, Rect r, WindowFunction func, string title) { return Window(id, r, func, new GUIContent(title)); }
        public static Rect Window(int id, Rect r, WindowFunction func, GUIContent title)
        {
            // The window function runs at once, and its controls take the owner's GUI.depth like
            // any other control. Unity draws windows above ordinary controls.
            Record("window", r, title, false);
            BeginGroup(r);
            func(id);
            EndGroup();
            return r;
        }
        public static Rect Window(int id, Rect r, WindowFunction func, string title, GUIStyle style) { return Window(id, r, func, title); }
        /// <summary>
        /// Does nothing here, so windows never move and Window returns its rect unchanged. Unity's
        /// DragWindow lets the mouse drag the window.
        /// </summary>
        public static void DragWindow(Rect r) { }
        public static void DragWindow() { }
        /// <summary>
        /// Does nothing, so windows stay in the order they were drawn.
        /// </summary>
        public static void BringWindowToFront(int id) { }
    }
}
