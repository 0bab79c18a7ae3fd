/*
 * Runs the same camera intro, timed SWAT ambush, gunfire loop and fading objective panel as
 * BankRobberyCop, followed by a longer kill-driven schedule. Start also sets playerStats.maxKills
 * to 17. After step 5, FixedUpdate steps mix kill thresholds, a z-position test against the stairs
 * and GoToCheckpoint calls for some of the robbers they activate, ending at step 12, where no
 * branch follows. Branches are checked in order within one call, so several steps can advance
 * together when their conditions already hold, such as 5 to 6 to 7 at four kills with the player
 * past the stairs.
 */
using UnityEngine;

public class BankRobberyCop2 : MonoBehaviour {
	public PlayerSettings playerSettings;
	public GameObject Player;
	public PlayerStats playerStats;
	public Music backgroundMusic;
	
	/// <summary>
	/// Runs from 0 to 12. Each FixedUpdate branch raises it by one, and the Skip button in OnGUI
	/// sets it to 2.
	/// </summary>
	private int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	public GameObject shootingSounds;
	private float lastShot;
	/// <summary>
	/// At -1 the Update gunfire loop has no time limit; once it is set to a time, the loop stops
	/// one second later.
	/// </summary>
	private float ssStartTime;
	private int shoots;
	/// <summary>
	/// An absolute Time.time deadline, checked by the timed FixedUpdate branches.
	/// </summary>
	private float nextEventIn;
	
	public Transform blood;
	public Transform stairs;
	
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	private float objFade = 1.0f;
	
	public GUIStyle skipStyle;
	
	private float secEffectTop = -20.0f;
	private float ssRate = 0.15f;
	
	/// <summary>
	/// Robbers pairs with RobberAI and SWATS with SWATAI by index, filled in Start.
	/// </summary>
	public Transform[] SWATS = new Transform[2];
	public Transform[] Robbers = new Transform[15];
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[16];
	
	void Start () {
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		playerStats = Player.GetComponent<PlayerStats>();
		
		Player.SetActive(false);
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		
		for (int x = 0; x < SWATS.Length; x++){
			SWATAI[x] = SWATS[x].GetComponent<AI>();
		}
		
		for (int x = 0; x < Robbers.Length; x++){
			RobberAI[x] = Robbers[x].GetComponent<AI>();
			
			// The ranges are 0.8 to 1.2 s on level 1, 0.4 to 0.8 s on level 2 and 0.2 to 0.5 s on
			// level 3; any other level keeps the AI's own value.
			if (playerSettings.difficulty == 1){
				RobberAI[x].reactionTime = 1.0f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 2){
				RobberAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 3){
				RobberAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			
			// Only robbers 0 to 4 start active; later steps switch the others on.
			if (x > 4){
				Robbers[x].gameObject.SetActive(false);
			}
		}
		
		SWATAI[0].shooting = true;
		ssStartTime = -1;
		lastShot = Time.time;
		
		currentEvent = 1;
		nextEventIn = Time.time + 3.5f;
		
		// maxKills on the player's PlayerStats is set to 17 during Start.
		playerStats.maxKills = 17;
		
		playerSettings.HideAdmobBanner();
	}
	
	void Update () {
		// True if the loop has never been limited (-1) or began less than a second ago. Each tick
		// of at least ssRate raises shoots: 1 to 14 play a shot, 15 wraps to -6, and -6 through 0
		// stay silent for seven ticks.
		if (Time.time - ssStartTime < 1.0f && ssStartTime != -1  || ssStartTime == -1){
			if (Time.time - lastShot > ssRate){
				shoots += 1;
				lastShot = Time.time;
				
				if (shoots == 15){
					shoots = -6;
				}
				
				if (shoots > 0 && playerSettings.sfxEnabled){
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
				}
			}
		}
	}
	
	void OnGUI(){
		if (currentEvent == 1 || currentEvent == 2){
			// Scrolls from -20 to -0.1 at 50 px per second, about 0.4 s per cycle. The texture is
			// drawn 30 px taller than the screen, so the offset never exposes the bottom edge.
			secEffectTop += 50.0f * Time.deltaTime;
            if(secEffectTop > -0.1f){
				secEffectTop = -20.0f;
			}
			
			GUI.color = new Color(1.0f,1.0f,1.0f,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height+30), secgui1);
			
			GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), secgui2);
			
			// Sets the deadline to now with step 2, so the next FixedUpdate after time advances
			// runs the step 2 to 3 branch and activates the player.
			if (GUI.Button(new Rect(Screen.width/2-200*playerSettings.GUIResolution/2.0f, 10,200*playerSettings.GUIResolution,150*playerSettings.GUIResolution), "Skip", skipStyle)){
				SecurityCamera1.SetActive(false);
				
				nextEventIn = Time.time;

				currentEvent = 2;
			}
		}
		
		// Alpha falls by 1 per second once kills exceed 1, hiding the objective panel in about a
		// second.
		if (playerStats.kills > 1 && objFade > 0.0f){
			objFade -= 1.0f*Time.deltaTime;
		}
		
		GUI.color = new Color(1.0f,1.0f,1.0f,objFade);
		GUI.DrawTexture(new Rect(Screen.width/2-objectiveWindows.width/2,Screen.height-100,objectiveWindows.width,objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0, Screen.height-200, Screen.width, 280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team by clearing the bank of robbers.", infoStyle);
		GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);
	}
	
	/// <summary>
	/// Steps 1 to 5 are timed: 3.5 s on camera 1, 6 s on camera 2, 1 s, then 0.5 s per SWAT hit.
	/// Each branch sets the next deadline ahead, so at most one timed step fires per call.
	/// </summary>
	void FixedUpdate () {
		
		// Events
		if (currentEvent == 1){
			SWATAI[0].shooting = true;
		}
		if (currentEvent == 1 && (Time.time - nextEventIn) > 0){
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 6.0f;
			
			SWATAI[1].shooting = true;
		}
		
		if (currentEvent == 2 && (Time.time - nextEventIn) > 0){
			currentEvent = 3;
			
			SecurityCamera2.SetActive(false);
			
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0,0,0);
			
			nextEventIn = Time.time + 1;
			
			if (playerSettings.graphicsLevel == 3){
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if (currentEvent == 3 && (Time.time - nextEventIn) > 0){
			currentEvent = 4;
			
			// SWAT 0 takes 110 damage. shoots = -1 makes the next tick silent before shots resume,
			// and ssStartTime limits the gunfire loop to the next second.
			SWATAI[0].GetHit(110.0f, 0.0f);
			
			shoots = -1;
			if (playerSettings.sfxEnabled){
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			ssStartTime = Time.time;
			
			Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[0].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);
			
			nextEventIn = Time.time + 0.5f;
			
			if (playerSettings.graphicsLevel == 3){
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if (currentEvent == 4 && (Time.time - nextEventIn) > 0){
			currentEvent = 5;
			
			// SWAT 1 is hit the same way, but ssStartTime is left unchanged, so the window set in
			// step 4 still runs. Robbers 0 and 1 then head for their checkpoints.
			SWATAI[1].GetHit(110.0f, 0.0f);
			
			shoots = -1;
			if (playerSettings.sfxEnabled){
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[1].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);
			
			RobberAI[0].GoToCheckpoint();
			RobberAI[1].GoToCheckpoint();
			
			nextEventIn = Time.time + 0.5f;
			
			// Music starts at volume 0.1 only when enabled and not already playing.
			if (playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying){
				backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
				backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();
			}
		}
		
		// At 3 kills or more, robber 4, active since Start, is sent to its checkpoint.
		if (currentEvent == 5 && playerStats.kills >= 3){
			// human 4 
			RobberAI[4].GoToCheckpoint();
			currentEvent = 6;
		}
		
		if (currentEvent == 6 && playerStats.kills >= 4){
			// Needs at least 4 kills and the player or its teamAI at or past the stairs along z.
			// Robbers 5 to 7 activate, but only 5 is sent on.
			if (Player.transform.position.z >= stairs.transform.position.z || (playerStats.playerController.teamAI != null && playerStats.playerController.teamAI.gameObject.transform.position.z >= stairs.transform.position.z)){
				//human 5, 6, 7
				Robbers[5].gameObject.SetActive(true);
				Robbers[6].gameObject.SetActive(true);
				Robbers[7].gameObject.SetActive(true);
				
				RobberAI[5].GoToCheckpoint();

				currentEvent = 7;
			}
		}
		
		// events triggered with each death
		if (currentEvent == 7 && playerStats.kills == 7){
			// This step acts only as a gate: it waits for exactly 7 kills and changes nothing
			// else.
			currentEvent = 8;
		}
		
		// At exactly 8 kills, robbers 8, 9 and 10 are switched on without GoToCheckpoint calls.
		if (currentEvent == 8 && playerStats.kills == 8){
			// human 9, 10, 11 enter the stairs
			Robbers[8].gameObject.SetActive(true);
			Robbers[9].gameObject.SetActive(true);
			Robbers[10].gameObject.SetActive(true);
			
			currentEvent = 9;
		}
		
		// At exactly 11 kills, three more robbers activate and only robber 11 is sent on.
		if (currentEvent == 9 && playerStats.kills == 11){
			// human 12, 13, 17 enter the stairs
			Robbers[11].gameObject.SetActive(true);
			Robbers[12].gameObject.SetActive(true);
			Robbers[16].gameObject.SetActive(true);
			RobberAI[11].GoToCheckpoint();
			
			currentEvent = 10;
		}
		
		// Steps 10 and 11 use >=, so they still fire after kills have passed the threshold. Robber
		// 12, activated in the previous step, moves at 12 kills.
		if (currentEvent == 10 && playerStats.kills >= 12){
			// human 14 enters the stairs
			RobberAI[12].GoToCheckpoint();
			currentEvent = 11;
		}
		
		// At 13 kills or more, robbers 13 to 15 activate and 13 and 14 move. Step 12 has no
		// branch, so the schedule ends here.
		if (currentEvent == 11 && playerStats.kills >= 13){
			// human 15, 16, 18 enters the stairs
			Robbers[13].gameObject.SetActive(true);
			Robbers[14].gameObject.SetActive(true);
			Robbers[15].gameObject.SetActive(true);
			RobberAI[13].GoToCheckpoint();
			RobberAI[14].GoToCheckpoint();
			
			currentEvent = 12;
		}
	}
}
