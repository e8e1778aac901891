using System.Collections.Generic;
using UnityEngine;

namespace PaperKit;

// The inks of the paper look.
public static class Ink {
  public static readonly Color Paper = new(0.96f, 0.93f, 0.84f), Black = new(0.1f, 0.09f, 0.08f),
    Red = new(0.75f, 0.1f, 0.08f), RedDark = new(0.5f, 0.05f, 0.04f), Grey = new(0.45f, 0.43f, 0.4f),
    Shade = new(0.9f, 0.86f, 0.76f), Rule = new(0.78f, 0.74f, 0.66f), Faint = new(0.85f, 0.81f, 0.72f);

  public static Color A(Color c, float alpha) => new(c.r, c.g, c.b, alpha);
}

// Styles, textures and marks for IMGUI drawn as paper.
public static class Paper {
  // a texture per fill, frame and width, so drawing every frame makes none
  static readonly Dictionary<(Color, Color, int), Texture2D> Made = new();

  public static GUIStyle Window(Color paper) =>
    new() { normal = { background = Solid(paper) }, padding = new RectOffset(26, 26, 20, 20) };

  public static GUIStyle Text(int size, Color ink, TextAnchor anchor = TextAnchor.MiddleLeft, bool bold = false, bool italic = false) =>
    new() { fontSize = size, normal = { textColor = ink }, alignment = anchor, richText = true, wordWrap = true,
            fontStyle = bold ? FontStyle.Bold : italic ? FontStyle.Italic : FontStyle.Normal };

  public static GUIStyle Box(Color shade, int size, Color ink) {
    GUIStyle box = Text(size, ink);
    box.normal.background = Solid(shade);
    box.padding = new RectOffset(12, 12, 8, 8);
    return box;
  }

  public static GUIStyle Tab(Color paper, int size) {
    GUIStyle tab = Button(paper, Ink.Black, Ink.Shade, size);
    tab.border = new RectOffset(2, 2, 2, 2);
    tab.normal.background = Framed(paper, Ink.Black, 2);
    // the chosen tab of a toolbar is shaded
    tab.onNormal.background = Solid(Ink.Shade);
    tab.onNormal.textColor = Ink.Black;
    return tab;
  }

  public static GUIStyle Button(Color fill, Color ink, Color hover, int size) {
    GUIStyle button = Text(size, ink, TextAnchor.MiddleCenter);
    button.normal.background = Solid(fill);
    button.hover.background = Solid(hover);
    button.hover.textColor = ink;
    return button;
  }

  public static Texture2D Solid(Color c) => Framed(c, c, 0);

  // 8×8, the frame `width` pixels thick; a style's border keeps it thin when stretched.
  public static Texture2D Framed(Color fill, Color frame, int width) {
    if (Made.TryGetValue((fill, frame, width), out Texture2D made)) return made;
    Texture2D t = new(8, 8);
    for (int x = 0; x < 8; x++)
      for (int y = 0; y < 8; y++)
        t.SetPixel(x, y, x < width || y < width || x >= 8 - width || y >= 8 - width ? frame : fill);
    t.Apply();
    return Made[(fill, frame, width)] = t;
  }

  // A bar `thick` high across the layout, with space above and below, and kept `inset` from both sides.
  public static void Rule(Color ink, float thick, float above, float below, float inset) {
    Rect r = GUILayoutUtility.GetRect(1, above + thick + below, GUILayout.ExpandWidth(true));
    GUI.DrawTexture(new Rect(r.x + inset, r.y + above, r.width - 2 * inset, thick), Solid(ink));
  }

  public static void DoubleRule(Color ink, float above) {
    Rule(ink, 1, above, 2, 0);
    Rule(ink, 1, 0, 4, 0);
  }

  // There are no font metrics to ask before drawing: bold capitals run about 0.62 of the size wide.
  public static float StampWidth(string text, int size) => text.Length * size * 0.62f + 24;

  // The text in its colour inside a frame of it, turned by angle around the centre.
  public static void Stamp(Rect at, string text, Color ink, float angle, GUIStyle style, TextAnchor anchor) {
    Matrix4x4 matrix = GUI.matrix;
    GUIUtility.RotateAroundPivot(angle, at.center);
    style.alignment = anchor;
    style.normal.textColor = ink;
    style.normal.background = Framed(Ink.A(ink, 0), ink, 3);
    GUI.Label(at, text, style);
    GUI.matrix = matrix;
  }
}
