/*
 * Runs the robber side of a networked museum robbery mission as a numbered event state machine
 * held in currentEvent. Start finds the shared managers by tag and registers this script with the
 * multiplayer manager. FixedUpdate moves through the stages: the security-camera intro, waiting
 * for players, stolen money building up while robbing, then checkpoint triggers as the player
 * escapes. A client that sees its player cross a checkpoint sets a 1000-range event and broadcasts
 * it with the ChangeEvent RPC. On the next step the server calls EnableAI for that event, which
 * also forwards EnableAIRPC to the other peers, and the event settles to an ordinary stage. OnGUI
 * draws the overlays and objectives, and Update plays the gunfire bursts that are started by
 * setting shoots.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPMuseumRobberyROBBER : MonoBehaviour {

	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;

	public GameObject Player;
	public Music backgroundMusic;

	/// <summary>
	/// Values 1 to 13 are stages; 1001 to 1009 are one-step triggers that the next FixedUpdate
	/// consumes, moving on to stage 7, 8, 10 or 13.
	/// </summary>
	public int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	/// <summary>
	/// Vertical offset of the scanline overlay. It climbs from -20 toward 0 at 50 units per second
	/// and then wraps, so one loop takes about 0.4 s.
	/// </summary>
	private float secEffectTop = -20.0f;
	public GameObject shootingSounds;
	private float lastShot;
	private float ssRate = 0.15f;
	private float ssStartTime;
	/// <summary>
	/// Shot counter for a burst. 0 means silent; any positive value makes Update play a shot every
	/// ssRate seconds until the count reaches 10.
	/// </summary>
	private int shoots;
	/// <summary>
	/// Absolute Time.time deadline used by the timed stages 1 and 2.
	/// </summary>
	public float nextEventIn;
	public Transform blood;
	public Texture2D objectiveWindows;
	/// <summary>
	/// Used directly as GUI alpha, so values above 1 keep the objective window fully opaque until
	/// it decays below 1. It drops by Time.deltaTime on every OnGUI call.
	/// </summary>
	private float objFade=1.0f;
	public GUIStyle infoStyle;
	
	public Transform[] SWATS = new Transform[15];
	public Transform[] Robbers = new Transform[5];
	public MPAI[] SWATAI = new MPAI[15];
	public MPAI[] RobberAI = new MPAI[5];
	public Transform[] checkpoints = new Transform[8];
	
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public Button resumeButton;
	public Button disconnectButton;
	public AudioClip cutGunSound;
	public AudioSource musicAudio;
	
	/// <summary>
	/// Last safe-zone state reported to the server, so the enter and exit RPCs fire only when that
	/// state changes.
	/// </summary>
	private bool inSafe;
	public bool robbing;
	/// <summary>
	/// Rises by 1800 per FixedUpdate while robbing. Reaching 2,000,000 takes 1112 steps, about 22 s
	/// at a 0.02 s fixed step.
	/// </summary>
	private float stolenMoney;
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn. It goes up every 8000 of money and wraps to 0 once it passes 5.
	/// </summary>
	private int ingotid;
	private float lastMoney;
	
	void Start ()
	{
		// Registers this script on the manager, and the chat object on it, so the manager can
		// reach this mission.
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.museumRobberyRobber = this;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
		currentEvent = 0;
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();
		SecurityCamera1.SetActive(true);
		// Only RobberAI is filled here; SWATAI entries are used later by index.
		for(int x=0;x<Robbers.Length;x++)
		{
			RobberAI[x] = Robbers[x].GetComponent<MPAI>();
		}
		// Stage 1 lasts 3.5 s before the cameras switch.
		nextEventIn = Time.time+3.5f;
		currentEvent = 1;
		objFade=40;
		robbing = false;
		lastMoney=0;
		ingotid=1;

		playerSettings.HideAdmobBanner();
		// Anchors the 240-second cycle in FixedUpdate that shows the objective window again.
		startTime = Time.time;
	}
	private float startTime;
	
	void Update()
	{
		//Shooting sound fx
		if(shoots >0)
		{
			// After a shot plays, the count reaches 10 nine shots later and resets to 0. Starting
			// at 1 gives a burst of about 1.35 s.
			if(Time.time-lastShot>ssRate)
			{
				shoots++;
				lastShot = Time.time;
				if(playerSettings.sfxEnabled)
				{
					shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
				}
				if(shoots==10)
				{
					shoots=0;
				}
			}
		}
	}

	void OnGUI()
	{
		if(currentEvent == 1 || currentEvent == 2) //In cam 1 precutscene
		{
			// Stages 1 and 2 draw the scrolling security-camera overlay along with the wait or
			// autostart message.
			secEffectTop+=50*Time.deltaTime;
			if(secEffectTop>-0.1f)
			{
				secEffectTop=-20;
			}
			GUI.color = new Color(1,1,1,0.7f);
			GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height+30), secgui1);
			GUI.color = new Color(1,1,1,1);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), secgui2);
			GUI.color = new Color(1f, 0f, 0f);
			if(multiplayerManager.timeUntilAutostart<=0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players", infoStyle);
			}
			else if(multiplayerManager.timeUntilAutostart > 0)
			{
				GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players\n"+multiplayerManager.timeUntilAutostart+" seconds until the game will automatically start", infoStyle);
			}
			GUI.color = new Color(1,1,1);
		}
		if(objFade > 0)
		{
			objFade-=1f*Time.deltaTime;
		}
		GUI.color = new Color(1,1,1,objFade);
		// Objective window centred horizontally, 100 px above the bottom of the screen.
		GUI.DrawTexture(new Rect(Screen.width/2-objectiveWindows.width/2,Screen.height-100,objectiveWindows.width,objectiveWindows.height), objectiveWindows);
		// Stages above 3 mean the SWAT alarm has started. Above 6 the text is shown as a reminder
		// instead of a new objective.
		if(currentEvent > 3)
		{
			if(currentEvent > 6)
			{
				GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "Objective reminder:\nSeems that someone alerted the SWATS Team!\nEscape the museum even if you kill all SWATS in your way!",infoStyle);
			}
			else
			{
				GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "New Objective:\nSeems that someone alerted the SWATS Team!\nEscape the museum even if you kill all SWATS in your way!",infoStyle);
			}
		}
		else
		{
			GUI.Label(new Rect(0,Screen.height-200,Screen.width,280), "Objective:\nYour team took control over the museum!\nFind the diamonds and steal as much as you can grab!",infoStyle);
		}
		GUI.color = new Color(1,1,1,1);
		if(robbing==true)
		{
			if(stolenMoney<2000000)
			{
				// Icon x is width/2 - 280 + 82x. On a 1280-wide screen, icon 1 sits at 442 and
				// icon 5 at 770.
				for(int x=1;x<=ingotid;x++)
				{
					GUI.DrawTexture(new Rect((Screen.width/2-280)+82*x,Screen.height/2-60,80,80),ingot);
				}
				// At 1800 per step, the 8000 gap is first met after 5 steps (9000), so a new icon
				// appears about every 5 physics steps.
				if(stolenMoney-lastMoney>=8000)
				{
					lastMoney = stolenMoney;
					ingotid++;
				}
				if(ingotid>5)
				{
					ingotid = 0;
				}
				// Each label is drawn twice, black and offset by one pixel, then in colour, to
				// make a shadow. The shared infoStyle is set back to white at size 18 afterwards
				// because other labels use it.
				infoStyle.normal.textColor=Color.black;
				infoStyle.fontSize=24;
				GUI.Label(new Rect(1,-89, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait",infoStyle);
				infoStyle.normal.textColor=Color.red;
				GUI.Label(new Rect(0,-90, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait",infoStyle);
				
				infoStyle.normal.textColor=Color.black;
				infoStyle.fontSize=24;
				GUI.Label(new Rect(1,41, Screen.width, Screen.height), "$"+stolenMoney,infoStyle);
				infoStyle.normal.textColor=new Color(0,0.7f,0);
				GUI.Label(new Rect(0,40, Screen.width, Screen.height), "$"+stolenMoney,infoStyle);
				infoStyle.normal.textColor=Color.white;
				infoStyle.fontSize=18;
			}
			else
			{
				infoStyle.normal.textColor=Color.black;
				infoStyle.fontSize=24;
				GUI.Label(new Rect(1,-49, Screen.width, Screen.height), "Robbery Complete!\nGet out of the bank",infoStyle);
				infoStyle.normal.textColor=Color.red;
				GUI.Label(new Rect(0,-50, Screen.width, Screen.height), "Robbery Complete!\nGet out of the bank",infoStyle);
				infoStyle.normal.textColor=Color.white;
				infoStyle.fontSize=18;
			}
		}
	}
	
	void FixedUpdate ()
	{
		if(Time.time-startTime>240)
		{
			objFade=40;
			startTime=Time.time;
		}
		// Stage 1 ends by switching cameras. Adding 100000000 s to nextEventIn means stage 2 waits
		// unless nextEventIn is changed from outside.
		if(currentEvent == 1 && Time.time-nextEventIn>0) //SecurityCamera1 window opened
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			nextEventIn = Time.time+100000000;
			if(Network.isClient)
			{
				// Tells the server this client is ready, sending its name and NetworkPlayer.
				multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
			}
			// With no connection at all, the manager's started-game handling runs instead.
			if(Network.peerType == NetworkPeerType.Disconnected)
			{
				multiplayerManager.GameAlreadyStarted();
			}			
		}
		if(currentEvent == 2 && Time.time-nextEventIn>0) //SecurityCamera2 window opened fade in
		{			
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			nextEventIn = Time.time+1.0f;
			if(Network.isClient && playerSettings.graphicsLevel == 3)
			{
				playerSettings.ShowAdmobBanner();	
			}
		}  
		// Safe zone box: x from -90.5 to -72.5 and z between -9.5 and 10. Entering it also resets
		// the manager's inactivity timer.
		if(currentEvent == 3) //Explore museum
		{
			if(stolenMoney<2000000)
			{
				if(Network.isClient)
				{
					if(Player.transform.position.x<=-72.5f && Player.transform.position.x>=-90.5f && Player.transform.position.z>-9.5 && Player.transform.position.z<10)
					{
						if(inSafe==false)
						{
							multiplayerManager.inactivity = Time.time;
							inSafe=true;
							multiplayerManager.nView.RPC("OnPlayerEnterSafe", RPCMode.Server);
						}
					}
					else
					{			
						if(inSafe==true)
						{
							inSafe=false;
							multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
						}
					}
				}
				if(robbing==true)
				{
					stolenMoney+=1800;
				}
			}
			// Once the target is reached, the client only reports leaving the safe zone. The alarm
			// starts when robbing becomes false.
			if(stolenMoney>=2000000)
			{
				if(Network.isClient)
				{
					if(!(Player.transform.position.x<=-72.5f && Player.transform.position.x>=-90.5f && Player.transform.position.z>-9.5 && Player.transform.position.z<10))
					{
						if(inSafe==true)
						{
							inSafe=false;
							multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
						}
					}
				}
				if(robbing==false)
				{
					if(Network.isServer)
					{
						// EnableAI runs before currentEvent becomes 4, so it receives 3 and
						// activates SWATAI 0 to 3.
						EnableAI(currentEvent);
					}
					currentEvent = 4;
					objFade=30;
					if(playerSettings.musicEnabled)
					{
						// Mission music starts only if nothing is already playing.
						if(!backgroundMusic.GetComponent<AudioSource>().isPlaying)
						{
							backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
							backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
							backgroundMusic.GetComponent<AudioSource>().Play();
						}
					}
					// Starts a shot burst. Stage 4 waits for shoots to reach 5, which is four
					// shots in, about 0.6 s.
					shoots=1;
					if(Network.isClient && playerSettings.graphicsLevel == 3)
					{
						playerSettings.ShowAdmobBanner();	
					}
				}
			}
		}		
		if(currentEvent == 4 && shoots>=5)
		{				
			currentEvent = 5;
			// Robber 3 takes 110 damage and spawns two blood effects; every other robber is
			// hidden.
			for(int bm=0;bm<Robbers.Length;bm++)
			{
				if(bm==3)
				{
					RobberAI[bm].GetHit(110,0);
					Instantiate(blood,Robbers[bm].transform.position, Quaternion.identity);
					Instantiate(blood,Robbers[bm].transform.position+new Vector3(0,1.2f,0), Quaternion.identity);
					nextEventIn=Time.time+0.5f;
				}
				else
				{
					Robbers[bm].gameObject.SetActive(false);
				}
			}
			if(Network.isServer)
			{
				SWATAI[0].GoToCheckpoint();
				SWATAI[1].GoToCheckpoint();
			}
		}
		if(currentEvent==5)
		{
			// If both checkpoint tests hold, the second one overrides and 1002 is sent.
			if(Network.isClient)
			{
				if(Player.transform.position.z>=checkpoints[1].transform.position.z)
				{
					currentEvent = 1001;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
				if(Player.transform.position.z<=checkpoints[0].transform.position.z)
				{
					currentEvent = 1002;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		// Trigger events 1001 and 1002 each activate a SWAT group on the server and settle into
		// stage 7.
		if(currentEvent==1001)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[4].GoToCheckpoint();
			}
			currentEvent = 7;
		}
		if(currentEvent==1002)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[16].GoToCheckpoint();	
				SWATAI[18].GoToCheckpoint();	
			}
			currentEvent = 7;
		}
		if(currentEvent==7)
		{
			if(Network.isClient)
			{
				// Reaching the box between checkpoints 2 and 3 gives 1003, which activates SWATAI
				// 26 to 30 and moves to stage 8.
				if(Player.transform.position.z<=checkpoints[3].transform.position.z && Player.transform.position.z>=checkpoints[2].transform.position.z)
				{
					if(Player.transform.position.x<checkpoints[3].transform.position.x && Player.transform.position.x>checkpoints[2].transform.position.x)
					{
						currentEvent = 1003;
						multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
					}
				}
			}
		}
		if(currentEvent==1003)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
			}
			currentEvent = 8;
		}
		// Past checkpoint 4, stage 7 sends 1005 or 1007 and stage 8 sends 1004 or 1006. A player
		// who skipped the checkpoint 2/3 box meets more SWATs: 1005 enables six units where 1004
		// enables two.
		if(currentEvent==7 || currentEvent==8)
		{
			if(Network.isClient)
			{
				if(Player.transform.position.x>=checkpoints[4].transform.position.x)
				{
					if(Player.transform.position.z>=checkpoints[4].transform.position.z)
					{
						if(currentEvent==7)
						{
							currentEvent = 1005;
						}
						else
						{
							currentEvent = 1004;
						}
						multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
					}
					if(Player.transform.position.z<=checkpoints[5].transform.position.z)
					{
						if(currentEvent==7)
						{
							currentEvent = 1007;
						}
						else
						{
							currentEvent = 1006;
						}
						multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
					}
				}
			}
		}
		if(currentEvent>=1004 && currentEvent<=1007)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				// 1004 and 1005 send SWATAI[8] walking; 1006 and 1007 send SWATAI[21].
				if(currentEvent<=1005)
				{
					SWATAI[8].GoToCheckpoint();
				}
				else
				{
					SWATAI[21].GoToCheckpoint();
				}
			}
			currentEvent = 10;
		}
		if(currentEvent==8)
		{
			if(Network.isClient)
			{
				// Only stage 8 can reach 1008. The checkpoint 4/5 test above runs first in the
				// same step.
				if(Player.transform.position.x>=checkpoints[6].transform.position.x && Player.transform.position.z<=checkpoints[6].transform.position.z && Player.transform.position.z>=checkpoints[7].transform.position.z)
				{
					currentEvent = 1008;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		if(currentEvent==1008)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[31].GoToCheckpoint();	
				SWATAI[32].GoToCheckpoint();	
			}
			currentEvent = 10;
		}
		if(currentEvent==10)
		{
			if(Network.isClient)
			{
				// Crossing x = -3 ends the mission. Trigger 1009 restarts the server with argument
				// 2 and parks the machine at 13, which no branch handles.
				if(Player.transform.position.x>-3)
				{
					currentEvent = 1009;
					multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
				}
			}
		}
		if(currentEvent==1009)
		{
			multiplayerManager.RestartTheServer(2);
			currentEvent = 13;
		}
	}
	/// <summary>
	/// Maps trigger events to the SWAT units that start walking, matching the server branches in
	/// FixedUpdate. 1005 and 1007 have no entry here.
	/// </summary>
	private void MPStartWalking(int tmpEvent)
	{
		if(tmpEvent==4)
		{
			SWATAI[0].GoToCheckpoint();
			SWATAI[1].GoToCheckpoint();
		}
		if(tmpEvent==1001)
		{
			SWATAI[4].GoToCheckpoint();
		}
		if(tmpEvent==1002)
		{
			SWATAI[16].GoToCheckpoint();	
			SWATAI[18].GoToCheckpoint();	
		}
		if(tmpEvent==1004)
		{
			SWATAI[8].GoToCheckpoint();
		}
		if(tmpEvent==1006)
		{
			SWATAI[21].GoToCheckpoint();
		}
		if(tmpEvent==1008)
		{
			SWATAI[31].GoToCheckpoint();	
			SWATAI[32].GoToCheckpoint();	
		}
	}
	/// <summary>
	/// When running on the server, the event is first forwarded to the other peers. Each peer then
	/// activates the same fixed group of SWATAI indices for that event.
	/// </summary>
	public void EnableAI(int tmpEvent)
	{
		if(tmpEvent>0)
		{
			if(Network.isServer)
			{
				multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
			}
		}
		if(tmpEvent==3)
		{
			SetAIActive(SWATAI[0]);
			SetAIActive(SWATAI[1]);
			SetAIActive(SWATAI[2]);
			SetAIActive(SWATAI[3]);
		}
		if(tmpEvent==1001)
		{
			SetAIActive(SWATAI[4]);
			SetAIActive(SWATAI[5]);
			SetAIActive(SWATAI[6]);
			SetAIActive(SWATAI[7]);
		}
		if(tmpEvent==1002)
		{
			SetAIActive(SWATAI[15]);
			SetAIActive(SWATAI[16]);
			SetAIActive(SWATAI[17]);
			SetAIActive(SWATAI[18]);
		}
		if(tmpEvent==1003)
		{
			SetAIActive(SWATAI[26]);
			SetAIActive(SWATAI[27]);
			SetAIActive(SWATAI[28]);
			SetAIActive(SWATAI[29]);
			SetAIActive(SWATAI[30]);
		}
		if(tmpEvent==1004)
		{
			SetAIActive(SWATAI[8]);
			SetAIActive(SWATAI[9]);
		}
		if(tmpEvent==1005)
		{
			SetAIActive(SWATAI[8]);
			SetAIActive(SWATAI[9]);
			SetAIActive(SWATAI[11]);
			SetAIActive(SWATAI[12]);
			SetAIActive(SWATAI[13]);
			SetAIActive(SWATAI[14]);
		}
		if(tmpEvent==1006)
		{
			SetAIActive(SWATAI[20]);
			SetAIActive(SWATAI[21]);
		}
		if(tmpEvent==1007)
		{
			SetAIActive(SWATAI[20]);
			SetAIActive(SWATAI[21]);
			SetAIActive(SWATAI[22]);
			SetAIActive(SWATAI[23]);
			SetAIActive(SWATAI[24]);
			SetAIActive(SWATAI[25]);
		}
		if(tmpEvent==1008)
		{
			SetAIActive(SWATAI[31]);
			SetAIActive(SWATAI[32]);			
		}
	}
	/// <summary>
	/// Moves the unit to its parent's origin, enables navigation and marks it active. On the server
	/// it also brings its NetworkView into scope for every listed player so its state replicates.
	/// </summary>
	private void SetAIActive(MPAI tmpAI)
	{
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled=true;
		tmpAI.isActive=true;
		NetworkView n = tmpAI.GetComponent<NetworkView>();
		if(Network.isServer)
		{
			foreach(PlayersList player in multiplayerManager.playersList)
			{
				n.SetScope(player.playerNetwork, true);
			}
		}
	}
	/// <summary>
	/// The server spawns SWATS.Length enemies at (-20,0,0), turned 30 degrees, in group 0. Scope is
	/// off for every player, so they stay hidden until SetAIActive.
	/// </summary>
	public void CreateMultiplayerAI()
	{
		if(Network.isServer)
		{
			for(int i=0;i<SWATS.Length;i++)
			{
				NetworkView n = ((Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20,0,0), Quaternion.Euler(0,30,0), 0)).gameObject.GetComponent<NetworkView>();
				foreach(PlayersList player in multiplayerManager.playersList)
				{
					n.SetScope(player.playerNetwork, false);
				}
			}
		}
	}
	//////ChatMessage
	public void SendChatMessageToServer()
	{
		// Looks up the input field only when it is missing, then sends "name: text" to the server
		// with argument 2. Afterwards it clears and hides the input.
		if(multiplayerManager.chat.inputField == null)
		{
			multiplayerManager.chat.getInputField();
		}
		string msg = playerSettings.multiplayerName+": "+multiplayerManager.chat.inputField.text;
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, msg);
		multiplayerManager.chat.inputField.text = string.Empty;			
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
}
