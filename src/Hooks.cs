using System;
using System.Collections.Generic;
using HarmonyLib;

namespace SemibotStats;

// The game's events, patched by type and method name, as the books record them. Only the host
// keeps books; every player's game changes level, so every player gets the review.
[HarmonyPatch]
internal static class Hooks {
  // who held each item last; what nobody held is the world's doing
  static readonly Dictionary<object, object> heldBy = new();

  [HarmonyPatch("PhysGrabObject", "GrabStarted"), HarmonyPostfix]
  static void Grabbed(object __instance, object player) => heldBy[__instance] = ReflectionAccess.Get(player, "playerAvatar");

  [HarmonyPatch("PhysGrabObjectImpactDetector", "BreakRPC"), HarmonyPostfix]
  static void Hit(object __instance, float valueLost) {
    if (valueLost > 0) Charge(ReflectionAccess.Get(__instance, "physGrabObject"), l => { l.Hits++; l.DamageMoney += valueLost; });
  }

  // a prefix: the item's value is read before it goes
  [HarmonyPatch("PhysGrabObjectImpactDetector", "DestroyObject"), HarmonyPrefix]
  static void Broken(object __instance) {
    object item = ReflectionAccess.Get(__instance, "physGrabObject");
    float value = Value(item);
    Charge(item, l => { l.Broken++; l.BrokenMoney += value; });
  }

  [HarmonyPatch("ExtractionPoint", "Extract"), HarmonyPrefix]
  static void Hauled(object item) {
    float value = Value(item);
    Charge(item, l => { l.Hauled++; l.HaulMoney += value; });
  }

  [HarmonyPatch("PlayerHealth", "Hurt"), HarmonyPostfix]
  static void Hurt(object __instance, int damage) => Record(ReflectionAccess.Get(__instance, "playerAvatar"), l => l.HpLost += damage);

  [HarmonyPatch("PlayerAvatar", "PlayerDeath"), HarmonyPostfix]
  static void Died(object __instance) => Record(__instance, l => l.Deaths++);

  // Each level gets a new level book, the first level of a run a new run book too; a completed
  // level or a lost run gets its review.
  [HarmonyPatch("RunManager", "ChangeLevel"), HarmonyPostfix]
  static void LevelChanged(object __instance, bool completed, bool failed) {
    if (GameHelper.InLevel) {
      heldBy.Clear();   // a new level has new items
      Stats.Level = new();
      if (ReflectionAccess.Get(__instance, "levelsCompleted") is 0) Stats.Run = new();
    }
    if (completed || failed) Ledger.ShowEndOfRound(failed);
  }

  static float Value(object item) => ReflectionAccess.Get(ReflectionAccess.Get(item, "valuableObject"), "dollarValueCurrent") is float f ? f : 0;

  static void Charge(object item, Action<Line> add) => Record(item != null && heldBy.TryGetValue(item, out object who) ? who : null, add);

  // on the semibot's line, or the world's when there is none, in both books
  static void Record(object avatar, Action<Line> add) {
    if (!GameHelper.IsHost) return;
    string name = ReflectionAccess.Get(avatar, "playerName") as string;
    foreach (Book book in new[] { Stats.Level, Stats.Run })
      add(name == null ? book.For("_world", "NO ONE (enemies / physics)") : book.For(name, name));
  }
}
