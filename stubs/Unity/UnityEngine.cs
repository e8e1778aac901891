/*
 * A stand-in for the parts of UnityEngine that the plug-in calls, not an engine: components, the
 * clock, the screen, the cursor, key events and plain value types. The host sets the clock, the
 * screen and Event.current itself, and runs frames through StandIn (IMGUI.cs).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class MonoBehaviour {
    public GameObject gameObject { get; internal set; }
  }

  public class GameObject {
    readonly List<MonoBehaviour> parts = new();

    public T AddComponent<T>() where T : MonoBehaviour => (T)AddComponent(typeof(T));

    // Like Unity, a new component's Awake runs at once.
    public MonoBehaviour AddComponent(Type type) {
      MonoBehaviour part = (MonoBehaviour)Activator.CreateInstance(type, true);
      part.gameObject = this;
      parts.Add(part);
      Call(part, "Awake");
      return part;
    }

    public void SendMessage(string method) {
      foreach (MonoBehaviour part in parts.ToList()) Call(part, method);
    }

    static void Call(object part, string method) =>
      part.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(part, null);
  }

  public static class Time {
    public static float realtimeSinceStartup { get; set; }
  }

  public static class Screen {
    public static int width { get; set; } = 1920;
    public static int height { get; set; } = 1080;
  }

  public enum CursorLockMode { None, Locked }

  public static class Cursor {
    public static CursorLockMode lockState { get; set; }
    public static bool visible { get; set; } = true;
  }

  public enum EventType { KeyDown, Repaint, Used }

  public enum KeyCode {
    None, Escape, Tab, Space, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
  }

  public class Event {
    public static Event current { get; set; }
    public EventType type;
    public KeyCode keyCode;

    public static Event KeyboardEvent(string key) =>
      new Event { type = EventType.KeyDown, keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), key, true) };

    public void Use() => type = EventType.Used;
  }

  public static class Mathf {
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static int RoundToInt(float f) => (int)Math.Round(f);
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public Vector2 center => new Vector2(x + width / 2, y + height / 2);
  }

  // Only the scale and turn that GUIUtility applies, which is all the transcript shows.
  public struct Matrix4x4 {
    internal float scale, angle;
    internal static Matrix4x4 identity => new Matrix4x4 { scale = 1 };
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public class Texture { }

  public class Texture2D : Texture {
    readonly int width;
    readonly Color[] pixels;
    public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
    public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
    public void Apply() { }
  }
}
