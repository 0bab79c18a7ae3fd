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
	public int grenadeGroup;
	public int stunGroup;

	public List<PlayersList> playersList = new List<PlayersList>();
	public MPAI[] mpAI = new MPAI[33];
	public GameObject[] spawnLocations;
	public Transform playerPrefab;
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
	const float pulseEvery = 30;
	const float maxInactivity = 300;
	float lastPulse;
	bool leaving;

	void Awake ()
	{
		DontDestroyOnLoad(transform.gameObject);
		nView = GetComponent<NetworkView>();
		mpUiWarnings = GetComponent<MPUIWarnings>();
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		upTime = Time.time;
	}

	void Update ()
	{
		if(Network.isServer && Time.time - lastPulse >= pulseEvery)
		{
			lastPulse = Time.time;
			StartCoroutine(GetComponent<MasterServerTools>().SendServerPulse(serverId, 1, playersList.Count));
		}
		if(Network.isClient && (lobby != null || tdmLevel != null) && Time.time - inactivity > maxInactivity)
		{
			mpUiWarnings.ShowWarning(2);
			Disconnect();
		}
	}

	void OnLevelWasLoaded (int level)
	{
		inactivity = Time.time;
	}

	// The menu's Host button: a dedicated server of the chosen game type
	public void BeginHost()
	{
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
		if(!leaving)
		{
			mpUiWarnings.ShowWarning(1);
		}
		playerSettings.isServer = false;
		playersList.Clear();
		gamePlayers = string.Empty;
		Application.LoadLevel(1);
	}

	void OnPlayerDisconnected (NetworkPlayer player)
	{
		playersList.RemoveAll(p => p.playerNetwork == player);
		SendGameInfo();
		if(lobby != null && AllReady())
		{
			StartCoopMission();
		}
	}

	// The server's level, here and on every client, also on those who join later
	void LoadLevelEverywhere(int level)
	{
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
		return playersList.Count > 0;
	}

	void StartCoopMission()
	{
		foreach(PlayersList p in playersList)
		{
			p.ready = false;
		}
		LoadLevelEverywhere(8 + mission);
	}

	public void GameAlreadyStarted()
	{
	}

	public void RestartTheServer(int type)
	{
	}

	public void SpawnPlayer()
	{
	}

	public void Disconnect()
	{
		leaving = true;
		Network.Disconnect();
		leaving = false;
	}

	public void DamagePlayer(NetworkPlayer player, float damage)
	{
	}

	public void DamageTDMPlayer(NetworkPlayer attacker, NetworkViewID victim, float damage)
	{
	}

	public void HideEnemy(int ai)
	{
	}

	public void SetEnemy(int player, int ai)
	{
	}

	// RPC receivers

	[RPC]
	void LoadMPLevel(int level)
	{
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

	[RPC]
	void SetPlayerTeam(NetworkPlayer player, int team)
	{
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

	[RPC]
	void ChangeEvent(int currentEvent)
	{
	}

	[RPC]
	void EnableAIRPC(int tmpEvent)
	{
	}

	[RPC]
	void DamageAI(int ai, float damage, float revtime)
	{
	}

	[RPC]
	void OnPlayerEnterSafe()
	{
	}

	[RPC]
	void OnPlayerExitSafe()
	{
	}

	[RPC]
	void OpenSecondDoor()
	{
	}

	[RPC]
	void StartUnlockingI()
	{
	}

	[RPC]
	void CrackBetGlassDoor()
	{
	}

	[RPC]
	void StartJewelryRobbery()
	{
	}

	[RPC]
	void StartJewelryAssault()
	{
	}

	[RPC]
	void StealJewelryI()
	{
	}
}
