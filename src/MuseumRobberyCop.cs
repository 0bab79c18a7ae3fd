/*
 * Scripts the opening of the museum mission as a timed cutscene, then spawns robbers in waves as
 * the player moves. FixedUpdate runs a numbered event state machine in currentEvent. The
 * security-camera view shows two SWAT members firing and being hit, then the player is enabled,
 * music starts and robbers 2 to 14 are switched on in groups as checkpoint tests pass. Update
 * loops gunfire sounds during the cutscene, and OnGUI draws the camera overlay, a Skip button and
 * the fading objective. Start must run first, since it caches the AI components and disables the
 * player and most robbers.
 */
using UnityEngine;

public class MuseumRobberyCop : MonoBehaviour {

public PlayerSettings playerSettings;

public GameObject Player;
public PlayerStats playerStats;
public Music backgroundMusic;

public Transform [] SWATS = new Transform[2];
public Transform [] Robbers = new Transform[15];
public AI [] SWATAI = new AI[2];
public AI [] RobberAI = new AI[15];

	/// <summary>
	/// Event step shared by FixedUpdate and OnGUI: 1 to 4 are the camera cutscene and 5 to 8 the
	/// robber waves, with 8 the last step reached.
	/// </summary>
	int currentEvent;
	
	public GameObject SecurityCamera1;
	public Texture2D secgui1;
	public Texture2D secgui2;
	float secEffectTop = -20f;
	
	public GameObject shootingSounds1;
	public GameObject shootingSounds2;
	float lastShot;
	/// <summary>
	/// -1 means the gunfire loop in Update runs without end; any other value is the time it was
	/// restarted, after which it runs for one more second.
	/// </summary>
	float ssStartTime;
	float ssRate = 0.15f;
	/// <summary>
	/// Shot counter for the gunfire loop; zero and negative values are silent ticks.
	/// </summary>
	int shoots;	
	
	/// <summary>
	/// Positions read by the wave triggers: 0 and 1 bound z, 2 and 5 bound x, and 3 and 4 are
	/// proximity points.
	/// </summary>
	public Transform[] checkpoints = new Transform[6];
	
	float nextEventIn;

public Transform blood;

public Texture2D objectiveWindows;
	float objFade = 1f;
public GUIStyle infoStyle;
	
public GUIStyle skipStyle;

	// Use this for initialization
	void Start () {
		
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		
		playerStats = Player.GetComponent<PlayerStats>();
		
		Player.SetActive(false);
		
		SecurityCamera1.SetActive(true);
		

		for (int x=0;x < SWATS.Length;x++)
		{
			SWATAI[x] = SWATS[x].GetComponent<AI>();
		}

		for (int x=0;x < Robbers.Length;x++)
		{	
			RobberAI[x] = Robbers[x].GetComponent<AI>();		
			// Difficulty 1, 2 or 3 gives reaction times of 0.8–1.2, 0.4–0.8 or 0.2–0.5 seconds;
			// any other value leaves the AI's own setting.
			if (playerSettings.difficulty == 1)
			{
				RobberAI[x].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 2)
			{
				RobberAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			if (playerSettings.difficulty == 3)
			{
				RobberAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			// Only robbers 0 and 1 stay active for the cutscene; later events switch the rest on.
			if (x > 1)
			{
				Robbers[x].gameObject.SetActive(false);
			}
		}		
		
		SWATAI[0].shooting = true;
		ssStartTime = -1;
		lastShot = Time.time;
		currentEvent = 1;
		nextEventIn = Time.time + 1.5f;
			
		playerSettings.HideAdmobBanner();
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// The loop runs while ssStartTime is -1, or for one second after event 3 sets it.
		if ((Time.time - ssStartTime < 1 && ssStartTime != -1)||ssStartTime == -1)
		{
			if (Time.time - lastShot > ssRate)
			{
				shoots++;
				lastShot = Time.time;
				// A cycle is 30 ticks at least ssRate apart: at 30 the counter jumps to -6, so
				// ticks -6 to 0 are silent, 1 to 14 play robber 0's shot on the first source and
				// 15 to 29 robber 1's shot on the second.
				if (shoots >= 30)
				{
					shoots = -6;
				}
				if (shoots > 0 && playerSettings.sfxEnabled)
				{
					if (shoots < 15) 
					{
						shootingSounds1.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
					}
					else
					{
						shootingSounds2.GetComponent<AudioSource>().PlayOneShot(RobberAI[1].shotSound);
					}
					
				}
			}
		}
	}
	
	void OnGUI()
	{
		if (currentEvent >= 1 && currentEvent <= 4)
		{
			// At 50 units per second the overlay goes from -20 to past -0.1 in about 0.4 seconds,
			// then wraps back.
			secEffectTop += 50*Time.deltaTime;
			if (secEffectTop > -0.1f)
			{
				secEffectTop = -20f;
			}
			
			GUI.color = new Color (1, 1, 1, 0.7f);
			GUI.DrawTexture(new Rect (0, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color (1, 1, 1, 1f);
			GUI.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), secgui2);
		
			// Skip is offered only in events 1 and 2; setting event 2 due now makes the next
			// FixedUpdate run the first SWAT hit at once.
			if (currentEvent < 3 && GUI.Button(new Rect (Screen.width/2 - 200*playerSettings.GUIResolution/2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle))
			{
				currentEvent = 2;
				nextEventIn = Time.time;				
			}
		
		}
		
		// The objective stays fully opaque until the player has more than one kill, then fades out
		// over one second.
		if (playerStats.kills > 1 && objFade > 0)
		{
			objFade -= 1f*Time.deltaTime;
		}

		
		GUI.color = new Color (1, 1, 1, objFade);
		GUI.DrawTexture(new Rect (Screen.width/2 - objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect (0 , Screen.height - 200, Screen.width, 280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team by clearing the museum of robbers.", infoStyle);
		GUI.color = new Color (1, 1, 1, 1);
	
	}
	
	void FixedUpdate()
	{
		if (currentEvent == 1)
		{
			SWATAI[0].shooting = true;
		}
		
		if (currentEvent == 1 && Time.time - nextEventIn > 0)
		{
			currentEvent = 2;
			nextEventIn = Time.time + 6f;
			SWATAI[1].shooting = true;
		}
		
		// Each SWAT hit leaves two blood effects, one at the body position and one 1.2 units above
		// it.
		if (currentEvent == 2 && Time.time - nextEventIn > 0)
		{
			SWATAI[0].GetHit(110,0);
			Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);	
			Instantiate(blood, SWATS[0].transform.position+new Vector3(0f, 1.2f, 0f), Quaternion.identity);	
			if (playerSettings.sfxEnabled)
			{
				shootingSounds1.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			currentEvent = 3;
			nextEventIn = Time.time + 0.5f;
		}
		
		if (currentEvent == 3 && Time.time - nextEventIn > 0)
		{
			SWATAI[1].GetHit(110,0);
			Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);	
			Instantiate(blood, SWATS[1].transform.position+new Vector3(0f, 1.2f, 0f), Quaternion.identity);	
			if (playerSettings.sfxEnabled)
			{
				shootingSounds2.GetComponent<AudioSource>().PlayOneShot(RobberAI[1].shotSound);
			}
			// From -1 the first tick of the restarted loop is silent, then robber 0's shots play
			// again until the second runs out.
			shoots = -1;
			ssStartTime = Time.time;
			currentEvent = 4;
			nextEventIn = Time.time + 1f;
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if (currentEvent == 4 && Time.time - nextEventIn > 0)
		{
			currentEvent = 5;
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0f, 270f, 0f);
			SecurityCamera1.SetActive(false);
			nextEventIn = Time.time + 0.5f;
			if (playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}

			RobberAI[0].GoToCheckpoint();
			RobberAI[1].GoToCheckpoint();
			
			if (playerSettings.musicEnabled)
			{
				if (!backgroundMusic.GetComponent<AudioSource>().isPlaying)
				{
					backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
					backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
					backgroundMusic.GetComponent<AudioSource>().Play();
				}
			}
		}
		
		if (currentEvent == 5)
		{
			// Robbers 2 to 7 appear once the player leaves the zone bounded in z by checkpoints 0
			// and 1 and from below in x by checkpoint 2.
			if (Player.transform.position.z < checkpoints[0].position.z || Player.transform.position.z > checkpoints[1].position.z || Player.transform.position.x < checkpoints[2].position.x)
			{
				Robbers[2].gameObject.SetActive(true);
				Robbers[3].gameObject.SetActive(true);
				Robbers[4].gameObject.SetActive(true);
				Robbers[5].gameObject.SetActive(true);
				Robbers[6].gameObject.SetActive(true);
				Robbers[7].gameObject.SetActive(true);
				currentEvent = 6;
			}
		}
		
		// This wave needs at least four kills and the player within 10 units of checkpoint 3 or 4.
		if (currentEvent == 6 && playerStats.kills >= 4)
		{
			if (Vector3.Distance(Player.transform.position, checkpoints[3].position) < 10 || Vector3.Distance(Player.transform.position, checkpoints[4].position) < 10)
			{
				Robbers[8].gameObject.SetActive(true);
				Robbers[9].gameObject.SetActive(true);
				Robbers[10].gameObject.SetActive(true);
				Robbers[11].gameObject.SetActive(true);
				Robbers[12].gameObject.SetActive(true);
				currentEvent = 7;
			}
		}		

		if (currentEvent == 7)
		{
			// Crossing below checkpoint 5's x brings the last two robbers.
			if (Player.transform.position.x < checkpoints[5].position.x)
			{
				Robbers[13].gameObject.SetActive(true);
				Robbers[14].gameObject.SetActive(true);
				RobberAI[13].GoToCheckpoint();
				currentEvent = 8;
			}
		}	
		
		
		
	}
	
}
