using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace SemibotStats;

// The nine screen spots a window docks into, as Ledger's picker lays them out; Free is wherever it was dragged.
public enum Dock { TopLeft, TopCenter, TopRight, MiddleLeft, Center, MiddleRight, BottomLeft, BottomCenter, BottomRight, Free }

// What BepInEx loads: binds the settings, puts the ledger and the tracker on its own GameObject
// and hooks the game.
[BepInPlugin(Guid, "Semibot Stats", "1.0.0")]
public class Plugin : BaseUnityPlugin {
  public const string Guid = "semibot.stats";
  internal static ConfigEntry<KeyCode> MenuKey;
  internal static ConfigEntry<float> EndOfRoundSeconds, WindowScale, WindowX, WindowY;
  internal static ConfigEntry<Dock> WindowDock;

  void Awake() {
    MenuKey = Config.Bind("General", "MenuKey", KeyCode.F8, "Opens and closes the ledger.");
    EndOfRoundSeconds = Config.Bind("General", "EndOfRoundSeconds", 12f, "How long the review shows after a level or a run; 0 or less turns it off.");
    WindowScale = Config.Bind("Window", "WindowScale", 1f, "Size of the window, 0.5 to 1.5.");
    WindowDock = Config.Bind("Window", "WindowDock", Dock.Center, "Where the window sits on the screen.");
    // saved at 100% size; used when WindowDock is Free
    WindowX = Config.Bind("Window", "WindowX", 500f, "Left edge of a Free window.");
    WindowY = Config.Bind("Window", "WindowY", 100f, "Top edge of a Free window.");
    gameObject.AddComponent<Ledger>();
    gameObject.AddComponent<Tracker>();
    new Harmony(Guid).PatchAll();
  }
}
