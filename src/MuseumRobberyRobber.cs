/*
 * Runs the robbery mission from the robbers' side: a two-camera intro, a timed theft in the vault
 * that needs the player and the teammate together, then an escape while SWAT units are switched on
 * in waves. FixedUpdate advances currentEvent from player and teammate positions. OnGUI reads the
 * same state to draw the camera overlay, the objective text and the robbery progress, and Update
 * plays SWAT gunfire while shoots is positive. Start must run first, since it caches the AI
 * components and hides the player and every SWAT unit.
 */
using UnityEngine;

public class MuseumRobberyRobber : MonoBehaviour {

public PlayerSettings playerSettings;

public GameObject Player;
public PlayerStats playerStats;
public Music backgroundMusic;

public Transform [] SWATS = new Transform[2];
public Transform [] Robbers = new Transform[15];
public AI [] SWATAI = new AI[2];
public AI [] RobberAI = new AI[15];

	/// <summary>
	/// Event step: 1 and 2 are the camera intro, 3 the robbery, 557 the wait for both robbers to
	/// leave the vault with the full haul, and 5 to 9 the escape.
	/// </summary>
	int currentEvent;
	
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	float secEffectTop = -20f;
	
	public GameObject shootingSounds;
	float lastShot;
	float ssRate = 0.15f;
	/// <summary>
	/// Gunfire counter; any positive value starts Update's burst, which sets it back to 0 on
	/// reaching 10.
	/// </summary>
	int shoots;		
	
	float nextEventIn;

public Transform blood;

public Texture2D objectiveWindows;
	/// <summary>
	/// Alpha of the objective text; it drops by one per second, so the values 40 and 30 set
	/// elsewhere keep it showing for about that many seconds.
	/// </summary>
	float objFade = 1f;
public GUIStyle infoStyle;

	bool robbing;
	/// <summary>
	/// Grows by 1800 per physics step while both robbers are in the vault; the haul is complete at
	/// 2,000,000.
	/// </summary>
	float stolenMoney;
public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn; cycles from 0 to 5.
	/// </summary>
	int ingotid;
	float lastMoney;
	
public GUIStyle skipStyle;

	/// <summary>
	/// Set once each side's SWAT group has spawned, so that group spawns only once.
	/// </summary>
	bool leftBots;
	bool rightBots;

	/// <summary>
	/// Start of the current four-minute window for showing the objective again.
	/// </summary>
	float startTime;

	public Transform[] checkpoints = new Transform[8];

	// Use this for initialization
	void Start () {
		
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		
		playerStats = Player.GetComponent<PlayerStats>();
			
		Player.SetActive(false);
		
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);

		for (int x=0;x < Robbers.Length;x++)
		{
			RobberAI[x] = Robbers[x].GetComponent<AI>();
		}

		for (int x=0;x < SWATS.Length;x++)
		{
			SWATAI[x] = SWATS[x].GetComponent<AI>();
			// Difficulty 1, 2 or 3 gives SWAT reaction times of 0.8–1.2, 0.4–0.8 or 0.2–0.5
			// seconds.
			if (playerSettings.difficulty == 1)
			{
				SWATAI[x].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 2)
			{
				SWATAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 3)
			{
				SWATAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			SWATS[x].gameObject.SetActive(false);
		}
		
		currentEvent = 1;
		nextEventIn = Time.time + 3f;
		
		objFade = 40f;
		lastMoney = 0f;
		ingotid = 1;
		
		playerSettings.HideAdmobBanner();
		
		playerStats.maxKills = 9999;

		startTime = Time.time;
		
	}
	
	// Update is called once per frame
	void Update () {

		// Starting from 1, ticks at least ssRate apart raise the count through 2 to 10 and play
		// one shot each, so a burst is nine shots before the counter returns to 0 and stays idle.
		if (shoots > 0 && Time.time - lastShot > ssRate)
		{
			shoots++;
			lastShot = Time.time;
			if (playerSettings.sfxEnabled)
			{
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
			}
			if (shoots == 10)
			{
				shoots = 0;
			}
		}
		
	}	
	void OnGUI()
	{
		if (currentEvent == 1 || currentEvent == 2)
		{
			secEffectTop += 50*Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20f;
			}
			
			GUI.color = new Color (1, 1, 1, 0.7f);
			GUI.DrawTexture(new Rect (0, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color (1, 1, 1, 1f);
			GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), secgui2);
		
			// Skipping makes event 2 due now, so the next FixedUpdate enables the player and ends
			// the intro.
			if (GUI.Button(new Rect (Screen.width/2 - 200*playerSettings.GUIResolution/2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle))
			{
				SecurityCamera1.SetActive(false);
				nextEventIn = Time.time;
				currentEvent = 2;
			}
		
		}
		
		if (objFade > 0)
		{
			objFade -= 1f*Time.deltaTime;
		}
		
		GUI.color = new Color (1, 1, 1, objFade);
			
		GUI.DrawTexture(new Rect (Screen.width/2 - objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		// Events 1 to 3 show the steal objective; above 3, which includes 557, the escape
		// objective shows, worded as a reminder for values above 6.
		if (currentEvent > 3)
		{
			if (currentEvent > 6)
			{
				GUI.Label(new Rect (0 , Screen.height - 200, Screen.width, 280), "Objective reminder:\nSeems that someone alerted the SWATS Team!\nEscape the museum even if you kill all SWATS in your way!", infoStyle);
			}
			else
			{
				GUI.Label(new Rect (0 , Screen.height - 200, Screen.width, 280), "New Objective:\nSeems that someone alerted the SWATS Team!\nEscape the museum even if you kill all SWATS in your way!", infoStyle);
			}
		}
		else
		{
			GUI.Label(new Rect (0 , Screen.height - 200, Screen.width, 280), "Objective:\nYour team took control over the museum!\nFind the diamonds and steal as much as you can grab!", infoStyle);
		}
		GUI.color = new Color (1, 1, 1, 1);
		
		// While the haul is short, one more ingot is drawn for every 8000 stolen, which takes five
		// steps at 1800 each; past five icons the row restarts from none.
		if (robbing && !playerSettings.gamePaused)
		{
			if (stolenMoney < 2000000)
			{
				for (int x=1;x <= ingotid;x++)
				{
					GUI.DrawTexture(new Rect(Screen.width/2 - 280 + 82*x, Screen.height/2 - 60, 80, 80), ingot);
				}
				
				if (stolenMoney - lastMoney >= 8000)
				{
					lastMoney = stolenMoney;
					ingotid++;
				}
				if (ingotid > 5)
				{
					ingotid = 0;
				}	
					
				// Each label is drawn twice, a black copy offset one pixel as a shadow, then the
				// coloured text. infoStyle is shared with the objective label, so its colour and
				// size go back to white and 18 afterwards.
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect (1, -89 , Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				infoStyle.normal.textColor = Color.red;	
				GUI.Label(new Rect (0, -90 , Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;	
				GUI.Label(new Rect (1, 41 , Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = new Color(0, 0.7f, 0);	
				GUI.Label(new Rect (0, 40 , Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;	
			}
			else
			{
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect (1, -49 , Screen.width, Screen.height), "Robbery Complete!\nGet out of the museum", infoStyle);
				infoStyle.normal.textColor = Color.red;	
				GUI.Label(new Rect (0, -50 , Screen.width, Screen.height), "Robbery Complete!\nGet out of the museum", infoStyle);
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;	
			}
		}
	}

	void FixedUpdate()
	{

		// Every 240 seconds the objective is shown again for about 40 seconds.
		if ((Time.time - startTime) > (60f*4f))
		{
			objFade = 40f;
			startTime = Time.time;
		}

		if (currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 5f;
		}
		
		if (currentEvent == 2 && Time.time - nextEventIn > 0)
		{
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0f, 270f, 0f);
			nextEventIn = Time.time + 1f;
			
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
			
		}
		
		// A full haul clears the teammate's navigation checkpoint, moves to 557 and brings in SWAT
		// 0 to 3.
		if (currentEvent == 3 && robbing && stolenMoney >= 2000000)
		{
			playerStats.playerController.teamAI.navCheckpoint = null;
			currentEvent = 557;
			
			SWATS[0].gameObject.SetActive(true);
			SWATS[1].gameObject.SetActive(true);
			SWATS[2].gameObject.SetActive(true);
			SWATS[3].gameObject.SetActive(true);
			
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}

		// The vault is x from -90.5 to -72.5 and z between -9.5 and 10. Money grows only while
		// both player and teammate stand in it, so 2,000,000 takes 1112 steps, ending at
		// 2,001,600, about 22 seconds at the default 50 physics steps per second.
		if (currentEvent <= 4)
		{
			if (Player.transform.position.x <= -72.5f && Player.transform.position.x >= -90.5f && Player.transform.position.z > -9.5f && Player.transform.position.z < 10f)
			{
				if (playerStats.playerController.teamAI.gameObject.transform.position.x <= -72.5f && playerStats.playerController.teamAI.gameObject.transform.position.x >= -90.5f && playerStats.playerController.teamAI.gameObject.transform.position.z > -9.5f && playerStats.playerController.teamAI.gameObject.transform.position.z < 10f)
				{
					robbing = true;
					if (stolenMoney < 2000000) 
					{
						stolenMoney += 1800;
					}
				}
				else
				{
					// The hint is written only when no big message is showing or when this one
					// already is, so it renews its own 2-second timer without overwriting other
					// messages.
					if (playerStats.playerController.playerHud.bigInfoT <= 0 || playerStats.playerController.playerHud.bigInfo == "You can't steal alone. Call your teammate!")
					{
						playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
						playerStats.playerController.playerHud.bigInfoT = 2f;
					}
					robbing = false;
				}
			}
			else
			{	
				robbing = false;
			}
		}

		// Once the haul is done, robbing clears as soon as the player or the teammate steps out of
		// the vault, which moves the mission on below.
		if (currentEvent == 557)
		{
			if (!(Player.transform.position.x <= -72.5f && Player.transform.position.x >= -90.5f && Player.transform.position.z > -9.5f && Player.transform.position.z < 10f) || 
			!(playerStats.playerController.teamAI.gameObject.transform.position.x <= -72.5f && playerStats.playerController.teamAI.gameObject.transform.position.x >= -90.5f && playerStats.playerController.teamAI.gameObject.transform.position.z > -9.5f && playerStats.playerController.teamAI.gameObject.transform.position.z < 10f))
			{
				robbing = false;
			}
		}

		if (currentEvent == 557 && stolenMoney >= 2000000 && !robbing)
		{
			currentEvent = 5;
			objFade = 30f;
			
			if (playerSettings.musicEnabled)
			{
				if (!backgroundMusic.GetComponent<AudioSource>().isPlaying)
				{
					backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
					backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
					backgroundMusic.GetComponent<AudioSource>().Play();
				}
			}
			
			// Starts a nine-shot SWAT burst; event 5 waits until the counter reaches 5, four shots
			// in.
			shoots = 1;
		}

		if (currentEvent == 5 && shoots >= 5)
		{
			currentEvent = 6;
			// Robber 3 is hit and bleeds while every other robber is hidden, then SWAT 0 and 1
			// move to their checkpoints.
			for (int x=0;x < Robbers.Length;x++)
			{
				if(x == 3)
				{
					RobberAI[x].GetHit(110,0);
					Instantiate(blood, Robbers[x].transform.position, Quaternion.identity);	
					Instantiate(blood, Robbers[x].transform.position+new Vector3(0f, 1.2f, 0f), Quaternion.identity);	
					nextEventIn = Time.time + 0.5f;
				}
				else
				{
					Robbers[x].gameObject.SetActive(false);				
				}
			}
			SWATAI[0].GoToCheckpoint();
			SWATAI[1].GoToCheckpoint();
		}		
		
		// Player z at or past checkpoint 1 spawns SWAT 4 to 7, and at or below checkpoint 0 spawns
		// SWAT 15 to 18; each side fires once and both can fire.
		if (currentEvent == 6)
		{
			if (Player.transform.position.z >= checkpoints[1].transform.position.z && !leftBots)
			{
				SWATS[4].gameObject.SetActive(true);
				SWATAI[4].GoToCheckpoint();
				SWATS[5].gameObject.SetActive(true);
				SWATS[6].gameObject.SetActive(true);
				SWATS[7].gameObject.SetActive(true);
				leftBots = true;
			}

			if (Player.transform.position.z <= checkpoints[0].transform.position.z && !rightBots)
			{
				SWATS[15].gameObject.SetActive(true);
				SWATS[16].gameObject.SetActive(true);
				SWATAI[16].GoToCheckpoint();
				SWATS[17].gameObject.SetActive(true);
				SWATS[18].gameObject.SetActive(true);
				SWATAI[18].GoToCheckpoint();
				rightBots = true;
			}
		}
		
		if (currentEvent == 6)
		{
			bool swatDown = false;
			// This wave waits for SWAT 5 or 17 to be active with no health left; the reinforcement
			// that appears depends on player z against checkpoints 2 and 3.
			if (SWATS[5] != null && SWATS[5].gameObject.active && SWATAI[5].health <= 0)
			{
				swatDown = true;
			}
			if (SWATS[17] != null && SWATS[17].gameObject.active && SWATAI[17].health <= 0)
			{
				swatDown = true;
			}
			if (swatDown)
			{
				if (Player.transform.position.z <= checkpoints[2].transform.position.z)
				{
					SWATS[19].gameObject.SetActive(true);
					SWATAI[19].GoToCheckpoint();
				}
				if (Player.transform.position.z >= checkpoints[3].transform.position.z)
				{
					SWATS[10].gameObject.SetActive(true);
					SWATAI[10].GoToCheckpoint();
				}
				currentEvent = 7;
			}
		}

		if (currentEvent == 7)
		{
			// Entering the rectangle between checkpoints 2 and 3 spawns SWAT 26 to 30, and the
			// return leaves the later checks for the next step.
			if (Player.transform.position.z <= checkpoints[3].transform.position.z && Player.transform.position.z >= checkpoints[2].transform.position.z)
			{
				if (Player.transform.position.x < checkpoints[3].transform.position.x && Player.transform.position.x > checkpoints[2].transform.position.x)
				{
					SWATS[26].gameObject.SetActive(true);
					SWATS[27].gameObject.SetActive(true);
					SWATS[28].gameObject.SetActive(true);
					SWATS[29].gameObject.SetActive(true);
					SWATS[30].gameObject.SetActive(true);
					currentEvent = 8;
					return;
				}
			}
		}
		
		// Past checkpoint 4's x, z at or above checkpoint 4 spawns SWAT 8 and 9 and z at or below
		// checkpoint 5 spawns 20 and 21. The four extra units per side come only when arriving
		// from event 7, so once the first test sets 9 the second adds none.
		if (currentEvent == 7 || currentEvent == 8)
		{
			if (Player.transform.position.x >= checkpoints[4].transform.position.x)
			{
				if (Player.transform.position.z >= checkpoints[4].transform.position.z)
				{
					SWATS[8].gameObject.SetActive(true);
					SWATS[9].gameObject.SetActive(true);
					SWATAI[8].GoToCheckpoint();
					if (currentEvent == 7)
					{
						SWATS[11].gameObject.SetActive(true);
						SWATS[12].gameObject.SetActive(true);
						SWATS[13].gameObject.SetActive(true);
						SWATS[14].gameObject.SetActive(true);
					}
					currentEvent = 9;
				}
				if (Player.transform.position.z <= checkpoints[5].transform.position.z)
				{
					SWATS[20].gameObject.SetActive(true);
					SWATS[21].gameObject.SetActive(true);
					SWATAI[21].GoToCheckpoint();
					if (currentEvent == 7)
					{
						SWATS[22].gameObject.SetActive(true);
						SWATS[23].gameObject.SetActive(true);
						SWATS[24].gameObject.SetActive(true);
						SWATS[25].gameObject.SetActive(true);
					}
					currentEvent = 9;
				}
			}
		}
		
		// From event 8, being past checkpoint 6's x and within the z band between checkpoints 7
		// and 6 spawns SWAT 31 and 32.
		if (currentEvent == 8)
		{
			if (Player.transform.position.x >= checkpoints[6].transform.position.x)
			{
				if (Player.transform.position.z <= checkpoints[6].transform.position.z)
				{
					if (Player.transform.position.z >= checkpoints[7].transform.position.z)
					{
						SWATS[31].gameObject.SetActive(true);
						SWATAI[31].GoToCheckpoint();
						SWATS[32].gameObject.SetActive(true);
						SWATAI[32].GoToCheckpoint();
						currentEvent = 9;
					}
				}
			}
		}

		// For any event number of 6 or more, reaching x above -3 marks the mission passed.
		if (currentEvent >= 6)
		{
			if (Player.transform.position.x > -3)
			{
				playerStats.missionPassed = true;
			}
		}

	}

}
