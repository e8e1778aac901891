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
  internal bool level, shop;

  // The game starts in its first level.
  public RunManager() => ChangeLevel(false, false);

  // into the next level; or a level completed, on to the shop; or the run lost, back to the start
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void ChangeLevel(bool completed, bool failed) {
    if (failed) levelsCompleted = 0;
    else if (completed) levelsCompleted++;
    level = !completed && !failed;
    shop = completed && !failed;
    // a level takes the cursor back: locked and hidden
    if (level) {
      Cursor.lockState = CursorLockMode.Locked;
      Cursor.visible = false;
    }
  }
}

public static class SemiFunc {
  // which answer this copy of the game gives: the host's, or another player's
  public static bool host = true;

  public static bool IsMasterClientOrSingleplayer() => host;
  public static bool RunIsLevel() => RunManager.instance.level;
  public static bool RunIsShop() => RunManager.instance.shop;
}

public class PlayerAvatar {
  public string playerName;
  public PlayerHealth playerHealth;

  public PlayerAvatar(string name) {
    playerName = name;
    playerHealth = new PlayerHealth { playerAvatar = this };
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void PlayerDeath(int enemyIndex) { }
}

public class PlayerHealth {
  public PlayerAvatar playerAvatar;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Hurt(int damage, bool savingGrace) { }
}

public class PhysGrabber {
  public PlayerAvatar playerAvatar;
}

public class ValuableObject {
  public float dollarValueCurrent;
}

public class PhysGrabObject {
  public ValuableObject valuableObject;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void GrabStarted(PhysGrabber player) { }
}

public class PhysGrabObjectImpactDetector {
  public PhysGrabObject physGrabObject;

  // an impact that cost the item some of its value
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void BreakRPC(float valueLost) => physGrabObject.valuableObject.dollarValueCurrent -= valueLost;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void DestroyObject() { }
}

public class ExtractionPoint {
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Extract(PhysGrabObject item) { }
}
