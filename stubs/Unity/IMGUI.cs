/*
 * A stand-in for Unity's IMGUI, not a layout engine and no renderer: what a frame draws is written
 * as a text transcript. Each horizontal or vertical group is one line, labels are padded to their
 * width option, buttons show their number in the frame, drawn textures (rules) are a line of
 * dashes and each window starts with its place and size on the screen and its scale. StandIn is
 * the host's side: it runs a frame and takes the clicks and drags that the next frame sees.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
  public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }
  public enum FontStyle { Normal, Bold, Italic }

  public class RectOffset {
    public int left, right, top, bottom;
    public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
  }

  public class GUIStyleState {
    public Texture2D background;
    public Color textColor;
  }

  public class GUIStyle {
    public GUIStyleState normal = new(), hover = new(), onNormal = new();
    public RectOffset padding, margin, border;
    public int fontSize;
    public FontStyle fontStyle;
    public TextAnchor alignment;
    public bool richText, wordWrap;
  }

  public class GUILayoutOption {
    internal string kind;
    internal float value;
  }

  public static class StandIn {
    internal static readonly StringBuilder Out = new();
    internal static string line = "", click;
    internal static int depth, buttons;
    internal static Vector2? drag;

    // One frame: Update, LateUpdate, then OnGUI with Event.current (a repaint unless the host set one).
    public static string Frame(GameObject host) {
      Out.Clear();
      GUI.matrix = Matrix4x4.identity;
      depth = buttons = 0;
      Event.current ??= new Event { type = EventType.Repaint };
      host.SendMessage("Update");
      host.SendMessage("LateUpdate");
      host.SendMessage("OnGUI");
      Event.current = null;
      click = null;
      drag = null;
      return Out.ToString();
    }

    // A click on the next frame's n-th button, or on the button or tab with this label.
    public static void Click(string what) => click = what;

    // Dragging the next frame's window by this many screen pixels.
    public static void Drag(float dx, float dy) => drag = new Vector2(dx, dy);

    internal static void Add(string item) {
      if (depth == 0) Out.AppendLine(item);
      else line += (line.Length > 0 ? "  " : "") + item;
    }

    internal static void Begin() => depth++;

    internal static void End() {
      if (--depth > 0) return;
      if (line.Trim().Length > 0) Out.AppendLine(line.TrimEnd());
      line = "";
    }

    internal static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]+>", "");

    internal static bool Clicked(string text) {
      buttons++;
      bool hit = click == buttons.ToString() || click == Plain(text);
      if (hit) click = null;
      return hit;
    }

    // A label with a width option is padded to it, at 9 pixels a character, the way its style aligns.
    internal static string Fit(string text, GUIStyle style, GUILayoutOption[] options) {
      text = Plain(text);
      GUILayoutOption width = options.FirstOrDefault(o => o.kind == "width");
      if (width == null) return text;
      int n = (int)(width.value / 9);
      return style.alignment == TextAnchor.MiddleRight ? text.PadLeft(n)
           : style.alignment == TextAnchor.MiddleCenter ? text.PadLeft((n + text.Length) / 2).PadRight(n) : text.PadRight(n);
    }
  }

  public static class GUI {
    public delegate void WindowFunction(int id);
    public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    internal static Rect window;

    // The window moves by the pending drag, in its own scaled units, as a mouse drag would move it.
    public static void DragWindow(Rect handle) {
      if (StandIn.drag is not Vector2 d) return;
      window.x += d.x / matrix.scale;
      window.y += d.y / matrix.scale;
      StandIn.drag = null;
    }

    // a rule across the window; one inside a group, such as a card's, is left out
    public static void DrawTexture(Rect at, Texture texture) {
      if (StandIn.depth == 0) StandIn.Add(new string('-', 100));
    }

    public static void Label(Rect at, string text, GUIStyle style) =>
      StandIn.Add($"{StandIn.Plain(text)} (at {at.x:0},{at.y:0}, turned {matrix.angle:0}°)");
  }

  public static class GUIUtility {
    public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) => GUI.matrix = new Matrix4x4 { scale = GUI.matrix.scale * scale.x, angle = GUI.matrix.angle };
    public static void RotateAroundPivot(float angle, Vector2 pivot) => GUI.matrix = new Matrix4x4 { scale = GUI.matrix.scale, angle = GUI.matrix.angle + angle };
  }

  public static class GUILayoutUtility {
    public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => new Rect(0, 0, width, height);
  }

  public static class GUILayout {
    public static GUILayoutOption Width(float w) => new GUILayoutOption { kind = "width", value = w };
    public static GUILayoutOption Height(float h) => new GUILayoutOption { kind = "height", value = h };
    public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption { kind = "expand" };

    // The function draws at once; the window's height is 20 a line of what it drew.
    public static Rect Window(int id, Rect at, GUI.WindowFunction draw, string title, GUIStyle style, params GUILayoutOption[] options) {
      int start = StandIn.Out.Length;
      GUI.window = at;
      draw(id);
      Rect r = GUI.window;
      r.height = 20 * StandIn.Out.ToString(start, StandIn.Out.Length - start).Count(c => c == '\n');
      float s = GUI.matrix.scale;   // the place and size on the screen
      StandIn.Out.Insert(start, $"== window {id} at {r.x * s:0},{r.y * s:0}, {r.width * s:0}x{r.height * s:0}, scale {s * 100:0}% ==\n");
      return r;
    }

    public static void BeginHorizontal(params GUILayoutOption[] options) => StandIn.Begin();
    public static void EndHorizontal() => StandIn.End();
    public static void BeginVertical(params GUILayoutOption[] options) => StandIn.Begin();
    public static void EndVertical() => StandIn.End();
    public static void Space(float pixels) { }
    public static void FlexibleSpace() { }

    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => StandIn.Add(StandIn.Fit(text, style, options));

    public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) {
      bool hit = StandIn.Clicked(text);
      StandIn.Add($"[{StandIn.buttons}{(StandIn.Plain(text).Length > 0 ? " " + StandIn.Plain(text) : "")}]");
      return hit;
    }

    // Each tab is a button; the chosen one is starred.
    public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) {
      int chosen = selected;
      for (int i = 0; i < texts.Length; i++) {
        if (StandIn.Clicked(texts[i])) chosen = i;
        StandIn.Add($"[{StandIn.buttons} {texts[i]}{(i == selected ? "*" : "")}]");
      }
      return chosen;
    }

    public static Vector2 BeginScrollView(Vector2 position, params GUILayoutOption[] options) {
      StandIn.Add($"(scroll view, {options.First(o => o.kind == "height").value:0} high)");
      return position;
    }

    public static void EndScrollView() => StandIn.Add("(end of scroll view)");
  }
}
