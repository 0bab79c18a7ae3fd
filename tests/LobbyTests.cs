// MultiplayerManager's hosting, joining and lobby: the server's handling of the lobby's RPCs in this process, and a
// client (this process) with the host program (Host.dll) as the dedicated server in another.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that use PeerProcess run the host program in another process, send it text commands and
/// wait on its output lines. The others host in this process and feed the server RPCs through
/// Play.Receive.
/// </summary>
public class LobbyTests
{
	[Fact]
	public void AClientJoinsTheDedicatedServersLobbyChatsAndLeaves()
	{
		int port = Play.FreePort();
		// Disposing the PeerProcess at the end of the block ends the server's process.
		using (PeerProcess server = CoopServer(port))
		{
			MultiplayerManager manager = Join(port, "Bob");
			Lobby lobby = Play.Get<Lobby>();
			Assert.Equal("Bob", lobby.playersText.text);
			server.WaitFor("text playersText: Bob");

			// Two UpdateGameInfo calls; the server should then show the casino mission and the
			// robbers' team marked red.
			lobby.UpdateGameInfo(2);
			lobby.UpdateGameInfo(4);
			server.WaitFor("text mpMissionName: Casino Robbery");
			server.WaitFor("color robbersTeam: red");

			lobby.chatInput.text = "you suck";
			lobby.SendChatMessageToServer();
			lobby.chatInput.text = "hi";
			lobby.SendChatMessageToServer();
			Play.WaitReal(() => lobby.chat.chatLines[0].text == "Bob: hi");     // back from the server
			lobby.chatInput.text = "cocktails at the Dickens";     // a filtered word inside another is no filtered word
			lobby.SendChatMessageToServer();
			Play.WaitReal(() => lobby.chat.chatLines[0].text == "Bob: cocktails at the Dickens");
			server.WaitFor("text Chat line 1: Bob: hi");
			// Only "hi" and the last message came back, so slot 2 is still empty.
			Assert.Null(lobby.chat.chatLines[2].text);
			Assert.False(server.Saw("text Chat line 0: Bob: you suck"));

			// Leaving by request goes to the menu at once, without the disconnection warning that
			// a server going away gives in the next test.
			lobby.SendDisconnectRequest();
			Assert.Equal(Scenes.MainMenu, Application.loadedLevel);
			Assert.False(manager.mpUiWarnings.warnings[1].activeSelf);
			server.WaitFor("text playersText: ");
		}
	}

	[Fact]
	public void AnIdleClientAndOneWhoseServerGoesAwayGetAWarningAndTheMainMenu()
	{
		int port = Play.FreePort();
		MultiplayerManager manager;
		using (PeerProcess server = CoopServer(port))
		{
			manager = Join(port, "Bob");
			// Puts the last activity more than 301 s back, so the client counts as idle without
			// waiting in real time.
			manager.inactivity = Time.time - 301;
			Play.WaitReal(() => Application.loadedLevel == Scenes.MainMenu);
			// Being idle shows the third warning, not the second one used for a lost connection.
			Assert.True(manager.mpUiWarnings.warnings[2].activeSelf);
			Assert.False(manager.mpUiWarnings.warnings[1].activeSelf);

			// A client dropped for idleness can join the same server again.
			manager.JoinServer("127.0.0.1", port);
			Play.WaitReal(() => manager.gamePlayers == "Bob");
		}
		// The server's process has ended, so the client goes back to the menu with the
		// disconnection warning.
		Play.WaitReal(() => Application.loadedLevel == Scenes.MainMenu);
		Assert.True(manager.mpUiWarnings.warnings[1].activeSelf);
	}

	[Fact]
	public void JoiningWhereNobodyListensShowsAWarningInTheMenu()
	{
		Play.ToMainMenu();
		MultiplayerManager manager = Play.Get<MultiplayerManager>();
		// A free port has nobody listening, so the join fails.
		manager.JoinServer("127.0.0.1", Play.FreePort());
		Play.WaitReal(() => manager.mpUiWarnings.warnings[0].activeSelf);
		Assert.Equal(Scenes.MainMenu, Application.loadedLevel);
		Assert.False(manager.playerSettings.loadingScreen.showLoading);
	}

	[Fact]
	public void TheServerStartsTheMissionWhenEveryRegisteredPlayerIsReady()
	{
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2);
		MultiplayerManager manager = LobbyOf(ann, bob);
		Assert.Equal("Ann\nBob", Play.Get<Lobby>().playersText.text);

		// The flag 1 marks ready and 0 unready. Bob readies and unreadies, Ann readies, and the
		// lobby stays; Bob's second ready makes everyone ready and loads mission 1.
		Play.Receive(manager, "PlayerReady", 1, "Bob", bob, 1);
		Play.Receive(manager, "PlayerReady", 0, "Bob", bob, 1);
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 1);
		Assert.Equal(Scenes.Lobby, Application.loadedLevel);
		Play.Receive(manager, "PlayerReady", 1, "Bob", bob, 1);
		Assert.Equal(Scenes.CoopLevel(1), Application.loadedLevel);
		Engine.Run(0.04f);
		Assert.NotNull(manager.bankRobberyCop);     // the lobby starts on the cops' side
	}

	[Fact]
	public void AChangeOfMissionOrTeamIsFollowedByTheServerAndUnreadiesEveryone()
	{
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2);
		MultiplayerManager manager = LobbyOf(ann, bob);
		// Ann is ready before the change, and the change unreadies her. So Bob alone being ready
		// does not start the mission, and Ann must ready again.
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 1);

		// Mission 3 and team 2, the robbers, sent as a client would.
		Play.Receive(manager, "Client_UpdateGameInfo", "-", 3, 2, "Bob");
		Lobby lobby = Play.Get<Lobby>();
		Assert.Equal("Jewelry Robbery", lobby.mpMissionName.text);
		Assert.Equal(Color.red, lobby.robbersTeam.color);
		Assert.Equal("Ann\nBob", lobby.playersText.text);
		Play.Receive(manager, "PlayerReady", 1, "Bob", bob, 1);
		Assert.Equal(Scenes.Lobby, Application.loadedLevel);
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 1);
		Assert.Equal(Scenes.CoopLevel(3), Application.loadedLevel);
		Engine.Run(0.04f);
		Assert.NotNull(manager.cityRobberyRobber);
	}

	[Fact]
	public void APlayerWhoLeavesIsDroppedAndThoseLeftStartIfAllReady()
	{
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2);
		MultiplayerManager manager = LobbyOf(ann, bob);
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 1);

		// Delivers Bob's disconnection to the scene as the network layer would.
		Engine.Broadcast("OnPlayerDisconnected", bob);
		Assert.Equal("Ann", manager.gamePlayers);
		Assert.Single(manager.playersList);
		// Ann is the only one left and she is ready, so dropping Bob starts mission 1 at once.
		Assert.Equal(Scenes.CoopLevel(1), Application.loadedLevel);
	}

	// From the main menu to the server's lobby under that name, registered.
	static MultiplayerManager Join(int port, string name)
	{
		Play.ToMainMenu();
		Play.Get<MainMenu>().mpName.text = name;
		// Menu choice 13 commits the typed name before joining.
		Play.Get<MainMenu>().UpdateMenu(13);
		MultiplayerManager manager = Play.Get<MultiplayerManager>();
		manager.JoinServer("127.0.0.1", port);
		// Waits in real time until the server's player list, as this client sees it, is just this
		// name, which means it is registered.
		Play.WaitReal(() => manager.gamePlayers == name);
		return manager;
	}

	// The host program hosting Co-op from its menu on that port, as a dedicated server, its lobby up.
	static PeerProcess CoopServer(int port)
	{
		// Its own temporary prefs file keeps the process from sharing settings with this one; the
		// master-server address points at port 1 on the loopback address.
		PeerProcess server = new PeerProcess(typeof(Program).Assembly.Location, "--prefs", Path.GetTempFileName(),
			"--master", "http://127.0.0.1:1/", "--port", port.ToString());
		server.Send("wait 7");
		server.Send("press MainMenu.UpdateMenu 11");
		server.Send("press MainMenu.BeginHost");
		// Blocks until the process reports its lobby level, so a join cannot come before the
		// server is listening.
		server.WaitFor("[level: Lobby]");
		return server;
	}

	// Co-op hosted from the menu: the server's lobby with Ann and Bob registered.
	static MultiplayerManager LobbyOf(NetworkPlayer ann, NetworkPlayer bob)
	{
		MultiplayerManager manager = Play.Host(11);
		// The RPCs fed below are handled as the server's only if this process is the server.
		Assert.True(Network.isServer);
		Play.Receive(manager, "RegisterPlayer", "Ann", ann);
		Play.Receive(manager, "RegisterPlayer", "Bob", bob);
		return manager;
	}
}
