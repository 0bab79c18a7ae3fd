// MultiplayerManager's co-op missions: the server in this process with each mission's level script (its clients' RPCs run
// as the server gets them), and one real client, the host program (Host.dll) in another process, through a mission.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CoopTests
{
	// Bank, cops: the level starts once every player has seen the intro and has the bots; the first robbers come in, each
	// kill brings the next ones, the player at the stairs the ones upstairs, and the fifteenth kill passes the mission.
	[Fact]
	public void BankCopsStartWhenEveryPlayerIsReadyAndPassAtTheLastKill()
	{
		NetworkPlayer ann = Play.Client(1), bob = Play.Client(2);
		MultiplayerManager manager = HostMission(1, Teams.SWAT, ann, bob);
		MPBankRobberyCOP cop = manager.bankRobberyCop;
		for (int i = 0; i < 15; i++)
			Assert.Same(cop.Robbers[i], cop.RobberAI[i].transform.parent);

		// The last argument is the stage: 1 ready in the lobby, 2 intro done, 3 has the bots. Ann
		// reports both 2 and 3, Bob only 2.
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 2);
		Play.Receive(manager, "PlayerReady", 1, "Ann", ann, 3);
		Play.Receive(manager, "PlayerReady", 1, "Bob", bob, 2);
		Play.Until(() => cop.currentEvent == 2, 5);
		// This extra run shows the level stays at event 2 while one player still lacks stage 3.
		Engine.Run(0.1f);
		Assert.Equal(2, cop.currentEvent);      // Bob's bots are not there yet
		Play.Receive(manager, "PlayerReady", 1, "Bob", bob, 3);
		Engine.Frame();
		// Bob's stage 3 starts the level at once, which ends the count.
		Assert.Equal(0, manager.timeUntilAutostart);
		// Only the first five robbers come in; the next ones wait for kills.
		Assert.True(cop.RobberAI[4].isActive && !cop.RobberAI[5].isActive);

		// The test stops at 8 kills to send the stairs event, which brings in the robbers
		// upstairs.
		KillUntil(manager, () => cop.currentEvent == 6 && manager.coopKills == 8);
		Play.Receive(manager, "ChangeEvent", 1337);
		KillUntil(manager, () => cop.missionPassedPanel.activeSelf);
		Assert.Equal(15, manager.coopKills);
	}

	// Casino, cops: nobody reports, the count runs out and the level starts anyway.
	[Fact]
	public void CasinoCopsStartWhenTheCountRunsOut()
	{
		MultiplayerManager manager = HostMission(2, Teams.SWAT, Play.Client(1));
		MPCasinoRobberyCOP cop = manager.casinoRobberyCop;
		// Shortens the count to one second so the start by timeout shows within the wait below.
		manager.timeUntilAutostart = 1;
		Play.Until(() => cop.RobberAI[0].isActive, 5);
		Assert.Equal(0, manager.timeUntilAutostart);

		KillUntil(manager, () => cop.currentEvent == 8);
		Play.Receive(manager, "ChangeEvent", 1337);
		KillUntil(manager, () => cop.missionPassedPanel.activeSelf);
	}

	// City, robbers: a robber walks into the store and the robbery starts on the server; the twenty jewels stolen bring the
	// assault and the SWATS; the robbers' run up the street to their car brings in the rest.
	[Fact]
	public void CityRobbersStealTheJewelsAndFightTheirWayOut()
	{
		MultiplayerManager manager = HostMission(3, Teams.ROBBER, Play.Client(1));
		MPCityRobberyROBBER robber = manager.cityRobberyRobber;
		Play.Receive(manager, "StartJewelryRobbery");
		Assert.True(robber.robbing && robber.currentEvent == 5 && robber.stealButtonId != null);
		for (int i = 0; i < 20; i++)
			Play.Receive(manager, "StealJewelryI");
		Engine.Frame();
		Assert.True(robber.SWATAI[0].isActive);
		Assert.False(robber.robbing);

		// the events that wait for the player at a place, and the event each place sets
		foreach (int[] place in new[] { new[] { 9, 1337 }, new[] { 11, 1338 }, new[] { 13, 1339 }, new[] { 14, 13391 }, new[] { 15, 13392 } })
		{
			KillUntil(manager, () => robber.currentEvent == place[0]);
			Play.Receive(manager, "ChangeEvent", place[1]);
		}
		KillUntil(manager, () => robber.missionPassedPanel.activeSelf);
		Assert.Equal(15, manager.coopKills);
	}

	// Museum, cops: the robbers in each room come in as the player goes through the museum.
	[Fact]
	public void MuseumCopsClearTheRoomsAsTheyGoIn()
	{
		NetworkPlayer ann = Play.Client(1);
		MultiplayerManager manager = HostMission(4, Teams.SWAT, ann);
		MPMuseumRobberyCOP cop = manager.museumRobberyCop;
		Ready(manager, "Ann", ann);
		// the events that wait for the player in a room, and the event each room sets
		foreach (int[] room in new[] { new[] { 5, 1000 }, new[] { 6, 1001 }, new[] { 7, 1002 } })
		{
			KillUntil(manager, () => cop.currentEvent == room[0]);
			Play.Receive(manager, "ChangeEvent", room[1]);
		}
		KillUntil(manager, () => cop.missionPassedPanel.activeSelf);
	}

	// Bank 2, cops: a bot that sees a player the server gave it takes it as its enemy and shoots; a player hit to 0
	// spectates. The seventeenth kill passes the mission.
	[Fact]
	public void Bank2BotsHuntThePlayersAndTheCopsPassAtTheLastKill()
	{
		NetworkPlayer ann = Play.Client(1);
		MultiplayerManager manager = HostMission(5, Teams.SWAT, ann);
		MPBankRobbery2COP cop = manager.bankRobbery2Cop;
		Ready(manager, "Ann", ann);
		Play.Until(() => cop.currentEvent == 5, 8);
		manager.SpawnPlayer();      // a player (here the server's own), as a client's comes to the server
		MPPlayerSettings player = cop.Player.GetComponent<MPPlayerSettings>();
		// Waits until some bot has hit the player, which proves it took the player as its enemy.
		Play.Until(() => player.currentHealth < 100, 10);
		Assert.All(cop.RobberAI, ai => Assert.Same(player.gameObject, ai.Enemies[0]));
		// Damage equal to the current health takes the player to exactly 0.
		manager.DamagePlayer(Network.player, player.currentHealth);
		Assert.True(player.GetComponent<PlayerController>().spectatePlayer);

		KillUntil(manager, () => cop.currentEvent == 6 && manager.coopKills >= 4);
		Play.Receive(manager, "ChangeEvent", 1337);
		KillUntil(manager, () => cop.missionPassedPanel.activeSelf);
		Assert.Equal(17, manager.coopKills);
	}

	// Bet center, robbers: the glass a robber cracked cracks on the server, the second door opens, the safe unlocks.
	[Fact]
	public void BetRobbersCrackTheGlassOpenTheDoorAndUnlockTheSafe()
	{
		MultiplayerManager manager = HostMission(6, Teams.ROBBER, Play.Client(1));
		MPBetRobberyROBBER robber = manager.betRobberyRobber;
		// Sets the event directly, skipping the level's start, so the door RPCs act at once.
		robber.currentEvent = 4;    // started
		Play.Receive(manager, "CrackBetGlassDoor");
		Assert.Equal(5, robber.currentEvent);
		Assert.True(robber.firstDoorBroken.activeSelf && !robber.firstDoor.activeSelf);
		Play.Receive(manager, "OpenSecondDoor");
		// Opening the second door needs a frame; the event then moves from 5 to 7.
		Engine.Frame();
		Assert.Equal(7, robber.currentEvent);
		Play.Receive(manager, "StartUnlockingI");
		Assert.Equal(8, robber.currentEvent);
	}

	// The robbers rob while one of them is in the safe.
	[Fact]
	public void TheRobbersRobWhileAnyOfThemIsInTheSafe()
	{
		MultiplayerManager manager = HostMission(1, Teams.ROBBER, Play.Client(1), Play.Client(2));
		MPBankRobberyROBBER robber = manager.bankRobberyRobber;
		Play.Receive(manager, "OnPlayerEnterSafe");
		Play.Receive(manager, "OnPlayerEnterSafe");
		// Two robbers went in and one left. The robbery goes on while anyone is still inside and
		// stops when the count reaches zero.
		Play.Receive(manager, "OnPlayerExitSafe");
		Assert.True(robber.robbing);
		Play.Receive(manager, "OnPlayerExitSafe");
		Assert.False(robber.robbing);
	}

	// A real client (the host program) through the bank as a cop: the intro, the start, its kills counted on both, its walk
	// to the stairs, the mission passed on both, and back in the lobby.
	[Fact]
	public void AClientPlaysTheBankThroughToTheLobby()
	{
		MultiplayerManager manager = Play.Host(11);
		using (PeerProcess ann = AnnInTheLobby(manager))
		{
			ann.Send("press Lobby.IamReady");
			Play.WaitReal(() => manager.bankRobberyCop != null);
			MPBankRobberyCOP cop = manager.bankRobberyCop;
			ann.WaitFor("label: Please wait for all players / 30 seconds until the game will automatically start");
			Play.WaitReal(() => cop.currentEvent == 5);      // started; the first robbers in play

			float lastShot = 0;
			bool upstairs = false;
			Play.WaitReal(() =>
			{
				// The flag sends the walk to the stairs only once, once the level is at event 6
				// with 7 kills.
				if (cop.currentEvent == 6 && manager.coopKills >= 7 && !upstairs)
				{
					upstairs = true;
					ann.Send("move 0 18");
				}
				MPAI bot = Array.Find(manager.mpAI, ai => ai != null && ai.isActive && ai.health > 0);
				// Shots are spaced at least 0.5 s apart in game time, each at the first living bot
				// in play.
				if (bot != null && Time.time - lastShot > 0.5f)
				{
					lastShot = Time.time;
					ann.Send("shoot " + bot.id);
				}
				return cop.missionPassedPanel.activeSelf;
			}, 40);
			Assert.Equal(15, manager.coopKills);
			ann.WaitFor("kills: 15");
			ann.WaitFor("on: missionPassedPanel");

			// After the mission both sides are back in the lobby. Ann is listed once, the kill
			// count is reset and she is not ready.
			Play.WaitReal(() => Application.loadedLevel == Scenes.Lobby && manager.playersList.Count == 1, 10);    // she registered again
			Assert.Equal(0, manager.coopKills);
			Assert.False(manager.playersList[0].ready);
		}
	}

	// A real robber client (the host program) at the bet center walks up to each door, away and back before it clicks:
	// the glass cracks and the safe starts unlocking once a click.
	[Fact]
	public void ARobberClientsClickAtADoorItCameBackToRunsOnce()
	{
		MultiplayerManager manager = Play.Host(11);
		// Added to the manager's object so it gets the same RPCs as the level script and counts
		// them.
		BetRpcs rpcs = manager.gameObject.AddComponent<BetRpcs>();
		using (PeerProcess ann = AnnInTheLobby(manager))
		{
			manager.nView.RPC("Client_UpdateGameInfo", RPCMode.All, "-", 6, 2, "Ann");     // the bet center, the robbers
			ann.Send("press Lobby.IamReady");
			Play.WaitReal(() => manager.betRobberyRobber != null && manager.betRobberyRobber.currentEvent == 4, 30);     // started

			ann.Send("move -5 -10");
			ann.WaitFor("on: crackButton");
			// Leaving the door and coming back twice must still make the single click below send
			// its RPC only once.
			foreach (string line in new[] { "5 5", "-5 -10", "5 5", "-5 -10" })
				ann.Send("move " + line + "\nwait 0.1");
			ann.Send("click theButton");
			Play.WaitReal(() => rpcs.cracks > 0);
			ann.Send("move -12.7 -24.6\nwait 0.1");      // the second door opens
			foreach (string line in new[] { "-17.8 -21.7", "0 0", "-17.8 -21.7", "0 0", "-17.8 -21.7" })
				ann.Send("move " + line + "\nwait 0.1");
			ann.Send("click theButton\nwait 0.5");
			Play.WaitReal(() => rpcs.unlocks > 0);
			// Gives any late duplicate RPC time to arrive before the counts are checked.
			Engine.Run(0.2f);
			Assert.Equal(1, rpcs.cracks);
			Assert.Equal(1, rpcs.unlocks);
		}
	}

	// Counts the bet center robbers' RPCs as the server gets them.
	class BetRpcs : MonoBehaviour
	{
		public int cracks, unlocks;

		[RPC]
		void CrackBetGlassDoor() { cracks++; }

		[RPC]
		void StartUnlockingI() { unlocks++; }
	}

	// A real client, the host program as Ann, joined from its menu and registered in the server's lobby.
	static PeerProcess AnnInTheLobby(MultiplayerManager manager)
	{
		// Each client process gets its own fresh prefs file, so no earlier run's name or settings
		// carry over.
		PeerProcess ann = new PeerProcess(typeof(Program).Assembly.Location, "--prefs", Path.GetTempFileName(), "--master", "http://127.0.0.1:1/");
		foreach (string line in new[] { "wait 7", "type mpName Ann", "press MainMenu.UpdateMenu 13", "join 127.0.0.1 " + manager.port })
			ann.Send(line);
		Play.WaitReal(() => manager.gamePlayers == "Ann", 30);
		return ann;
	}

	// Co-op hosted from the menu on a free port; the players registered in the lobby and ready for the mission and team;
	// its level up with its bots made.
	static MultiplayerManager HostMission(int mission, Teams team, params NetworkPlayer[] players)
	{
		MultiplayerManager manager = Play.Host(11);
		foreach (NetworkPlayer player in players)
			Play.Receive(manager, "RegisterPlayer", "Player " + player, player);
		// Team 2 is the robbers and 1 the cops, as the lobby sends them.
		Play.Receive(manager, "Client_UpdateGameInfo", "-", mission, team == Teams.ROBBER ? 2 : 1, "Player 1");
		foreach (NetworkPlayer player in players)
			Play.Receive(manager, "PlayerReady", 1, "Player " + player, player, 1);
		// Long enough for the level to load and the bots to be made.
		Engine.Run(0.06f);
		return manager;
	}

	// A client's intro is done and it has the bots: the level starts once the server's intro is done too.
	static void Ready(MultiplayerManager manager, string name, NetworkPlayer player)
	{
		Play.Receive(manager, "PlayerReady", 1, name, player, 2);
		Play.Receive(manager, "PlayerReady", 1, name, player, 3);
	}

	// The players shoot the bots in play, one hit a frame, as their hits come to the server, until the condition holds.
	static void KillUntil(MultiplayerManager manager, Func<bool> condition)
	{
		Play.Until(() =>
		{
			MPAI bot = Array.Find(manager.mpAI, ai => ai != null && ai.isActive && ai.health > 0);
			// The condition is checked before each hit, so no bot is killed once it holds. Exact
			// kill counts such as 15 depend on this. There is at most one hit of 100 per frame.
			if (!condition() && bot != null)
				Play.Receive(manager, "DamageAI", bot.id, 100f, 0f);
			return condition();
		}, 15);
	}
}
