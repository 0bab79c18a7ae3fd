// Part of the stand-in for the Unity engine: the legacy Network API, DISCONNECTED for now (no transport yet).
//
// A transport would set Network.peerType / player / connections, carry NetworkView.RPC calls for the
// modes that reach other peers (see Network.Send), call OnSerializeNetworkView with a BitStream, and
// raise the network messages through Engine.Broadcast (OnPlayerConnected, OnConnectedToServer, ...).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3,
    }

    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6,
    }

    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed = 15,
        CreateSocketOrThreadFailure = -2,
    }

    public enum NetworkDisconnection
    {
        Disconnected = 19,
        LostConnection = 20,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPCAttribute : Attribute
    {
    }

    // A peer; ToString gives its number (0 is the server, and this peer while disconnected).
    public struct NetworkPlayer
    {
        internal readonly int index;
        private readonly string ip;
        private readonly int portNumber;

        internal NetworkPlayer(int index, string ip, int port)
        {
            this.index = index;
            this.ip = ip;
            portNumber = port;
        }

        public string ipAddress => ip ?? "";
        public int port => portNumber;

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.index == b.index;
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.index != b.index;
        public override bool Equals(object other) => other is NetworkPlayer p && p.index == index;
        public override int GetHashCode() => index;
        public override string ToString() => index.ToString();
    }

    public struct NetworkViewID
    {
        internal readonly int id;
        private readonly NetworkPlayer ownerPlayer;

        internal NetworkViewID(int id, NetworkPlayer owner)
        {
            this.id = id;
            ownerPlayer = owner;
        }

        public NetworkPlayer owner => ownerPlayer;

        public static bool operator ==(NetworkViewID a, NetworkViewID b) => a.id == b.id;
        public static bool operator !=(NetworkViewID a, NetworkViewID b) => a.id != b.id;
        public override bool Equals(object other) => other is NetworkViewID v && v.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => "AllocatedID: " + id;
    }

    public struct NetworkMessageInfo
    {
        public NetworkPlayer sender { get; internal set; }
        public double timestamp { get; internal set; }
    }

    // Values written in order by the sender's OnSerializeNetworkView and read back in order by the receiver's.
    public class BitStream
    {
        internal readonly List<object> values;
        private int next;

        internal BitStream(bool writing, List<object> values)
        {
            isWriting = writing;
            this.values = values;
        }

        public bool isWriting { get; }
        public bool isReading => !isWriting;

        public void Serialize(ref bool value) { Pass(ref value); }
        public void Serialize(ref int value) { Pass(ref value); }
        public void Serialize(ref float value) { Pass(ref value); }
        public void Serialize(ref Vector3 value) { Pass(ref value); }
        public void Serialize(ref Quaternion value) { Pass(ref value); }

        private void Pass<T>(ref T value)
        {
            if (isWriting)
                values.Add(value);
            else if (next < values.Count)
                value = (T)values[next++];
        }
    }

    public static class Network
    {
        private static int lastViewId;

        public static NetworkPeerType peerType { get; internal set; }
        public static bool isServer => peerType == NetworkPeerType.Server;
        public static bool isClient => peerType == NetworkPeerType.Client;

        // This peer.
        public static NetworkPlayer player { get; internal set; } = new NetworkPlayer(0, "127.0.0.1", 0);

        // The other peers (none while disconnected).
        public static NetworkPlayer[] connections => new NetworkPlayer[0];

        // Not available yet: there is no transport.
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            return NetworkConnectionError.CreateSocketOrThreadFailure;
        }

        // Not available yet: there is no transport.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            return NetworkConnectionError.ConnectionFailed;
        }

        public static void Disconnect(int timeout = 200)
        {
            if (peerType == NetworkPeerType.Disconnected)
                return;
            peerType = NetworkPeerType.Disconnected;
            Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        // Instantiates here (and, with a transport, on the other peers); the clone's NetworkViews get new ids.
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            return Object.Instantiate(prefab, position, rotation);
        }

        public static void RemoveRPCsInGroup(int group)
        {
        }

        internal static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID(++lastViewId, player);
        }

        // Where a transport sends an RPC to the peers that mode reaches besides this one.
        internal static void Send(NetworkView view, string name, RPCMode mode, object[] args)
        {
        }

        internal static void ResetState()
        {
            peerType = NetworkPeerType.Disconnected;
            player = new NetworkPlayer(0, "127.0.0.1", 0);
            lastViewId = 0;
        }
    }

    public class NetworkView : Behaviour
    {
        private NetworkViewID id = Network.AllocateViewID();
        private HashSet<NetworkPlayer> outOfScope = new HashSet<NetworkPlayer>();

        public NetworkViewID viewID
        {
            get { return id; }
            set { id = value; }
        }

        public bool isMine => Network.peerType == NetworkPeerType.Disconnected || id.owner == Network.player;

        // Calls the [RPC] method named name on this object's scripts when mode includes this peer.
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Network.Send(this, name, mode, args);
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered)
                Receive(name, args, Network.player);
        }

        // Whether the player gets this view's state updates and RPCs.
        public bool SetScope(NetworkPlayer player, bool relevancy)
        {
            if (relevancy)
                outOfScope.Remove(player);
            else
                outOfScope.Add(player);
            return true;
        }

        internal bool InScope(NetworkPlayer player) => !outOfScope.Contains(player);

        // Runs an RPC on every script of this object that declares it with [RPC].
        internal void Receive(string name, object[] args, NetworkPlayer sender)
        {
            bool found = false;
            foreach (Component c in gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                    continue;
                MethodInfo m = FindRpc(mb.GetType(), name);
                if (m == null)
                    continue;
                found = true;
                object[] callArgs = args;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
                {
                    callArgs = new object[args.Length + 1];
                    args.CopyTo(callArgs, 0);
                    callArgs[args.Length] = new NetworkMessageInfo { sender = sender, timestamp = Time.time };
                }
                try
                {
                    m.Invoke(mb, callArgs);
                }
                catch (Exception e)
                {
                    Engine.Error("RPC " + mb.GetType().Name + "." + name, e);
                }
            }
            if (!found)
                Engine.Write("error: RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
        }

        private static MethodInfo FindRpc(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.IsDefined(typeof(RPCAttribute), false))
                        return m;
            return null;
        }

        internal override void OnCloned(Component original)
        {
            id = Network.AllocateViewID();
            outOfScope = new HashSet<NetworkPlayer>();
        }
    }
}
