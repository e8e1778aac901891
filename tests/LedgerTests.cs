/*
 * Drives the ledger window through a Session, where each text command returns the resulting sheet.
 * Start resets the statics the plug-in keeps: its Harmony patches, both books, the remote flag and
 * the host flag. It then writes the given settings into a config file in a fresh temporary
 * directory, so each test starts from its own settings. Tests run one at a time because they all
 * share those statics.
 */
using System.IO;
using HarmonyLib;
using SemibotStats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LedgerTests {
  // A new start of the game with these settings; the plug-in's books are static, as in the game.
  internal static Session Start(string settings = "") {
    new Harmony(Plugin.Guid).UnpatchAll(Plugin.Guid);   // one plug-in per process, as BepInEx loads it
    Stats.Level = new();
    Stats.Run = new();
    Tracker.HasRemote = false;
    SemiFunc.host = true;
    string dir = Directory.CreateTempSubdirectory().FullName;
    File.WriteAllText(Path.Combine(dir, Plugin.Guid + ".cfg"), settings);
    return new Session(dir);
  }

  [Fact]
  public void MenuKeyOpensAndClosesTheLedger() {
    Session s = Start("MenuKey = F2");
    string sheet = s.Do("key F2");
    foreach (string part in new[] { "PERFORMANCE INVOICE", "INVOICE Nº", "THIS LEVEL*]", "NO ENTRIES YET. GO TO WORK.", "KEPT BY THE HOST", "REVIEWED", "cursor: free" })
      Assert.Contains(part, sheet);
    // Pressing F8 while the window is open still returns the invoice, so only the configured F2
    // closes it.
    Assert.Contains("PERFORMANCE INVOICE", s.Do("key F8"));
    Assert.Equal("cursor: locked", s.Do("key F2"));
  }

  [Fact]
  public void DockSpotsAndTheScreenEdge() {
    Session s = Start();
    s.Do("key");
    Assert.Contains("at 984,16,", s.Do("click 5"));   // top right: 1920 - 920 - 16
    Assert.Contains("at 16,", s.Do("click 9"));       // bottom left
    // A free position far outside the screen is pulled back inside on opening.
    Assert.Contains("at 1800,0,", Start("WindowDock = Free\nWindowX = 5000\nWindowY = -50").Do("key"));
  }

  [Fact]
  public void DragFreesTheDockAndSavesTheUnscaledPlace() {
    Session s = Start("WindowScale = 1.5");
    Assert.Contains("at 270,", s.Do("key"));   // centred: (1920 / 1.5 - 920) / 2 = 180, at 1.5
    // Dragging 100 moves the shown x from 270 to 370, switches the dock to Free and saves 370 as
    // WindowX.
    Assert.Contains("at 370,", s.Do("drag 100 40"));
    Assert.Equal(Dock.Free, Plugin.WindowDock.Value);
    Assert.Equal(370, Plugin.WindowX.Value, 0.01);
  }

  [Fact]
  public void SizeStaysBetweenHalfAndOneAndAHalf() {
    Session s = Start("WindowScale = 0.5");
    s.Do("key");
    // Minus at 50% stays at 50%, and plus then steps up by ten points.
    Assert.Contains("scale 50%", s.Do("click -"));
    Assert.Contains("scale 60%", s.Do("click +"));
    // A configured scale of 3 shows as 150%, and plus cannot raise it further.
    s = Start("WindowScale = 3");
    Assert.Contains("scale 150%", s.Do("key"));
    Assert.Contains("scale 150%", s.Do("click +"));
  }
}
