using System;
using HarmonyLib;

namespace SemibotStats;

// The game is reached by name only, so a change in it leaves nulls here rather than a crash.
internal static class ReflectionAccess {
  // The game's singleton, kept in its type's static `instance`.
  public static object Instance(string type) =>
    AccessTools.TypeByName(type) is Type t ? AccessTools.Field(t, "instance")?.GetValue(null) : null;

  public static object Get(object o, string member) {
    if (o == null) return null;
    Type t = o.GetType();
    return AccessTools.Field(t, member) is { } f ? f.GetValue(o) : AccessTools.Property(t, member)?.GetValue(o, null);
  }

  public static object CallStatic(string type, string method) =>
    AccessTools.TypeByName(type) is Type t ? AccessTools.Method(t, method)?.Invoke(null, null) : null;
}

internal static class GameHelper {
  public static bool IsHost => ReflectionAccess.CallStatic("SemiFunc", "IsMasterClientOrSingleplayer") is true;
  public static bool InLevel => ReflectionAccess.CallStatic("SemiFunc", "RunIsLevel") is true;
}
