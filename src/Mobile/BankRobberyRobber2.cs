/*
 * Runs a scripted robber-side bank mission as a state machine on currentEvent. Start caches
 * components, hides the player and prepares the SWAT units by difficulty. FixedUpdate then moves
 * through the states: a timed two-camera intro, then a robbery that adds gold while the player and
 * the teammate stand together in the vault area, then a SWAT assault released in waves as the kill
 * count rises. OnGUI draws the camera overlay, the skip button, the objective panel and the
 * robbery progress. Update plays a burst of gunshot sounds whenever shoots is set positive. The
 * states run 1, 2, 3, 557, 4, 5 and on up to 12.
 */
using UnityEngine;

public class BankRobberyRobber2 : MonoBehaviour {
	
	//Scripts and Instances
	public PlayerSettings playerSettings;
	public GameObject Player;
	public PlayerStats playerStats;
	public Music backgroundMusic;
	
	//Cutscene Part 1
	private int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// Vertical offset of the scan-line overlay, looping from -20 up towards 0.
	/// </summary>
	private float secEffectTop = -20;
	
	//Security Camera Sequence
	public GameObject shootingSounds;
	private float lastShot;
	private float ssRate = 0.15f;
	/// <summary>
	/// Zero means silent; any positive value makes Update fire one sound every ssRate seconds until
	/// the count reaches 10.
	/// </summary>
	private int shoots;
	/// <summary>
	/// Time at which the current timed cutscene state may advance.
	/// </summary>
	private float nextEventIn;
	
	/// <summary>
	/// FixedUpdate reads SWATS and SWATAI at indices 0 to 17, and Start fills SWATAI for each SWATS
	/// entry, so both need at least 18 entries as assigned.
	/// </summary>
	public Transform[] SWATS = new Transform[2];
	/// <summary>
	/// Start fills RobberAI by index from Robbers, so it must be at least as long.
	/// </summary>
	public Transform[] Robbers = new Transform[18];
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[18];
	
	//Objectives
	private float objFade = 1;
	public GameObject Civilians;
	public Transform blood;
	public Transform stairs;
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	
	//Robbery
	private bool robbing;
	private float stolenMoney;
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn; it cycles 1 to 5, then resets to 0 as money grows.
	/// </summary>
	private int ingotid;
	/// <summary>
	/// stolenMoney at the last ingot step.
	/// </summary>
	private float lastMoney;
	
	//Next
	public GUIStyle skipStyle;
	
	
	// Use this for initialization
	void Start () {
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		playerStats = Player.GetComponent<PlayerStats>();
		Player.SetActive(false);
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		for (int i=0; i<Robbers.Length; i++)
		{
			RobberAI[i] = Robbers[i].GetComponent<AI>();	
		}
		for (int i=0; i<SWATS.Length; i++)
		{
			SWATAI[i] = SWATS[i].GetComponent<AI>();
			// Difficulty 1 gives a reaction time between 0.8 and 1.2, difficulty 2 between 0.4 and
			// 0.8, and difficulty 3 between 0.2 and 0.5; any other value keeps the AI's own
			// setting.
			if (playerSettings.difficulty == 1)
			{
				SWATAI[i].reactionTime = 1f + Random.Range(-0.2f,0.2f);	
			}
			if (playerSettings.difficulty == 2)
			{
				SWATAI[i].reactionTime = 0.6f + Random.Range(-0.2f,0.2f);	
			}
			if (playerSettings.difficulty == 3)
			{
				SWATAI[i].reactionTime = 0.3f + Random.Range(-0.1f,0.2f);	
			}
			// Units 0 and 5 get exactly 1 whatever the difficulty, overriding the value just set.
			if (i==0 || i==5)
			{
				SWATAI[i].reactionTime = 1f;	
			}
			// All SWAT units start hidden and are switched on in waves by FixedUpdate.
			SWATS[i].gameObject.SetActive(false);
		}
		
		currentEvent = 1;
		// Camera 1 shows for 2.5 seconds before FixedUpdate switches to camera 2.
		nextEventIn = Time.time + 2.5f;
		
		// OnGUI lowers objFade by one unit per second, so the panel stays up for roughly 40
		// seconds.
		objFade = 40;
		
		// Matches the 18 SWAT units, indices 0 to 17, that FixedUpdate releases.
		playerStats.maxKills = 18;
		
		lastMoney = 0;
		ingotid = 1;
		
		// The banner stays hidden through the intro; the state 2 to 3 step shows it again at
		// graphicsLevel 3.
		playerSettings.HideAdmobBanner();
	}
	
	void Update () {
		// Once shoots is set to 1, it plays 9 shots while it climbs from 2 to 10, about 1.35 s.
		// State 4 in FixedUpdate waits for shoots to reach 5, which happens after the fourth shot.
		if (shoots > 0 && Time.time - lastShot > ssRate)
		{
			shoots++;
			lastShot = Time.time;
			// Uses SWAT unit 0's shot sound, so SWATAI must already be filled when a burst starts.
			shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
			if (shoots==10)
			{
				shoots=0;	
			}
			
		}
	}
	
	void OnGUI()
	{
		if (currentEvent == 1 || currentEvent == 2)
		{
			// Moves the overlay down 50 px per second; from -20 it wraps after about 0.4 s. The
			// texture is drawn 30 px taller than the screen, so its bottom stays below the screen
			// edge while it is shifted up.
			secEffectTop += 50f*Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20;
			}
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.DrawTexture(new Rect(0f, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), secgui2);
			// Skip jumps to state 2 with a due time of now, so the next FixedUpdate runs the
			// state-2 branch and starts gameplay at once. The button is centred and scales with
			// GUIResolution.
			if (GUI.Button (new Rect (Screen.width/2-200f*playerSettings.GUIResolution*0.5f,10f,200f*playerSettings.GUIResolution,150f*playerSettings.GUIResolution), "Skip", skipStyle)) {
				SecurityCamera1.SetActive(false);
				nextEventIn = Time.time;
				currentEvent = 2;
			}
		}
		
		if (objFade>0)
		{
			objFade -= 1f*Time.deltaTime;	
		}
		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width / 2, Screen.height-100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		// States 4 and up, including 557, show the SWAT objective.
		if (currentEvent>3)
		{
			GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "New Objective:\nSeems that someone alerted the SWATS Team!\nKill all SWATS and escape the bank!", infoStyle);
		}
		else
		{
			GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "Objective:\nYour team took control over the bank!\nFind the safe and steal as much gold as you can grab!", infoStyle);
		}
		
		GUI.color = new Color(1f, 1f, 1f, 1f);
		if (robbing && !playerSettings.gamePaused)
		{
			if (stolenMoney<2000000)
			{
				// Draws ingotid ingots 80 px apart, the first at the screen centre minus 200; when
				// ingotid is 0, nothing is drawn.
				for (int i=1; i<=ingotid; i++)
				{
					GUI.DrawTexture(new Rect(Screen.width/2 - 280 + 80*i, Screen.height/2-60, 80, 60), ingot);
				}
				
				// At 1800 per fixed step, the 8000 threshold is crossed about every five steps
				// (9000), so an ingot is added roughly that often.
				if (stolenMoney-lastMoney>=8000)
				{
					lastMoney=stolenMoney;
					ingotid++;
				}
				// After five ingots the row empties and refills, which makes a looping animation.
				if (ingotid>5)
				{
					ingotid=0;	
				}
				
				// A black copy offset by 1 px under the coloured text gives a drop shadow.
				// infoStyle is shared with the objective label, so it is reset to white and size
				// 18 afterwards.
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1,-89,Screen.width,Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0,-90,Screen.width,Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				GUI.Label(new Rect(1,31,Screen.width,Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = new Color(0f,0.7f,0f);
				GUI.Label(new Rect(0,30,Screen.width,Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
			else
			{
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				// Shown once the target is reached, while robbing stays true.
				GUI.Label(new Rect(1,-49,Screen.width,Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0,-50,Screen.width,Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
			
			
		}
	}
	
	
	void FixedUpdate () {
		//Cutscene 1
		if (currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			// After 2.5 s, switch to the second camera for 6 s.
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 6f;
		}
		
		//Action!
		if (currentEvent == 2 && Time.time - nextEventIn > 0)
		{
			// End of intro: the player gets control, facing yaw 0.
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0, 0, 0);
			nextEventIn = Time.time + 1f;
			
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if (currentEvent == 3)
		{
			// The vault area is x from 5.8 to 29 and z strictly between 17.5 and 34.5. Both the
			// player and the teammate must be inside for gold to accrue.
			if (Player.transform.position.x>=5.8f)
			{
				if (Player.transform.position.x<=29)
				{
					if (Player.transform.position.z>17.5f)
					{
						if (Player.transform.position.z<34.5f)
						{
							if (playerStats.playerController.teamAI.gameObject.transform.position.x>=5.8f)
							{
								if (playerStats.playerController.teamAI.gameObject.transform.position.x<=29)
								{
									if (playerStats.playerController.teamAI.gameObject.transform.position.z>17.5f)
									{
										if (playerStats.playerController.teamAI.gameObject.transform.position.z<34.5f)
										{
											// Adds 1800 per fixed step up to the 2,000,000 target.
											// The check comes before the add, so the 1112th step
											// lands on 2,001,600, about 22 s at Unity's default
											// 0.02 s step.
											robbing=true;
											if (stolenMoney<2000000)
											{
												stolenMoney+=1800;
											}
										}
										else
										{
											// Player inside but teammate outside: show the hint
											// for 2 s. It overwrites the HUD only when the HUD
											// timer has run out or already shows this hint, so
											// other messages aren't cut short.
											if (playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo =="You can't steal alone. Call your teammate!")
											{
												playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
												playerStats.playerController.playerHud.bigInfoT = 2f;
											}
											robbing=false;
										}
									}
									else
									{
										if (playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo =="You can't steal alone. Call your teammate!")
										{
											playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
											playerStats.playerController.playerHud.bigInfoT = 2f;
										}
										robbing=false;
									}
								}
								else
								{
									if (playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo =="You can't steal alone. Call your teammate!")
									{
										playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
										playerStats.playerController.playerHud.bigInfoT = 2f;
									}
									robbing=false;
								}
							}
							else
							{	
								// The same hint and rule apply in each of the teammate-outside
								// branches.
								if (playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo =="You can't steal alone. Call your teammate!")
								{
									playerStats.playerController.playerHud.bigInfo = "You can't steal alone. Call your teammate!";
									playerStats.playerController.playerHud.bigInfoT = 2f;
								}
								robbing=false;
							}
						}
						else
						{
							// Player outside the vault: no hint; robbing just stops.
							robbing=false;
						}
					}
					else
					{
						robbing=false;
					}
				}
				else
				{
					robbing=false;
				}
			}
			else
			{
				robbing=false;
			}
		}
		
		if (currentEvent == 557)
		{
			// In state 557 no more money is added. robbing turns false only once either of the two
			// leaves the vault area, and that lets the assault begin.
			if (!(Player.transform.position.x>=5.8f
				&& Player.transform.position.x<=29
				&& Player.transform.position.z>17.5f
				&& Player.transform.position.z<34.5f
				&& playerStats.playerController.teamAI.gameObject.transform.position.x>=5.8f
				&& playerStats.playerController.teamAI.gameObject.transform.position.x<=29
				&& playerStats.playerController.teamAI.gameObject.transform.position.z>17.5f
				&& playerStats.playerController.teamAI.gameObject.transform.position.z<34.5f))
			{
				robbing=false;
			}
		}
		
		// Target reached while robbing: the teammate is routed to the stairs, SWAT units 0 to 3
		// appear, and the mission waits in state 557.
		if (currentEvent == 3 && robbing && stolenMoney>=2000000)
		{
			playerStats.playerController.teamAI.navCheckpoint = stairs;
			SWATS[0].gameObject.SetActive(true);
			SWATS[1].gameObject.SetActive(true);
			SWATS[2].gameObject.SetActive(true);
			SWATS[3].gameObject.SetActive(true);
			if(playerSettings.graphicsLevel==3)
			{
				playerSettings.ShowAdmobBanner();
			}
			
			currentEvent = 557;
		}
		
		if (currentEvent == 557 && stolenMoney>=2000000 && !robbing)
		{
			// Assault starts: the objective panel shows the new text for about 30 s. Mission music
			// starts only if music is enabled and nothing is already playing. Setting shoots to 1
			// starts a gunshot burst.
			currentEvent = 4;
			objFade = 30;
			if (playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying)
			{
				backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
				backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();
			}
			shoots = 1;
		}
		
		if (currentEvent == 4 && shoots>=5)
		{
			// After the fourth shot of the burst, robber 4 is killed with blood effects, every
			// other robber and the civilians are removed, and SWAT units 0 and 1 move in.
			currentEvent = 5;
			for (int i=0; i<Robbers.Length; i++)
			{
				if (i==4)
				{
					RobberAI[i].GetHit(110,0);
					Instantiate(blood, Robbers[i].transform.position, Quaternion.identity);
					Instantiate(blood, Robbers[i].transform.position+new Vector3(0,1.2f,0), Quaternion.identity);
					nextEventIn = Time.time + 0.5f;
				}
				else
				{
					Robbers[i].gameObject.SetActive(false);	
				}
			}
			Civilians.SetActive(false);
			SWATAI[0].GoToCheckpoint();
			SWATAI[1].GoToCheckpoint();
		}
		
		// Later waves are gated by playerStats.kills: 3 brings SWAT 4 and 5, and 5 brings 6 to 8.
		// Then 8 plus someone at the stairs brings 9 and 10, 11 brings 11 to 13, 14 brings 14 to
		// 16, 15 sends 15 and 16 forward, and 16 brings 17.
		if (currentEvent == 5 && playerStats.kills >= 3)
		{
			currentEvent = 6;
			SWATS[4].gameObject.SetActive(true);
			SWATS[5].gameObject.SetActive(true);
			SWATAI[4].GoToCheckpoint();
			SWATAI[5].GoToCheckpoint();
		}
		
		if (currentEvent == 6 && playerStats.kills >= 5)
		{
			currentEvent = 7;
			SWATS[6].gameObject.SetActive(true);
			SWATS[7].gameObject.SetActive(true);
			SWATS[8].gameObject.SetActive(true);
		}
		
		if (currentEvent == 7 && playerStats.kills >= 8)
		{
			// The player or the teammate reaching the stairs' z triggers this wave; when teamAI is
			// null, only the player's position counts.
			if (Player.transform.position.z >= stairs.transform.position.z || (playerStats.playerController.teamAI!=null && playerStats.playerController.teamAI.gameObject.transform.position.z >= stairs.transform.position.z))
			{
				SWATS[9].gameObject.SetActive(true);
				SWATS[10].gameObject.SetActive(true);
				SWATAI[9].GoToCheckpoint();
				currentEvent = 8;
			}
		}
		
		if (currentEvent == 8 && playerStats.kills >= 11)
		{
			SWATS[11].gameObject.SetActive(true);
			SWATS[12].gameObject.SetActive(true);
			SWATS[13].gameObject.SetActive(true);
			currentEvent = 9;
		}
		
		if (currentEvent == 9 && playerStats.kills >= 14)
		{
			currentEvent = 10;
			SWATS[14].gameObject.SetActive(true);
			SWATS[15].gameObject.SetActive(true);
			SWATS[16].gameObject.SetActive(true);
			SWATAI[14].GoToCheckpoint();
		}
		if (currentEvent == 10 && playerStats.kills >= 15)
		{
			currentEvent = 11;
			SWATAI[15].GoToCheckpoint();
			SWATAI[16].GoToCheckpoint();
		}
		
		if (currentEvent == 11 && playerStats.kills >= 16)
		{
			currentEvent = 12;
			SWATS[17].gameObject.SetActive(true);
		}
	}
}
