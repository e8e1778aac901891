/*
 * A stand-in for Photon, which carries events between the players' games. RaiseEvent hands the
 * event to every EventReceived listener in this process (the stand-in plays the network) and, as
 * Photon does, refuses content that it could not carry.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace ExitGames.Client.Photon {
  public class EventData {
    public byte Code;
    public object CustomData;
  }

  public struct SendOptions {
    public static readonly SendOptions SendReliable = new();
  }
}

namespace Photon.Realtime {
  public enum ReceiverGroup { Others }

  public class RaiseEventOptions {
    public ReceiverGroup Receivers;
  }

  public class LoadBalancingClient {
    public event Action<EventData> EventReceived;
    internal void Deliver(EventData e) => EventReceived?.Invoke(e);
  }
}

namespace Photon.Pun {
  public static class PhotonNetwork {
    public static LoadBalancingClient NetworkingClient { get; } = new();

    public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions options, SendOptions sendOptions) {
      if (!Carried(eventContent)) throw new ArgumentException("Photon cannot carry this content: " + eventContent);
      NetworkingClient.Deliver(new EventData { Code = eventCode, CustomData = eventContent });
      return true;
    }

    // numbers, strings, booleans, and arrays of them at any depth
    static bool Carried(object o) =>
      o is null or bool or byte or short or int or long or float or double or string || o is Array a && a.Cast<object>().All(Carried);
  }
}
