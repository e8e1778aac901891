/*
 * The host's part: boots the stand-in game, loads the plug-in the way BepInEx does, and turns typed
 * lines into game events, key presses, clicks and drags. After each line it runs a frame for the
 * input and prints the next frame's transcript and the cursor's state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

public class Session {
  readonly GameObject plugins = new();
  readonly ConfigEntry<KeyCode> menuKey;
  readonly Dictionary<string, PlayerAvatar> players = new();
  readonly Dictionary<string, PhysGrabObjectImpactDetector> items = new();
  readonly ExtractionPoint extraction = new();

  public Session(string configPath) {
    RunManager.instance = new RunManager();   // the game is loaded before the plug-ins
    Paths.ConfigPath = configPath;
    Type plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "SemibotStats.dll")).GetTypes()
                          .First(t => t.GetCustomAttribute<BepInPlugin>() != null);
    plugins.AddComponent(plugin);
    menuKey = (ConfigEntry<KeyCode>)plugin.GetField("MenuKey", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
  }

  public string Do(string line) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string a = w.ElementAtOrDefault(1);
    switch (w.FirstOrDefault()) {
      case "host": case "client": SemiFunc.host = w[0] == "host"; break;
      case "join": players[a] = new PlayerAvatar(a); break;
      case "item":
        items[a] = new PhysGrabObjectImpactDetector {
          physGrabObject = new PhysGrabObject { valuableObject = new ValuableObject { dollarValueCurrent = float.Parse(w[2]) } }
        };
        break;
      case "grab": items[w[2]].physGrabObject.GrabStarted(new PhysGrabber { playerAvatar = players[a] }); break;
      case "hit": items[a].BreakRPC(float.Parse(w[2])); break;
      case "break": items[a].DestroyObject(); break;
      case "haul": extraction.Extract(items[a].physGrabObject); break;
      case "hurt": players[a].playerHealth.Hurt(int.Parse(w[2]), false); break;
      case "die": players[a].PlayerDeath(-1); break;
      case "level": RunManager.instance.ChangeLevel(a == "done", a == "failed"); break;
      case "key": Event.current = Event.KeyboardEvent(a ?? menuKey.Value.ToString()); break;
      case "click": StandIn.Click(string.Join(" ", w.Skip(1))); break;
      case "drag": StandIn.Drag(float.Parse(a), float.Parse(w[2])); break;
      case "wait":
        // frames twice a second of the time that passes
        for (float left = float.Parse(a); left > 0; left -= 0.5f) {
          Time.realtimeSinceStartup += Math.Min(0.5f, left);
          StandIn.Frame(plugins);
        }
        break;
      default: return $"unknown line: {line}";
    }
    StandIn.Frame(plugins);
    return StandIn.Frame(plugins) + (Cursor.lockState == CursorLockMode.None && Cursor.visible ? "cursor: free" : "cursor: locked");
  }

  static void Main() {
    Session session = new(Path.Combine("BepInEx", "config"));
    for (string line; (line = Console.ReadLine()) != null;) {
      try {
        if (line.Trim().Length > 0) Console.WriteLine($"> {line}\n{session.Do(line)}\n");
      } catch (KeyNotFoundException) {
        Console.WriteLine($"> {line}\nno such semibot or item: join it or make it first\n");
      }
    }
  }
}
