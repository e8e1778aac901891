using UnityEngine;

namespace SemibotStats;

// The host's books as the other players hold them.
internal class Tracker : MonoBehaviour {
  internal static Book RemoteLevel = new(), RemoteRun = new();
  internal static bool HasRemote;
  // real time the last copy came
  internal static float RemoteAt;
}
