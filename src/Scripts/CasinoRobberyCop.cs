/*
 * Runs a scripted casino shootout from the cop side as a numbered event sequence. Start caches
 * components, tunes robber reaction times and shows the security camera view. FixedUpdate then
 * moves currentEvent through timed steps that kill both SWAT members, hands control to the player
 * and releases robber waves as playerStats.kills grows. Update plays looping gunfire and starts
 * the mission music, and OnGUI draws the camera overlay, a skip button and the fading objective.
 * All of these are keyed to the shared currentEvent and nextEventIn fields.
 */
using UnityEngine;

public class CasinoRobberyCop : MonoBehaviour {
	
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
	/// <summary>
	/// Vertical offset of the scrolling overlay, cycled in OnGUI from -20 up to just below 0.
	/// </summary>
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
	/// Holds -1 while the gunfire loop has no time limit; otherwise it is the time the closing
	/// one-second window opened, and Update plays shots only inside that window.
	/// </summary>
	private float ssStartTime;
	/// <summary>
	/// Gunfire loop counter; sounds play only while it is positive, so a negative value inserts
	/// silent ticks.
	/// </summary>
	private int shoots;
	
	/// <summary>
	/// Time after which the current timed step fires; only events 1 to 4 wait on it.
	/// </summary>
	private float nextEventIn;
	
	public Transform blood;
	public Transform stairs;
	
	public Texture2D objectiveWindows;
	public GUIStyle infoStyle;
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
		
		// Caches AI components in array order, so SWATAI[i] controls SWATS[i] and RobberAI[i]
		// controls Robbers[i].
		for(int x=0; x<SWATS.Length; x++) {
			SWATAI[x] = SWATS[x].GetComponent<AI>();
		}
		
		for(int x=0; x<Robbers.Length; x++) {
			RobberAI[x] = Robbers[x].GetComponent<AI>();
			
			// Reaction time by difficulty: 1 gives 0.8 to 1.2 s, 2 gives 0.4 to 0.8 s, 3 gives 0.2
			// to 0.5 s; any other value keeps the AI's own setting.
			if(playerSettings.difficulty == 1) {
				RobberAI[x].reactionTime = 1f + Random.Range(-0.2f, 0.2f);
			}
			
			if(playerSettings.difficulty == 2) {
				RobberAI[x].reactionTime = 0.6f + Random.Range(-0.2f, 0.2f);
			}
			
			if(playerSettings.difficulty == 3) {
				RobberAI[x].reactionTime = 0.3f + Random.Range(-0.1f, 0.2f);
			}
			
			// Only robbers 0 and 1 start active; the FixedUpdate waves switch the rest on.
			if(x>1)
				Robbers[x].gameObject.SetActive(false);
		}
		// -1 lets the ambient gunfire run until event 2 opens its closing window.
		ssStartTime = -1f;
		lastShot = Time.time;
		
		currentEvent = 1;
		// The first timed step fires two seconds after load.
		nextEventIn = Time.time+2;
		
		
		playerSettings.HideAdmobBanner();
	}
	
	
	void Update () {
		// The counter steps every 0.15 s and jumps to -6 at 15. Without a time limit this gives 14
		// shots (counts 1 to 14, about 2.1 s), then seven silent ticks (-6 to 0, about 1 s), and
		// then the cycle repeats.
		if((Time.time - ssStartTime < 1f && ssStartTime != -1f) || ssStartTime == -1f) {
			if(Time.time - lastShot > ssRate) {
				shoots++;
				lastShot = Time.time;
				if(shoots == 15) {
					shoots = -6;
				}
				if(shoots > 0 && playerSettings.sfxEnabled) {
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
				}
			}
		}
		
		
		
		// After two kills, starts the mission music at volume 0.1 whenever music is enabled and
		// the source is idle, so playback restarts if it stops.
		if(playerStats.kills >= 2 && playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying) {
			backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
			backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
			backgroundMusic.GetComponent<AudioSource>().Play();
		}
		
	}
	
	
	void OnGUI () {
		if(currentEvent <= 4 && currentEvent > 0) {
			// Keeps SWAT 0 firing for as long as the intro is drawn.
			SWATAI[0].shooting = true;
			// At 50 units per second the overlay climbs from -20 past -0.1 in about 0.4 s and then
			// snaps back, giving a looping drift; the 30 extra pixels of height cover the gap left
			// by the negative top.
			secEffectTop += 50f * Time.deltaTime;
			if (secEffectTop > -0.1f)
				secEffectTop = -20f;
			
			
			GUI.color = new Color(1f, 1f, 1f, 0.6f);
			GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height+30), secgui1);
			
			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);
			
			// Skip is offered only before the first SWAT falls. It jumps to event 2 with
			// nextEventIn set to now, so the next FixedUpdate runs the first kill at once and the
			// remaining 0.5 s steps follow as usual.
			if (currentEvent < 3 && GUI.Button(new Rect(Screen.width/2-200*playerSettings.GUIResolution/2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle)) {
				
				nextEventIn = Time.time;
				currentEvent = 2;
				
			}
		}
		
		//objectives
		if(playerStats.kills > 1 && objFade > 0)
			objFade -= 1f * Time.deltaTime;
			
		GUI.color = new Color(1f, 1f, 1f, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 -  objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team by clearing the casino of robbers.", infoStyle);
		GUI.color = new Color(1f, 1f, 1f, 1f);
	}
	
	
	void FixedUpdate () {
		// Each handler reads the value left by the one above it, so kill-gated steps can cascade
		// within one call; timed steps cannot, because each one pushes nextEventIn into the
		// future.
		if(currentEvent == 1 && Time.time - nextEventIn > 0) {
			currentEvent = 2;
			
			nextEventIn = Time.time+3;
			// Two seconds in, the second SWAT starts firing and the next step waits three seconds.
			SWATAI[1].shooting = true;
		}
		
		if(currentEvent == 2 && Time.time - nextEventIn > 0) {
			currentEvent = 3;
			
			// SWAT 0 takes 110 damage. Setting shoots to -1 and ssStartTime opens one final second
			// of gunfire: one silent tick, then shots 0.15 s apart.
			SWATAI[0].GetHit(110f, 0f);
			shoots = -1;
			if(playerSettings.sfxEnabled) {
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			ssStartTime = Time.time;
			
			// Two blood effects are placed, at the body position and 1.2 units above it.
			Instantiate (blood, SWATS[0].transform.position, Quaternion.identity);
			Instantiate (blood, SWATS[0].transform.position + new Vector3(0f, 1.2f, 0f), Quaternion.identity);
			
			nextEventIn = Time.time+0.5f;
			
		}
		
		if(currentEvent == 3 && Time.time - nextEventIn > 0) {
			currentEvent = 4;
			
			// SWAT 1 is killed the same way half a second later; resetting shoots restarts the
			// burst inside the gunfire window that is still open.
			SWATAI[1].GetHit(110f, 0f);
			shoots = -1;
			if(playerSettings.sfxEnabled) {
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
			}
			Instantiate (blood, SWATS[1].transform.position, Quaternion.identity);
			Instantiate (blood, SWATS[1].transform.position + new Vector3(0f, 1.2f, 0f), Quaternion.identity);
		
			nextEventIn = Time.time+0.5f;
			
		}
		
		if(currentEvent == 4 && Time.time - nextEventIn > 0) {
			currentEvent = 5;
			
			// Hands over to the player: the camera view is switched off, the player is enabled
			// with zero rotation, and robbers 0 and 1 are sent to their checkpoints.
			SecurityCamera.SetActive(false);
			Player.SetActive(true);
			Player.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			
			if(playerSettings.graphicsLevel == 3) {
				playerSettings.ShowAdmobBanner();
			}
			
			RobberAI[0].GoToCheckpoint();
			RobberAI[1].GoToCheckpoint();
		}
		
		// This wave needs exactly two kills, while the later waves use at-least tests.
		if(currentEvent == 5 && playerStats.kills == 2) {
			Robbers[2].gameObject.SetActive(true);
			Robbers[3].gameObject.SetActive(true);
			RobberAI[2].GoToCheckpoint();
			RobberAI[3].GoToCheckpoint();
			currentEvent = 6;
			
			if(playerSettings.graphicsLevel == 3) {
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if(currentEvent == 6 && playerStats.kills >= 4) {
			
			Robbers[4].gameObject.SetActive(true);
			RobberAI[4].GoToCheckpoint();
			Robbers[5].gameObject.SetActive(true);
			RobberAI[5].GoToCheckpoint();
			currentEvent = 7;
		}
		
		if(currentEvent == 7 && playerStats.kills >= 6) {
			Robbers[6].gameObject.SetActive(true);
			RobberAI[6].GoToCheckpoint();
			Robbers[7].gameObject.SetActive(true);
			RobberAI[7].GoToCheckpoint();
			
			currentEvent = 8;
		}
		
		if(currentEvent == 8 && playerStats.kills >= 7) {
			// Robbers 8 and 9 need seven kills plus either the player within 20 units of the
			// stairs or the teammate, when present, within 20 units.
			if(Vector3.Distance(Player.transform.position, stairs.transform.position) < 20 || 
			(playerStats.playerController.teamAI != null && Vector3.Distance(playerStats.playerController.teamAI.gameObject.transform.position, stairs.transform.position) <= 20)) {
				Robbers[8].gameObject.SetActive(true);
				Robbers[9].gameObject.SetActive(true);
				RobberAI[8].GoToCheckpoint();
				RobberAI[9].GoToCheckpoint();
				currentEvent = 9;
			}
		}
		
		if(currentEvent == 9 && playerStats.kills >= 10) {
			Robbers[10].gameObject.SetActive(true);
			Robbers[11].gameObject.SetActive(true);
			RobberAI[10].GoToCheckpoint();
			RobberAI[11].GoToCheckpoint();
			
			currentEvent = 10;
		}
		// Robber 12 is activated but not sent to a checkpoint.
		if(currentEvent == 10 && playerStats.kills >= 12) {
			Robbers[12].gameObject.SetActive(true);
			
			currentEvent = 11;
		}
		
		// The last wave at 13 kills activates robbers 13 and 14 but sends only 13 to a checkpoint;
		// state 12 has no handler, so the sequence ends here.
		if(currentEvent == 11 && playerStats.kills >= 13) {
			Robbers[13].gameObject.SetActive(true);
			RobberAI[13].GoToCheckpoint();
			Robbers[14].gameObject.SetActive(true);
			
			currentEvent = 12;
		}
		
		
	}
}
