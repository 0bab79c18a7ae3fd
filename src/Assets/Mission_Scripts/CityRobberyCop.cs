/*
 * Runs a scripted jewelry-store robbery mission as a numbered stage machine held in currentEvent.
 * Start hides the player, caches the AI components and sets robber reaction times, then opens on a
 * security-camera intro. FixedUpdate moves the stage forward: timers drive the intro, then the
 * player's position and kill count switch on robber waves. Update plays bursts of gunfire sounds,
 * and OnGUI draws the camera overlay, a Skip button and a fading objective panel. Every assignment
 * to currentEvent raises it, so each stage's block runs at most once.
 */
using UnityEngine;

public class CityRobberyCop : MonoBehaviour {
	public PlayerSettings playerSettings;
	/// <summary>
	/// Start reads SWATAI by index up to SWATS.Length, so SWATAI must be at least as long as SWATS;
	/// the same holds for RobberAI and Robbers.
	/// </summary>
	public Transform[] SWATS = new Transform[2];
	public GameObject Player;
	public Transform[] Robbers = new Transform[15];
	public AI[] SWATAI = new AI[2];
	public AI[] RobberAI = new AI[15];
	public PlayerStats playerStats;
	public Music backgroundMusic;
	/// <summary>
	/// Stage number, from 0 up to 13; no block handles 13, so the sequence ends there.
	/// </summary>
	int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// Vertical offset of the scanline texture; it climbs from -20 toward 0 and wraps back.
	/// </summary>
	float secEffectTop = -20f;
	public GameObject shootingSounds;
	float lastShot = 0f;
	/// <summary>
	/// -1 lets the gunfire loop in Update run without limit; any other value limits it to one
	/// second after that time.
	/// </summary>
	float ssStartTime = 0f;
	float ssRate = 0.15f;
	/// <summary>
	/// Burst counter: a sound plays only while it is positive. Starting at 0, ticks 1 to 14 play,
	/// tick 15 resets it to -6, and ticks -6 to 0 are silent, giving 14 shots and then 7 silent
	/// ticks.
	/// </summary>
	int shoots = 0;
	
	/// <summary>
	/// Time at which the next timed stage may fire.
	/// </summary>
	float nextEventIn = 0f;
	public Transform blood;
	
	public Transform checkpoint1;
	public Transform checkpoint2;
	public Transform checkpoint3;

	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
	float objFade = 1f;

	public GUIStyle skipStyle;

	void Start () {
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		playerStats = Player.GetComponent<PlayerStats>();
		Player.SetActive(false);
		
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);

		for (int i = 0; i < SWATS.Length; i++)
		{
			SWATAI[i] = SWATS[i].GetComponent<AI>();
		}
		for (int i = 0; i < Robbers.Length; i++)
		{
			RobberAI[i] = Robbers[i].GetComponent<AI>();
			// Difficulty values other than 1 to 3 leave the reaction time set on the object; on
			// difficulty 3 the result falls in 0.2 to 0.5.
			if (playerSettings.difficulty == 1)
			{
				RobberAI[i].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 2)
			{
				RobberAI[i].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 3)
			{
				RobberAI[i].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			// Only robbers 0 to 3 start active; the later stages switch on the rest.
			if (i > 3)
			{
				Robbers[i].gameObject.SetActive(false);
			}
		}
		
		currentEvent = 1;
		nextEventIn = Time.time + 2f;
		// -1 makes the gunfire loop run from the start of the intro.
		ssStartTime = -1f;
		
		lastShot = Time.time;
		
		playerSettings.HideAdmobBanner();
	}
	
	void Update() {
		// Ticks are at least ssRate apart but depend on the frame rate, since the check runs once
		// per frame.
		if ((Time.time-ssStartTime < 1f && ssStartTime != -1f) || ssStartTime == -1f)
		{
			if (Time.time-lastShot > ssRate)
			{
				shoots++;
				lastShot = Time.time;
				if (shoots == 15)
				{
					shoots = -6;
				}
				if (shoots > 0)
				{
					if (playerSettings.sfxEnabled)
					{
						shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
					}
				}
			}
		}
	}

	void OnGUI () {
		if (currentEvent >= 1 && currentEvent <= 4)
		{
			// At 50 units per second the offset goes from -20 to past -0.1 in about 0.4 s, then
			// restarts.
			secEffectTop += 50f * Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20f;
			}
			GUI.color = new Color (1f, 1f, 1f, 0.7f);
			GUI.DrawTexture(new Rect(0f, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color (1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), secgui2);
	
			// Skip is offered only in stages 1 and 2. It jumps to stage 3 with the timer already
			// due, so SWATAI[1].shooting is never set when skipping from stage 1 or 2.
			if (currentEvent >= 1 && currentEvent < 3 && GUI.Button(new Rect(Screen.width/2-(200f*playerSettings.GUIResolution)/2f, 10f, 200f*playerSettings.GUIResolution, 150f*playerSettings.GUIResolution), "Skip", skipStyle))
			{
				SecurityCamera1.SetActive(false);
				SecurityCamera2.SetActive(true);
				nextEventIn = Time.time;
				currentEvent = 3;
			}
		}

		// Once kills exceed 1, the alpha falls from 1 to 0 over about one second, and the panel
		// fades out.
		if (playerStats.kills > 1 && objFade > 0f)
		{
			objFade -= 1f * Time.deltaTime;
		}
		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2, Screen.height-100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0f, Screen.height-200, Screen.width, 280f), "Objective:\nThe robbers have tried to rob this jewelry store.\nYour team can't handle the situation! Help them!", infoStyle);
		GUI.color = new Color(1f, 1f, 1f, 1f);
	}

	void FixedUpdate () {

		// The stage fires once the current time has passed nextEventIn.
		if (currentEvent == 1 && Time.time - nextEventIn > 0f)
		{
			SWATAI[0].shooting = true;
			currentEvent = 2;
			nextEventIn = Time.time + 1f;
		}

		if (currentEvent == 2 && Time.time - nextEventIn > 0f)
		{
			SWATAI[1].shooting = true;
			currentEvent = 3;
			nextEventIn = Time.time + 3f;
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
		}
		
		if (currentEvent == 3 && Time.time - nextEventIn > 0f)
		{
			currentEvent = 4;
			SWATAI[0].GetHit(110f, 0f);
			
			// After the immediate shot below, -1 gives one silent tick before the loop plays
			// again. Setting ssStartTime then limits that loop to one second.
			shoots = -1;
			if (playerSettings.sfxEnabled)
			{
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			
			ssStartTime = Time.time;
			
			Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
			Instantiate(blood, SWATS[0].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
			nextEventIn = Time.time + 1f;
		}

		if (currentEvent == 4 && Time.time - nextEventIn > 0f)
		{
			// Hands control to the player by turning off the last camera and showing the player
			// with only its yaw kept.
			currentEvent = 5;
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);
			SWATS[1].gameObject.SetActive(false);
			Player.transform.eulerAngles = new Vector3(0, Player.transform.eulerAngles.y, 0);
			nextEventIn = Time.time + 1f;
			
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		
		// Runs on the next FixedUpdate with no timer.
		if (currentEvent == 5)
		{
			currentEvent = 6;
			RobberAI[1].follow = true;
			RobberAI[1].efollow = true;

			if (playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying)
			{
				backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
				backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();
			}
		}

		// The position thresholds drop stage by stage, so the waves follow the player moving
		// toward negative x.
		if (currentEvent == 6)
		{
			if (Player.transform.position.x < 94f)
			{
				// A destroyed Unity object compares equal to null, so robber 0 is given orders
				// only if it still exists.
				if (Robbers[0] != null)
				{
					RobberAI[0].follow = true;
					RobberAI[0].efollow = true;
				}
				RobberAI[2].follow = true;
				RobberAI[2].efollow = true;
				RobberAI[3].follow = true;
				RobberAI[3].efollow = true;
				currentEvent = 7;
			}
		}

		if (currentEvent == 7)
		{
			// Either four kills or reaching x ≤ 76 starts the next wave.
			if (playerStats.kills >= 4 || Player.transform.position.x <= 76f)
			{
				currentEvent = 8;
				Robbers[4].gameObject.SetActive(true);
				RobberAI[4].follow = true;
				RobberAI[4].efollow = true;
				
				Robbers[5].gameObject.SetActive(true);
				RobberAI[5].GoToCheckpoint();
			}
		}

		if (currentEvent == 8)
		{
			if (Player.transform.position.x < 72f)
			{
				if (Robbers[5] != null)
				{
					RobberAI[5].follow = true;
					RobberAI[5].efollow = true;
				}
				currentEvent = 9;
			}
		}

		if (currentEvent == 9)
		{
			if (Player.transform.position.x < 68f)
			{
				Robbers[6].gameObject.SetActive(true);
				RobberAI[6].follow = true;
				RobberAI[6].efollow = true;
				
				Robbers[7].gameObject.SetActive(true);
				RobberAI[7].follow = true;
				RobberAI[7].efollow = true;
				currentEvent = 10;
			}
		}
		
		if (currentEvent == 10)
		{
			if (Player.transform.position.x < 58f)
			{
				Robbers[8].gameObject.SetActive(true);
				RobberAI[8].follow = true;
				RobberAI[8].efollow = true;
				
				Robbers[9].gameObject.SetActive(true);
				RobberAI[9].follow = true;
				RobberAI[9].efollow = true;
				currentEvent = 11;
			}
		}

		if (currentEvent == 11)
		{
			if (Player.transform.position.x < 36f)
			{
				Robbers[10].gameObject.SetActive(true);
				RobberAI[10].follow = true;
				RobberAI[10].efollow = true;
			
				Robbers[11].gameObject.SetActive(true);
				RobberAI[11].follow = true;
				RobberAI[11].efollow = true;
				
				Robbers[12].gameObject.SetActive(true);
				RobberAI[12].follow = true;
				RobberAI[12].efollow = true;
				currentEvent = 12;
			}
		}

		if (currentEvent == 12)
		{
			if (Player.transform.position.x < 18f)
			{
				// Robbers 13 and 14 need both x < 18 and z < -72. They are only switched on and
				// get no follow flags here.
				if (Player.transform.position.z < -72f)
				{
					Robbers[13].gameObject.SetActive(true);
					Robbers[14].gameObject.SetActive(true);
					currentEvent = 13;
				}
			}
		}
	}
}
