// Part of the stand-in for the Unity engine: the legacy Network API, over real TCP on the loopback address.
//
// A star: clients connect to the server. The server runs what a client sends it and passes a client's Others / All
// RPCs, its Network.Instantiate and the state of its views on to the other clients. Socket threads only queue what
// they read; Engine.Frame calls Network.Poll, which (while this peer is a server, a client or connecting) first waits
// so that game time does not outrun the wall clock, then handles the queue on the loop's thread (the network
// messages go out through Engine.Broadcast) and sends the state of the views this peer owns.
//
// View IDs. A NetworkView made while a scene is being built gets  level index * 10000 + n  (n counts that level's
// views in creation order from 1) and is owned by the server: every peer builds the same scenes in the same order, so
// a scene's view, and one kept across levels like the Multiplayer Manager's from the logo scene, has the same ID on
// every peer. Any other view gets  (owner + 1) * 10000000 + n  from this process's count, owned by this peer, and a
// clone made by Network.Instantiate takes on every peer the IDs its maker chose.
//
// Prefabs. Network.Instantiate sends the name of the prefab's object; the other peers clone the prefab
// (Engine.Prefab) of that name, or else any object of that name (a template held by a scene).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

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
        // The messages between peers: a byte for the kind, then its fields.
        private const byte Welcome = 1, Call = 2, Spawn = 3, State = 4, DropGroup = 5, Bye = 6, DropOwner = 7;
        private const int SceneIds = 10000, OwnerIds = 10000000;

        // One TCP connection: a client's to the server, or the server's to one client.
        private class Link
        {
            internal TcpClient tcp;
            internal NetworkPlayer player;      // the peer at the other end
            internal bool bye;                  // the server said it is disconnecting
            internal readonly BlockingCollection<byte[]> outgoing = new BlockingCollection<byte[]>();
        }

        // What a socket thread read: a message as sent (length first), an accepted connection, or (data null) the end.
        private class Arrival
        {
            internal int session;
            internal Link link;
            internal byte[] data;
            internal bool accepted;
        }

        private static readonly ConcurrentQueue<Arrival> arrivals = new ConcurrentQueue<Arrival>();
        private static int session;             // arrivals from an earlier connection are dropped
        private static TcpListener listener;
        private static Link server;             // a client's link
        private static readonly List<Link> clients = new List<Link>();      // the server's links
        private static readonly List<Kept> buffer = new List<Kept>();

        // A buffered message, by group and the player it came from.
        private class Kept
        {
            internal int group;
            internal NetworkPlayer sender;
            internal byte[] data;
        }
        private static int maxConnections;
        private static int lastPlayer;
        private static int lastViewId;
        private static int sceneViews;
        private static object sceneBuild;
        private static readonly Queue<NetworkViewID> givenIds = new Queue<NetworkViewID>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double due;
        private static int frames;

        public static NetworkPeerType peerType { get; internal set; }
        public static bool isServer => peerType == NetworkPeerType.Server;
        public static bool isClient => peerType == NetworkPeerType.Client;

        // While false, what arrives waits in the queue (a game turns it off across a level load).
        public static bool isMessageQueueRunning { get; set; } = true;

        // This peer.
        public static NetworkPlayer player { get; internal set; } = new NetworkPlayer(0, "127.0.0.1", 0);

        // The server's clients; a client's server.
        public static NetworkPlayer[] connections
        {
            get
            {
                if (isClient)
                    return new[] { server.player };
                return isServer ? clients.ConvertAll(c => c.player).ToArray() : new NetworkPlayer[0];
            }
        }

        // Listens on the loopback address; at most connections clients.
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            // useNat is ignored, and the socket listens only on the loopback address. Unity
            // listens on all interfaces and can use NAT punchthrough when useNat is true.
            var socket = new TcpListener(IPAddress.Loopback, listenPort);
            try
            {
                socket.Start();
            }
            catch (SocketException)
            {
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            listener = socket;
            maxConnections = connections;
            peerType = NetworkPeerType.Server;
            player = new NetworkPlayer(0, "127.0.0.1", ((IPEndPoint)socket.LocalEndpoint).Port);
            int s = session;
            Background(() =>
            {
                while (true)
                {
                    var link = new Link { tcp = socket.AcceptTcpClient() };
                    arrivals.Enqueue(new Arrival { session = s, link = link, accepted = true });
                    Open(link, s);
                }
            });
            return NetworkConnectionError.NoError;
        }

        // Connects in the background: OnConnectedToServer, or OnFailedToConnect, comes on a later frame.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            peerType = NetworkPeerType.Connecting;
            var link = new Link { tcp = new TcpClient(), player = new NetworkPlayer(0, IP, remotePort) };
            server = link;
            int s = session;
            Background(() =>
            {
                try
                {
                    link.tcp.Connect(IP, remotePort);
                }
                catch (Exception)
                {
                    arrivals.Enqueue(new Arrival { session = s, link = link });
                    return;
                }
                Open(link, s);
            });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(int timeout = 200)
        {
            // This stub ignores timeout and closes at once. Unity uses it to limit how long it
            // waits while notifying the connected peers of the disconnect.
            NetworkPeerType was = peerType;
            Close();
            if (was == NetworkPeerType.Server || was == NetworkPeerType.Client)
                Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        // Instantiates here and on the other peers (and on those who join later, until its group is removed).
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            GameObject source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source is null || !(isServer || isClient))
                return Object.Instantiate(prefab, position, rotation);
            var w = Message(Spawn);
            w.Write(source.name);
            WriteValue(w, position);
            WriteValue(w, rotation);
            w.Write(group);
            int count = CountViews(source);
            w.Write(count);
            for (int i = 0; i < count; i++)
            {
                NetworkViewID id = AllocateViewID();
                givenIds.Enqueue(id);
                WriteValue(w, id);
            }
            byte[] data = Bytes(w);
            if (isClient)
                Send(server, data);
            else
                Pass(data, group, null, null);
            try
            {
                return Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                givenIds.Clear();
            }
        }

        public static void RemoveRPCsInGroup(int group)
        {
            if (isServer)
                buffer.RemoveAll(entry => entry.group == group);
            else if (isClient)
            {
                var w = Message(DropGroup);
                w.Write(group);
                Send(server, Bytes(w));
            }
        }

        // The buffered messages that came from the player (the server's call).
        public static void RemoveRPCs(NetworkPlayer sender)
        {
            if (isServer)
                buffer.RemoveAll(entry => entry.sender == sender);
        }

        // The objects whose views the player owns, here and, from the server, on every client.
        public static void DestroyPlayerObjects(NetworkPlayer owner)
        {
            foreach (NetworkView view in Engine.Components<NetworkView>())
                if (view.viewID.owner == owner && !view.transform.Root.gameObject.isPrefab)
                    Object.Destroy(view.gameObject);
            if (isServer)
            {
                var w = Message(DropOwner);
                WritePlayer(w, owner);
                Pass(Bytes(w), -1, null, null);
            }
        }

        // A scene's views: level index * 10000 + their order in the build; others: a new ID owned by this peer.
        internal static NetworkViewID NewViewID()
        {
            if (Engine.built == null)
                return AllocateViewID();
            if (!ReferenceEquals(sceneBuild, Engine.built))
            {
                sceneBuild = Engine.built;
                sceneViews = 0;
            }
            return new NetworkViewID(Application.loadedLevel * SceneIds + ++sceneViews, new NetworkPlayer(0, "127.0.0.1", 0));
        }

        // A clone's view: the ID Network.Instantiate chose for it, else a new one.
        internal static NetworkViewID CloneViewID()
        {
            return givenIds.Count > 0 ? givenIds.Dequeue() : AllocateViewID();
        }

        internal static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID((player.index + 1) * OwnerIds + ++lastViewId, player);
        }

        // Sends an RPC to the peers that mode reaches besides this one (a server's Server RPC runs only here).
        internal static void Send(NetworkView view, string name, RPCMode mode, object[] args)
        {
            if (!(isServer || isClient) || isServer && mode == RPCMode.Server)
                return;
            var w = Message(Call);
            WritePlayer(w, player);
            WriteValue(w, view.viewID);
            w.Write(name);
            w.Write((byte)mode);
            try
            {
                WriteValues(w, args);
            }
            catch (ArgumentException e)
            {
                Engine.Write("error: RPC " + name + ": " + e.Message);
                return;
            }
            if (isClient)
                Send(server, Bytes(w));
            else
                Pass(Bytes(w), Buffered(mode) ? 0 : -1, null, view);
        }

        // Called by Engine.Frame: keeps to the wall clock, handles what arrived, sends the state of this peer's views.
        internal static void Poll()
        {
            if (peerType == NetworkPeerType.Disconnected)
                return;
            double now = clock.Elapsed.TotalSeconds;
            if (due > now)
                Thread.Sleep(TimeSpan.FromSeconds(due - now));
            due = Math.Max(due, now) + 0.02;
            while (isMessageQueueRunning && arrivals.TryDequeue(out Arrival a))
                if (a.session != session && a.accepted)
                    a.link.outgoing.CompleteAdding();   // came as the server closed
                else if (a.session == session)
                {
                    try
                    {
                        Handle(a);
                    }
                    catch (Exception e)
                    {
                        Engine.Error("Network", e);
                    }
                }
            if (++frames % 3 == 0)
                SendState();
        }

        internal static void ResetState()
        {
            Close();
            isMessageQueueRunning = true;
            lastPlayer = 0;
            lastViewId = 0;
            sceneBuild = null;
        }

        // ---- connections ----

        private static void Background(Action work)
        {
            new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception)
                {
                    // the socket was closed
                }
            }) { IsBackground = true }.Start();
        }

        // Starts a connected link's writer and reader.
        private static void Open(Link link, int s)
        {
            link.tcp.NoDelay = true;
            NetworkStream stream = link.tcp.GetStream();
            Background(() =>
            {
                foreach (byte[] data in link.outgoing.GetConsumingEnumerable())
                    stream.Write(data, 0, data.Length);
                link.tcp.Client.Shutdown(SocketShutdown.Send);
            });
            Background(() =>
            {
                try
                {
                    while (true)
                    {
                        var head = new byte[4];
                        stream.ReadExactly(head, 0, 4);
                        byte[] data = new byte[BitConverter.ToInt32(head, 0) + 4];
                        head.CopyTo(data, 0);
                        stream.ReadExactly(data, 4, data.Length - 4);
                        arrivals.Enqueue(new Arrival { session = s, link = link, data = data });
                    }
                }
                catch (Exception)
                {
                    // closed
                }
                arrivals.Enqueue(new Arrival { session = s, link = link });
                link.outgoing.CompleteAdding();
                link.tcp.Close();
            });
        }

        private static void Send(Link link, byte[] data)
        {
            try
            {
                link.outgoing.Add(data);
            }
            catch (InvalidOperationException)
            {
                // the link is closing
            }
        }

        // Back to disconnected: the server says goodbye to its clients; later arrivals are dropped.
        private static void Close()
        {
            session++;
            listener?.Stop();
            listener = null;
            foreach (Link link in clients)
            {
                Send(link, Bytes(Message(Bye)));
                link.outgoing.CompleteAdding();
            }
            clients.Clear();
            if (server != null)
            {
                server.outgoing.CompleteAdding();
                if (peerType == NetworkPeerType.Connecting)
                    server.tcp.Close();
            }
            server = null;
            buffer.Clear();
            givenIds.Clear();
            peerType = NetworkPeerType.Disconnected;
            player = new NetworkPlayer(0, "127.0.0.1", 0);
        }

        private static void Handle(Arrival a)
        {
            if (a.accepted)
            {
                Accept(a.link);
                return;
            }
            if (a.data == null)
            {
                Lost(a.link);
                return;
            }
            var r = new BinaryReader(new MemoryStream(a.data));
            r.ReadInt32();
            switch (r.ReadByte())
            {
                case Welcome:
                    player = ReadPlayer(r);
                    peerType = NetworkPeerType.Client;
                    Engine.Broadcast("OnConnectedToServer");
                    break;
                case Bye:
                    a.link.bye = true;
                    break;
                case DropGroup:
                    RemoveRPCsInGroup(r.ReadInt32());
                    break;
                case DropOwner:
                    DestroyPlayerObjects(ReadPlayer(r));
                    break;
                case Call:
                    ReceiveCall(a, r);
                    break;
                case Spawn:
                    ReceiveSpawn(a, r);
                    break;
                case State:
                    ReceiveState(a, r);
                    break;
            }
        }

        private static void Accept(Link link)
        {
            if (clients.Count >= maxConnections)
            {
                link.outgoing.CompleteAdding();
                return;
            }
            var end = (IPEndPoint)link.tcp.Client.RemoteEndPoint;
            link.player = new NetworkPlayer(++lastPlayer, end.Address.ToString(), end.Port);
            clients.Add(link);
            var w = Message(Welcome);
            WritePlayer(w, link.player);
            Send(link, Bytes(w));
            foreach (Kept entry in buffer)
                Send(link, entry.data);
            Engine.Broadcast("OnPlayerConnected", link.player);
        }

        private static void Lost(Link link)
        {
            if (isServer && clients.Remove(link))
                Engine.Broadcast("OnPlayerDisconnected", link.player);
            else if (link == server && peerType == NetworkPeerType.Connecting)
            {
                Close();
                Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            }
            else if (link == server)
            {
                Close();
                Engine.Broadcast("OnDisconnectedFromServer", link.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
            }
        }

        // The server passes a message on to its clients but the one it came from (and those out of the view's scope),
        // keeping it for later joiners when group >= 0.
        private static void Pass(byte[] data, int group, Link from, NetworkView view)
        {
            foreach (Link link in clients)
                if (link != from && (view == null || view.InScope(link.player)))
                    Send(link, data);
            if (group >= 0)
                buffer.Add(new Kept { group = group, sender = from?.player ?? player, data = data });
        }

        private static bool Buffered(RPCMode mode) => mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered;

        private static void ReceiveCall(Arrival a, BinaryReader r)
        {
            NetworkPlayer sender = ReadPlayer(r);
            var id = (NetworkViewID)ReadValue(r);
            string name = r.ReadString();
            var mode = (RPCMode)r.ReadByte();
            object[] args = ReadValues(r);
            NetworkView view = FindView(id);
            if (isServer && mode != RPCMode.Server)
                Pass(a.data, Buffered(mode) ? 0 : -1, a.link, view);
            if (view != null)
                view.Receive(name, args, sender);
            else
                Engine.Write("warning: RPC " + name + ": no view " + id);
        }

        private static void ReceiveSpawn(Arrival a, BinaryReader r)
        {
            string name = r.ReadString();
            var position = (Vector3)ReadValue(r);
            var rotation = (Quaternion)ReadValue(r);
            int group = r.ReadInt32();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
                givenIds.Enqueue((NetworkViewID)ReadValue(r));
            if (isServer)
                Pass(a.data, group, a.link, null);
            GameObject prefab = null;
            foreach (GameObject go in Engine.objects)
                if (go.name == name && (prefab is null || go.isPrefab && !prefab.isPrefab))
                    prefab = go;
            try
            {
                if (prefab is null)
                    Engine.Write("error: Network.Instantiate: no prefab named " + name);
                else
                    Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                givenIds.Clear();
            }
        }

        private static void ReceiveState(Arrival a, BinaryReader r)
        {
            NetworkPlayer sender = ReadPlayer(r);
            var id = (NetworkViewID)ReadValue(r);
            var values = new List<object>(ReadValues(r));
            NetworkView view = FindView(id);
            if (isServer)
                Pass(a.data, -1, a.link, view);
            if (view != null && !view.isMine && view.isActiveAndEnabled)
                Serialize(view, new BitStream(false, values), sender);
        }

        // OnSerializeNetworkView of the views this peer owns, to the peers in their scope.
        private static void SendState()
        {
            foreach (NetworkView view in Engine.Components<NetworkView>())
            {
                if (!view.isMine || !view.isActiveAndEnabled)
                    continue;
                var stream = new BitStream(true, new List<object>());
                Serialize(view, stream, player);
                if (stream.values.Count == 0)
                    continue;
                var w = Message(State);
                WritePlayer(w, player);
                WriteValue(w, view.viewID);
                WriteValues(w, stream.values.ToArray());
                if (isClient)
                    Send(server, Bytes(w));
                else
                    Pass(Bytes(w), -1, null, view);
            }
        }

        private static void Serialize(NetworkView view, BitStream stream, NetworkPlayer sender)
        {
            var info = new NetworkMessageInfo { sender = sender, timestamp = Time.time };
            foreach (Component c in view.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    Engine.Call(mb, "OnSerializeNetworkView", stream, info);
        }

        private static NetworkView FindView(NetworkViewID id)
        {
            foreach (NetworkView view in Engine.Components<NetworkView>())
                if (view.viewID == id && !view.transform.Root.gameObject.isPrefab)
                    return view;
            return null;
        }

        // The views Instantiate will clone (each clone's view takes the next given ID, in the same order everywhere).
        private static int CountViews(GameObject go)
        {
            int count = go.GetComponents<NetworkView>().Length;
            foreach (Transform child in go.transform.childList)
                count += CountViews(child.gameObject);
            return count;
        }

        // ---- the wire ----

        private static BinaryWriter Message(byte kind)
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write(0);     // the length, filled in by Bytes
            w.Write(kind);
            return w;
        }

        private static byte[] Bytes(BinaryWriter w)
        {
            byte[] data = ((MemoryStream)w.BaseStream).ToArray();
            BitConverter.GetBytes(data.Length - 4).CopyTo(data, 0);
            return data;
        }

        private static void WritePlayer(BinaryWriter w, NetworkPlayer p)
        {
            w.Write(p.index);
            w.Write(p.ipAddress);
            w.Write(p.port);
        }

        private static NetworkPlayer ReadPlayer(BinaryReader r)
        {
            return new NetworkPlayer(r.ReadInt32(), r.ReadString(), r.ReadInt32());
        }

        private static void WriteValues(BinaryWriter w, object[] values)
        {
            w.Write(values.Length);
            foreach (object value in values)
                WriteValue(w, value);
        }

        private static object[] ReadValues(BinaryReader r)
        {
            var values = new object[r.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
                values[i] = ReadValue(r);
            return values;
        }

        // RPC arguments and state: a byte for the type, then the value.
        private static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case int i: w.Write((byte)0); w.Write(i); break;
                case float f: w.Write((byte)1); w.Write(f); break;
                case string s: w.Write((byte)2); w.Write(s); break;
                case bool b: w.Write((byte)3); w.Write(b); break;
                case Vector3 v: w.Write((byte)4); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion q: w.Write((byte)5); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case NetworkPlayer p: w.Write((byte)6); WritePlayer(w, p); break;
                case NetworkViewID id: w.Write((byte)7); w.Write(id.id); WritePlayer(w, id.owner); break;
                default: throw new ArgumentException("cannot send " + (value == null ? "null" : value.GetType().Name));
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return r.ReadInt32();
                case 1: return r.ReadSingle();
                case 2: return r.ReadString();
                case 3: return r.ReadBoolean();
                case 4: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 5: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 6: return ReadPlayer(r);
                default: return new NetworkViewID(r.ReadInt32(), ReadPlayer(r));
            }
        }
    }

    public class NetworkView : Behaviour
    {
        private NetworkViewID id = Network.NewViewID();
        private HashSet<NetworkPlayer> outOfScope = new HashSet<NetworkPlayer>();

        public NetworkViewID viewID
        {
            get { return id; }
            set { id = value; }
        }

        public bool isMine => Network.peerType == NetworkPeerType.Disconnected || id.owner == Network.player;

        // Calls the [RPC] method named name on this object's scripts on the peers mode reaches (Server is the server,
        // Others every peer but this one, All every peer).
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Network.Send(this, name, mode, args);
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer)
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
            id = Network.CloneViewID();
            outOfScope = new HashSet<NetworkPlayer>();
        }
    }
}
