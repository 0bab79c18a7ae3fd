/*
 * Runs the robber player's side of a co-op jewelry-robbery mission as a chain of numbered stages
 * in currentEvent, advanced mainly in FixedUpdate. Start finds the shared managers by tag and
 * caches each SWAT unit's MPAI. Clients detect position triggers and send "ChangeEvent" to the
 * others. The server activates SWAT units through EnableAI, which also relays "EnableAIRPC".
 * Update plays a looping gunfire cue and mission music, OnGUI draws the security-camera overlay
 * and objective text, and StartRobbery and StealJewelry run the chain of steal buttons until
 * twenty pieces are taken or the timer expires.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPCityRobberyROBBER : MonoBehaviour
{
	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;
	public GameObject Player;

	//sound
	public Music backgroundMusic;

	/// <summary>
	/// Stage number. The values 1337, 1338, 1339, 13391 and 13392 are short-lived stages that
	/// FixedUpdate turns into the next regular stage later in the same call.
	/// </summary>
	public int currentEvent;
	public GameObject SecurityCamera1, SecurityCamera2;
	public Texture2D secgui1, secgui2;
	public GameObject shootingSounds;
	/// <summary>
	/// Vertical offset of the scrolling overlay. It climbs from -20 toward 0 at 50 px/s, so each
	/// scroll cycle lasts about 0.4 s.
	/// </summary>
	private float secEffectTop = -20;
	private float lastShot = 0;
	private float ssStartTime = 0;
	/// <summary>
	/// Shot counter used to pattern the gunfire. It is reset to -6 after 14 audible shots.
	/// </summary>
	private int shoots = 0;
	private float ssRate = 0.15f;
	/// <summary>
	/// Absolute Time.time deadline for the timed stages 1–3.
	/// </summary>
	public float nextEventIn = 5;

	/// <summary>
	/// SWATS and SWATAI are parallel arrays. Start fills SWATAI from SWATS, so every SWATS slot
	/// must be assigned in the scene.
	/// </summary>
	public Transform[] SWATS = new Transform[15];
	public MPAI[] SWATAI = new MPAI[15];

	public GameObject[] swatTrucks = new GameObject[3];
	/// <summary>
	/// Phase of each truck: 1 drives in, 2 turns into place, 0 does nothing.
	/// </summary>
	private int[] trucksMoveStep = new int[3];
	/// <summary>
	/// Alpha of the objective window. It starts at 1 and drops by 1 per second once stage 3 is
	/// reached.
	/// </summary>
	private float objFade = 1;
	public GameObject Civilians;
	public Transform blood;
	public Transform checkpoint1, checkpoint2, checkpoint3;
	public bool robbing = false;
	/// <summary>
	/// Index of the next jewelry piece to steal. Twenty ends the robbery.
	/// </summary>
	private int jStolen;
	public GameObject[] jewelry;
	public GameObject stealButton, stealButtonId;
	/// <summary>
	/// Robbery countdown. FixedUpdate subtracts 0.02 per step, so it matches real seconds only at a
	/// 0.02 s fixed timestep.
	/// </summary>
	private float timeLimit;
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;

	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public Button resumeButton, disconnectButton;

	public AudioClip cutGunSound;
	public AudioSource musicAudio;

	void Start()
	{
		multiplayerManager = GameObject.FindGameObjectWithTag ("Multiplayer Manager").GetComponent<MultiplayerManager> ();
		multiplayerManager.cityRobberyRobber = this;

		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();

		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();

		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);

		// lets get all AI
		for (int i = 0; i < SWATS.Length; i++)
		{
			// Throws if any SWATS entry lacks an MPAI component.
			SWATAI[i] = SWATS[i].GetComponent<MPAI>();
		}

		currentEvent = 1;
		// Stage 1 shows the first security camera for 2 s before FixedUpdate switches to the
		// second one.
		nextEventIn = Time.time + 2;

		playerSettings.HideAdmobBanner ();
	}
	void Update()
	{
		// The server skips all audio, so the !isServer test further down is always true when it
		// runs.
		if (playerSettings.isServer) {
			return;
		}
		// Gunfire plays only within one second after ssStartTime, or without limit when
		// ssStartTime is -1.
		if (((Time.time - ssStartTime < 1) && ssStartTime != -1) || ssStartTime == -1)
		{
			if (Time.time - lastShot > ssRate)
			{
				shoots++;
				lastShot = Time.time;
				// Counter trace: shots 1..14 play every 0.15 s. Then 15 becomes -6, and ticks
				// -6..0 stay silent, a pause of about 1.05 s before shot 1 plays again.
				if (shoots == 15)
				{
					shoots = -6;
				}
				if (shoots > 0 && playerSettings.sfxEnabled)
				{ 
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
				}
			}
		}

		// play some additional music, while game is running
		if (multiplayerManager.coopKills >= 2 && !playerSettings.isServer && playerSettings.musicEnabled && !musicAudio.isPlaying)
		{
			// Starts once two co-op kills are counted. Because of the isPlaying check, the clip is
			// restarted whenever it finishes.
			musicAudio.volume = 0.1f;
			musicAudio.clip = backgroundMusic.missionMusic;
			musicAudio.Play ();
		}


	}
	void OnGUI()
	{
		// Overlay shown during the camera intro (stages 1–3), together with the wait-for-players
		// notice.
		if (currentEvent >= 1 && currentEvent <= 3)
		{
			secEffectTop += 50 * Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20;
			}

			GUI.color = new Color(1,1,1,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height+30), secgui1);

			GUI.color = new Color(1,1,1,1);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), secgui2);
			GUI.color = new Color(1,0,0);

			// A non-positive autostart time shows only the waiting text. A positive one appends
			// the countdown.
			if (multiplayerManager.timeUntilAutostart <= 0)
			{
				GUI.Label(new Rect(0,10,Screen.width,40), "Please wait for all players", infoStyle);
			}
			else if (multiplayerManager.timeUntilAutostart > 0)
			{
				GUI.Label(new Rect(0,10,Screen.width,40), "Please wait for all players\n" + multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
			}

			GUI.color = new Color(1,1,1);

		}
		if (currentEvent >= 3)
		{
			if (objFade > 0)
			{
				objFade -= 1 * Time.deltaTime;
			}
		}
		// The window and label below use the faded alpha, so both vanish together.
		GUI.color = new Color(1,1,1,objFade);
		GUI.DrawTexture(new Rect(Screen.width/2-objectiveWindows.width/2, Screen.height-100,objectiveWindows.width,objectiveWindows.height), objectiveWindows);
		
		// After the robbery, the text changes to the SWAT objective.
		if (currentEvent > 3)
		{
			GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "New Objective:\nSWAT Team is here!\nGo to your car and kill everyone in your way!", infoStyle);
		}
		else
		{
			GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "Objective:\nThis road is blocked for maintenance.\nPerfect time for us to rob the jewelry store.", infoStyle);
		}
		GUI.color = new Color(1,1,1,1);

	}
	void FixedUpdate()
	{
		if (timeLimit > 0)
		{
			timeLimit -= 0.02f;
		}
		
		// The stage blocks run in order inside one call, so one transition can cascade. For
		// example, stage 6 sets 7, and the stage 7 block then runs and sets 8 in the same step.
		if (currentEvent == 1)
		{
			if (Time.time - nextEventIn > 0)
			{
				SecurityCamera1.SetActive(false);
				SecurityCamera2.SetActive(true);
				currentEvent = 2;
				nextEventIn = Time.time + 6;
			}
		}
		if (currentEvent == 2)
		{
			if (Time.time - nextEventIn > 0)
			{
				currentEvent = 3;
				// This deadline of about 10^8 s means stage 3 is in practice left only when
				// currentEvent is set from outside this method.
				nextEventIn = Time.time + 100000000;
				if (Network.isClient)
				{
					// A client reports readiness to the server. With no network peer, the manager
					// is told directly that the game has started.
					multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, (int) NETWORK_TYPE.COOP);
				}
				if (Network.peerType == NetworkPeerType.Disconnected)
				{
					multiplayerManager.GameAlreadyStarted();
				}
			}

		}
		if (currentEvent == 3)
		{
			if (Time.time - nextEventIn > 0)
			{
				currentEvent = 4;
				SecurityCamera2.SetActive(false);
				
				nextEventIn = Time.time + 2;
				if (playerSettings.graphicsLevel == 3)
				{
					playerSettings.ShowAdmobBanner();
				}
			}
		}
		
		
		if (currentEvent == 4 && !robbing && Network.isClient)
		{
			// Rectangle of the store floor (x 3.05–17.81, z -105.96 to -71.534). robbing is set
			// first so the RPC is sent only once.
			if (Player.transform.position.x >= 3.05f && Player.transform.position.x <= 17.81f && Player.transform.position.z < -71.534f && Player.transform.position.z > -105.96f)
			{
				robbing = true;
				multiplayerManager.nView.RPC("StartJewelryRobbery", RPCMode.Server);
			}
			
		}
		
		if (currentEvent == 5 && Network.isServer)
		{
			// The server ends the robbery after 20 pieces or when the time runs out, then notifies
			// the other peers.
			if (jStolen >= 20 || timeLimit <= 0)
			{
				currentEvent = 6;
				multiplayerManager.nView.RPC("StartJewelryAssault", RPCMode.Others);
			}
		}
		
		if (currentEvent == 6)
		{
			if (Network.isClient)
			{
				// A client outside the same store rectangle is moved back to a fixed point inside
				// it.
				if (Player.transform.position.x < 3.05f || Player.transform.position.x > 17.81f || Player.transform.position.z > -71.534f || Player.transform.position.z < -105.96f)
				{
					Player.transform.position = new Vector3(8.833935f, 1.454f, -98.93108f);
				}
			}
			robbing = false;
			if (stealButtonId != null)
			{
				Destroy (stealButtonId);
			}
			currentEvent = 7;
			// 30 keeps the objective window opaque for about 29 s before its alpha falls below 1.
			objFade = 30;
		}
		
		if (currentEvent == 7)
		{
			
			if (Network.isServer)
			{
				// Only the server activates units. EnableAI relays the activation to the other
				// peers.
				EnableAI(currentEvent);
				SWATAI[0].GoToCheckpoint();
				SWATAI[1].GoToCheckpoint();
			}
			swatTrucks[0].SetActive(true);
			swatTrucks[1].SetActive(true);
			swatTrucks[2].SetActive(true);
			
			trucksMoveStep[0] = 1;
			trucksMoveStep[1] = 1;
			trucksMoveStep[2] = 1;
			
			currentEvent = 8;
		}
		
		if (trucksMoveStep[0] == 1)
		{
			// Phase 1 drives at 35 units/s toward x=50 and switches to turning at x≤60, 10 units
			// early. Trucks 1 and 2 use x targets of 75 and 100 with thresholds of 85 and 110.
			swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(50,-0.03999989f,-53.7f), Time.deltaTime * 35);
			if (swatTrucks[0].transform.position.x <= 60)
			{
				trucksMoveStep[0] = 2;
			}
		}
		if (trucksMoveStep[1] == 1)
		{
			swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(75,-0.03999989f,-53.7f), Time.deltaTime * 35);
			if (swatTrucks[1].transform.position.x <= 85)
			{
				trucksMoveStep[1] = 2;
			}
		}
		if (trucksMoveStep[2] == 1)
		{
			swatTrucks[2].transform.position = Vector3.MoveTowards(swatTrucks[2].transform.position, new Vector3(100,-0.03999989f,-53.7f), Time.deltaTime * 35);
			if (swatTrucks[2].transform.position.x <= 110)
			{
				trucksMoveStep[2] = 2;
			}
		}
		
		if (trucksMoveStep[0] == 2)
		{
			// Phase 2 creeps at 25 units/s toward the parking spot while yawing at -120°/s. It
			// stops once the Euler y angle is at or below 188°.
			swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(45,-0.03999989f,-54.89f), Time.deltaTime * 25);
			swatTrucks[0].transform.Rotate(new Vector3(0,-120 * Time.deltaTime,0));
			if (swatTrucks[0].transform.eulerAngles.y <= 188)
			{
				trucksMoveStep[0] = 0;
			}
		}
		if (trucksMoveStep[1] == 2)
		{
			swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(70,-0.03999989f,-54.89f), Time.deltaTime * 25);
			swatTrucks[1].transform.Rotate(new Vector3(0,-120 * Time.deltaTime,0));
			if (swatTrucks[1].transform.eulerAngles.y <= 188)
			{
				trucksMoveStep[1] = 0;
			}
		}
		if (trucksMoveStep[2] == 2)
		{
			swatTrucks[2].transform.position = Vector3.MoveTowards(swatTrucks[2].transform.position, new Vector3(95,-0.03999989f,-54.89f), Time.deltaTime * 25);
			swatTrucks[2].transform.Rotate(new Vector3(0,-120 * Time.deltaTime,0));
			
			if (swatTrucks[2].transform.eulerAngles.y <= 188)
			{
				trucksMoveStep[2] = 0;
			}
		}
		
		// Waits for the first co-op kill before sending the second pair of units.
		if (currentEvent == 8 && multiplayerManager.coopKills >= 1)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[2].GoToCheckpoint();
				SWATAI[3].GoToCheckpoint();
			}
			currentEvent = 9;
		}
		
		
		if (currentEvent == 9)
		{
			if (Network.isClient)
			{
				// Within 2.5 units of checkpoint1, the client moves to 1337 and tells the other
				// peers. The 1337 block below then runs in this same call.
				if (Vector3.Distance(Player.transform.position, checkpoint1.transform.position) < 2.5f)
				{
					currentEvent = 1337;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		
		if (currentEvent == 1337)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[4].GoToCheckpoint();
				SWATAI[5].GoToCheckpoint();
			}
			currentEvent = 11;
		}
		
		
		if (currentEvent == 11)
		{
			if (Network.isClient)
			{
				if (Player.transform.position.x >= 35)
				{
					currentEvent = 1338;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		
		if (currentEvent == 1338)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[6].GoToCheckpoint();
				// Unit 7 is put into search mode rather than sent to its checkpoint.
				SWATAI[7].search = true;
			}
			currentEvent = 12;
		}
		
		if (currentEvent == 12 && multiplayerManager.coopKills >= 7)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[8].search = true;
				// A destroyed Unity object compares equal to null, so unit 6 is skipped once it is
				// gone.
				if (SWATS[6] != null)
				{
					SWATAI[6].search = true;
				}
			}
			currentEvent = 13;
		}
		
		if (currentEvent == 13)
		{
			if (Network.isClient)
			{
				if (Player.transform.position.x >= 55)
				{
					currentEvent = 1339;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		
		if (currentEvent == 1339)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[9].search = true;
				SWATAI[10].search = true;
			}
			currentEvent = 14;
		}
		
		if (currentEvent == 14)
		{
			if (Network.isClient)
			{
				if (Player.transform.position.x >= 80)
				{
					currentEvent = 13391;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		if (currentEvent == 13391)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[11].search = true;
				SWATAI[12].search = true;
			}
			currentEvent = 15;
		}
		
		if (currentEvent == 15)
		{
			if (Network.isClient)
			{
				if (Player.transform.position.x >= 96)
				{
					currentEvent = 13392;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		
		if (currentEvent == 13392)
		{
			if (Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[13].search = true;
				SWATAI[14].search = true;
			}
			currentEvent = 16;
		}
		if (currentEvent == 16 && multiplayerManager.coopKills >= 15)
		{
			// Fifteen co-op kills finish the mission. Stage 17 has no handler, so this runs only
			// once.
			multiplayerManager.RestartTheServer(2);
			currentEvent = 17;
		}
		
	}
	
	public void EnableAI(int tmpEvent)
	{
		// The server broadcasts the stage, and every peer then applies the same mapping below. The
		// mapping covers the 15 units: pairs for seven stages and a single unit at stage 12.
		if (tmpEvent > 0 && Network.isServer)
		{
			multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
		}

		if (tmpEvent == 7)
		{
			SetAIActive(SWATAI[0]);
			SetAIActive(SWATAI[1]);
		}
		if (tmpEvent == 8)
		{
			SetAIActive(SWATAI[2]);
			SetAIActive(SWATAI[3]);
		}
		if (tmpEvent == 1337)
		{
			SetAIActive(SWATAI[4]);
			SetAIActive(SWATAI[5]);
		}
		if (tmpEvent == 1338)
		{
			SetAIActive(SWATAI[6]);
			SetAIActive(SWATAI[7]);
		}
		if (tmpEvent == 12)
		{
			SetAIActive(SWATAI[8]);
		}
		if (tmpEvent == 1339)
		{
			SetAIActive(SWATAI[9]);
			SetAIActive(SWATAI[10]);
		}
		if (tmpEvent == 13391)
		{
			SetAIActive(SWATAI[11]);
			SetAIActive(SWATAI[12]);
		}
		if (tmpEvent == 13392)
		{
			SetAIActive(SWATAI[13]);
			SetAIActive(SWATAI[14]);
		}
	}
	private void SetAIActive(MPAI tmpAI)
	{
		// Resets the unit to its parent's origin and enables its NavMesh agent. On the server, the
		// unit is made visible to each listed player, reversing the hidden scope set in
		// CreateMultiplayerAI.
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled = true;
		tmpAI.isActive = true;
		if (Network.isServer)
		{
			NetworkView nView = tmpAI.GetComponent<NetworkView>();
			foreach (PlayersList pList in multiplayerManager.playersList)
			{
				nView.SetScope(pList.playerNetwork, true);
			}
		}
	}
	public void CreateMultiplayerAI()
	{
		if (Network.isServer)
		{
			for (int i = 0; i < SWATS.Length; i++)
			{
				// The server spawns one network enemy per SWATS slot at (-20,0,0) and hides it
				// from every player in playersList. The instances are not stored here.
				NetworkView nView = ((Transform) Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20,0,0), Quaternion.Euler(0,30,0), 0)).gameObject.GetComponent<NetworkView>();
				foreach (PlayersList pList in multiplayerManager.playersList)
				{
					nView.SetScope(pList.playerNetwork, false);
				}
			}
		}
	}
	public void SendChatMessageToServer ()
	{
		// Looks the input field up on demand. The message is prefixed with the player's name, sent
		// to the server, then the field is cleared and hidden.
		if (multiplayerManager.chat.inputField == null)
		{
			multiplayerManager.chat.getInputField();
		}
		
		string messageText = playerSettings.multiplayerName + ": " + multiplayerManager.chat.inputField.text;
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, (int) NETWORK_TYPE.COOP, messageText);
		
		
		
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive (false);
	}

	public void StartRobbery ()
	{

		// Enters stage 5 with a 60 s limit. The first steal button is placed at the centre of
		// piece 0's renderer bounds, at a fixed height.
		currentEvent = 5;
		robbing = true;
		timeLimit = 60;
		jStolen = 0;
		stealButtonId = Instantiate(stealButton, jewelry[jStolen].transform.GetComponent<Renderer>().bounds.center, Quaternion.identity);
		stealButtonId.transform.position = new Vector3(stealButtonId.transform.position.x,2.441185f,stealButtonId.transform.position.z);
		// Each button's click calls StealJewelryS.
		stealButtonId.GetComponent<JewelryPrompt>().theButton.onClick.AddListener(delegate {StealJewelryS();});


		Civilians.GetComponent<Animation>().Play("handsup 1");
		
		if (playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying)
		{
			backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
			backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
			backgroundMusic.GetComponent<AudioSource>().Play();
		}


	}
	public void StealJewelryS ()
	{
		// Applies the steal locally, marks the player as active, and asks the other peers to
		// remove the same piece.
		StealJewelry ();
		multiplayerManager.inactivity = Time.time;
		multiplayerManager.nView.RPC ("StealJewelryI", RPCMode.Others);
	}
	
	public void StealJewelry()
	{
		// The jewelry array needs at least 20 entries. The index advances only after the current
		// piece and its button are destroyed.
		Destroy(jewelry[jStolen]);
		Destroy(stealButtonId);
		stealButtonId = null;
		jStolen++;
		// At 20 no new button is created, and the server's stage 5 check moves the mission on to
		// 6.
		if (jStolen < 20)
		{
			stealButtonId = Instantiate(stealButton, jewelry[jStolen].transform.GetComponent<Renderer>().bounds.center, Quaternion.identity);
			float sty = 2.44f;
			// Buttons for pieces 0–11 sit at height 2.44, and those for pieces 12–19 sit at 6.28.
			if (jStolen >= 12)
			{
				sty = 6.28f;
			}
			stealButtonId.transform.position = new Vector3(stealButtonId.transform.position.x,sty,stealButtonId.transform.position.z);
			stealButtonId.GetComponent<JewelryPrompt>().theButton.onClick.AddListener(delegate {StealJewelryS();});
		}
		
	}
	
}
