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

	void Awake ()
	{
		DontDestroyOnLoad(transform.gameObject);
		nView = GetComponent<NetworkView>();
		mpUiWarnings = GetComponent<MPUIWarnings>();
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
	}

	// Called by a server row's button (ServerInfo); the network issue fills it
	public void JoinServer(string ipAddress, int port)
	{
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
	void PlayerReady(int ready, string name, NetworkPlayer player, int kind)
	{
	}

	[RPC]
	void RegisterPlayer(string name, NetworkPlayer player)
	{
	}

	[RPC]
	void SetPlayerTeam(NetworkPlayer player, int team)
	{
	}

	[RPC]
	void Client_UpdateGameInfo(string players, int mission, int team, string name)
	{
	}

	[RPC]
	void OnPlayerSendChatMessage(int kind, string message)
	{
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
