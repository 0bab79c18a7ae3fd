/*
 * Runs a scripted cooperative museum level. An opening cutscene seen through a security camera
 * shows two SWAT units being shot, then the player is spawned and groups of robbers are released
 * as the player advances or kills add up. FixedUpdate steps currentEvent through a numbered
 * sequence. Changes the client detects use the values 1000–1002: they are sent to other peers with
 * the ChangeEvent RPC, the server activates the matching robbers through EnableAI, and the value
 * then drops to 6, 7 or 8. Update and OnGUI add client-side gunfire, music and overlays. The
 * server creates the robbers hidden with CreateMultiplayerAI, and SetAIActive reveals them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPMuseumRobberyCOP : MonoBehaviour {
	
	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;
	public GameObject Player;
	
	public Music backgroundMusic;
	/// <summary>
	/// Cutscene steps are 1–4, play runs 5–9, and 1000–1002 are one-frame transition markers
	/// handled later in the same FixedUpdate.
	/// </summary>
	public int currentEvent; 
	
	public Transform[] SWATS = new Transform[2];
	/// <summary>
	/// Its length sets how many robbers CreateMultiplayerAI spawns, and EnableAI reaches RobberAI
	/// indices 0–14.
	/// </summary>
	public Transform[] Robbers = new Transform[15];	
	public MPAI[] SWATAI = new MPAI[2];
	public MPAI[] RobberAI = new MPAI[15];
	public Transform[] checkpoints = new Transform[6];
	
	public GameObject SecurityCamera1;
	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// Vertical offset of the scanline overlay; it climbs 50 px/s from -20 and wraps near 0, so it
	/// loops about every 0.4 s.
	/// </summary>
	float secEffectTop = -20;
	public GameObject shootingSounds1;
	public GameObject shootingSounds2;
	
	/// <summary>
	/// Gunfire loop state: time of the last tick, start of the final one-second burst (-1 means
	/// none yet), tick interval and tick counter.
	/// </summary>
	float lastShot;
	float ssStartTime;
	float ssRate = 0.15f;
	int shoots;
	
	/// <summary>
	/// Absolute Time.time at which the current timed event moves on.
	/// </summary>
	public float nextEventIn;
		
	public Transform blood;
	
	public Texture2D objectiveWindows;
	/// <summary>
	/// Alpha of the objective window; it stays 1 until event 5, then falls by 1 per second.
	/// </summary>
	float objFade = 1;
	
	public GUIStyle infoStyle;
	
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public Button resumeButton;
	public Button disconnectButton;
	
	public AudioClip cutGunSound;
	
	public AudioSource musicAudio;

	void Start () {
		
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.museumRobberyCop = this;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
		
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();
		
		SecurityCamera1.SetActive(true);
		
		for(int x=0;x<SWATS.Length;x++)
			SWATAI[x] = SWATS[x].GetComponent<MPAI>();
		
		//Override SWAT logic
		SWATAI[0].shooting = true;
		// Same SWAT override that FixedUpdate repeats every step during event 1.
		SWATAI[1].lastShot=Time.time;
		SWATAI[1].shooting = true;
		
		// The -1 sentinel lets the gunfire loop in Update run with no end until event 3 starts the
		// final burst.
		ssStartTime = -1;
		lastShot = Time.time;
		
		currentEvent = 1;
		// The cutscene leaves event 1 after 1.5 s.
		nextEventIn = Time.time + 1.5f;
		
		playerSettings.HideAdmobBanner();
	}
	
	void Update () {

		// The server plays no sound.
		if(playerSettings.isServer)
			return;
		
		// Ticks run while ssStartTime is -1, or for 1 s after it is set. Trace: a tick every 0.15
		// s, ticks 1–14 play on source 1 and 15–29 on source 2, and reaching 30 resets to -6,
		// giving 7 silent ticks.
		if(Time.time-ssStartTime<1 && ssStartTime!=-1 || ssStartTime == -1){
		if(Time.time-lastShot > ssRate){
			shoots++;
			lastShot = Time.time;
			if(shoots>=30)
				shoots = -6;
			if(shoots>0 && playerSettings.sfxEnabled){
				if(shoots<15)
					shootingSounds1.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
				else
					shootingSounds2.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
			}
		}}

		// start playing mission music after two kills
		if(multiplayerManager.coopKills >= 2 && !playerSettings.isServer && playerSettings.musicEnabled && !musicAudio.isPlaying){
			musicAudio.volume = 0.1f;
			musicAudio.clip = backgroundMusic.missionMusic;
			musicAudio.Play();
		}
	}
	
	void OnGUI(){

		if(currentEvent>=1 && currentEvent <= 4){
			secEffectTop += 50*Time.deltaTime;
			
			if(secEffectTop>-0.1f){
				secEffectTop = -20;
			}
			
			
				
			GUI.color = new Color(1,1,1,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height+30), secgui1);
			
			GUI.color = new Color(1,1,1,1);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), secgui2);
			
			GUI.color = new Color(1,0,0);
			
			// Shows the autostart countdown only while it is positive.
			if(multiplayerManager.timeUntilAutostart <= 0)
				GUI.Label(new Rect(0,10,Screen.width,40),"Please wait for all players",infoStyle);
			else if(multiplayerManager.timeUntilAutostart > 0)
				GUI.Label(new Rect(0,10,Screen.width,40),"Please wait for all players\n"+multiplayerManager.timeUntilAutostart+" seconds until the game will automatically start",infoStyle);
			
			GUI.color = new Color(1,1,1);

		}

		//Mission Window
		if(currentEvent >= 5 && objFade > 0) objFade -= 1*Time.deltaTime;
		// The objective window is drawn in every state and only vanishes once objFade reaches 0.
		GUI.color = new Color(1,1,1,objFade);
		GUI.DrawTexture(new Rect(Screen.width/2-objectiveWindows.width/2,Screen.height-100,objectiveWindows.width,objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0,Screen.height-200,Screen.width,280),"Objective:\n" +
			"The robbers are fully armed and your team can't handle them!\n" +
			"Help your team by clearing the museum of robbers.",infoStyle);
		GUI.color = new Color(1,1,1,1);
	}
	
	void FixedUpdate () {
		
	
		//EVENT 1
		//Override SWAT logic
		if(currentEvent == 1){
			SWATAI[0].shooting = true;
			SWATAI[1].lastShot=Time.time;
			SWATAI[1].shooting = true;
			
			if(Time.time-nextEventIn > 0){
				currentEvent = 2;
				// Pushes the deadline far ahead, so this class does not leave event 2 until the
				// public nextEventIn is set again.
				nextEventIn = Time.time + 100000000;
				

				// A client tells the server it is ready, and an unconnected instance falls back to
				// GameAlreadyStarted.
				if(Network.isClient)
					multiplayerManager.nView.RPC("PlayerReady",RPCMode.Server,1,playerSettings.multiplayerName,Network.player,2);
	 
				if(Network.peerType==NetworkPeerType.Disconnected){
					multiplayerManager.GameAlreadyStarted();
				}

			}
		}
		
		// 2nd event. SWAT 1 is killed
		if(currentEvent == 2){
			if(Time.time-nextEventIn > 0){
					currentEvent = 3;
					// Blood appears at the body and 1.2 units above it, and the second SWAT is hit
					// 0.5 s later.
					SWATAI[0].GetHit(110,0);
					if(playerSettings.sfxEnabled)
					 shootingSounds1.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
					Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
					Instantiate(blood, SWATS[0].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);
				
					nextEventIn = Time.time + 0.5f;
				}
		}
		
		if(currentEvent == 3){
			if(Time.time-nextEventIn > 0){
					currentEvent = 4;
				SWATAI[1].GetHit(110,0);
					// shoots -1 with ssStartTime now gives a last 1 s burst: a silent tick at 0,
					// then ticks 1–5 on source 1.
					shoots = -1;
					ssStartTime=Time.time;
					if(playerSettings.sfxEnabled)
					 shootingSounds1.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
					Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);
					Instantiate(blood, SWATS[1].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);
				
					// The camera is turned off 1 s after the second SWAT falls.
					nextEventIn = Time.time + 1.0f;
				}
		}
		
		//3rd event. 2 SWATs are killed, turn off cam and start walking to checkpoints
		if(currentEvent == 4){
			if(Time.time-nextEventIn > 0){
				
				currentEvent = 5;
				
				// deactivate camera
				SecurityCamera1.SetActive(false);
				
				// Clients spawn their player, while only the server gives movement orders to
				// robbers 0 and 1.
				if(Network.isClient)
					multiplayerManager.SpawnPlayer();
				
				// Start walking
				if(Network.isServer){
					RobberAI[0].GoToCheckpoint();
					RobberAI[1].GoToCheckpoint();
				}

				// show banner when player is already spawned otherwise it does not show
				if(Network.isClient && playerSettings.graphicsLevel == 3)
					playerSettings.ShowAdmobBanner();

			}
		}

		if(currentEvent == 5 && multiplayerManager.coopKills >= 1 && Network.isClient){
			// Fires after one kill once the player leaves the area bounded in z by checkpoints 0
			// and 1 and in x by checkpoint 2.
			if(Player.transform.position.z < checkpoints[0].position.z ||
			   Player.transform.position.z > checkpoints[1].position.z ||
			   Player.transform.position.x < checkpoints[2].position.x){
					
					currentEvent = 1000;
					// The 1000 marker is handled further down in this same FixedUpdate call.
					multiplayerManager.nView.RPC("ChangeEvent",RPCMode.Others,currentEvent);
				
				// show banner
				if(playerSettings.graphicsLevel == 3)
					playerSettings.ShowAdmobBanner();
			}
		}

		//Set next event
		if(currentEvent == 1000){
			// Only the server activates robbers; EnableAI relays the group to the other peers.
			if(Network.isServer)
				EnableAI(1000);
			
			currentEvent = 6;
		}

		//Check for skipping the 2 robbers next to secondary entrance
		if(currentEvent == 6 && multiplayerManager.coopKills >= 4 && Network.isClient){
			// After four kills, coming within 10 units of checkpoint 3 or 4 releases the next
			// group.
			if(Vector3.Distance(Player.transform.position,checkpoints[3].position) < 10 ||
			   Vector3.Distance(Player.transform.position,checkpoints[4].position) < 10){
				
				currentEvent = 1001;
				multiplayerManager.nView.RPC("ChangeEvent",RPCMode.Others,currentEvent);
			}
		}
		
		//Set next event
		if(currentEvent == 1001){
			if(Network.isServer)
				EnableAI(1001);
			
			currentEvent = 7;
		}
		
		//Check for skipping the 2 robbers around corner
		if(currentEvent == 7 && Network.isClient){
			// Crossing to a smaller x than checkpoint 5 releases the last group.
			if(Player.transform.position.x < checkpoints[5].position.x){
				currentEvent = 1002;
				multiplayerManager.nView.RPC("ChangeEvent",RPCMode.Others,currentEvent);
			}
		}

		//Set next event and start walking robber 14
		if(currentEvent == 1002){
			if(Network.isServer){
				EnableAI(1002);
				RobberAI[13].GoToCheckpoint();
			}
			currentEvent = 8;
		}

		//wait untill all robbers are killed
		if(currentEvent == 8 && multiplayerManager.coopKills >= 15){
			
			// level completed next level = 2
			multiplayerManager.RestartTheServer(2);
			
			// 15 kills equals the robber count. Moving to 9 stops RestartTheServer(2) from being
			// called again on later steps.
			currentEvent = 9;
		}
	}

	/// <summary>
	/// Repeats the walking orders given in FixedUpdate for events 4 and 1002 to the same robbers.
	/// </summary>
	void MPStartWalking(int tmpEvent){
		// Start walking
		if(tmpEvent == 4){
			RobberAI[0].GoToCheckpoint();
			RobberAI[1].GoToCheckpoint();
		}
		
		if(tmpEvent == 1002){
			RobberAI[13].GoToCheckpoint();
		}
	}

	/// <summary>
	/// Group table: 1 → robbers 0–1, 1000 → 2–7, 1001 → 8–12, 1002 → 13–14, fifteen in all. Only
	/// the server relays the call, so clients receiving EnableAIRPC do not send it again.
	/// </summary>
	public void EnableAI(int tmpEvent){
		
		// activate corresponding robbers from skip or normal event
		if(tmpEvent > 0 && Network.isServer)
			multiplayerManager.nView.RPC("EnableAIRPC",RPCMode.Others,tmpEvent);
		
		if(tmpEvent == 1){
			SetAIActive(RobberAI[0]);
			SetAIActive(RobberAI[1]);
		}
		if(tmpEvent == 1000){
			SetAIActive(RobberAI[2]);
			SetAIActive(RobberAI[3]);
			SetAIActive(RobberAI[4]);
			SetAIActive(RobberAI[5]);
			SetAIActive(RobberAI[6]);
			SetAIActive(RobberAI[7]);
		}
		if(tmpEvent == 1001){
			SetAIActive(RobberAI[8]);
			SetAIActive(RobberAI[9]);
			SetAIActive(RobberAI[10]);
			SetAIActive(RobberAI[11]);
			SetAIActive(RobberAI[12]);
		}
		if(tmpEvent == 1002){
			SetAIActive(RobberAI[13]);
			SetAIActive(RobberAI[14]);
		}
	}
	
	void SetAIActive(MPAI tmpAI){
	
		// Snaps the robber to its parent's origin, then enables navigation and marks it active.
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled = true;
		tmpAI.isActive = true;
		
		NetworkView nView = tmpAI.GetComponent<NetworkView>();
		// Opens network scope to every listed player, undoing the hidden scope set in
		// CreateMultiplayerAI.
		if(Network.isServer){
			foreach (PlayersList player in multiplayerManager.playersList){
				nView.SetScope(player.playerNetwork,true);
			}	
		}

	}
	
	public void CreateMultiplayerAI(){
		
		if(Network.isServer){
			for(int x=0;x<Robbers.Length;x++){
				
				// Each robber starts at (-20,0,0) facing 30°, in network group 0.
				Transform newRobber = (Transform)Network.Instantiate(levelSettings.mpEnemy,new Vector3(-20,0,0),Quaternion.Euler(0,30,0), 0);

				NetworkView nView = newRobber.gameObject.GetComponent<NetworkView>();
				foreach (PlayersList player in multiplayerManager.playersList){
					// Kept out of every player's scope until SetAIActive reveals it.
					nView.SetScope(player.playerNetwork,false);
				}
				
			}
		}
	}


	// When player has typed text and pressed on send button
	public void SendChatMessageToServer(){
		// Gets the input field the first time it is needed.
		if(multiplayerManager.chat.inputField == null)
			multiplayerManager.chat.getInputField();
		
		string mpChatMessage = playerSettings.multiplayerName+": "+multiplayerManager.chat.inputField.text;
		
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage",RPCMode.Server,2,mpChatMessage);
		
		// Clear input field
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
}
