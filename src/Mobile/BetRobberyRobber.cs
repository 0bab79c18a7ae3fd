/*
 * Runs the robber side of the betting-centre robbery as a state machine keyed on currentEvent.
 * FixedUpdate advances the state: intro camera shots, breaking the glass, the partner cracking the
 * safe, both robbers filling the bag, and escape waves of SWAT. OnGUI draws the camera overlay and
 * objective text, the countdown and loot progress for the current state. CrackGlass is wired to
 * the door button at runtime, and Update animates the two doors through the doorOpen and
 * safeDoorOpen flags.
 */
using UnityEngine;

public class BetRobberyRobber : MonoBehaviour
{
	public PlayerSettings playerSettings;
	public GameObject Player;
	public PlayerStats playerStats;
	public AI TEAMAI;
	public Music backgroundMusic;

	/// <summary>
	/// Used states in order: 1 and 2 are intro cameras, 3 is free play, 4 is safe cracking, 555
	/// means the partner died, 666 means the safe is open, 6 means the bag is full, 777 means
	/// escape, and 7 to 9 are later SWAT waves.
	/// </summary>
	int currentEvent = 0;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	float secEffectTop = -20;
	float nextEventIn;
	
	public Transform[] SWATS = new Transform[2];
	public Transform[] Robbers= new Transform[15];
	public AI[] SWATAI= new AI[2];
	public AI[] RobberAI = new AI[15];

	public Transform checkpoint1;
	public Transform checkpoint2;
	public Transform checkpoint3;
	public Transform checkpoint4;

	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	float objFade = 1;

    public AudioClip breakSound;
    public AudioClip alarmSound;

	public GameObject crackButton;
	public GameObject firstDoor;
	public GameObject firstDoorBroken;
	public GameObject secondDoor;
	public GameObject safeDoor;
	public GameObject alarm;

	bool doorOpen = false;
	bool safeDoorOpen = false;

	/// <summary>
	/// Decremented by 0.02 per fixed step while cracking, so 120 lasts 6000 fixed steps.
	/// </summary>
	float crackTime = 120;
	
	public GUIStyle skipStyle;
	/// <summary>
	/// Seconds until the first SWAT truck, shown as a label; it is set to 999 once the truck is
	/// sent so that it never triggers again.
	/// </summary>
	float countDown = 30;

	bool robbing = false;

	float stolenMoney = 0;

	public GameObject[] swatTrucks = new GameObject[4];
	int[] trucksMoveStep = new int[3];
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn while robbing; it cycles from 0 to 5.
	/// </summary>
	int ingotid = 0;

	float lastMoney = 0;


	void  Start ()
	{
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();

		playerStats = Player.GetComponent<PlayerStats>();
		Player.SetActive(false);

		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);

		for(int x = 0; x < SWATS.Length; x++)
		{
			SWATAI[x] = SWATS[x].GetComponent<AI>();

			// Difficulty 1 gives a reaction time of 0.8 to 1.2, difficulty 2 gives 0.4 to 0.8, and
			// difficulty 3 gives 0.2 to 0.5; any other value leaves the AI's own value.
			if(playerSettings.difficulty == 1)
			{
				SWATAI[x].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			if(playerSettings.difficulty == 2)
			{
				SWATAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if(playerSettings.difficulty == 3)
			{
				SWATAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}

			SWATS[x].gameObject.SetActive(false);
		}

		currentEvent = 1;
		nextEventIn = Time.time + 2.5f;
		// objFade doubles as a timer and as GUI alpha, dropping by one per second, so 40 keeps the
		// objective window up for about forty seconds.
		objFade = 40;

		lastMoney = 0;
		ingotid = 1;

		playerSettings.HideAdmobBanner();
	}

	void Update ()
	{
		// The flags are set in FixedUpdate and cleared by the open methods once the door reaches
		// its angle, so each door swings only once.
		if(doorOpen)
		{
			OpenDoor();
		}

		if(safeDoorOpen)
		{
			OpenSafeDoor();
		}
	}

	void OnGUI () 
	{
		if(currentEvent == 1 || currentEvent == 2)
		{
			// Scrolls the scan-line texture down at 50 pixels per second and wraps it from near 0
			// back to -20, a loop of about 0.4 seconds.
			secEffectTop += 50 *Time.deltaTime;
			
			if(secEffectTop > -0.1f)
			{
				secEffectTop = -20;
			}
			
			GUI.color = new Color(1,1,1,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height + 30), secgui1);
			
			GUI.color = new Color(1,1,1,1);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), secgui2);

			// The button is centred: its left edge is half the screen width minus 100 times
			// GUIResolution.
			if(GUI.Button(new Rect(Screen.width/2 - 200 * playerSettings.GUIResolution/ 2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle))
			{
				SecurityCamera1.SetActive(false);
				// Setting nextEventIn to now makes the state-2 check in the next FixedUpdate pass
				// at once, dropping straight into play.
				nextEventIn = Time.time;
				currentEvent = 2;
			}
		}

		if(objFade > 0)
		{
			objFade -= 1 *Time.deltaTime;
		}
		
		GUI.color = new Color(1,1,1,objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2, Screen.height - 100,objectiveWindows.width,objectiveWindows.height),objectiveWindows);
		if(currentEvent >= 4 && currentEvent < 555)
		{
			GUI.Label(new Rect(0, Screen.height- 200,Screen.width, 280), "New Objective:\n" + "Your partner is trying to open the safe!" + "\nCover him and kill all the cops coming!", infoStyle);
		}

		else if(currentEvent == 555)
		{
			GUI.Label(new Rect(0, Screen.height- 200,Screen.width, 280), "New Objective:\n" + "Robbery failed!" + "\nYour partner is dead!", infoStyle);
		}

		else if(currentEvent == 666)
		{
			GUI.Label(new Rect(0, Screen.height- 200,Screen.width, 280), "New Objective:\n" + "The safe is open!" + "\nGo and help your partner to steal!", infoStyle);
		}

		else if(currentEvent == 777)
		{
			GUI.Label(new Rect(0, Screen.height- 200,Screen.width, 280), "New Objective:\n" + "Robbery completed!" + "\nEscape to the van!", infoStyle);
		}

		else 
		{
			GUI.Label(new Rect(0, Screen.height- 200,Screen.width, 280), "Objective:\n" + "There are rumors that this bet center is full of money." + "\nLet see if that is true and maybe we get rich.", infoStyle);
		}
		GUI.color = new Color (1,1,1,1);

		
		// Only shown once the new-objective window has faded out, so the two don't overlap.
		if(currentEvent == 4 && countDown > 0 && countDown <= 30f && objFade <= 0)
		{
			GUI.color = Color.red;
			GUI.Label(new Rect(0, Screen.height- 40,Screen.width, 300), (int)countDown + " seconds until cops arrive!", skipStyle);
			GUI.color = new Color (1,1,1,1);
		}
		if(robbing && !playerSettings.gamePaused)
		{
			if(stolenMoney < 2000000)
			{
				// With ingotid 5, icons land at half width minus 200, minus 120, minus 40, plus 40
				// and plus 120.
				for(int x = 1; x <= ingotid; x ++)
				{
					GUI.DrawTexture(new Rect(Screen.width/2 - 280 + 80*x,Screen.height/2-60,80,60),ingot);
				}

				// One more ingot every 8000 dollars; at 1800 per fixed step that is every five
				// steps (9000).
				if(stolenMoney - lastMoney >= 8000)
				{
					lastMoney = stolenMoney;
					ingotid ++;
				}
				// After five icons the row empties and fills again, giving a looping progress
				// animation.
				if(ingotid > 5)
				{
					ingotid = 0;
				}

				// infoStyle is shared with the objective labels, so every change here is reset to
				// white, size 18 at the end. Each text is drawn black one pixel offset first to
				// act as a shadow.
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, -89,Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0, -90,Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);

				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, 31,Screen.width, Screen.height), "$" +stolenMoney, infoStyle);
				infoStyle.normal.textColor = new Color(0,0.7f,0);
				GUI.Label(new Rect(0, 30,Screen.width, Screen.height), "$" + stolenMoney, infoStyle);

				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
			else
			{			
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1, -49,Screen.width, Screen.height), "Robbery Complete!\nGet out of the safe", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0, -50,Screen.width, Screen.height), "Robbery Complete!\nGet out of the safe", infoStyle);

				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
		}

	}

	void FixedUpdate () 
	{
		if(currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 6;
		}
		if(currentEvent == 2 && Time.time - nextEventIn > 0)
		{
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0,Player.transform.eulerAngles.y,0);
			nextEventIn = Time.time + 1;
			if(playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		if(currentEvent == 3)
		{
			// The button appears within 3 units of the glass door and hides again beyond that.
			if(!crackButton.activeSelf && Vector3.Distance(Player.transform.position, firstDoor.transform.position) < 3)
			{
				crackButton.SetActive(true);					
				// Clearing listeners before adding keeps repeated approaches from binding
				// CrackGlass more than once.
				crackButton.GetComponent<DoorPrompt>().theButton.onClick.RemoveAllListeners();
				crackButton.GetComponent<DoorPrompt>().theButton.onClick.AddListener(() => CrackGlass());	
			}
			else if(crackButton.activeSelf && Vector3.Distance(Player.transform.position, firstDoor.transform.position) >= 3)
			{
				crackButton.SetActive(false);
			}
		}
		// When the partner reaches this point inside the shop, the inner door starts to swing
		// open.
		if(currentEvent == 4 && Vector3.Distance(TEAMAI.transform.position,new Vector3(-12.70938f,-1.70261f,-24.64622f)) < 3f)
		{
			doorOpen = true;
		}


		if(currentEvent == 4)
		{
			if(TEAMAI.health <= 0)
			{
				currentEvent = 555;
				objFade = 30;
				// Pushing kills far below zero keeps the later kill thresholds of 4 and 6 from
				// ever being met after the partner dies.
				playerStats.kills = -999;
			}
			else
			{
				crackTime -= 0.02f;

				// The range test stops the decrement once countDown has been set to 999.
				if(countDown > 0 && countDown < 40)
				{
					countDown -= 0.02f;
				}

				else if(countDown <= 0f)
				{
					countDown = 999f;
					swatTrucks[0].SetActive(true);
					trucksMoveStep[0] = 1;
				}

				// The safe opens when the crack timer runs out or after four kills, whichever
				// comes first, and the partner becomes active and friendly again.
				if(crackTime <= 0 || playerStats.kills >= 4)
				{
					objFade = 30;
					currentEvent = 666;
					TEAMAI.friendly = true;
					TEAMAI.inactive = false;

					safeDoorOpen = true;
				}
			}
		}

		if(trucksMoveStep[0] == 1)
		{
			swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(-49.6f,-3.49f,0),Time.deltaTime * 10f);
			// Arrival is judged by z dropping to 5 rather than reaching the target, since the
			// target z is 0. Setting the step to 2 stops this block and starts the second truck.
			if(swatTrucks[0].transform.position.z <= 5)
			{						
				trucksMoveStep[0] = 2;
				SWATS[0].gameObject.SetActive(true);
				SWATS[1].gameObject.SetActive(true);
				SWATAI[0].GoToCheckpoint();
				SWATAI[1].GoToCheckpoint();

				swatTrucks[1].SetActive(true);
				trucksMoveStep[1] = 1;
			}
		}

		if(trucksMoveStep[1] == 1)
		{
			swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(23.5f,-3.49f,0),Time.deltaTime * 15f);
			if(swatTrucks[1].transform.position.z <= 5)
			{						
				trucksMoveStep[1] = 2;
				SWATS[2].gameObject.SetActive(true);
				SWATS[3].gameObject.SetActive(true);
				SWATAI[2].GoToCheckpoint();
				SWATAI[3].GoToCheckpoint();
			}
		}

		if(currentEvent == 666)
		{
			// This box around the safe must hold both the player and the partner for money to
			// flow.
			if(Player.transform.position.x >= -20.012f && Player.transform.position.x <= -15.612f && Player.transform.position.z >= -27.142f && Player.transform.position.z <= -21.657f)
			{
				if(playerStats.playerController.teamAI.gameObject.transform.position.x >= -20.012f && playerStats.playerController.teamAI.gameObject.transform.position.x <= -15.612f && playerStats.playerController.teamAI.gameObject.transform.position.z >= -27.142f && playerStats.playerController.teamAI.gameObject.transform.position.z <= -21.657f)
				{
					robbing = true;

					if(stolenMoney < 2000000)
					{
						// 1800 per fixed step means about 1112 steps to reach 2,000,000.
						stolenMoney += 1800;
					}
				}
				else
				{
					// The hint is refreshed while it is the one shown, so it stays on screen until
					// two seconds after the condition ends, without overwriting any other hint.
					if(playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!")
					{
						playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
						playerStats.playerController.playerHud.bigInfoT = 2;
					}
					robbing = false;
				}
			}
			else
			{
				robbing = false;
			}
		}

		if(currentEvent == 6)
		{
			// Once the bag is full, robbing clears as soon as either robber leaves the box, which
			// lets the next check move on to the escape.
			if(!(Player.transform.position.x >= -20.012f && Player.transform.position.x <= -15.612f && Player.transform.position.z >= -27.142f && Player.transform.position.z <= -21.657f &&
			   playerStats.playerController.teamAI.gameObject.transform.position.x >= -20.012f && playerStats.playerController.teamAI.gameObject.transform.position.x <= -15.612f && playerStats.playerController.teamAI.gameObject.transform.position.z >= -27.142f && playerStats.playerController.teamAI.gameObject.transform.position.z <= -21.657f))
			{
				robbing = false;
			}
		}

		// On a full bag the partner is sent to checkpoint1, the last two trucks appear and the
		// state moves to 6 so this runs only once.
		if(currentEvent == 666 && robbing && stolenMoney >= 2000000)
		{
			playerStats.playerController.teamAI.navCheckpoint = checkpoint1;
			swatTrucks[2].SetActive(true);
			swatTrucks[3].SetActive(true);

			if(playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
			currentEvent = 6;
		}

		if(currentEvent == 6 && stolenMoney >= 2000000 && !robbing)
		{
			currentEvent = 777;
			objFade = 30;

			SWATS[4].gameObject.SetActive(true);
			SWATS[5].gameObject.SetActive(true);

			SWATAI[4].GoToCheckpoint();
			SWATAI[5].GoToCheckpoint();
		}
		if(currentEvent == 777)
		{
			// Either robber crossing checkpoint2 on the x axis triggers the next wave; the null
			// check lets the player go on alone.
			if(Player.transform.position.x >= checkpoint2.transform.position.x || (playerStats.playerController.teamAI != null && playerStats.playerController.teamAI.gameObject.transform.position.x >= checkpoint2.transform.position.x))
			{
				currentEvent = 7;

				SWATS[6].gameObject.SetActive(true);
				SWATS[7].gameObject.SetActive(true);
				SWATS[8].gameObject.SetActive(true);

				SWATAI[6].GoToCheckpoint();
				SWATAI[7].GoToCheckpoint();
				SWATAI[8].GoToCheckpoint();
			}
		}
		if(currentEvent == 7 && playerStats.kills >= 6)
		{
			currentEvent = 8;

			SWATS[9].gameObject.SetActive(true);
			SWATS[10].gameObject.SetActive(true);
		}
		if(currentEvent == 8)
		{
			if(Player.transform.position.x >= checkpoint3.transform.position.x  || (playerStats.playerController.teamAI != null && playerStats.playerController.teamAI.gameObject.transform.position.x >= checkpoint3.transform.position.x))
			{
				currentEvent = 9;

				SWATS[11].gameObject.SetActive(true);
				SWATS[12].gameObject.SetActive(true);
				SWATS[13].gameObject.SetActive(true);
				SWATS[14].gameObject.SetActive(true);
				SWATAI[11].GoToCheckpoint();
				SWATAI[12].GoToCheckpoint();
			}
		}
	}

	
	/// <summary>
	/// Called from the door button in state 3: breaks the glass, sounds the alarm, starts mission
	/// music if none is playing, and parks the partner at the safe. The partner is made unfriendly
	/// and inactive until the safe opens.
	/// </summary>
	public void CrackGlass() {
		TEAMAI = Player.GetComponent<PlayerController>().teamAI;
		currentEvent = 4;
		crackButton.SetActive(false);
		firstDoor.SetActive(false);
		firstDoorBroken.SetActive(true);
		firstDoorBroken.GetComponent<AudioSource>().PlayOneShot(breakSound);
		firstDoorBroken.GetComponent<ParticleSystem>().Play();
		alarm.GetComponent<AudioSource>().PlayOneShot(alarmSound);

		if(playerSettings.musicEnabled && backgroundMusic.GetComponent<AudioSource>().isPlaying == false)
		{
			backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
			backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
			backgroundMusic.GetComponent<AudioSource>().Play();
		}
		if(playerSettings.graphicsLevel == 3)
		{
			playerSettings.ShowAdmobBanner();
		}


		TEAMAI.friendly = false;
		TEAMAI.inactive = true;
		TEAMAI.navCheckpoint.position = new Vector3(-14.70338f,-2.098885f,-25.36485f);
		TEAMAI.cpRotation.eulerAngles = new Vector3(0,-85.83601f,0);
		TEAMAI.GoToCheckpoint();
		
		objFade = 30f;
	}
	/// <summary>
	/// Turns the inner door by 500 degrees per second until its local y angle reaches 66.
	/// </summary>
	void OpenDoor()
	{
		if(secondDoor.transform.localEulerAngles.y < 66)
		{
			secondDoor.transform.localEulerAngles = new Vector3(0,secondDoor.transform.localEulerAngles.y + Time.deltaTime * 500,0);	
		}
		else
		{
			doorOpen = false;
		}
	}

	/// <summary>
	/// Same as OpenDoor for the safe door, at 300 degrees per second up to 80.
	/// </summary>
	void OpenSafeDoor()
	{
		if(safeDoor.transform.localEulerAngles.y < 80)
		{
			safeDoor.transform.localEulerAngles = new Vector3(0,safeDoor.transform.localEulerAngles.y + Time.deltaTime * 300,0);	
		}
		else
		{
			safeDoorOpen = false;
		}
	}

}
