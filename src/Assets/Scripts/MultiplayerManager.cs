using System.Collections.Generic;
using UnityEngine;

public class MultiplayerManager : MonoBehaviour {

	public NetworkView nView;
	public PlayerSettings playerSettings;
	public Chat chat;
	public Lobby lobby;
	public TDMLevel tdmLevel;
	public MPUIWarnings mpUiWarnings;

	public Teams team;
	public GameType gameType;
	public int mission = 1;
	public int coopKills;
	public int timeUntilAutostart;
	public float inactivity;
	public bool matchStarted;
	public float gameOverTimer;
	public string gamePlayers = string.Empty;
	public float upTime;
	public float lastShown;
	public string version = "1.0";
	public int port = 25000;
	public int serverId = 1;
	public int grenadeGroup = 2;
	public int stunGroup = 3;

	public List<PlayersList> playersList = new List<PlayersList>();
	/// <summary>
	/// 33 slots because the museum's robber side fills up to 33 bots (MPAI.Start); the other levels
	/// use 15 to 18.
	/// </summary>
	public MPAI[] mpAI = new MPAI[33];
	public GameObject[] spawnLocations;
	public Transform playerPrefab;
	/// <summary>
	/// Index 0 holds the cops' spawn points and prefab, index 1 the robbers', as StartTdmMatch and
	/// SpawnTDMPlayer pick them.
	/// </summary>
	public GameObject[][] tdmSpawnLocations = new GameObject[2][];
	public Transform[] tdmPlayerPrefabs = new Transform[2];

	// Co-op level scripts, each set by the level itself in Start
	public MPBankRobberyCOP bankRobberyCop;
	public MPBankRobberyROBBER bankRobberyRobber;
	public MPBankRobbery2COP bankRobbery2Cop;
	public MPBankRobbery2ROBBER bankRobbery2Robber;
	public MPCasinoRobberyCOP casinoRobberyCop;
	public MPCasinoRobberyROBBER casinoRobberyRobber;
	public MPCityRobberyCOP cityRobberyCop;
	public MPCityRobberyROBBER cityRobberyRobber;
	public MPMuseumRobberyCOP museumRobberyCop;
	public MPMuseumRobberyROBBER museumRobberyRobber;
	public MPBetRobberyCOP betRobberyCop;
	public MPBetRobberyROBBER betRobberyRobber;

	// Build order: 2 the lobby, 9 to 14 the co-op levels of missions 1 to 6, 15 the team deathmatch level
	// Warnings: 0 can't connect or host, 1 connection lost, 2 disconnected for inactivity, 3 kicked for spam, 4 rate the game
	const int lobbyLevel = 2;
	const int tdmLevelIndex = 15;
	/// <summary>
	/// In seconds: how often the server pulses the master server, and how long a client may idle in
	/// the lobby or the deathmatch level.
	/// </summary>
	const float pulseEvery = 30;
	const float maxInactivity = 300;
	float lastPulse;
	bool leaving;

	// Team deathmatch: a match lasts 180 s, the next begins no sooner than 10 s after one ends (the end panels show
	// for 5 s); the players' bodies are instantiated in a group of their own (the grenades in theirs), dropped at the end
	const float tdmMatchTime = 180;
	const float tdmRest = 10;
	const int tdmPlayersGroup = 1;
	MPPlayerSettings tdmPlayer;

	// Co-op missions: the server sets a co-op level up when its script is there (the bots, the autostart count), starts it
	// when every player has seen the intro and has the bots, or when the count runs out; the mission passed shows a while
	const int coopAutostart = 30;
	const float coopPassedTime = 5;
	MonoBehaviour coopLevel;
	bool coopStarted;
	float coopCountAt;
	int playersInSafe;
	int coopRestartLevel;
	float coopRestartAt;
	List<NetworkPlayer> coopBotsMade = new List<NetworkPlayer>();
	List<GameObject> coopEnemies = new List<GameObject>();

	void Awake ()
	{
		// Kept across LoadLevel calls, since this object issues them and its playersList and team
		// must outlive each level.
		DontDestroyOnLoad(transform.gameObject);
		nView = GetComponent<NetworkView>();
		mpUiWarnings = GetComponent<MPUIWarnings>();
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		upTime = Time.time;
	}

	void Update ()
	{
		// BeginHost sets lastPulse to -30, so the first frame pulses at once. At Time.time 12, 12
		// - (-30) = 42 >= 30.
		if(Network.isServer && Time.time - lastPulse >= pulseEvery)
		{
			lastPulse = Time.time;
			StartCoroutine(GetComponent<MasterServerTools>().SendServerPulse(serverId, 1, playersList.Count));
		}
		// Only the lobby and the deathmatch level are checked; a client in a co-op level is never
		// dropped for inactivity.
		if(Network.isClient && (lobby != null || tdmLevel != null) && Time.time - inactivity > maxInactivity)
		{
			mpUiWarnings.ShowWarning(2);
			Disconnect();
		}
		// Both run every frame and return early outside their own kind of level.
		TdmUpdate();
		CoopUpdate();
	}

	void OnLevelWasLoaded (int level)
	{
		inactivity = Time.time;
		coopKills = 0;
	}

	// The menu's Host button: a dedicated server of the chosen game type
	public void BeginHost()
	{
		// 8 connections for co-op and 16 for deathmatch; on failure nothing is set and no level
		// loads.
		if(Network.InitializeServer(gameType == GameType.Coop ? 8 : 16, port, false) != NetworkConnectionError.NoError)
		{
			mpUiWarnings.ShowWarning(0);
			return;
		}
		playerSettings.isServer = true;
		playerSettings.loadingScreen.showLoading = true;
		lastPulse = -pulseEvery;
		if(gameType == GameType.Coop)
		{
			team = Teams.SWAT;
			LoadLevelEverywhere(lobbyLevel);
		}
		else
		{
			LoadLevelEverywhere(tdmLevelIndex);
		}
	}

	// Called by a server row's button (ServerInfo)
	public void JoinServer(string ipAddress, int port)
	{
		playerSettings.loadingScreen.showLoading = true;
		Network.Connect(ipAddress, port);
	}

	void OnConnectedToServer ()
	{
		inactivity = Time.time;
	}

	void OnFailedToConnect (NetworkConnectionError error)
	{
		playerSettings.loadingScreen.showLoading = false;
		mpUiWarnings.ShowWarning(0);
	}

	void OnDisconnectedFromServer (NetworkDisconnection info)
	{
		// leaving is true only inside Disconnect. The lost-connection warning therefore shows only
		// when this peer did not ask to leave, as long as the callback runs during
		// Network.Disconnect.
		if(!leaving)
		{
			mpUiWarnings.ShowWarning(1);
		}
		playerSettings.isServer = false;
		playersList.Clear();
		gamePlayers = string.Empty;
		matchStarted = false;
		Application.LoadLevel(1);
	}

	void OnPlayerDisconnected (NetworkPlayer player)
	{
		// The leaver's buffered RPCs and network objects go, so players joining later do not
		// replay them.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
		playersList.RemoveAll(p => p.playerNetwork == player);
		SendGameInfo();
		// If the one who left was the last player not ready, the mission starts now.
		if(lobby != null && AllReady())
		{
			StartCoopMission();
		}
	}

	// The server's level, here and on every client, also on those who join later
	void LoadLevelEverywhere(int level)
	{
		// Buffered RPCs of group 0 are cleared first, so a peer joining later replays only the
		// latest level load and not the earlier ones.
		Network.RemoveRPCsInGroup(0);
		nView.RPC("LoadMPLevel", RPCMode.AllBuffered, level);
	}

	// The players' names, the mission and the team to every lobby
	void SendGameInfo()
	{
		gamePlayers = string.Empty;
		foreach(PlayersList p in playersList)
		{
			if(gamePlayers.Length > 0)
			{
				gamePlayers = gamePlayers + "\n";
			}
			gamePlayers = gamePlayers + p.pName;
		}
		// Encoded as 0 none, 1 SWAT and 2 ROBBER, the same codes Client_UpdateGameInfo decodes.
		int tmpTeam = 0;
		if(team == Teams.SWAT)
		{
			tmpTeam = 1;
		}
		if(team == Teams.ROBBER)
		{
			tmpTeam = 2;
		}
		if(gameType == GameType.Coop)
		{
			nView.RPC("Client_UpdateGameInfo", RPCMode.All, gamePlayers, mission, tmpTeam, string.Empty);
		}
		else
		{
			SendTdmInfo();
		}
	}

	bool AllReady()
	{
		foreach(PlayersList p in playersList)
		{
			if(!p.ready)
			{
				return false;
			}
		}
		// An empty list is not ready, so a mission never starts with nobody in it.
		return playersList.Count > 0;
	}

	void StartCoopMission()
	{
		foreach(PlayersList p in playersList)
		{
			// The ready flags are reused in the level to mean "intro done" (PlayerReady kind 2),
			// so they must start false there.
			p.ready = false;
		}
		// Mission 1 loads level 9 and mission 6 loads level 14.
		LoadLevelEverywhere(8 + mission);
	}

	// A level script at the end of its intro while not connected, or a client whose level started without it: a warning
	// and the main menu
	public void GameAlreadyStarted()
	{
		Disconnect();
		mpUiWarnings.ShowWarning(1);
		Application.LoadLevel(1);
	}

	// A level script's last step (type: the level to go back to, the lobby): the mission passed shows, and a few seconds
	// later the server takes everyone back
	public void RestartTheServer(int type)
	{
		((GameObject)LevelField(CoopLevel(), "missionPassedPanel")).SetActive(true);
		if(Network.isServer)
		{
			coopRestartLevel = type;
			coopRestartAt = Time.time + coopPassedTime;
		}
	}

	// This client's player, at one of the level's spawn points and on every peer, is its level script's Player
	public void SpawnPlayer()
	{
		Transform spawn = spawnLocations[Random.Range(0, spawnLocations.Length)].transform;
		Transform player = (Transform)Network.Instantiate(playerPrefab, spawn.position, spawn.rotation, 0);
		SetLevelField(CoopLevel(), "Player", player.gameObject);
	}

	// The co-op level on this peer. The server sets it up, counts down to the autostart (on every peer), starts it, gives
	// the bots the players as enemies and, after the mission passed, takes everyone back to the lobby.
	void CoopUpdate()
	{
		// LoadMPLevel held back what came after a co-op level (its bots) for the level's first frame, its script's Start
		if(Application.loadedLevel > lobbyLevel && Application.loadedLevel < tdmLevelIndex)
		{
			// Runs every frame in a co-op level. The first Update after the load, which comes
			// after the level script's Start, lets the held messages through.
			Network.isMessageQueueRunning = true;
		}
		MonoBehaviour level = CoopLevel();
		// Clients stop here. Only the server sets up, counts and starts the level.
		if(level == null || !Network.isServer)
		{
			return;
		}
		// A different script instance means a freshly loaded level, so all per-level state resets.
		if(level != coopLevel)
		{
			coopLevel = level;
			coopStarted = false;
			playersInSafe = 0;
			coopBotsMade.Clear();
			coopEnemies.Clear();
			timeUntilAutostart = coopAutostart;
			coopCountAt = Time.time + 1;
			nView.RPC("UpdateAutostart", RPCMode.Others, timeUntilAutostart);
			level.GetType().GetMethod("CreateMultiplayerAI").Invoke(level, null);
		}
		if(!coopStarted && Time.time >= coopCountAt && timeUntilAutostart > 0)
		{
			// Steps from the previous tick rather than from now, so the count does not drift. A
			// frame at 10.3 with coopCountAt 10 sets the next tick at 11. A long frame still drops
			// only one second.
			coopCountAt = coopCountAt + 1;
			timeUntilAutostart--;
			nView.RPC("UpdateAutostart", RPCMode.Others, timeUntilAutostart);
		}
		// Every player has finished the intro, and every player's peer has reported its bots made.
		bool allReady = AllReady() && playersList.TrueForAll(p => coopBotsMade.Contains(p.playerNetwork));
		// Waiting also requires the server's own intro to be done, even when the countdown has run
		// out.
		if(!coopStarted && (allReady || timeUntilAutostart <= 0) && Waiting(level))
		{
			coopStarted = true;
			matchStarted = true;
			// Buffered, so a client joining later receives it too, fails Waiting and is sent back
			// to the menu.
			nView.RPC("StartCoopLevel", RPCMode.AllBuffered);
			level.GetType().GetMethod("EnableAI").Invoke(level, new object[] { 1 });
		}
		if(coopStarted)
		{
			// Each body is handed to the bots once. AddEnemy keeps only four, so a fifth player is
			// never targeted.
			foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))
			{
				if(!coopEnemies.Contains(player))
				{
					coopEnemies.Add(player);
					foreach(MPAI ai in mpAI)
					{
						if(ai != null)
						{
							ai.AddEnemy(player);
						}
					}
				}
			}
		}
		if(coopRestartAt > 0 && Time.time >= coopRestartAt)
		{
			coopRestartAt = 0;
			matchStarted = false;
			playersList.Clear();	// each lobby registers its player again
			LoadLevelEverywhere(coopRestartLevel);
		}
	}

	// This peer's co-op level script (of its mission and team, set by the script in Start), or null outside one
	MonoBehaviour CoopLevel()
	{
		MonoBehaviour[] levels = { bankRobberyCop, casinoRobberyCop, cityRobberyCop, museumRobberyCop, bankRobbery2Cop, betRobberyCop };
		if(team == Teams.ROBBER)
		{
			levels = new MonoBehaviour[] { bankRobberyRobber, casinoRobberyRobber, cityRobberyRobber, museumRobberyRobber, bankRobbery2Robber, betRobberyRobber };
		}
		// mission must be 1 to 6, ordered bank, casino, city, museum, bank 2, bet, as in
		// MPAI.Start. Any team other than ROBBER gets the cop scripts.
		return levels[mission - 1];
	}

	// The twelve level scripts share these members by name, not through a type
	object LevelField(MonoBehaviour level, string field)
	{
		return level.GetType().GetField(field).GetValue(level);
	}

	void SetLevelField(MonoBehaviour level, string field, object value)
	{
		level.GetType().GetField(field).SetValue(level, value);
	}

	// A level script waits for the server with its next event far ahead once its intro is done
	bool Waiting(MonoBehaviour level)
	{
		// The next event must be more than 1000 s away.
		return (float)LevelField(level, "nextEventIn") > Time.time + 1000;
	}

	// That peer's player (the owner of its NetworkView)
	GameObject CoopPlayer(NetworkPlayer player)
	{
		foreach(GameObject body in GameObject.FindGameObjectsWithTag("Player"))
		{
			if(body.GetComponent<NetworkView>().viewID.owner == player)
			{
				return body;
			}
		}
		return null;
	}

	public void Disconnect()
	{
		leaving = true;
		Network.Disconnect();
		leaving = false;
	}

	// A bot's hit (MPAI, on the server) on that player, on every peer
	public void DamagePlayer(NetworkPlayer player, float damage)
	{
		nView.RPC("DamagePlayerRPC", RPCMode.All, player, damage);
	}

	// A grenade's hit on a player (Grenade, on the thrower's peer), to every peer
	public void DamageTDMPlayer(NetworkPlayer attacker, NetworkViewID victim, float damage)
	{
		nView.RPC("TDMPlayerDamaged", RPCMode.All, attacker, victim, damage);
	}

	// Team deathmatch. The server: a match begins when both teams have a player, and ends when a team has no player
	// standing or the time is up. A client not in play is back at the team selection.
	void TdmUpdate()
	{
		if(tdmLevel == null)
		{
			return;
		}
		if(Network.isServer)
		{
			// For starting, any player with a team counts, alive or not.
			if(!matchStarted && Time.time - gameOverTimer >= tdmRest && HasTdmPlayer(Teams.SWAT, false) && HasTdmPlayer(Teams.ROBBER, false))
			{
				StartTdmMatch();
			}
			else if(matchStarted && !HasTdmPlayer(Teams.SWAT, true))
			{
				// No cop standing means the robbers win (2), and the reverse.
				EndTdmMatch(2);
			}
			else if(matchStarted && !HasTdmPlayer(Teams.ROBBER, true))
			{
				EndTdmMatch(1);
			}
			else if(matchStarted && Time.time - gameOverTimer >= tdmMatchTime)
			{
				EndTdmMatch(0);
			}
		}
		else if(Network.isClient && tdmPlayer == null && !tdmLevel.showMainPanel
			&& tdmLevel.showCopsWon <= 0 && tdmLevel.showRobbersWon <= 0 && tdmLevel.showTimeOut <= 0)
		{
			tdmLevel.showMainPanel = true;
			tdmLevel.mainPanel.SetActive(true);
		}
	}

	// Whether a team has a player (standing: still alive in the match)
	bool HasTdmPlayer(Teams team, bool standing)
	{
		foreach(PlayersList p in playersList)
		{
			if(p.team == team && (p.alive || !standing))
			{
				return true;
			}
		}
		return false;
	}

	// gameOverTimer: while a match runs, the time it began; else the time the last one ended
	void StartTdmMatch()
	{
		matchStarted = true;
		gameOverTimer = Time.time;
		int[] spawns = new int[2];
		foreach(PlayersList p in playersList)
		{
			p.kills = 0;
			// A player without a team sits the match out and never counts as standing.
			p.alive = p.team != Teams.NONE;
			if(p.alive)
			{
				int t = p.team == Teams.SWAT ? 0 : 1;
				// Round robin per team. With 3 cop spawn points, the fourth cop gets point 0
				// again.
				nView.RPC("SpawnTDMPlayer", RPCMode.All, p.playerNetwork, t, spawns[t]++ % tdmSpawnLocations[t].Length);
			}
		}
		SendTdmInfo();
	}

	// winner: 1 the cops, 2 the robbers, 0 none (the time ran out); the best player has the most kills
	void EndTdmMatch(int winner)
	{
		string best = string.Empty;
		// most starts at 0, so a match with no kills has an empty best player.
		int most = 0;
		foreach(PlayersList p in playersList)
		{
			if(p.kills > most)
			{
				most = p.kills;
				best = p.pName;
			}
			p.alive = false;
		}
		// The bodies were instantiated buffered in this group; dropping the buffer keeps later
		// joiners from receiving dead players.
		Network.RemoveRPCsInGroup(tdmPlayersGroup);
		nView.RPC("TDMMatchOver", RPCMode.All, winner, best);
		SendTdmInfo();
	}

	// Each team's players with their kills, and how long the match has run (-1: none runs), to every peer
	void SendTdmInfo()
	{
		string[] teams = { string.Empty, string.Empty };
		foreach(PlayersList p in playersList)
		{
			if(p.team != Teams.NONE)
			{
				int t = p.team == Teams.SWAT ? 0 : 1;
				teams[t] = teams[t] + (teams[t].Length > 0 ? "\n" : string.Empty) + p.pName + " (" + p.kills + ")";
			}
		}
		nView.RPC("TDMGameInfo", RPCMode.All, teams[0], teams[1], matchStarted ? Time.time - gameOverTimer : -1f);
	}

	// The server's record of a hit: who hit the player last; a dead player is out of the match, a kill for that one
	void TdmHit(NetworkPlayer attacker, NetworkPlayer player, bool dead)
	{
		foreach(PlayersList p in playersList)
		{
			// Hits on a player already out are ignored, so a death is counted once.
			if(p.playerNetwork == player && p.alive)
			{
				p.lastDamager = attacker;
				if(dead)
				{
					p.alive = false;
					// lastDamager was just set to attacker, so the last hitter gets the kill, even
					// when it is the player itself.
					foreach(PlayersList killer in playersList)
					{
						if(killer.playerNetwork == p.lastDamager)
						{
							killer.kills++;
						}
					}
					SendTdmInfo();
				}
			}
		}
	}

	// A bot (MPAI, on the server) drops its enemy, or takes the player it sees (its Enemies[player]), on every peer
	public void HideEnemy(int ai)
	{
		nView.RPC("HideEnemyRPC", RPCMode.All, ai);
	}

	public void SetEnemy(int player, int ai)
	{
		nView.RPC("SetEnemyRPC", RPCMode.All, ai, mpAI[ai].Enemies[player].GetComponent<NetworkView>().viewID.owner);
	}

	// RPC receivers

	[RPC]
	void LoadMPLevel(int level)
	{
		if(level > lobbyLevel && level < tdmLevelIndex)
		{
			Network.isMessageQueueRunning = false;	// a co-op level: until its first frame is done (CoopUpdate)
		}
		Application.LoadLevel(level);
	}

	[RPC]
	void PlayerReady(int ready, string name, NetworkPlayer player, int kind)
	{
		if(kind == 1)
		{
			foreach(PlayersList p in playersList)
			{
				if(p.playerNetwork == player)
				{
					p.ready = ready == 1;
				}
			}
			if(AllReady())
			{
				StartCoopMission();
			}
		}
		// co-op: 2 the player's intro is done, 3 its bots are made (CoopUpdate starts the level)
		if(kind == 2)
		{
			foreach(PlayersList p in playersList)
			{
				if(p.playerNetwork == player)
				{
					p.ready = true;
				}
			}
		}
		if(kind == 3)
		{
			coopBotsMade.Add(player);
		}
	}

	[RPC]
	void RegisterPlayer(string name, NetworkPlayer player)
	{
		PlayersList newPlayer = new PlayersList();
		newPlayer.pName = name;
		newPlayer.playerNetwork = player;
		playersList.Add(newPlayer);
		SendGameInfo();
	}

	// From a client's team selection: 0 none, 1 cops, 2 robbers
	[RPC]
	void SetPlayerTeam(NetworkPlayer player, int team)
	{
		foreach(PlayersList p in playersList)
		{
			if(p.playerNetwork == player)
			{
				p.team = Teams.NONE;
				if(team == 1)
				{
					p.team = Teams.SWAT;
				}
				if(team == 2)
				{
					p.team = Teams.ROBBER;
				}
			}
		}
		SendTdmInfo();
	}

	// From the server as a match begins: that player's peer spawns its body for its team (0 cops, 1 robbers) there
	[RPC]
	void SpawnTDMPlayer(NetworkPlayer player, int team, int spawn)
	{
		// Only the named player's peer instantiates; Network.Instantiate then creates the body on
		// every peer.
		if(player != Network.player || tdmLevel == null)
		{
			return;
		}
		Transform location = tdmSpawnLocations[team][spawn].transform;
		tdmPlayer = ((Transform)Network.Instantiate(tdmPlayerPrefabs[team], location.position, location.rotation, tdmPlayersGroup)).GetComponent<MPPlayerSettings>();
		tdmLevel.showMainPanel = false;
		tdmLevel.mainPanel.SetActive(false);
	}

	// A hit lowers the player's health on every peer; at 0 the player is dead and its body goes
	[RPC]
	void TDMPlayerDamaged(NetworkPlayer attacker, NetworkViewID victim, float damage)
	{
		foreach(GameObject body in GameObject.FindGameObjectsWithTag("Player"))
		{
			MPPlayerSettings settings = body.GetComponent<MPPlayerSettings>();
			// The health check keeps a second hit on a dying body from counting again.
			if(settings.nView.viewID == victim && settings.currentHealth > 0)
			{
				settings.currentHealth -= damage;
				Debug.Log(body.name + " health: " + settings.currentHealth);
				if(settings.currentHealth <= 0)
				{
					Destroy(body);
				}
				if(Network.isServer)
				{
					// Every peer subtracts the damage, but only the server's copy decides the
					// kill.
					TdmHit(attacker, victim.owner, settings.currentHealth <= 0);
				}
			}
		}
	}

	// From the server: each team's players and how long the match has run (-1: none runs)
	[RPC]
	void TDMGameInfo(string cops, string robbers, float matchTime)
	{
		if(Network.isClient)
		{
			matchStarted = matchTime >= 0;
			if(matchStarted)
			{
				// Rebuilt from the local clock. matchTime 40 received at local time 100 gives 60,
				// so Time.time - gameOverTimer reads 40 here too.
				gameOverTimer = Time.time - matchTime;
			}
		}
		if(tdmLevel != null)
		{
			tdmLevel.copsPlayers.text = cops;
			tdmLevel.robbersPlayers.text = robbers;
		}
	}

	// From the server: the match is over (1 the cops won, 2 the robbers, 0 the time ran out); the bodies go, the end
	// panel shows, then TDMLevel takes the player back to the team selection
	[RPC]
	void TDMMatchOver(int winner, string best)
	{
		matchStarted = false;
		// On every peer the 10 s rest is counted from here.
		gameOverTimer = Time.time;
		foreach(GameObject body in GameObject.FindGameObjectsWithTag("Player"))
		{
			Destroy(body);
		}
		if(tdmLevel == null)
		{
			return;
		}
		tdmLevel.bestPlayer = best;
		if(winner == 1)
		{
			tdmLevel.showCopsWon = Time.time;
		}
		if(winner == 2)
		{
			tdmLevel.showRobbersWon = Time.time;
		}
		if(winner == 0)
		{
			tdmLevel.showTimeOut = Time.time;
		}
		tdmLevel.showMainPanel = false;
		tdmLevel.mainPanel.SetActive(false);
		tdmLevel.infoMessages[1].text = string.Empty;
	}

	// From the server: the players' names ("-" from a lobby: a change of mission or team, which un-readies everyone)
	[RPC]
	void Client_UpdateGameInfo(string players, int mission, int team, string name)
	{
		if(players == "-")
		{
			foreach(PlayersList p in playersList)
			{
				p.ready = false;
			}
			if(lobby != null)
			{
				lobby.UnReady();
			}
		}
		else
		{
			gamePlayers = players;
		}
		this.mission = mission;
		this.team = Teams.NONE;
		if(team == 1)
		{
			this.team = Teams.SWAT;
		}
		if(team == 2)
		{
			this.team = Teams.ROBBER;
		}
		if(lobby != null)
		{
			lobby.UpdateGameInfoUI();
		}
	}

	// Sent to the server, which passes it on to every client; the chat drops a line with a filtered word
	[RPC]
	void OnPlayerSendChatMessage(int kind, string message)
	{
		if(Network.isServer)
		{
			// The server relays to the clients, then shows the line itself.
			nView.RPC("OnPlayerSendChatMessage", RPCMode.Others, kind, message);
		}
		if(lobby != null)
		{
			lobby.chat.AddChatLine(message, Color.white);
		}
		else if(chat != null)
		{
			chat.AddChatLine(message, Color.white);
		}
	}

	// From a client whose player got there: the level's next event on the server and the other clients
	[RPC]
	void ChangeEvent(int currentEvent)
	{
		SetLevelField(CoopLevel(), "currentEvent", currentEvent);
	}

	// From the server: the bots of that event come in
	[RPC]
	void EnableAIRPC(int tmpEvent)
	{
		CoopLevel().GetType().GetMethod("EnableAI").Invoke(CoopLevel(), new object[] { tmpEvent });
	}

	// From a player's peer (its weapon or grenade hit the bot there): the hit on the others; a bot of the other team that
	// dies counts in coopKills
	[RPC]
	void DamageAI(int ai, float damage, float revtime)
	{
		mpAI[ai].GetHit(damage, revtime);
	}

	// From the server: the countdown to the autostart, the level's start (a client still in its intro, or that joined while
	// the level ran, has come too late), the robbers robbing while a player is in the safe, and the bots' hits and enemies
	[RPC]
	void UpdateAutostart(int seconds)
	{
		timeUntilAutostart = seconds;
	}

	[RPC]
	void StartCoopLevel()
	{
		MonoBehaviour level = CoopLevel();
		timeUntilAutostart = 0;
		if(Network.isClient && (level == null || !Waiting(level)))
		{
			GameAlreadyStarted();
			return;
		}
		// the cops of the casino, the city, the museum and the bet center spawn after the next scene of their intro
		if(Network.isClient && !(level is MPCasinoRobberyCOP || level is MPCityRobberyCOP || level is MPMuseumRobberyCOP || level is MPBetRobberyCOP))
		{
			SpawnPlayer();
		}
		// A next event due now ends the wait, so the level goes on.
		SetLevelField(level, "nextEventIn", Time.time);
	}

	[RPC]
	void SetRobbing(int robbing)
	{
		SetLevelField(CoopLevel(), "robbing", robbing == 1);
	}

	[RPC]
	void DamagePlayerRPC(NetworkPlayer player, float damage)
	{
		MPPlayerSettings settings = CoopPlayer(player).GetComponent<MPPlayerSettings>();
		settings.currentHealth -= damage;
		if(settings.currentHealth <= 0)
		{
			settings.GetComponent<PlayerController>().spectatePlayer = true;
		}
	}

	[RPC]
	void SetEnemyRPC(int ai, NetworkPlayer player)
	{
		mpAI[ai].Enemy = CoopPlayer(player).transform;
	}

	[RPC]
	void HideEnemyRPC(int ai)
	{
		mpAI[ai].Enemy = null;
	}

	// To the server: a robber walked into the safe, or out; the robbers are robbing on every peer while one is inside
	[RPC]
	void OnPlayerEnterSafe()
	{
		playersInSafe++;
		// Entering always turns robbing on. Leaving turns it off only when the count reaches 0.
		nView.RPC("SetRobbing", RPCMode.All, 1);
	}

	[RPC]
	void OnPlayerExitSafe()
	{
		playersInSafe--;
		nView.RPC("SetRobbing", RPCMode.All, playersInSafe > 0 ? 1 : 0);
	}

	// The bet center's robbers. From the one who got to the second door: it opens on the others. From the one who
	// cracked the glass (already cracked there): the server cracks it and has the clients not yet there crack it too.
	[RPC]
	void OpenSecondDoor()
	{
		betRobberyRobber.currentEvent = 6;
	}

	[RPC]
	void StartUnlockingI()
	{
		betRobberyRobber.RStartUnlocking();
	}

	[RPC]
	void CrackBetGlassDoor()
	{
		if(Network.isServer)
		{
			nView.RPC("CrackBetGlassDoor", RPCMode.Others);
		}
		// Only a peer still at event 4 cracks the glass, so one that has already cracked it does
		// not do so twice.
		if(betRobberyRobber.currentEvent == 4)
		{
			betRobberyRobber.FCrackGlass();
		}
	}

	// The jewelry store's robbers. From the one who walked in: the robbery starts on the server and every client. From the
	// server when the jewels are gone or the time is up: the assault. From the one who stole a jewel: gone on the others.
	[RPC]
	void StartJewelryRobbery()
	{
		if(Network.isServer)
		{
			nView.RPC("StartJewelryRobbery", RPCMode.Others);
		}
		cityRobberyRobber.StartRobbery();
	}

	[RPC]
	void StartJewelryAssault()
	{
		cityRobberyRobber.currentEvent = 6;
	}

	[RPC]
	void StealJewelryI()
	{
		cityRobberyRobber.StealJewelry();
	}
}
