/*
 * Runs the robber-side casino mission as a numbered event sequence driven from FixedUpdate. After
 * a seven-second security camera intro the player takes control. Standing in the vault area
 * together with the teammate raises stolenMoney toward 2,000,000. SWATs then appear and the
 * teammate heads for the stairs; once robbing stops, the shootout begins and SWAT waves unlock by
 * playerStats.kills. OnGUI draws the intro overlay, the skip button, the objective text and the
 * robbery progress from currentEvent, robbing and stolenMoney, and Update plays the short gunfire
 * burst that FixedUpdate starts through shoots.
 */
using UnityEngine;

public class CasinoRobberyRobber : MonoBehaviour {
	
	public PlayerSettings playerSettings;
	
	//player
	public GameObject Player;
	public PlayerStats playerStats;
	
	public Music backgroundMusic;
	
	//events
	private int currentEvent;
	public GameObject SecurityCamera;
	public Texture2D secgui1;
	public Texture2D secgui2;
	private float secEffectTop = -20f;
	public GameObject shootingSounds;
	
	//SWATS
	public Transform[] SWATS = new Transform[2];
	public Transform[] Robbers = new Transform[15];
	
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[15];
	private float lastShot;
	private float ssRate = 0.15f;
	/// <summary>
	/// Gunfire burst counter; zero means silent, and FixedUpdate starts a burst by setting it to 1.
	/// </summary>
	private int shoots;
	
	private float nextEventIn;
	
	public GameObject Civilians;
	public Transform blood;
	public Transform stairs;
	
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	
	/// <summary>
	/// True only while the player and the teammate are both inside the vault area; it gates money
	/// gain and the robbery HUD.
	/// </summary>
	private bool robbing;
	/// <summary>
	/// Grows by 1800 per fixed step while robbing and stops once it reaches 2,000,000: 1112 steps
	/// end at 2,001,600.
	/// </summary>
	private float stolenMoney;
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons shown; it steps up per 8000 gained and wraps to 0 after 5.
	/// </summary>
	private int ingotid;
	/// <summary>
	/// Value of stolenMoney at the last ingot step.
	/// </summary>
	private float lastMoney;
	
	
	
	public GUIStyle skipStyle;
	
	private float objFade = 1.0f;
	
	
	void Start () {
		//player
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		
		playerStats = Player.GetComponent<PlayerStats>();
		
		Player.SetActive(false);
		SecurityCamera.SetActive(true);
		
		for(int x=0; x<Robbers.Length; x++) {
			RobberAI[x] = Robbers[x].GetComponent<AI>();
		}
		
		for(int x=0; x<SWATS.Length; x++) {
			SWATAI[x] = SWATS[x].GetComponent<AI>();
			
			// SWAT reaction time by difficulty: 1 gives 0.8 to 1.2 s, 2 gives 0.4 to 0.8 s, 3
			// gives 0.2 to 0.5 s.
			if(playerSettings.difficulty == 1) {
				SWATAI[x].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			
			if(playerSettings.difficulty == 2) {
				SWATAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			
			if(playerSettings.difficulty == 3) {
				SWATAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			
			
				// Every SWAT starts inactive; FixedUpdate activates them after the robbery
				// completes.
				SWATS[x].gameObject.SetActive(false);
		}
		
		currentEvent = 1;
		// The intro camera lasts seven seconds unless skipped.
		nextEventIn = Time.time+7;
		
		// Alpha above 1 draws at full strength, so the objective stays fully visible for about 39
		// seconds and then fades out over the last one.
		objFade = 40f;
		
		lastMoney = 0f;
		// One ingot is shown when the robbery HUD first appears.
		ingotid = 1;
		
		playerSettings.HideAdmobBanner();
		
	}
	
	
	void Update () {
		// Plays a SWAT shot every 0.15 s while shoots is positive. Starting from 1, it plays at
		// counts 2 through 10, nine shots over about 1.35 s, then returns to 0 and stops.
		if(shoots > 0 && Time.time - lastShot > ssRate) {
				shoots++;
				lastShot = Time.time;
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
				if(shoots == 10)
				shoots = 0;
			}
	}
	
	
	void OnGUI () {
		if(currentEvent == 1) {
			secEffectTop += 50f * Time.deltaTime;
			if (secEffectTop > -0.1f)
				secEffectTop = -20f;
			
			
			GUI.color = new Color(1f, 1f, 1f, 0.6f);
			GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height+30), secgui1);
			
			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);
			
			// Skip hides the camera and sets nextEventIn to now, so the next FixedUpdate performs
			// the normal handover to the player.
			if (GUI.Button(new Rect(Screen.width/2-200*playerSettings.GUIResolution/2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle)) {
				SecurityCamera.SetActive(false);
				nextEventIn = Time.time;
			}
		}
		
		//objectives
		if(objFade > 0)
			objFade -= 1f * Time.deltaTime;
			
		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 -  objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		
		// Any value above 3, including 557, switches to the escape objective as soon as the SWATs
		// are activated.
		if(currentEvent>3) {
			GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "New Objective:\nSeems that someone alerted the SWATS Team!\nKill all SWATS and escape the casino!", infoStyle);
		} else {
			GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nYour team took control over the casino!\nFind the safe and steal as much gold as you can grab!", infoStyle);
		}
		
		
		GUI.color = new Color(1f, 1f, 1f, 1f);
		
		
		if(robbing && !playerSettings.gamePaused) {
			if(stolenMoney < 2000000) {
				// Icons sit 80 pixels apart, starting 200 pixels left of center; ingotid 0 draws
				// none.
				for(int x=1; x<=ingotid; x++) {
					GUI.DrawTexture(new Rect(Screen.width/2 -  280 + 80*x, Screen.height/2 - 60, 80, 60), ingot);
				}
				
				// At 1800 per step the 8000 mark is passed after five steps (9000), so a new ingot
				// appears about every five fixed steps, cycling 1 to 5 and then blank.
				if(stolenMoney - lastMoney >= 8000) {
					lastMoney = stolenMoney;
					ingotid++;
				}
				
				if(ingotid > 5) {
					ingotid = 0;
				}
				
				// Each label is drawn twice, black and offset by one pixel and then in colour, to
				// form a shadow. infoStyle is shared with the objective label, so its colour and
				// size are restored to white and 18 afterwards.
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, -89, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0, -90, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				
				
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, 31, Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = new Color(0f, 0.7f, 0f);
				GUI.Label(new Rect(0, 30, Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				
				
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
				
			} else {
				
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, -49, Screen.width, Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0, -50, Screen.width, Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
				
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
		}
	}
	
	
	void FixedUpdate () {
		if(currentEvent == 1 && Time.time - nextEventIn > 0) {
			// After the intro delay or a skip, hides the camera view and gives control to the
			// player facing rotation zero.
			currentEvent = 2;
			
			SecurityCamera.SetActive(false);
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			
			if(playerSettings.graphicsLevel == 3) {
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if(currentEvent == 2) {
			// The vault area spans x from 10.5 to 31 and z strictly between 73 and 88.5; both the
			// player and the teammate must be inside it.
			if(Player.transform.position.x >= 10.5) {
				if(Player.transform.position.x <= 31f) {
					if(Player.transform.position.z < 88.5f) {
						if(Player.transform.position.z > 73f) {
							
							if(playerStats.playerController.teamAI.gameObject.transform.position.x >= 10.5) {
								if(playerStats.playerController.teamAI.gameObject.transform.position.x <= 31f) {
									if(playerStats.playerController.teamAI.gameObject.transform.position.z < 88.5f) {
										if(playerStats.playerController.teamAI.gameObject.transform.position.z > 73f) {
											
											robbing = true;
											
											// Money grows only below the cap, by 1800 for each
											// fixed step with both inside.
											if(stolenMoney < 2000000) {
												stolenMoney+=1800;
											}
										} else {
											// If the player is inside and the teammate is not,
											// shows the warning for two seconds. It does so only
											// when no other big message is active or this one is
											// already showing, so it refreshes itself without
											// overwriting other messages.
											if(playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!") {
												playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
												playerStats.playerController.playerHud.bigInfoT = 2;
											}
											robbing = false;
										}
									} else {
										if(playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!") {
											playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
											playerStats.playerController.playerHud.bigInfoT = 2;
										}
										robbing = false;
									}
								} else {
									if(playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!") {
										playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
										playerStats.playerController.playerHud.bigInfoT = 2;
									}
									robbing = false;
								}
							} else {
								if(playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!") {
									playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
									playerStats.playerController.playerHud.bigInfoT = 2;
								}
								robbing = false;
							}
						} else {
							// When the player is outside the area, robbing stops without any
							// message.
							robbing = false;
						}
					} else {
						robbing = false;
					}
				} else {
					robbing = false;
				}
			} else {
				robbing = false;
			}
		}
		
		// During the SWAT arrival, robbing ends once either person leaves the area. This check
		// runs before the transition into 557, so it first applies on the next step.
		if(currentEvent == 557) {
			if(!(Player.transform.position.x >= 10.5 && Player.transform.position.x <= 31f && Player.transform.position.z < 88.5f && Player.transform.position.z > 73f &&
			playerStats.playerController.teamAI.gameObject.transform.position.x >= 10.5 && playerStats.playerController.teamAI.gameObject.transform.position.x <= 31f && playerStats.playerController.teamAI.gameObject.transform.position.z < 88.5f && playerStats.playerController.teamAI.gameObject.transform.position.z > 73f))
				robbing = false;
		}
		
		
		
		// When the robbery completes with both inside, the teammate is sent toward the stairs,
		// SWATs 0 to 2 appear, and the banner is shown at graphics level 3.
		if(currentEvent == 2 && robbing == true && stolenMoney >= 2000000) {
			playerStats.playerController.teamAI.navCheckpoint = stairs;
			SWATS[0].gameObject.SetActive(true);
			SWATS[1].gameObject.SetActive(true);
			SWATS[2].gameObject.SetActive(true);
			
			if(playerSettings.graphicsLevel == 3) {
				playerSettings.ShowAdmobBanner();
			}
			
			currentEvent = 557;
		}
		
		// Once the teammate has walked out, starts the shootout: the objective is fully visible
		// again for about 29 seconds, the mission music plays if the source is idle, and shoots =
		// 1 starts a gunfire burst.
		if(currentEvent == 557 && stolenMoney >= 2000000 && robbing == false) {
			currentEvent = 4;
			objFade = 30f;
			
			if(playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying) {
				backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
				backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();
			}
			
			shoots = 1;
		}
		
		// After four burst ticks (shoots reaches 5, about 0.6 s), robber 4 is killed with blood
		// effects, every other robber and the civilians are hidden, and SWAT 0 advances.
		if(currentEvent == 4 && shoots >= 5) {
			currentEvent = 5;
			for(int x=0; x<Robbers.Length; x++) {
				if(x==4) {
					RobberAI[x].GetHit(110f, 0f);
					Instantiate (blood, Robbers[x].transform.position, Quaternion.identity);
					Instantiate (blood, Robbers[x].transform.position + new Vector3(0f, 1.2f, 0f), Quaternion.identity);
					
					
					nextEventIn = Time.time+0.5f;
				} else {
					Robbers[x].gameObject.SetActive(false);
				}
			}
			
			Civilians.SetActive(false);
			SWATAI[0].GoToCheckpoint();
		}
		
		// Waves by kill count: 1 sends SWATs 1 and 2, 3 activates 3 and 4, 5 sends 5 and 9, 6
		// activates 6 to 8, and 9 sends 10.
		if(currentEvent == 5 && playerStats.kills >= 1) {
			currentEvent = 6;
			SWATAI[1].GoToCheckpoint();
			SWATAI[2].GoToCheckpoint();
		}
		if(currentEvent == 6 && playerStats.kills >= 3) {
			currentEvent = 7;
			SWATS[3].gameObject.SetActive(true);
			SWATS[4].gameObject.SetActive(true);
			
			
		}
		if(currentEvent == 7 && playerStats.kills >= 5) {
			currentEvent = 8;
			SWATS[5].gameObject.SetActive(true);
			SWATS[9].gameObject.SetActive(true);
			SWATAI[5].GoToCheckpoint();
			SWATAI[9].GoToCheckpoint();
		}
		if(currentEvent == 8 && playerStats.kills >= 6) {
			SWATS[6].gameObject.SetActive(true);
			SWATS[7].gameObject.SetActive(true);
			SWATS[8].gameObject.SetActive(true);
			
			currentEvent = 9;
		}
		if(currentEvent == 9 && playerStats.kills >= 9) {
			SWATS[10].gameObject.SetActive(true);
			SWATAI[10].GoToCheckpoint();
			
			currentEvent = 10;
		}
		
		// SWATs 11 and 12 advance only once the player, or the teammate when present, is within 15
		// units of the stairs.
		if(currentEvent == 10) {
			if(Vector3.Distance(Player.transform.position, stairs.transform.position) < 15 || 
			(playerStats.playerController.teamAI != null && Vector3.Distance(playerStats.playerController.teamAI.gameObject.transform.position, stairs.transform.position) < 15)) {
				SWATS[11].gameObject.SetActive(true);
				SWATAI[11].GoToCheckpoint();
				SWATS[12].gameObject.SetActive(true);
				SWATAI[12].GoToCheckpoint();
				
				currentEvent = 11;
			}
		}
		
		// The final wave at 12 kills activates SWATs 13 and 14; state 12 has no handler.
		if(currentEvent == 11 && playerStats.kills >= 12) {
			SWATS[13].gameObject.SetActive(true);
			SWATS[14].gameObject.SetActive(true);
			
			currentEvent = 12;
		}

	}
}
