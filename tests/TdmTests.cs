// MultiplayerManager's team deathmatch: the server's match rules in this process (its clients' RPCs run as the server
// gets them), and one real client, the host program (Host.dll) in another process.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// All tests share the one engine, which is why the assembly turns off parallel runs; each hosts
/// anew.
/// </summary>
public class TdmTests
{
	[Fact]
	public void AClientPicksATeamIsSpawnedHitKilledAndWaitsForTheMatchToRunOut()
	{
		MultiplayerManager manager = HostTdm();
		NetworkPlayer cid = Play.Client(90), dan = Play.Client(91);
		Play.Receive(manager, "RegisterPlayer", "Cid", cid);
		Play.Receive(manager, "RegisterPlayer", "Dan", dan);
		Play.Receive(manager, "SetPlayerTeam", dan, 2);
		using (PeerProcess ann = new PeerProcess(typeof(Program).Assembly.Location, "--prefs", Path.GetTempFileName(), "--master", "http://127.0.0.1:1/"))
		{
			foreach (string line in new[] { "wait 7", "type mpName Ann", "press MainMenu.UpdateMenu 13", "join 127.0.0.1 " + manager.port })
				ann.Send(line);
			ann.WaitFor("on: mainPanel", 30);
			ann.Send("click robbersTeamButton");
			Play.WaitReal(() => Player(manager, "Ann") != null && Player(manager, "Ann").team == Teams.ROBBER);
			// Ann and Dan are both robbers and the cops have no one yet.
			Assert.False(manager.matchStarted);
			Play.Receive(manager, "SetPlayerTeam", cid, 1);
			Engine.Frame();
			Assert.True(manager.matchStarted);

			// her body comes from her peer, at the robbers' second spawn point (Dan has the first)
			MPPlayerSettings body = null;
			Play.WaitReal(() => (body = Body(Player(manager, "Ann").playerNetwork)) != null);
			Assert.Equal(new Vector3(-1.5f, 0, 20), body.transform.position);
			ann.WaitFor("on: startMessage");

			// The first hit leaves 40, so health starts at 100; the second hit of 60 kills.
			manager.DamageTDMPlayer(cid, body.nView.viewID, 60);
			Assert.Equal(40, body.currentHealth);
			ann.WaitFor("[Robber Player(Clone) health: 40]");
			manager.DamageTDMPlayer(cid, body.nView.viewID, 60);
			Assert.Equal(1, Player(manager, "Cid").kills);
			// Dan still stands: she waits on the team panel with the time left
			Play.WaitReal(() => Enumerable.Range(0, 10).Any(s => ann.Saw("text infoMessages 1: Please wait until the current match end! / 02:5" + s)));
			Assert.True(manager.matchStarted);

			// Moving the start back 180 s puts the match past its time.
			manager.gameOverTimer -= 180;
			ann.WaitFor("on: timeOutPanel");
		}
	}

	[Fact]
	public void AMatchBeginsOnlyWhenBothTeamsHaveAPlayer()
	{
		MultiplayerManager manager = HostTdm();
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2), cid = Play.Client(3);
		Play.Receive(manager, "RegisterPlayer", "Ann", ann);
		Play.Receive(manager, "RegisterPlayer", "Bob", bob);
		Play.Receive(manager, "RegisterPlayer", "Cid", cid);
		Play.Receive(manager, "SetPlayerTeam", ann, 1);
		Play.Receive(manager, "SetPlayerTeam", bob, 1);
		Engine.Frame();
		Assert.False(manager.matchStarted);
		// Each line is a name with its kills in brackets.
		Assert.Equal("Ann (0)\nBob (0)", manager.tdmLevel.copsPlayers.text);

		Play.Receive(manager, "SetPlayerTeam", bob, 2);
		Engine.Frame();
		Assert.True(manager.matchStarted);
		// A starting match sets the timer to the current time.
		Assert.Equal(Time.time, manager.gameOverTimer);
		Assert.True(Player(manager, "Ann").alive && Player(manager, "Bob").alive);
		Assert.False(Player(manager, "Cid").alive);     // no team: not in the match
		Assert.Equal("Bob (0)", manager.tdmLevel.robbersPlayers.text);
	}

	[Fact]
	public void AKillCountsForTheLastDamagerAndATeamLosesWhenAllItsPlayersAreDown()
	{
		MultiplayerManager manager = HostTdm();
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2), cid = Play.Client(3);
		StartMatch(manager, ann, 1, bob, 2, cid, 1);
		MPPlayerSettings annBody = Body(manager, ann, 0), cidBody = Body(manager, cid, 0);

		manager.DamageTDMPlayer(bob, annBody.nView.viewID, 60);
		Assert.Equal(40, annBody.currentHealth);
		Assert.Equal(bob, Player(manager, "Ann").lastDamager);
		Assert.True(Player(manager, "Ann").alive);
		manager.DamageTDMPlayer(bob, annBody.nView.viewID, 60);
		Assert.False(Player(manager, "Ann").alive);
		Assert.Equal(1, Player(manager, "Bob").kills);
		Engine.Frame();
		// The killed body is destroyed by the next frame, and a destroyed object compares equal to
		// null.
		Assert.True(annBody == null);
		Assert.True(manager.matchStarted);      // Cid still stands

		// 120 is more than the 100 health, so one hit kills.
		manager.DamageTDMPlayer(bob, cidBody.nView.viewID, 120);
		Engine.Frame();
		Assert.False(manager.matchStarted);
		Assert.True(manager.tdmLevel.showRobbersWon > 0);
		Assert.True(manager.tdmLevel.showCopsWon < 0 && manager.tdmLevel.showTimeOut < 0);
		Assert.Equal("Bob", manager.tdmLevel.bestPlayer);
		Assert.Equal("Bob (2)", manager.tdmLevel.robbersPlayers.text);
	}

	[Fact]
	public void AMatchTimesOutAfter180sAndTheNextBeginsAfterTheRest()
	{
		MultiplayerManager manager = HostTdm();
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2), dan = Play.Client(4);
		StartMatch(manager, ann, 1, bob, 2, dan, 2);
		manager.DamageTDMPlayer(ann, Body(manager, dan, 1).nView.viewID, 130);
		Assert.Equal(1, Player(manager, "Ann").kills);

		// 179.9 s have passed, so one frame keeps the match going and the 0.1 s run after it ends
		// it.
		manager.gameOverTimer = Time.time - 179.9f;
		Engine.Frame();
		Assert.True(manager.matchStarted);
		Engine.Run(0.1f);
		Assert.False(manager.matchStarted);
		Assert.True(manager.tdmLevel.showTimeOut > 0);
		Assert.Equal("Ann", manager.tdmLevel.bestPlayer);

		Engine.Run(1);
		Assert.False(manager.matchStarted);     // the end panels show, then the team selection
		// Skips the rest of the pause after the match, so the next one begins on this frame.
		manager.gameOverTimer -= 9;
		Engine.Frame();
		Assert.True(manager.matchStarted);
		// A new match resets kills and brings everyone with a team back.
		Assert.Equal(0, Player(manager, "Ann").kills);
		Assert.True(Player(manager, "Dan").alive);

		MPPlayerSettings bobBody = Body(manager, bob, 1);
		// Raised as the engine does when a client leaves.
		Engine.Broadcast("OnPlayerDisconnected", bob);      // Bob leaves while Dan still stands: his body goes too
		Engine.Frame();
		Assert.True(manager.matchStarted);
		Assert.True(bobBody == null);
	}

	// TDM hosted from the menu on a free port: the server's team deathmatch level, no match ended in the last 10 s.
	static MultiplayerManager HostTdm()
	{
		MultiplayerManager manager = Play.Host(12);
		Assert.True(Network.isServer);
		Assert.Equal(Scenes.Tdm, Application.loadedLevel);
		manager.gameOverTimer = Time.time - 10;
		return manager;
	}

	// Three players registered (as Ann, Bob and Cid or Dan) in those teams; the match started.
	static void StartMatch(MultiplayerManager manager, NetworkPlayer a, int aTeam, NetworkPlayer b, int bTeam, NetworkPlayer c, int cTeam)
	{
		string[] names = { "Ann", "Bob", "Cid", "Dan" };
		foreach (var (player, team) in new[] { (a, aTeam), (b, bTeam), (c, cTeam) })
		{
			// The client index picks the name: 1 Ann, 2 Bob, 3 Cid, 4 Dan, so only clients 1 to 4
			// fit.
			Play.Receive(manager, "RegisterPlayer", names[int.Parse(player.ToString()) - 1], player);
			Play.Receive(manager, "SetPlayerTeam", player, team);
		}
		Engine.Frame();
		Assert.True(manager.matchStarted);
	}

	static PlayersList Player(MultiplayerManager manager, string name)
	{
		return manager.playersList.Find(p => p.pName == name);
	}

	// The body a client would spawn for a team (0 cops, 1 robbers), its view that client's.
	static MPPlayerSettings Body(MultiplayerManager manager, NetworkPlayer owner, int team)
	{
		Transform body = UnityEngine.Object.Instantiate(manager.tdmPlayerPrefabs[team]);
		body.GetComponent<NetworkView>().viewID = (NetworkViewID)Activator.CreateInstance(typeof(NetworkViewID), BindingFlags.Instance | BindingFlags.NonPublic, null,
			new object[] { (int.Parse(owner.ToString()) + 1) * 10000000 + 1, owner }, null);
		return body.GetComponent<MPPlayerSettings>();
	}

	// The body of that client's player here, if any.
	static MPPlayerSettings Body(NetworkPlayer owner)
	{
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
			if (go.GetComponent<NetworkView>().viewID.owner == owner)
				return go.GetComponent<MPPlayerSettings>();
		return null;
	}
}
