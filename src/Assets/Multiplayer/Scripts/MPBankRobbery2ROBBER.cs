/*
 * Runs the robber side of a multiplayer bank robbery level as a numbered event sequence held in
 * currentEvent. FixedUpdate moves that sequence forward using timers, the player's position, the
 * money stolen and the shared coopKills count on the multiplayer manager. Start registers this
 * object with the manager and opens event 1, a security-camera intro. OnGUI draws the camera
 * overlay, objective text and robbery progress from the same fields. On the server, EnableAI
 * activates SWAT units in waves and relays each wave to other peers. MPStartWalking issues the
 * same checkpoint moves as FixedUpdate's server branches, keyed by event number.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPBankRobbery2ROBBER : MonoBehaviour 
{
	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;
	public GameObject Player;
	public Music backgroundMusic;

	public int currentEvent;

	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;

	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// Vertical offset of the scanline texture. It climbs from -20 toward 0 at 50 units per second
	/// and then wraps, so one loop takes about 0.4 s.
	/// </summary>
	float secEffectTop = -20;

	public GameObject shootingSounds;
	float lastShot;
	float ssRate = 0.15f;
	float ssStartTime;
	/// <summary>
	/// Gunfire burst counter, where 0 means idle. Setting it to 1 starts a burst; each sound raises
	/// it, and it returns to 0 at 10, so one burst plays nine sounds.
	/// </summary>
	int shoots;

	public float nextEventIn;

	public GameObject Civilians;
	public Transform blood;
	
	public Transform stairs;

	/// <summary>
	/// SWATAI entries 0 to 17 are used by EnableAI and the checkpoint calls. Robbers index 4 is the
	/// robber killed when event 4 ends.
	/// </summary>
	public Transform[] SWATS = new Transform[18]; 
	public Transform[] Robbers = new Transform[5];
	public MPAI[] SWATAI = new MPAI[18];
	public MPAI[] RobberAI = new MPAI[5];

	public Texture2D objectiveWindows;
	/// <summary>
	/// Used directly as the objective window's alpha and lowered by one per second. A value of 40
	/// keeps the window up for about 40 s, and it fades during the last second.
	/// </summary>
	float objFade = 1.0f;
	public GUIStyle infoStyle;
	
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public Button resumeButton;
	public Button disconnectButton;

	public AudioClip cutGunSound;
	public AudioSource musicAudio;

	/// <summary>
	/// Records whether OnPlayerEnterSafe has been sent, so enter and exit RPCs fire only once per
	/// crossing.
	/// </summary>
	bool inSafe;
	public bool robbing;
	float stolenMoney;
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn during the robbery. lastMoney holds the stolenMoney value at
	/// which the last icon was added.
	/// </summary>
	int ingotid;
	float lastMoney;

	void Start () 
	{
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		// Gives the manager a reference to this script. chat must be set before
		// SendChatMessageToServer runs.
		multiplayerManager.bankRobbery2Robber = this;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
				
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();
		
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		
		// Fills RobberAI in the same order as Robbers, so RobberAI[i] is the component on
		// Robbers[i].
		for(int x = 0; x < Robbers.Length; x++)
		{
			RobberAI[x] = Robbers[x].GetComponent<MPAI>();
		}
		
		currentEvent = 1;
		// Event 1 lasts 3.5 s. objFade is set to 40 so the objective window stays up well past the
		// intro.
		nextEventIn = Time.time + 3.5f;
		objFade = 40.0f;
		
		robbing = false;

		lastMoney = 0;
		ingotid = 1;

		playerSettings.HideAdmobBanner();
	}
	
	void Update()
	{
		if(shoots>0)
		{
			// Plays a shot at most every 0.15 s. For example, shoots goes 1→2 on the first sound
			// and reaches 5 after four sounds, which is what event 4 waits for.
			if(Time.time - lastShot>ssRate)
			{
				shoots++;
				lastShot = Time.time;
				if(playerSettings.sfxEnabled)
				{
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
				}
				
				if(shoots==10)
				{
					shoots = 0;
				}
			}
		}
	}

	void OnGUI () 
	{
		// The camera overlay and waiting message show only during events 1 and 2.
		if(currentEvent == 1 || currentEvent == 2)
		{
			secEffectTop+=50*Time.deltaTime;
			if(secEffectTop>-0.1f)
			{
				secEffectTop = -20;
			}

			GUI.color = new Color(1.0f,1.0f,1.0f,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height+30),secgui1);
			
			GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),secgui2);

			GUI.color = new Color(1.0f,0.0f,0.0f);

			if(multiplayerManager.timeUntilAutostart<=0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players",infoStyle);
			}
			else if(multiplayerManager.timeUntilAutostart>0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players\n"+
				                                    multiplayerManager.timeUntilAutostart+" seconds until the game will automatically start",infoStyle);
			}
				                        
			GUI.color = new Color(1.0f,1.0f,1.0f);
		}

		if(objFade>0)
		{
			objFade-=1.0f*Time.deltaTime;
		}
		
		GUI.color = new Color(1.0f,1.0f,1.0f,objFade);
		GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height),objectiveWindows);

		// After event 3 the objective text switches from the heist to fighting SWAT.
		if(currentEvent>3)
		{
			GUI.Label(new Rect(0, Screen.height-200, Screen.width, 280), "New Objective:\nSeems that someone alerted the SWATS Team!\nKill all SWATS and escape the bank!",infoStyle);
		}
		else
		{
			GUI.Label(new Rect(0, Screen.height-200, Screen.width, 280), "Objective:\nYour team took control over the bank!\nFind the safe and steal as much gold as you can grab!",infoStyle);
		}
		
		GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);

		if(robbing)
		{
			if(stolenMoney<2000000)
			{
				// Ingots are drawn left to right. x=1 sits 200 px left of centre and x=5 sits 120
				// px right of it.
				for(int x = 1; x<=ingotid; x++)
				{
					GUI.DrawTexture(new Rect(Screen.width/2 - 280 + (80*x), Screen.height/2 - 60, 80, 60), ingot);
				}
				
				// At 1800 per fixed step, a new ingot appears about every 5 steps (9000 ≥ 8000).
				if(stolenMoney - lastMoney >= 8000)
				{
					lastMoney = stolenMoney;
					ingotid++;
				}
				
				// After the fifth ingot the row empties and refills, so the icons keep cycling
				// while money comes in.
				if(ingotid>5)
				{
					ingotid = 0;
				}

				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				
				// Each label is drawn first in black, one pixel offset, and then in colour on top
				// as a shadow. infoStyle is shared, so its colour and size are restored to white
				// and 18 afterwards.
				GUI.Label(new Rect(1, -89, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				
				infoStyle.normal.textColor = Color.red;
				GUI.Label(new Rect(0, -90, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				
				infoStyle.normal.textColor = Color.black;
				infoStyle.fontSize = 24;
				
				GUI.Label(new Rect(1, 31, Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = new Color(0, 0.7f, 0);
				
				GUI.Label(new Rect(0, 30, Screen.width, Screen.height), "$"+stolenMoney, infoStyle);
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
			else
			{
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

	void FixedUpdate () 
	{
		if(currentEvent == 1 && Time.time - nextEventIn>0)
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			// Pushes the timer far ahead, so event 2 does not end on its own timer here. Only
			// clients report PlayerReady, and an offline session goes straight to
			// GameAlreadyStarted.
			nextEventIn = Time.time + 100000000;

			if(Network.isClient)
			{
				multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
			}

			if(Network.peerType == NetworkPeerType.Disconnected)
			{
				multiplayerManager.GameAlreadyStarted();
			}
		}
		
		if(currentEvent == 2 && Time.time - nextEventIn>0)
		{
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			
			nextEventIn = Time.time + 1;
			
			if(playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		
		// The safe is the rectangle x in [5.8, 29], z in (17.5, 34.5). A client at (10, 0, 20)
		// sends OnPlayerEnterSafe once and resets its inactivity time.
		if(currentEvent == 3)
		{
			if(stolenMoney<2000000)
			{
				if(Network.isClient)
				{
					if(Player.transform.position.x >= 5.8f && Player.transform.position.x<=29.0f)
					{
						if(Player.transform.position.z>17.5f)
						{
							if(Player.transform.position.z<34.5f)
							{
								if(!inSafe)
								{
									multiplayerManager.inactivity = Time.time;
									inSafe = true;
									multiplayerManager.nView.RPC("OnPlayerEnterSafe", RPCMode.Server);
								}
							}
							else
							{
								if(inSafe)
								{
									inSafe = false;
									multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
								}
							}
						}
						else
						{
							if(inSafe)
							{
								inSafe = false;
								multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
							}
						}
					}
					else
					{
						if(inSafe)
						{
							inSafe = false;
							multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
						}
					}
				}

				if(robbing)
				{
					// Money grows 1800 per fixed step while robbing. The 2,000,000 target takes
					// about 1112 steps, roughly 22 s at a 0.02 s step.
					stolenMoney+=1800;
				}
			}

			// Once the target is reached, clients only report leaving the safe and never re-enter
			// it.
			if(stolenMoney>=2000000)
			{
				if(Network.isClient)
				{
					if(Player.transform.position.x >= 5.8f && Player.transform.position.x<=29.0f)
					{
						if(Player.transform.position.z>17.5f)
						{
							if(Player.transform.position.z<34.5f)
							{

							}
							else
							{
								if(inSafe)
								{
									inSafe = false;
									multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
								}
							}
						}
						else
						{
							if(inSafe)
							{
								inSafe = false;
								multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
							}
						}
					}
					else
					{
						if(inSafe)
						{
							inSafe = false;
							multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
						}
					}
				}

				// Runs once robbing turns false. The server passes currentEvent, still 3 here, so
				// SWAT 0–3 activate. Setting shoots to 1 starts the gunfire burst.
				if(!robbing)
				{
					if(Network.isServer)
					{
						EnableAI(currentEvent);
					}
					
					currentEvent = 4;
					objFade = 30.0f;

					if(playerSettings.musicEnabled)
					{
						if(!backgroundMusic.GetComponent<AudioSource>().isPlaying)
						{
							backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
							backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
							backgroundMusic.GetComponent<AudioSource>().Play();
						}
					}
					
					shoots = 1;
					if(playerSettings.graphicsLevel == 3)
					{
						playerSettings.ShowAdmobBanner();
					}
				}
			}
		}
		
		if(currentEvent == 4)
		{
			// Waits for the burst to reach its fifth count. Robbers 0–3 are hidden, robber 4 takes
			// 110 damage with blood effects, and the civilians are removed.
			if(shoots>=5)
			{
				currentEvent = 5;

				for(int i = 0; i<Robbers.Length; i++)
				{
					if(i != 4)
					{
						Robbers[i].gameObject.SetActive(false);
					}
					else
					{
						RobberAI[i].GetHit(110, 0);
						Instantiate(blood, Robbers[i].transform.position, Quaternion.identity);
						Instantiate(blood, Robbers[i].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
						nextEventIn = Time.time + 0.5f;
					}
				}
				
				Civilians.SetActive(false);
				
				if(Network.isServer)
				{
					SWATAI[0].GoToCheckpoint();
					SWATAI[1].GoToCheckpoint();
				}
			}	
		} 
		
		// Later waves are gated by coopKills thresholds of 3, 5, 8, 11, 14, 15, 16 and 18. These
		// checks are separate ifs, so several events can pass in one step if enough kills already
		// exist.
		if(currentEvent == 5 && multiplayerManager.coopKills>=3)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[4].GoToCheckpoint();
				SWATAI[5].GoToCheckpoint();
			}
			
			currentEvent = 6;
		}

		if(currentEvent == 6 && multiplayerManager.coopKills>=5)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
			}
			
			currentEvent = 7;
		}
		
		if(currentEvent == 7)
		{
			if(Network.isClient)
			{
				// A client that reaches the stairs' z with 8 kills moves to event 1337 and sends
				// ChangeEvent with that value to the other peers.
				if(Player.transform.position.z >= stairs.transform.position.z && multiplayerManager.coopKills>=8)
				{
					currentEvent = 1337;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, 1337);
				}
			}
		}
		
		// Event 1337 lasts a single step: the server activates SWAT 9–10, sends 9 walking, and
		// then the event becomes 8.
		if(currentEvent == 1337)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[9].GoToCheckpoint();
			}
			
			currentEvent = 8;
		}

		if(currentEvent == 8 && multiplayerManager.coopKills>=11)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
			}
			
			currentEvent = 9;
		}

		if(currentEvent == 9 && multiplayerManager.coopKills>=14)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[14].GoToCheckpoint();
			}
			
			currentEvent = 10;
		}

		// Event 10 only moves SWAT 15 and 16, which were activated at event 9.
		if(currentEvent == 10 && multiplayerManager.coopKills>=15)
		{
			if(Network.isServer)
			{
				SWATAI[15].GoToCheckpoint();
				SWATAI[16].GoToCheckpoint();
			}
			
			currentEvent = 11;
		}

		if(currentEvent == 11 && multiplayerManager.coopKills>=16)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
			}
			
			currentEvent = 12;
		}

		if(currentEvent == 12 && multiplayerManager.coopKills>=18)
		{
			// At 18 kills the server restart is requested and event 13 ends the chain, since no
			// branch handles it.
			multiplayerManager.RestartTheServer(2);
			currentEvent = 13;
		}
	}

	/// <summary>
	/// Same event-to-unit checkpoint mapping the server uses in FixedUpdate; any other value does
	/// nothing.
	/// </summary>
	void MPStartWalking(int tmpEvent)
	{
		if(tmpEvent == 4)
		{
			SWATAI[0].GoToCheckpoint();
			SWATAI[1].GoToCheckpoint();
		}
		
		if(tmpEvent == 5)
		{
			SWATAI[4].GoToCheckpoint();
			SWATAI[5].GoToCheckpoint();
		}
		
		if(tmpEvent == 1337)
		{
			SWATAI[9].GoToCheckpoint();
		}

		if(tmpEvent == 9)
		{
			SWATAI[14].GoToCheckpoint();
		}

		if(tmpEvent == 10)
		{
			SWATAI[15].GoToCheckpoint();
			SWATAI[16].GoToCheckpoint();
		}
	}

	/// <summary>
	/// On the server, any positive event number is first relayed as EnableAIRPC to other peers, and
	/// then the matching group is activated. 3→0–3, 5→4–5, 6→6–8, 1337→9–10, 8→11–13, 9→14–16 and
	/// 11→17; other values activate nothing.
	/// </summary>
	public void EnableAI (int tmpEvent)
	{
		if(tmpEvent>0)
		{
			if(Network.isServer)
			{
				multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
			}
		}

		if(tmpEvent == 3)
		{
			SetAIActive(SWATAI[0]);
			SetAIActive(SWATAI[1]);
			SetAIActive(SWATAI[2]);
			SetAIActive(SWATAI[3]);
		}
		
		if(tmpEvent == 5)
		{
			SetAIActive(SWATAI[4]);
			SetAIActive(SWATAI[5]);
		}
		
		if(tmpEvent == 6)
		{
			SetAIActive(SWATAI[6]);
			SetAIActive(SWATAI[7]);
			SetAIActive(SWATAI[8]);
		}
		
		if(tmpEvent == 1337)
		{
			SetAIActive(SWATAI[9]);
			SetAIActive(SWATAI[10]);
		}
		
		if(tmpEvent == 8)
		{
			SetAIActive(SWATAI[11]);
			SetAIActive(SWATAI[12]);
			SetAIActive(SWATAI[13]);
		}
		
		if(tmpEvent == 9)
		{
			SetAIActive(SWATAI[14]);
			SetAIActive(SWATAI[15]);
			SetAIActive(SWATAI[16]);
		}
		
		if(tmpEvent == 11)
		{
			SetAIActive(SWATAI[17]);
		}
	}
	
	/// <summary>
	/// Resets the unit to its parent's origin and enables navigation. On the server it also makes
	/// the unit's NetworkView visible to every listed player, undoing the hidden scope set in
	/// CreateMultiplayerAI.
	/// </summary>
	void SetAIActive(MPAI tmpAI)
	{
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled = true;
		tmpAI.isActive = true;
		NetworkView nView = tmpAI.GetComponent<NetworkView>();
		
		if(Network.isServer)
		{
			foreach(PlayersList player in multiplayerManager.playersList)
			{
				nView.SetScope(player.playerNetwork, true);
			}
		}
	}

	/// <summary>
	/// The server spawns one enemy per SWATS slot (18 by default) at (-20, 0, 0), turned 30° about
	/// Y. Each one is hidden from every listed player until it is activated.
	/// </summary>
	public void CreateMultiplayerAI()
	{
		if(Network.isServer)
		{
			for(int x = 0; x<SWATS.Length; x++)
			{
				NetworkView tmpView = ((Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20,0,0), Quaternion.Euler(0,30,0), 0)).gameObject.GetComponent<NetworkView>();
				
				foreach(PlayersList player in multiplayerManager.playersList)
				{
					tmpView.SetScope(player.playerNetwork, false);
				}
			}
		}
	}

	public void SendChatMessageToServer()
	{
		// Looks up the input field lazily if it is not yet set. The message is prefixed with the
		// player's name, and after sending, the field is cleared and the input hidden.
		if(multiplayerManager.chat.inputField == null) { multiplayerManager.chat.getInputField(); }

		string tmpMess = playerSettings.multiplayerName +": "+ multiplayerManager.chat.inputField.text;
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, tmpMess);
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
}
