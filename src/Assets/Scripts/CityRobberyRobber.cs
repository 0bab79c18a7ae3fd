/*
 * Runs the robber side of the city jewelry-store mission as a numbered stage sequence held in
 * currentEvent. Start hides the player, shows the security-camera intro and caches the AI
 * components. OnGUI draws the camera overlay, the skip button and the objective panel. FixedUpdate
 * moves the stages forward on timers, player position, robbery progress and kill counts, and it
 * also drives the SWAT trucks. StealJewelry is attached to each spawned prompt button, and the
 * count it advances is what FixedUpdate checks to end the robbery. Update only plays a burst of
 * gunshot sounds after stage 5 sets shoots to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CityRobberyRobber : MonoBehaviour {
	
	// Player Settings Script
	public PlayerSettings playerSettings;

	public GameObject Player;

	// Player Stats
	public PlayerStats playerStats;	
	
	// Background Music
	public Music backgroundMusic;	

	/// <summary>
	/// Mission stage: 1 and 2 are the camera intro, 3 is free play and robbing, 4 sets up the SWAT
	/// arrival, 5 waits for the first robber to leave the store, 6 and 7 kill the two robbers, 8 to
	/// 14 spawn SWAT waves, and at 15 no further stage runs.
	/// </summary>
	private int currentEvent;

	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;

	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// OnGUI moves the scanline overlay from -20 toward 0 at 50 pixels per second and then wraps
	/// it, so one loop takes about 0.4 s.
	/// </summary>
	private float secEffectTop = -20f;
	private float ssRate = 0.15f;
	public GameObject shootingSounds;
	
	public Transform[] SWATS = new Transform[2];
	public Transform[] Robbers = new Transform[15];

	// NPCs ai
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[15];

	/// <summary>
	/// Time.time of the last burst sound.
	/// </summary>
	private float lastShot;
	/// <summary>
	/// Burst counter, where 0 means idle.
	/// </summary>
	private int shoots;
	/// <summary>
	/// Time.time at which the current timed stage fires.
	/// </summary>
	private float nextEventIn;

	public GameObject Civilians;
	public Transform blood;
	public Transform checkpoint1;
	public Transform checkpoint2;
	public Transform checkpoint3;
	
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	/// <summary>
	/// Objective panel alpha, which drops by 1 per second. Starting it at 40 or 30 holds the alpha
	/// at or above 1 for roughly 39 or 29 seconds before it fades.
	/// </summary>
	private float objFade = 1f;

	public bool robbing;

	/// <summary>
	/// Index of the next jewelry piece, which is also the number taken so far. The robbery ends at
	/// 20.
	/// </summary>
	private int jStolen;
	public GameObject[] jewelry;
	public GameObject stealButton;
	public GameObject stealButtonId;
	/// <summary>
	/// Robbery countdown in seconds. FixedUpdate subtracts 0.02 per step, which is one second per
	/// second at the default 0.02 s fixed timestep.
	/// </summary>
	private float timeLimit;

	public GameObject[] swatTrucks = new GameObject[3];
	/// <summary>
	/// Motion phase of each truck: 0 means idle or finished, 1 means driving in, 2 means slowing
	/// and turning.
	/// </summary>
	private int[] trucksMoveStep = new int[3];	

	public GUIStyle skipStyle;

	// Use this for initialization
	void Start () {
	
		currentEvent = 0;

		// Get Player Settings
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		
		// Get Background Music option
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();		
		
		playerStats = Player.GetComponent<PlayerStats>();

		Player.SetActive(false);

		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);

		// Caches each robber's AI component and hides the robber until stage 3.
		for(int x= 0; x < Robbers.Length; x++) {
			RobberAI[x] = Robbers[x].GetComponent<AI>();
			Robbers[x].gameObject.SetActive(false);
		}

		for(int y= 0; y < SWATS.Length; y++) {
			SWATAI[y] = SWATS[y].GetComponent<AI>();
			
			// Reaction time is jittered per officer. For example, difficulty 2 gives 0.4 to 0.8 s
			// and difficulty 3 gives 0.2 to 0.5 s.
			if(playerSettings.difficulty == 1) {
				SWATAI[y].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			if(playerSettings.difficulty == 2) {
				SWATAI[y].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if(playerSettings.difficulty == 3) {
				SWATAI[y].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			// These officers ignore difficulty and get a fixed 1 s.
			if(y == 0 || y == 5) {
				SWATAI[y].reactionTime = 1f; //special officer
			}

			SWATS[y].gameObject.SetActive(false);
		}

		// The switch to the second camera is scheduled 2.5 s from now.
		currentEvent = 1;
		nextEventIn = Time.time + 2.5f;
		objFade = 40f;

		// remove the banner adds
		playerSettings.HideAdmobBanner ();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	// Stage 5 sets shoots to 1, and after that one sound plays every 0.15 s. The counter is raised
	// before the sound, so sounds play at counts 2 through 10, nine in total, and then the counter
	// resets to 0.
	if(shoots > 0 && Time.time - lastShot > ssRate) {
			shoots++;
			lastShot = Time.time;

			if(playerSettings.sfxEnabled) {
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
			}

			if(shoots == 10) {
				shoots = 0;
			}
		}
	
	}	
	
	void OnGUI() {
		
		// During the intro, a scrolling scanline texture is drawn at 70% alpha under a static
		// camera frame.
		if(currentEvent == 1 || currentEvent == 2) {
			secEffectTop += 50f * Time.deltaTime;
			
			if(secEffectTop > -0.1f) {
				secEffectTop = -20f;
			}
			
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width, Screen.height + 30), secgui1);
			GUI.color = new Color(1f, 1f, 1f, 1f);			
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), secgui2);			

			// Skip the intro
			if(GUI.Button(new Rect( Screen.width/2 - (200 * playerSettings.GUIResolution)/2, 10, 200 * playerSettings.GUIResolution, 150 * playerSettings.GUIResolution), "Skip", skipStyle)) {
				// Setting nextEventIn to now makes the next FixedUpdate run the stage 2 branch at
				// once, which reveals the player.
				SecurityCamera1.SetActive(false);
				nextEventIn = Time.time;
				currentEvent = 2;
			}
		}
		
		if(objFade > 0) {
			objFade -= 1 * Time.deltaTime;
		}

		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);

		// From stage 4 on, the robbery is over and the panel shows the SWAT objective.
		if(currentEvent > 3) {
			GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "New Objective:\nSWAT Team is here!\nGo to your car and kill everyone in your way!", infoStyle);
		}
		else {
			GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nThis road is blocked for maintenance.\nPerfect time for us to rob the jewelry store.", infoStyle);
		}
		GUI.color = new Color(1f, 1f, 1f, 1f);		
		
	}
	
	void FixedUpdate() {
		if(timeLimit > 0) {
			timeLimit -= 0.02f;
		}

		// Stage 1 switches to the second camera and waits 6 s.
		if(currentEvent == 1 && Time.time - nextEventIn > 0) {
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 6f;
		}

		// Stage 2 reveals the player and the robbers. It also keeps only the player's yaw, so the
		// player starts upright.
		if(currentEvent == 2 && Time.time - nextEventIn > 0) {
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);

			for(int x = 0; x < Robbers.Length; x++) {
				Robbers[x].gameObject.SetActive(true);
			}
			
			Player.transform.eulerAngles = new Vector3(0, Player.transform.eulerAngles.y, 0);

			nextEventIn = Time.time + 1f;

			// show banner if hd
			if(playerSettings.graphicsLevel == 3) {
				playerSettings.ShowAdmobBanner();
			}
		}

		if(currentEvent == 3) {
			if(!robbing) {
				// The player entering the store rectangle (x 3.05 to 17.81, z -105.96 to -71.534)
				// starts the robbery. This gives a 120 s limit and places the first prompt over
				// jewelry[0]. The civilians raise their hands, and the first two robbers stop
				// following and walk to posts inside.
				if(Player.transform.position.x >= 3.05f && Player.transform.position.x <= 17.81f && Player.transform.position.z < -71.534f && Player.transform.position.z > -105.96f) {
					// show banner if hd
					if(playerSettings.graphicsLevel == 3) {
						playerSettings.ShowAdmobBanner();
					}

					robbing = true;
					timeLimit = 120f;
					jStolen = 0;
					
					stealButtonId = Instantiate(stealButton, jewelry[jStolen].transform.GetComponent<Renderer>().bounds.center, Quaternion.identity);
					stealButtonId.transform.position = new Vector3(stealButtonId.transform.position.x, 2.441185f, stealButtonId.transform.position.z);
					// Each prompt's click calls StealJewelry, and StealJewelry spawns the next
					// prompt with the same listener.
					stealButtonId.GetComponent<JewelryPrompt>().theButton.onClick.AddListener(() => {StealJewelry();});
					
					Civilians.GetComponent<Animation>().Play("handsup 1");
					RobberAI[0].Enemy = null;
					RobberAI[0].follow = false;
					RobberAI[0].navCheckpoint.position = new Vector3(15.72f, 0.212f, -76.49f);
					RobberAI[0].cpRotation.eulerAngles = new Vector3(0, -45.92322f, 0);
					RobberAI[0].GoToCheckpoint();
					
					RobberAI[1].Enemy = null;
					RobberAI[1].follow = false;
					RobberAI[1].navCheckpoint.position = new Vector3(7.7f, 0.212f, -77.44f);
					RobberAI[1].cpRotation.eulerAngles = new Vector3(0, -171.4241f, 0);
					RobberAI[1].GoToCheckpoint();
					
					// Play mission mp3
					if(playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying) {
						backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
						backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
						backgroundMusic.GetComponent<AudioSource>().Play();
					}
				}
			}
			
			if(robbing) {
				// The robbery ends when all 20 pieces are taken or the timer runs out. The
				// leftover prompt is removed and the new objective is shown for about 30 s.
				if(jStolen >= 20 || timeLimit <= 0) {
					jStolen = 0;
					timeLimit = 0;
					
					Destroy(stealButtonId);
					
					currentEvent = 4;
					objFade = 30f;
				}
			}
		}
		
		if(currentEvent == 4) {

			// Hit the team AI if it is not inside the store
			if(!(playerStats.playerController.teamAI.gameObject.transform.position.x >= 3.05f && playerStats.playerController.teamAI.gameObject.transform.position.x <= 17.81f && playerStats.playerController.teamAI.gameObject.transform.position.z < -71.534f && playerStats.playerController.teamAI.gameObject.transform.position.z > -105.96f)) {
				playerStats.playerController.teamAI.GetHit(100f, 0f);
			}

			// Stage 4 runs for a single frame. It sends the two robbers to the doorway, brings in
			// the first two SWAT officers and starts all three trucks.
			currentEvent = 5;

			RobberAI[0].navCheckpoint.position = new Vector3(10.55f, 0.221f, -68.43f);
			RobberAI[0].cpRotation.eulerAngles = new Vector3(0, -64.86636f, 0);
			RobberAI[0].GoToCheckpoint();
			
			RobberAI[1].navCheckpoint.position = new Vector3(9.35f, 0.221f, -70.21f);
			RobberAI[1].cpRotation.eulerAngles = new Vector3(0, -64.86639f, 0);
			RobberAI[1].GoToCheckpoint();
			
			SWATS[0].gameObject.SetActive(true);
			SWATAI[0].GoToCheckpoint();
			
			SWATS[1].gameObject.SetActive(true);
			SWATAI[1].GoToCheckpoint();
			
			swatTrucks[0].SetActive(true);
			swatTrucks[1].SetActive(true);
			swatTrucks[2].SetActive(true);
			
			trucksMoveStep[0] = 1;
			trucksMoveStep[1] = 1;
			trucksMoveStep[2] = 1;
		}
		
		// In phase 1 a truck drives at 35 units per second. It switches to phase 2 once its x is
		// at most 10 above its target x, so a truck that starts below that x switches on its first
		// step.
		if(trucksMoveStep[0] == 1) {
			swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(50, -0.03999989f, -53.7f), Time.deltaTime * 35f);
			if(swatTrucks[0].transform.position.x <= 60) {
				trucksMoveStep[0] = 2;
			}
		}

		if(trucksMoveStep[1] == 1) {
			swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(75, -0.03999989f, -53.7f), Time.deltaTime * 35f);
			if(swatTrucks[1].transform.position.x <= 85) {
				trucksMoveStep[1] = 2;
			}
		}

		if(trucksMoveStep[2] == 1) {
			swatTrucks[2].transform.position = Vector3.MoveTowards(swatTrucks[2].transform.position, new Vector3(100, -0.03999989f, -53.7f), Time.deltaTime * 35f);
			if(swatTrucks[2].transform.position.x <= 110) {
				trucksMoveStep[2] = 2;
			}
		}

		// In phase 2 a truck creeps at 25 units per second toward a point 5 units further along x
		// while yawing at -120 degrees per second. It stops when eulerAngles.y, which reads 0 to
		// 360, drops to 188 or below.
		if(trucksMoveStep[0] == 2) {
			swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(45, -0.03999989f, -54.89f), Time.deltaTime * 25f);
			swatTrucks[0].transform.Rotate(new Vector3(0, -120f * Time.deltaTime, 0));
			
			if(swatTrucks[0].transform.eulerAngles.y <= 188) {
				trucksMoveStep[0] = 0;
			}
		}
		
		if(trucksMoveStep[1] == 2) {
			swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(70, -0.03999989f, -54.89f), Time.deltaTime * 25f);
			swatTrucks[1].transform.Rotate(new Vector3(0, -120f * Time.deltaTime, 0));
			
			if(swatTrucks[1].transform.eulerAngles.y <= 188) {
				trucksMoveStep[1] = 0;
			}
		}
		
		if(trucksMoveStep[2] == 2) {
			swatTrucks[2].transform.position = Vector3.MoveTowards(swatTrucks[2].transform.position, new Vector3(95, -0.03999989f, -54.89f), Time.deltaTime * 25f);
			swatTrucks[2].transform.Rotate(new Vector3(0, -120f * Time.deltaTime, 0));
			
			if(swatTrucks[2].transform.eulerAngles.y <= 188) {
				trucksMoveStep[2] = 0;
			}
		}
		
		if(currentEvent == 5) {
			// Once the first robber steps out of the store rectangle, the robbers' deaths are
			// scheduled 1 s later and the gunshot burst starts.
			if(!(Robbers[0].transform.position.x >= 3.05f && Robbers[0].transform.position.x <= 17.81f && Robbers[0].transform.position.z < -71.534f && Robbers[0].transform.position.z > -105.96f)) {
				nextEventIn = Time.time + 1f;
				currentEvent = 6;

				shoots = 1;
			}
		}
		
		// Each robber is hit for 110 and gets two blood effects, one at the feet and one 1.2 units
		// up. The second robber follows 0.3 s after the first.
		if(currentEvent == 6 && Time.time - nextEventIn > 0) {
			RobberAI[0].GetHit(110f, 0f);
			Instantiate(blood, Robbers[0].transform.position, Quaternion.identity);
			Instantiate(blood, Robbers[0].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
			
			nextEventIn = Time.time + 0.3f;
			currentEvent = 7;
		}
		
		if(currentEvent == 7 && Time.time - nextEventIn > 0) {
			RobberAI[1].GetHit(110f, 0f);
			Instantiate(blood, Robbers[1].transform.position, Quaternion.identity);
			Instantiate(blood, Robbers[1].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
			currentEvent = 8;
		}
		
		// The player's first kill brings in SWAT officers 2 and 3.
		if(currentEvent == 8) {
			if(playerStats.kills >= 1) {
				SWATS[2].gameObject.SetActive(true);
				SWATS[3].gameObject.SetActive(true);
				
				SWATAI[2].GoToCheckpoint();
				SWATAI[3].GoToCheckpoint();
				
				currentEvent = 9;
			}
		}
		
		if(currentEvent == 9) {
			// Reaching within 2.5 units of checkpoint1 spawns the next pair.
			if(Vector3.Distance(Player.transform.position, checkpoint1.transform.position) < 2.5f) {
				SWATS[4].gameObject.SetActive(true);
				SWATS[5].gameObject.SetActive(true);
				
				SWATAI[4].GoToCheckpoint();
				SWATAI[5].GoToCheckpoint();
				
				currentEvent = 10;
			}
		}
		
		// The later waves are gated by the player's x (35, 55, 80, 96) or by 7 kills. Officers
		// from these waves are set to follow instead of walking to a checkpoint.
		if(currentEvent == 10) {
			if(Player.transform.position.x >= 35f) {
				SWATS[6].gameObject.SetActive(true);
				SWATS[7].gameObject.SetActive(true);
				
				SWATAI[6].GoToCheckpoint();
				
				SWATAI[7].follow = true;
				SWATAI[7].efollow = true;
				
				currentEvent = 11;
			}
		}
		
		if(currentEvent == 11) {
			if(playerStats.kills >= 7) {
				
				SWATS[8].gameObject.SetActive(true);
				SWATAI[8].follow = true;
				SWATAI[8].efollow = true;
				
				// Officer 6 is switched to following only if its object still exists.
				if(SWATS[6] != null) {
					SWATAI[6].follow = true;
					SWATAI[6].efollow = true;
				}
				
				currentEvent = 12;
			}
		}
		
		if(currentEvent == 12) {
			if(Player.transform.position.x >= 55f) {
				SWATS[9].gameObject.SetActive(true);
				SWATS[10].gameObject.SetActive(true);
				
				SWATAI[9].follow = true;
				SWATAI[10].follow = true;
				
				SWATAI[9].efollow = true;
				SWATAI[10].efollow = true;
				
				currentEvent = 13;
			}
		}
		
		if(currentEvent == 13) {
			if(Player.transform.position.x >= 80f) {
				SWATS[11].gameObject.SetActive(true);
				SWATS[12].gameObject.SetActive(true);
				
				SWATAI[11].follow = true;
				SWATAI[12].follow = true;
				
				SWATAI[11].efollow = true;
				SWATAI[12].efollow = true;
				
				currentEvent = 14;
			}
		}
		
		if(currentEvent == 14) {
			if(Player.transform.position.x >= 96f) {
				SWATS[13].gameObject.SetActive(true);
				SWATS[14].gameObject.SetActive(true);
				
				SWATAI[13].follow = true;
				SWATAI[14].follow = true;
				
				SWATAI[13].efollow = true;
				SWATAI[14].efollow = true;
				
				currentEvent = 15;
			}
		}
	}

	/// <summary>
	/// Destroys the current piece and its prompt, then advances the index. For pieces 0 to 19 a new
	/// prompt is placed at y 2.44, or at 6.28 for index 12 and up. After the 20th piece no prompt
	/// is made, and FixedUpdate ends the robbery.
	/// </summary>
	public void StealJewelry () {
		Destroy(jewelry[jStolen]);
		Destroy(stealButtonId);
		
		jStolen ++;
		
		if(jStolen < 20) {
			stealButtonId = Instantiate(stealButton, jewelry[jStolen].transform.GetComponent<Renderer>().bounds.center, Quaternion.identity);
			
			float sty = 2.44f;
			if(jStolen >= 12) {	
				sty = 6.28f; // upper level
			}
			
			stealButtonId.transform.position = new Vector3(stealButtonId.transform.position.x, sty, stealButtonId.transform.position.z);
			stealButtonId.GetComponent<JewelryPrompt>().theButton.onClick.AddListener(() => {StealJewelry();});
		}
	}
}
