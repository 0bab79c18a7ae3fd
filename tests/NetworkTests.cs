// The legacy networking between two processes: this test process is one peer, `dotnet Tests.dll` (NetPeer) the other.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests
{
	[Fact]
	public void AClientConnectsAndAnRpcGoesToTheServerAndBack()
	{
		int port = Play.FreePort();
		using (PeerProcess server = Peer("server " + port))
		{
			NetworkView view = NetProbe.Attach();
			// WaitReal: the other process runs on the wall clock.
			Play.WaitReal(() => server.Saw("server NoError"));
			Assert.Equal(NetworkConnectionError.NoError, Network.Connect("127.0.0.1", port));
			Play.WaitReal(() => NetProbe.heard.Contains("OnConnectedToServer 1") && server.Saw("OnPlayerConnected 1"));
			Assert.True(Network.isClient);
			// The client sees only the server, whose player is "0". The client itself is 1.
			Assert.Equal("0", Network.connections[0].ToString());

			object[] ping = NetProbe.Ping(view, RPCMode.Server);
			Play.WaitReal(() => NetProbe.pong != null && server.Saw("Ping from 1"));
			// Pong sends back all eight arguments, so each type must survive the round trip both
			// ways.
			Assert.Equal(ping, NetProbe.pong);

			Network.Disconnect();
			Play.WaitReal(() => server.Saw("OnPlayerDisconnected 1"));
			Assert.Contains("OnDisconnectedFromServer Disconnected", NetProbe.heard);
		}
	}

	[Fact]
	public void ConnectingWhereNobodyListensFails()
	{
		NetProbe.Attach();
		Network.Connect("127.0.0.1", Play.FreePort());
		Play.WaitReal(() => NetProbe.heard.Contains("OnFailedToConnect ConnectionFailed"), 5);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
	}

	[Fact]
	public void ALateJoinerGetsTheBufferedInstantiatesButNotARemovedGroup()
	{
		NetProbe.Attach();
		int port = Play.FreePort();
		Network.InitializeServer(4, port, false);
		Text prefab = Play.Get<MainMenu>().serverRow;
		NetworkViewID dropped = ((Text)Network.Instantiate(prefab, Vector3.zero, Quaternion.identity, 1)).GetComponent<NetworkView>().viewID;
		NetworkViewID kept = ((Text)Network.Instantiate(prefab, Vector3.zero, Quaternion.identity, 2)).GetComponent<NetworkView>().viewID;
		Assert.NotEqual(dropped, kept);
		// The buffered Instantiate in group 1 is removed before anyone joins, so the late client
		// must get only the group 2 row.
		Network.RemoveRPCsInGroup(1);
		using (PeerProcess client = Peer("connect " + port))
		{
			// "False" is expected because the row was instantiated by the server and is not owned
			// by the client.
			Play.WaitReal(() => client.Saw("spawned " + kept + " False"));
			Assert.False(client.Saw("spawned " + dropped + " False"));
		}
	}

	[Fact]
	public void AClientsOthersReachesTheServerAndTheOtherClientsOnly()
	{
		NetProbe.Attach();
		int port = Play.FreePort();
		Network.InitializeServer(4, port, false);
		using (PeerProcess a = Peer("connect " + port))
		{
			Play.WaitReal(() => a.Saw("OnConnectedToServer 1"));
			using (PeerProcess b = Peer("connect " + port))
			{
				Play.WaitReal(() => b.Saw("OnConnectedToServer 2"));
				// From client a, Others reaches this server and b but not a. The server then Pongs
				// to its own others, a and b.
				a.Send("ping Others");
				Play.WaitReal(() => b.Saw("Ping from 1") && a.Saw("Pong"));     // the server's answer, after any relay to a
				Assert.Contains("Ping from 1", NetProbe.heard);
				Assert.False(a.Saw("Ping from 1"));
			}
		}
	}

	[Fact]
	public void StateGoesOnlyToThePlayersInTheViewsScope()
	{
		NetworkView view = NetProbe.Attach();
		int port = Play.FreePort();
		Network.InitializeServer(4, port, false);
		using (PeerProcess client = Peer("connect " + port))
		{
			Play.WaitReal(() => NetProbe.heard.Contains("OnPlayerConnected 1"));
			NetProbe probe = view.GetComponent<NetProbe>();
			probe.state = 7;
			Play.WaitReal(() => client.Saw("state 7"));
			// Out of scope, client 0 gets no state from this view. The 0.3 s of real frames gives
			// state 8 a chance to be sent.
			view.SetScope(Network.connections[0], false);
			probe.state = 8;
			Stopwatch clock = Stopwatch.StartNew();
			Engine.Run(0.3f);
			Assert.True(clock.Elapsed.TotalSeconds > 0.25);    // connected, the loop keeps to the wall clock
			view.SetScope(Network.connections[0], true);
			probe.state = 9;
			Play.WaitReal(() => client.Saw("state 9"));
			// State 9 arrives, but 8, set while out of scope, never does.
			Assert.False(client.Saw("state 8"));
		}
	}

	// The other peer's process (NetPeer) started with one of its commands.
	static PeerProcess Peer(string command)
	{
		PeerProcess peer = new PeerProcess(typeof(NetPeer).Assembly.Location);
		peer.Send(command);
		return peer;
	}
}

// The other peer: the game to its main menu with the probes attached, then, from stdin, `server <port>`,
// `connect <port>`, `ping <RPCMode>`; prints the engine's log. Ends when stdin closes.
public static class NetPeer
{
	public static void Main()
	{
		Engine.Log += Console.WriteLine;
		NetworkView view = NetProbe.Attach();
		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		// ReadLine blocks, so it runs off the frame loop. As a background thread it does not keep
		// the process alive, and end of input queues "quit".
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Enqueue(line);
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();
		while (true)
		{
			while (commands.TryDequeue(out string command))
			{
				string[] words = command.Split(' ');
				if (words[0] == "quit")
					return;
				if (words[0] == "server")
					Console.WriteLine("server " + Network.InitializeServer(4, int.Parse(words[1]), false));
				if (words[0] == "connect")
					Network.Connect("127.0.0.1", int.Parse(words[1]));
				if (words[0] == "ping")
					NetProbe.Ping(view, (RPCMode)Enum.Parse(typeof(RPCMode), words[1]));
			}
			Engine.Frame();
			// Sleeps only while disconnected. While connected, frames run back to back.
			if (Network.peerType == NetworkPeerType.Disconnected)
				Thread.Sleep(20);
		}
	}
}

// Put on the Multiplayer Manager (whose scene NetworkView has the same ID on every peer): says what the network
// tells it, answers a Ping on the server with a Pong to the others, and syncs state from its owner.
public class NetProbe : MonoBehaviour
{
	public static List<string> heard = new List<string>();
	public static object[] pong;
	public int state;

	// The main menu, the probe on the Multiplayer Manager, and a NetworkView and a SpawnProbe on the server row prefab.
	public static NetworkView Attach()
	{
		Play.ToMainMenu();
		heard.Clear();
		pong = null;
		GameObject manager = GameObject.FindGameObjectWithTag("Multiplayer Manager");
		manager.AddComponent<NetProbe>();
		GameObject row = Play.Get<MainMenu>().serverRow.gameObject;
		row.AddComponent<NetworkView>();
		row.AddComponent<SpawnProbe>();
		return manager.GetComponent<NetworkView>();
	}

	public static void Say(string line)
	{
		heard.Add(line);
		Debug.Log(line);
	}

	public static object[] Ping(NetworkView view, RPCMode mode)
	{
		// One value of each type the RPC carries: int, float, string, bool, Vector3, Quaternion,
		// NetworkPlayer, NetworkViewID.
		object[] args = { 7, 2.5f, "hi", true, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), Network.player, view.viewID };
		view.RPC("Ping", mode, args);
		return args;
	}

	[RPC]
	void Ping(int i, float f, string s, bool b, Vector3 v, Quaternion q, NetworkPlayer p, NetworkViewID id, NetworkMessageInfo info)
	{
		Say("Ping from " + info.sender);
		// Only the server answers, so a Ping relayed to a client gets no Pong from it.
		if (Network.isServer)
			GetComponent<NetworkView>().RPC("Pong", RPCMode.Others, i, f, s, b, v, q, p, id);
	}

	[RPC]
	void Pong(int i, float f, string s, bool b, Vector3 v, Quaternion q, NetworkPlayer p, NetworkViewID id)
	{
		pong = new object[] { i, f, s, b, v, q, p, id };
		Say("Pong");
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Serialize writes the value when sending and overwrites it when reading. A read is
		// reported only on a change, not on every tick.
		int value = state;
		stream.Serialize(ref value);
		if (stream.isReading && value != state)
			Say("state " + (state = value));
	}

	void OnConnectedToServer() { Say("OnConnectedToServer " + Network.player); }
	void OnPlayerConnected(NetworkPlayer player) { Say("OnPlayerConnected " + player); }
	void OnPlayerDisconnected(NetworkPlayer player) { Say("OnPlayerDisconnected " + player); }
	void OnDisconnectedFromServer(NetworkDisconnection how) { Say("OnDisconnectedFromServer " + how); }
	void OnFailedToConnect(NetworkConnectionError error) { Say("OnFailedToConnect " + error); }
}

// On a Network.Instantiate'd server row: says its view's ID and whether this peer owns it.
public class SpawnProbe : MonoBehaviour
{
	void Awake()
	{
		NetworkView view = GetComponent<NetworkView>();
		// On a client, a server-instantiated row has isMine False.
		NetProbe.Say("spawned " + view.viewID + " " + view.isMine);
	}
}
