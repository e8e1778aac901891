using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace SemibotStats;

// Only the host keeps books: it sends them to the other players, and each keeps the copy that
// comes in.
internal class Tracker : MonoBehaviour {
  const byte BooksEvent = 117;   // this plug-in's own event code
  internal static Book RemoteLevel = new(), RemoteRun = new();
  internal static bool HasRemote;
  // real time the last copy came
  internal static float RemoteAt;
  float nextSend;

  void Awake() => PhotonNetwork.NetworkingClient.EventReceived += Received;

  // every two seconds, both books as plain data that Photon can carry
  void Update() {
    if (!GameHelper.IsHost || Time.realtimeSinceStartup < nextSend) return;
    nextSend = Time.realtimeSinceStartup + 2;
    PhotonNetwork.RaiseEvent(BooksEvent, new object[] { Pack(Stats.Level), Pack(Stats.Run) },
                             new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
  }

  // a line each: key, name, the five counts, the three sums
  static object[] Pack(Book book) => book.Lines.Select(kv => (object)new object[] {
    kv.Key, kv.Value.Name, new[] { kv.Value.Hits, kv.Value.Broken, kv.Value.Hauled, kv.Value.HpLost, kv.Value.Deaths },
    new[] { kv.Value.DamageMoney, kv.Value.BrokenMoney, kv.Value.HaulMoney } }).ToArray();

  static Book Unpack(object data) {
    Book book = new();
    foreach (object[] l in (object[])data) {
      Line line = book.For((string)l[0], (string)l[1]);
      int[] n = (int[])l[2];
      float[] m = (float[])l[3];
      (line.Hits, line.Broken, line.Hauled, line.HpLost, line.Deaths) = (n[0], n[1], n[2], n[3], n[4]);
      (line.DamageMoney, line.BrokenMoney, line.HaulMoney) = (m[0], m[1], m[2]);
    }
    return book;
  }

  void Received(EventData e) {
    if (e.Code != BooksEvent) return;
    object[] books = (object[])e.CustomData;
    RemoteLevel = Unpack(books[0]);
    RemoteRun = Unpack(books[1]);
    HasRemote = true;
    RemoteAt = Time.realtimeSinceStartup;
  }
}
