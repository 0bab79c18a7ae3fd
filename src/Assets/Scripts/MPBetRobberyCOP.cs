/*
 * Runs a scripted co-op robbery scene as a numbered event sequence kept in currentEvent. Start
 * finds shared managers by tag and schedules event 1. FixedUpdate advances events on timers or on
 * MultiplayerManager's shared coopKills count. At each kill stage the server activates a group of
 * robbers through EnableAI and relays the event number to the other peers by RPC. Update plays
 * looping gunfire on clients and starts the mission music, while OnGUI draws the security-camera
 * overlay and a fading objective panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPBetRobberyCOP : MonoBehaviour {
	/// <summary>
	/// Vertical offset of the scrolling overlay; OnGUI moves it down 50 units per second and resets
	/// it to -20 past -0.1, so it loops about every 0.4 seconds.
	/// </summary>
	private float secEffectTop = -20;
	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;
	public GameObject Player;
	public Music backgroundMusic;
	
	public int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	public GameObject shootingSounds;
	private float lastShot;
	private float ssRate = 0.15F;
	/// <summary>
	/// -1 means the gunfire loop runs with no time limit; any other value limits it to one second
	/// after that time.
	/// </summary>
	private float ssStartTime;
	/// <summary>
	/// Counts gunfire ticks; zero or negative values are silent ticks between bursts.
	/// </summary>
	private int shoots;
	public Transform[] SWATS = new Transform[2];
	/// <summary>
	/// EnableAI indexes RobberAI from 0 to 14, so both robber arrays need at least 15 entries.
	/// </summary>
	public Transform[] Robbers = new Transform[15];
	public MPAI[] SWATAI = new MPAI[2];
	public MPAI[] RobberAI = new MPAI[15];
	
	public float nextEventIn;
	public Transform blood;
	public Transform checkpoint1;
	
	public GameObject firstDoor;
	public GameObject firstDoorBroken;
	public GameObject secondDoor;
	public GameObject safeDoor;

	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public Button resumeButton;
	public Button disconnectButton;
	public AudioClip cutGunSound;
	/// <summary>
	/// Alpha of the objective panel; it starts opaque and drops by 1 per second once currentEvent
	/// reaches 3.
	/// </summary>
	private float objFade = 1f;
	public AudioSource musicAudio;
	
	// Use this for initialization
	void Start () {
		firstDoor.SetActive(false);
		firstDoorBroken.SetActive(true);
		secondDoor.transform.eulerAngles = new Vector3(0, 66, 0);
		safeDoor.transform.eulerAngles = new Vector3(0, 80, 0);
		// Each tag lookup needs a tagged object in the scene, or GetComponent on null throws a
		// NullReferenceException.
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.betRobberyCop = this;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		
		// Loops over SWATS.Length, so SWATAI must be at least as long as SWATS.
		for(int x = 0; x < SWATS.Length; x++)
		{
			SWATAI[x] = SWATS[x].GetComponent<MPAI>();
		}
		ssStartTime = -1;
		lastShot = Time.time;
		currentEvent = 1;
		// FixedUpdate moves from event 1 to event 2 once this moment passes.
		nextEventIn = Time.time + 2.5F;
		playerSettings.HideAdmobBanner();
	}
	
	// Update is called once per frame
	void Update () {
		// The server plays no gunfire or music.
		if(playerSettings.isServer)
		{
			return;
		}
		if((Time.time - ssStartTime < 1f && ssStartTime != -1)|| ssStartTime == -1)
		{
			if(Time.time - lastShot > ssRate)
			{
				shoots++;
				
				lastShot = Time.time;
				// Tick 15 resets the counter to -6. That tick and the six ticks from -5 to 0 are
				// silent, so each burst is ticks 1 to 14 at least 0.15 seconds apart.
				if(shoots == 15)
				{
					shoots = -6;
				}
				if(shoots > 0 && playerSettings.sfxEnabled)
				{
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
				}
			}
		}
		// Once two kills are counted, the music restarts whenever it is not playing, as long as
		// music is enabled.
		if(multiplayerManager.coopKills >= 2 && !playerSettings.isServer)
		{
			if(playerSettings.musicEnabled && !musicAudio.isPlaying)
			{
				musicAudio.volume = 0.1f;
				musicAudio.clip = backgroundMusic.missionMusic;
				musicAudio.Play();
			}
		}
	}
	
	void OnGUI()
	{
		// Events 1 to 4 are the security-camera intro, shown while players are waiting.
		if(currentEvent >= 1 && currentEvent <= 4)
		{
			secEffectTop += 50f * Time.deltaTime;
			if(secEffectTop > -0.1f)
			{
				secEffectTop = -20;
			}
			GUI.color = new Color(1, 1, 1, 0.7f);
			GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height + 30), secgui1);
			GUI.color = new Color(1, 1, 1, 1f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);
			GUI.color = new Color(1, 0, 0);
			if(multiplayerManager.timeUntilAutostart <= 0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players" , infoStyle);
			}
			else if(multiplayerManager.timeUntilAutostart > 0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players\n"+ multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
			}
			GUI.color = new Color(1, 1, 1);
		}
		if(currentEvent >= 3)
		{
			if(objFade > 0f)
			{
				objFade -= 1f * Time.deltaTime;
			}
		}
		// The objective is still drawn after it fades out, with an alpha at or below zero.
		GUI.color = new Color(1, 1, 1, objFade);
		GUI.DrawTexture(new Rect(Screen.width / 2 - objectiveWindows.width / 2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team and kill all robbers.", infoStyle);
		GUI.color = new Color(1, 1, 1, 1);
	}
	
	/// <summary>
	/// The checks run in order within one call, so a stage set by an earlier block can be handled
	/// by a later block in the same step.
	/// </summary>
	void FixedUpdate () {
		if(currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			SWATAI[0].shooting = true;
			currentEvent = 2;
			nextEventIn = Time.time + 1F;
		}
		if(currentEvent == 2 && Time.time - nextEventIn > 0)
		{
			SWATAI[1].shooting = true;
			currentEvent = 3;
			// This pushes nextEventIn about 10^8 seconds ahead, so the 3-to-4 step is not reached
			// by time alone. Because nextEventIn is public, other code can lower it; RobberAI[0]
			// must also be enabled.
			nextEventIn = Time.time + 100000000F;
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			
			// A client reports readiness to the server, and a disconnected peer starts the game
			// locally.
			if(Network.isClient)
			{
				multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
			}
			if(Network.peerType == NetworkPeerType.Disconnected)
			{
				multiplayerManager.GameAlreadyStarted();
			}
		}
 
		if(currentEvent == 3 && Time.time - nextEventIn > 0 && RobberAI[0].enabled == true)
		{
			currentEvent = 4;
			SWATAI[0].GetHit(110, 0);
			// Setting shoots to -1 makes the next tick silent; ssStartTime then limits that burst
			// to one second.
			shoots = -1;
			if(playerSettings.sfxEnabled)
			{
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			ssStartTime = Time.time;
			Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[0].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
 
			nextEventIn = Time.time + 0.5F;
		}
 
		// Half a second after the hit, the camera view ends, the second SWAT is hidden and each
		// client spawns its player.
		if(currentEvent == 4 && Time.time - nextEventIn > 0)
		{
			currentEvent = 5;
			SecurityCamera2.SetActive(false);
			SWATS[1].gameObject.SetActive(false);
			if(Network.isClient)
			{
				multiplayerManager.SpawnPlayer();
			}

			nextEventIn = Time.time + 2F;
			if(playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
			if(Network.isServer)
			{
				RobberAI[0].GoToCheckpoint();
				RobberAI[1].GoToCheckpoint();
			}
		}
		
		// Later stages wait for coopKills to reach 2, 8, 10, 13 and 15. Only the server activates
		// robbers, but every peer advances currentEvent.
		if(currentEvent == 5 && multiplayerManager.coopKills >= 2)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				RobberAI[4].GoToCheckpoint();
				RobberAI[11].GoToCheckpoint();
			}
			currentEvent = 6;
		}
		// The first client whose player reaches x at or below the checkpoint moves to stage 1338
		// and sends it to the other peers.
		if(currentEvent == 6 && Network.isClient)
		{
			if(Player.transform.position.x <= checkpoint1.transform.position.x)
			{
				// On that client the 1338 block below runs in the same step, moving it straight on
				// to event 7.
				currentEvent = 1338;
				multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
			}
		}
		if(currentEvent == 1338)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				RobberAI[5].GoToCheckpoint();
				RobberAI[6].GoToCheckpoint();
				RobberAI[7].GoToCheckpoint();
			}
			currentEvent = 7;
		}
        if (currentEvent == 7 && multiplayerManager.coopKills >= 8)
        {
        	if(Network.isServer)
        	{
				EnableAI(currentEvent);
				RobberAI[8].GoToCheckpoint();
				RobberAI[9].GoToCheckpoint();
			}
			currentEvent = 8;
		}
        if (currentEvent == 8 && multiplayerManager.coopKills >= 10)
        {
        	if(Network.isServer)
        	{
				EnableAI(currentEvent);
				RobberAI[10].GoToCheckpoint();
				RobberAI[12].GoToCheckpoint();
			}
			currentEvent = 9;
		}
        if (currentEvent == 9 && multiplayerManager.coopKills >= 13)
        {
        	if(Network.isServer)
        	{
				EnableAI(currentEvent);
			}
			currentEvent = 10;
		}
		if(currentEvent == 10 && multiplayerManager.coopKills >= 15)
		{
			multiplayerManager.RestartTheServer(2);
			// Event 14 matches no block, so the restart request is sent only once.
			currentEvent = 14;
		}
	}
	/// <summary>
	/// Called on the server, it relays the event number to the other peers so they activate the
	/// same robbers. Event numbers without a group below still send the RPC but activate no robber.
	/// </summary>
	public void EnableAI(int tmpEvent)
	{
		if(tmpEvent > 0 && Network.isServer)
		{
			multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
		}
		if(tmpEvent == 1)
		{
			SetAIActive(RobberAI[0]);
			SetAIActive(RobberAI[1]);
		}
		if(tmpEvent == 5)
		{
			SetAIActive(RobberAI[2]);
			SetAIActive(RobberAI[3]);
			SetAIActive(RobberAI[4]);
			SetAIActive(RobberAI[11]);
		}
		if(tmpEvent == 1338)
		{
			SetAIActive(RobberAI[5]);
			SetAIActive(RobberAI[6]);
			SetAIActive(RobberAI[7]);
		}
		if(tmpEvent == 7)
		{
			SetAIActive(RobberAI[8]);
			SetAIActive(RobberAI[9]);
		}
		if(tmpEvent == 8)
		{
			SetAIActive(RobberAI[10]);
			SetAIActive(RobberAI[12]);
		}
		if(tmpEvent == 9)
		{
			SetAIActive(RobberAI[13]);
			SetAIActive(RobberAI[14]);
		}
	}
	/// <summary>
	/// Moves the robber to its parent's origin and enables navigation. On the server, it puts the
	/// robber back in network scope for each listed player, undoing the hiding done in
	/// CreateMultiplayerAI.
	/// </summary>
	private void SetAIActive(MPAI tmpAI)
	{
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled = true;
		tmpAI.isActive = true;
		
		if(Network.isServer)
		{
			NetworkView tmpNView = tmpAI.GetComponent<NetworkView>();
			foreach(PlayersList player in multiplayerManager.playersList)
			{
				tmpNView.SetScope(player.playerNetwork, true);
			}
		}
	}
	
	/// <summary>
	/// Spawns one enemy per Robbers slot at (-20, 0, 0) and takes each one out of network scope for
	/// every player listed at that moment.
	/// </summary>
	public void CreateMultiplayerAI()
	{
		if(Network.isServer)
		{
			for(int x = 0; x < Robbers.Length; x ++)
			{
				NetworkView tmpRobber = ((Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20, 0, 0), Quaternion.Euler (0, 30, 0), 0)).gameObject.GetComponent<NetworkView>();
				foreach(PlayersList player in multiplayerManager.playersList)
				{
					tmpRobber.SetScope(player.playerNetwork, false);
				}
			}
		}
	}
	
	public void SendChatMessageToServer()
	{
		// Fetches the input field on first use if it has not been set yet.
		if(multiplayerManager.chat.inputField == null)
		{
			multiplayerManager.chat.getInputField();
		}
		string tmpMessage = playerSettings.multiplayerName +": " + multiplayerManager.chat.inputField.text;
		// Sends the name-prefixed text to the server, then clears and hides the input.
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage",	RPCMode.Server, 2, tmpMessage);
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
}
