/*
 * Runs a scripted cop-side mission: armed robbers kill the SWAT team during an intro, and the
 * player must then kill all robbers. Start sets up the door objects, hides the player and prepares
 * the robbers by difficulty. FixedUpdate steps currentEvent through a two-camera intro, two
 * scripted SWAT deaths, and robber waves gated by kills or by position. Update loops gunfire
 * sounds during the intro and stops one second after the first scripted kill. OnGUI draws the
 * camera overlay, a skip button and the objective panel.
 */
using UnityEngine;

public class BetRobberyCop : MonoBehaviour {
	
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
	private float secEffectTop = -20;
	
	//Security Camera Sequence
	public GameObject shootingSounds;
	private float lastShot;
	private float ssRate = 0.15f;
	/// <summary>
	/// -1 means gunfire loops without end; otherwise sounds play only within one second of this
	/// time.
	/// </summary>
	private float ssStartTime;
	private int shoots;
	private float nextEventIn;
	public Transform blood;
	
	/// <summary>
	/// Start fills SWATAI and RobberAI by index from these arrays, so each AI array must be at
	/// least as long as its Transform array.
	/// </summary>
	public Transform[] SWATS = new Transform[2];
	public Transform[] Robbers = new Transform[15];
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[15];
	
	//Epic Battle
	public Transform checkpoint1;
	public GameObject firstDoor;
	public GameObject firstDoorBroken;
	public GameObject secondDoor;
	public GameObject safeDoor;
	
	//Objectives
	private float objFade = 1;
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	
	//Next
	public GUIStyle skipStyle;
	
	
	// Use this for initialization
	void Start () {
		// The intact first door is hidden and the broken one shown; the inner doors are set to yaw
		// 66 and 80.
		firstDoor.SetActive(false);
		firstDoorBroken.SetActive(true);
		
		secondDoor.transform.eulerAngles = new Vector3(0, 66, 0);
		safeDoor.transform.eulerAngles = new Vector3(0, 80, 0);
		
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		playerStats = Player.GetComponent<PlayerStats>();
		Player.SetActive(false);
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		for (int i=0; i<SWATS.Length; i++)
		{
			SWATAI[i] = SWATS[i].GetComponent<AI>();	
		}
		for (int i=0; i<Robbers.Length; i++)
		{
			RobberAI[i] = Robbers[i].GetComponent<AI>();
			// Difficulty 1 gives 0.8 to 1.2, difficulty 2 gives 0.4 to 0.8, and difficulty 3 gives
			// 0.2 to 0.5; other values keep the AI's own reaction time.
			if (playerSettings.difficulty == 1)
			{
				RobberAI[i].reactionTime = 1f + Random.Range(-0.2f,0.2f);	
			}
			if (playerSettings.difficulty == 2)
			{
				RobberAI[i].reactionTime = 0.6f + Random.Range(-0.2f,0.2f);	
			}
			if (playerSettings.difficulty == 3)
			{
				RobberAI[i].reactionTime = 0.3f + Random.Range(-0.1f,0.2f);	
			}
			// Only robbers 0 and 1 start active; FixedUpdate releases the rest in waves.
			if (i>1)
			{
				Robbers[i].gameObject.SetActive(false);	
			}
		}
		
		SWATAI[0].shooting = true;
		// -1 makes Update loop gunfire through the whole intro.
		ssStartTime = -1;
		lastShot=Time.time;
		
		currentEvent = 1;
		nextEventIn = Time.time + 2.5f;
		
		playerSettings.HideAdmobBanner();
	}
	
	void Update () {
		// Fires while ssStartTime is -1, or for one second after it is set.
		if ((Time.time - ssStartTime < 1 && ssStartTime!=-1) || ssStartTime == -1)
		{
			if (Time.time - lastShot > ssRate)
			{
				shoots++;
				lastShot = Time.time;
				// Shots play at counts 1 to 14, about 2.1 s. Reaching 15 jumps to -6, and the
				// climb back through 0 gives 7 silent ticks, about 1.05 s, before the loop
				// repeats.
				if (shoots==15)
				{
					shoots=-6;	
				}
				if (shoots>0 && playerSettings.sfxEnabled)
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}	
		}
	}
	
	void OnGUI()
	{
		if (currentEvent == 1 || currentEvent == 2)
		{
			secEffectTop += 50f*Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20;
			}
			GUI.color = new Color(1f, 1f, 1f, 0.7f);
			GUI.DrawTexture(new Rect(0f, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), secgui2);
			if (GUI.Button (new Rect (Screen.width/2-200f*playerSettings.GUIResolution*0.5f,10f,200f*playerSettings.GUIResolution,150f*playerSettings.GUIResolution), "Skip", skipStyle)) {
				SecurityCamera1.SetActive(false);
				nextEventIn = Time.time;
				currentEvent = 2;
			}
		}
		
		// Fading begins only after two kills and takes one second, since objFade starts at 1.
		if (playerStats.kills>1 && objFade>0)
		{
			objFade -= 1f*Time.deltaTime;	
		}
		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width / 2, Screen.height-100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team and kill all robbers.", infoStyle);
		
		GUI.color = new Color(1f, 1f, 1f, 1f);
		
	}
	
	
	void FixedUpdate () {
		//Cutscene 1
		if (currentEvent == 1)
		{
			SWATAI[0].shooting = true;
		}
		
		if (currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time + 6f;
			// SWAT 1 starts firing when camera 2 comes on.
			SWATAI[1].shooting = true;
		}
		
		//Action!
		if (currentEvent == 2 && Time.time - nextEventIn > 0)
		{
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
		// One second into gameplay, SWAT 0 is scripted dead with blood effects. shoots -1 with
		// ssStartTime set to now gives one silent tick, then a short burst that stops one second
		// later.
		if (currentEvent == 3 && Time.time - nextEventIn > 0)
		{
			currentEvent = 4;
			SWATAI[0].GetHit(110,0);
			shoots = -1;
			if (playerSettings.sfxEnabled)
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			ssStartTime = Time.time;
			Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[0].transform.position+new Vector3(0,1.2f,0), Quaternion.identity);
			nextEventIn = Time.time + 0.5f;
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		if (currentEvent == 4 && Time.time - nextEventIn > 0)
		{
			// Half a second later SWAT 1 dies too, robbers 0 and 1 advance and the music starts.
			// ssStartTime is not reset, so the gunfire still ends one second after SWAT 0's death.
			currentEvent = 5;
			SWATAI[1].GetHit(110,0);
			shoots = -1;
			if (playerSettings.sfxEnabled)
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[1].transform.position+new Vector3(0,1.2f,0), Quaternion.identity);
			RobberAI[0].GoToCheckpoint();
			RobberAI[1].GoToCheckpoint();
			nextEventIn = Time.time + 0.5f;
			if (playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying)
			{
				backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
				backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();
			}
		}
		
		// Runs while kills is exactly 2, releasing robbers 2, 3, 4 and 11.
		if (currentEvent == 5 && playerStats.kills==2)
		{
			Robbers[2].gameObject.SetActive(true);
			Robbers[3].gameObject.SetActive(true);
			Robbers[4].gameObject.SetActive(true);
			Robbers[11].gameObject.SetActive(true);
			RobberAI[4].GoToCheckpoint();
			RobberAI[11].GoToCheckpoint();
			currentEvent = 6;
		}
		
		if (currentEvent == 6)
		{
			// This wave depends on position, not kills: it starts once the player or the teammate
			// is at or left of checkpoint1's x. When teamAI is null, only the player counts.
			if (Player.transform.position.x<=checkpoint1.transform.position.x || (playerStats.playerController.teamAI != null && playerStats.playerController.teamAI.gameObject.transform.position.x<=checkpoint1.transform.position.x))
			{
				Robbers[5].gameObject.SetActive(true);
				Robbers[6].gameObject.SetActive(true);
				Robbers[7].gameObject.SetActive(true);
				RobberAI[5].GoToCheckpoint();
				RobberAI[6].GoToCheckpoint();
				RobberAI[7].GoToCheckpoint();
				currentEvent = 7;
			}
		}
		
		// 8 kills brings robbers 8 and 9, and 10 kills brings 10 and 12.
		if (currentEvent == 7 && playerStats.kills >= 8)
		{
			Robbers[8].gameObject.SetActive(true);
			Robbers[9].gameObject.SetActive(true);
			RobberAI[8].GoToCheckpoint();
			RobberAI[9].GoToCheckpoint();
			currentEvent = 8;
		}
		
		if (currentEvent == 8 && playerStats.kills >= 10)
		{
			Robbers[10].gameObject.SetActive(true);
			Robbers[12].gameObject.SetActive(true);
			RobberAI[10].GoToCheckpoint();
			RobberAI[12].GoToCheckpoint();
			currentEvent = 9;
		}
		
		// Exactly 13 kills brings the last two robbers, 13 and 14.
		if (currentEvent == 9 && playerStats.kills == 13)
		{
			Robbers[13].gameObject.SetActive(true);
			Robbers[14].gameObject.SetActive(true);
			currentEvent = 10;
		}
	}
}
