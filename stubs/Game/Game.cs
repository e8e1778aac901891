/*
 * A stand-in for the game, not the game: the classes, fields and methods that the plug-in reads,
 * calls or patches by name, each doing just enough of the game's work for the plug-in's hooks.
 * Patched methods are never inlined, so a caller that was compiled first still goes through them.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class RunManager {
  public static RunManager instance;
  public int levelsCompleted;
  internal bool level = true, shop;

  // The game keeps the cursor locked and hidden.
  public RunManager() {
    Cursor.lockState = CursorLockMode.Locked;
    Cursor.visible = false;
  }
}

public static class SemiFunc {
  // which answer this copy of the game gives: the host's, or another player's
  public static bool host = true;

  public static bool IsMasterClientOrSingleplayer() => host;
  public static bool RunIsLevel() => RunManager.instance.level;
  public static bool RunIsShop() => RunManager.instance.shop;
}
