using System.Collections.Generic;

namespace SemibotStats;

// One semibot's figures, or the world's.
internal class Line {
  public string Name;
  public int Hits, Broken, Hauled, HpLost, Deaths;
  public float DamageMoney, BrokenMoney, HaulMoney;
}

// The lines of one level or one run, keyed by semibot, "_world" for the world's own.
internal class Book {
  public readonly Dictionary<string, Line> Lines = new();

  public Line For(string key, string name) {
    if (!Lines.TryGetValue(key, out Line line)) Lines[key] = line = new Line { Name = name };
    return line;
  }
}

// The host's books: this level, and the run so far.
internal static class Stats {
  public static Book Level = new(), Run = new();
}
