/*
 * Runs the robber side of a networked bank-robbery mission as a numbered event state machine that
 * FixedUpdate advances. Start finds the shared managers and begins event 1, a timed
 * security-camera intro. Event 3 is the safe robbery: clients report entering and leaving the safe
 * area by RPC, and money builds up while robbing is set. Once the target is reached and robbing
 * ends, kill-count thresholds drive the SWAT assault. The server activates SWAT groups through
 * EnableAI and forwards each step to the other peers. OnGUI draws the overlays for the current
 * event, and Update plays the gunfire burst.
 */
using UnityEngine;

public class MPBankRobberyROBBER : MonoBehaviour {

	public PlayerSettings playerSettings;
	public LevelSettings levelSettings;
	public MultiplayerManager multiplayerManager;
	
	public GameObject Player;
	
	public Music backgroundMusic;
	
	/// <summary>
	/// Runs 1, 2, 3, 4, 5, 6, 7, 1337, 8, 9, 10, 11, 12; 1337 is a one-step stage between 7 and 8,
	/// and EnableAI and MPStartWalking key their SWAT groups on these same numbers.
	/// </summary>
	public int currentEvent;
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public Texture2D secgui1;
	public Texture2D secgui2;
	
	public GameObject shootingSounds;
	private float lastShot;
	
	private float ssStartTime;
	/// <summary>
	/// Gunfire counter: 0 means silent. Setting it to 1 starts a burst that Update raises by one
	/// per shot until it wraps from 10 back to 0.
	/// </summary>
	private int shoots;
	/// <summary>
	/// Absolute Time.time deadline compared against by the timed events.
	/// </summary>
	public float nextEventIn;
	
	public GameObject Civilians;
	public Transform blood;
	public Transform stairs;
	
	/// <summary>
	/// SWATAI is indexed up to 14 and RobberAI up to 4, so these sizes must match those indices.
	/// </summary>
	public Transform[] SWATS = new Transform[15];
	public Transform[] Robbers = new Transform[5];
 	public MPAI[] SWATAI = new MPAI[15];
	public MPAI[] RobberAI = new MPAI[5];
	
	/// <summary>
	/// Scrolling offset for the scanline texture, moving from -20 toward 0 and then wrapping.
	/// </summary>
	private float secEffectTop = -20f;
	public Texture2D objectiveWindows;
	/// <summary>
	/// Alpha of the objective window, counted down by 1 per second; 40 keeps it at or above 1 for
	/// about 39 seconds before the last one-second fade.
	/// </summary>
	private float objFade = 1f;
	
	public GUIStyle infoStyle;
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject missionPassedPanel;
	public  UnityEngine.UI.Button resumeButton;
	public UnityEngine.UI.Button disconnectButton;
	
	public AudioClip cutGunSound;
	public AudioSource musicAudio;
	private bool inSafe;
	public bool robbing;
	
	private float stolenMoney;
	public Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn, growing by one per 8000 stolen and wrapping to 0 after 5.
	/// </summary>
	private int ingotid;
	private float lastMoney;
	private float ssRate = 0.15f;
	
	// Use this for initialization
	void Start () {
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.bankRobberyRobber = this;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
		currentEvent = 0;
		
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		
		backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		musicAudio = backgroundMusic.GetComponent<AudioSource>();
		
		
		SecurityCamera1.SetActive(true);
		SecurityCamera2.SetActive(false);
		// Only RobberAI is filled here, so RobberAI must be at least as long as Robbers.
		for(int x=0;x<Robbers.Length;x++)
		{
			RobberAI[x] = Robbers[x].GetComponent<MPAI>();
		}
		currentEvent = 1;
		// The camera switch to event 2 happens 3.5 seconds after Start.
		nextEventIn = Time.time + 3.5f;
		objFade = 40f;
		robbing = false;
		lastMoney = 0f;
		ingotid = 1;
		
		playerSettings.HideAdmobBanner();
	}
	
	
	void Update()
	{
		// Each shot waits more than ssRate (0.15 s) after the last. From shoots = 1, nine shots
		// play before it reaches 10 and stops, about 1.35 s in all.
		if(shoots>0 && Time.time - lastShot>ssRate)
		{
			shoots++;
			lastShot = Time.time;
			if(playerSettings.sfxEnabled==true)
			{
				// Reuses the first SWAT's shot clip, so SWATAI[0] must be assigned before a burst
				// starts.
				shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
			}
			if(shoots==10)
			{
				shoots = 0;
			}
			
		}
	}
	
	
	void OnGUI()
	{
		
			if(currentEvent==1 || currentEvent==2)
			{
				// At 50 units per second the offset climbs from -20 past -0.1 in about 0.4 s, then
				// restarts.
				secEffectTop += 50f * Time.deltaTime;
				if(secEffectTop > -0.1f)
				{
					secEffectTop = -20f;
				}
				GUI.color = new Color(1f,1f,1f,0.7f);
				GUI.DrawTexture(new Rect(0,secEffectTop,Screen.width,Screen.height + 30),secgui1);
				
				GUI.color = new Color(1f,1f,1f,1f);
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),secgui2);
				
				
				

				GUI.color = new Color(1f,0f,0f);
				if(multiplayerManager.timeUntilAutostart<=0)
				{
					GUI.Label(new Rect(0,10,Screen.width,40), "Please wait for all players",infoStyle);
				}
				else
				if(multiplayerManager.timeUntilAutostart>0)
				{
					GUI.Label(new Rect(0,10,Screen.width,40),"Please wait for all players\n"+multiplayerManager.timeUntilAutostart+" seconds until the game will automatically start",infoStyle);
				}
				GUI.color = new Color(1f,1f,1f);
			}
			
			if(objFade>0)
			{
				objFade -= 1f * Time.deltaTime;
			}
			GUI.color = new Color(1f,1f,1f,objFade);
			GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2,Screen.height - 100,objectiveWindows.width,objectiveWindows.height),objectiveWindows);
			if(currentEvent>3)
			{
				GUI.Label(new Rect(0,Screen.height - 200,Screen.width,280),"New Objective:\nSeems that someone alerted the SWATS Team!\nKill all SWATS and escape the bank!",infoStyle);
			}
			else
			{
				GUI.Label(new Rect(0,Screen.height - 200,Screen.width,280),"Objective:\nYour team took control over the bank!\nFind the safe and steal as much gold as you can grab!",infoStyle);
			}
			GUI.color = new Color(1f,1f,1f,1f);
			
			if(robbing)
			{
				
				if(stolenMoney<2000000f)
				{
					// Icons are 80 px apart and start 200 px left of center, so x = 1..5 spans the
					// middle of the screen.
					for(int x=1;x<=ingotid;x++)
					{
						GUI.DrawTexture(new Rect(Screen.width/2 - 280 + 80*x,Screen.height/2 - 60,80,60),ingot);
					}
					// At 1800 per fixed step, 8000 takes five steps (9000), so one icon is added
					// roughly every five physics steps.
					if(stolenMoney - lastMoney>=8000f)
					{
						lastMoney = stolenMoney;
						ingotid++;
					}
					if(ingotid>5)
					{
						ingotid = 0;
					}
					// Each label is drawn twice, first in black offset by one pixel as a shadow,
					// then in colour on top.
					infoStyle.normal.textColor = Color.black;
					infoStyle.fontSize = 24;
					GUI.Label(new Rect(1,-89,Screen.width,Screen.height),"Robbery in progress!\nPlease Wait",infoStyle);
					infoStyle.normal.textColor = Color.red;
					GUI.Label(new Rect(0,-90,Screen.width,Screen.height),"Robbery in progress!\nPlease Wait",infoStyle);
					
					
					infoStyle.normal.textColor = Color.black;
					infoStyle.fontSize = 24;
					GUI.Label(new Rect(1,31,Screen.width,Screen.height),"$" + stolenMoney,infoStyle);
					infoStyle.normal.textColor = new Color(0f,0.7f,0f);
					GUI.Label(new Rect(0,30,Screen.width,Screen.height),"$" + stolenMoney,infoStyle);
				}
				else
				{
					infoStyle.normal.textColor = Color.black;
					infoStyle.fontSize = 24;
					GUI.Label(new Rect(1,-49,Screen.width,Screen.height),"Robbery Complete!\nGet out of the bank",infoStyle);
					infoStyle.normal.textColor = Color.red;
					GUI.Label(new Rect(0,-50,Screen.width,Screen.height),"Robbery Complete!\nGet out of the bank",infoStyle);
				}
				// infoStyle is shared with the other labels, so its colour and size are restored
				// after the robbery text.
				infoStyle.normal.textColor = Color.white;
				infoStyle.fontSize = 18;
			}
			
		
	}
	
	
	void FixedUpdate () {
		if(currentEvent==1 && Time.time-nextEventIn>0)
		{
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			currentEvent = 2;
			// The huge offset means event 2 never times out on its own; leaving it needs
			// nextEventIn or currentEvent changed from outside this method.
			nextEventIn = Time.time+100000000f;
			
			
			
			// Clients tell the server they are ready; an unconnected peer instead calls
			// GameAlreadyStarted.
			if(Network.isClient)
			{
				multiplayerManager.nView.RPC("PlayerReady",RPCMode.Server, new object[]{1,playerSettings.multiplayerName,Network.player,2});	
			}
			
			if(Network.peerType == NetworkPeerType.Disconnected)
			{
				multiplayerManager.GameAlreadyStarted();
			}
		}
		
		if(currentEvent==2 && Time.time - nextEventIn>0)
		{
			currentEvent = 3;
			SecurityCamera2.SetActive(false);
			nextEventIn = Time.time + 1f;
			
			
			if(playerSettings.graphicsLevel==3)
			{
				playerSettings.ShowAdmobBanner();
			}
		}
		
		if(currentEvent==3)
		{		
			if(stolenMoney<2000000)
			{
				// The else binds to the inner position test, so only clients track the safe area;
				// on the server neither branch runs. The area is x 5 to 20 and z -27.4 to -7.4.
				if(Network.isClient)
				if(Player.transform.position.x >= 5f && Player.transform.position.x <= 20f && Player.transform.position.z < -7.4 && Player.transform.position.z > -27.4)
				{
					// inSafe makes the RPCs edge-triggered, so one enter and one exit are sent per
					// visit, and entering also refreshes the inactivity time.
					if(!inSafe)
					{
						multiplayerManager.inactivity = Time.time;
						inSafe = true;
						multiplayerManager.nView.RPC("OnPlayerEnterSafe",RPCMode.Server);
					}
				}
				else
				{
					if(inSafe)
					{
						inSafe = false;
						multiplayerManager.nView.RPC("OnPlayerExitSafe",RPCMode.Server);
					}
				}
				
				if(robbing)
				{
					// 2,000,000 needs 1112 steps of 1800; at Unity's default 0.02 s fixed step
					// that is about 22 seconds.
					stolenMoney+=1800f;
				}
			}
			
			// After the target only exits are still reported, so a player leaving the safe area is
			// still announced.
			if(stolenMoney>=2000000)
			{
				if(Network.isClient)
				if(Player.transform.position.x >= 5f && Player.transform.position.x <= 20f && Player.transform.position.z < -7.4 && Player.transform.position.z > -27.4)
				{}
				else
				{
					if(inSafe)
					{
						inSafe = false;
						multiplayerManager.nView.RPC("OnPlayerExitSafe",RPCMode.Server);
					}
				}
			
			
				// The assault starts only once robbing is false. EnableAI gets 3 here, activating
				// the first SWAT group on the server and the other peers.
				if(!robbing)
				{
					if(Network.isServer)
					{
						EnableAI(currentEvent);
					}
					currentEvent = 4;
					objFade = 30f;
					if(playerSettings.musicEnabled==true)
					if(!backgroundMusic.GetComponent<AudioSource>().isPlaying)
					{
						backgroundMusic.GetComponent<AudioSource>().volume = 0.1f;
						backgroundMusic.GetComponent<AudioSource>().clip = backgroundMusic.missionMusic;
						backgroundMusic.GetComponent<AudioSource>().Play();
					}
					// Starts the gunfire burst that event 4 waits on.
					shoots = 1;
					
					if(playerSettings.graphicsLevel==3)
					{
						playerSettings.ShowAdmobBanner();
					}
				}
			}
		}
		
		// The burst must reach five shots before the scripted raid begins.
		if(currentEvent==4 && shoots>=5)
		{
			currentEvent = 5;
			for(int bm=0;bm<Robbers.Length;bm++)
			{
				// Robber 4 takes a 110 hit with two blood splashes; the other robbers are hidden.
				if(bm == 4)
				{
					RobberAI[bm].GetHit(110f,0f);
					Instantiate(blood,Robbers[bm].transform.position,Quaternion.identity);
					Instantiate(blood,Robbers[bm].transform.position+new Vector3(0,1.2f,0),Quaternion.identity);
					nextEventIn = Time.time + 0.5f;
				}
				else
				Robbers[bm].gameObject.SetActive(false);
				
			}
			Civilians.SetActive(false);
			
			if(Network.isServer)
			SWATAI[0].GoToCheckpoint();
			
		}
		// Each later stage waits for a total of team kills (1, 2, 6, 9, 11, 12, 15) in
		// multiplayerManager.coopKills.
		if(currentEvent==5 && multiplayerManager.coopKills>=1)
		{
			currentEvent = 6;
			if(Network.isServer)
			{
				SWATAI[1].GoToCheckpoint();
				SWATAI[5].GoToCheckpoint();
			}
		}
		if(currentEvent==6 && multiplayerManager.coopKills>=2)
		{
			if(Network.isServer)
			EnableAI(currentEvent);
			
			currentEvent = 7;
		}
		
		// Only a client within 6 units of the stairs with at least 6 kills can trigger this, and
		// it tells the other peers through ChangeEvent.
		if(currentEvent==7 && Network.isClient && Vector3.Distance(stairs.position,Player.transform.position)<6f && multiplayerManager.coopKills>=6)
			{
				currentEvent = 1337;
				multiplayerManager.nView.RPC("ChangeEvent",RPCMode.Others, new object[]{1337});		
			}
		
		// 1337 lasts a single step: it activates and dispatches SWAT 6 to 8, then moves on to
		// event 8.
		if(currentEvent==1337)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[6].GoToCheckpoint();
				SWATAI[7].GoToCheckpoint();
				SWATAI[8].GoToCheckpoint();
			}
			currentEvent = 8;
		}
		if(currentEvent==8 && multiplayerManager.coopKills>=9)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[9].GoToCheckpoint();
			}
			currentEvent = 9;
			
		}
		if(currentEvent==9 && multiplayerManager.coopKills>=11)
		{
			if(Network.isServer)
			{
				EnableAI(currentEvent);
				SWATAI[12].GoToCheckpoint();
				SWATAI[11].GoToCheckpoint();
			}
			currentEvent = 10;
			
		}
		if(currentEvent==10 && multiplayerManager.coopKills>=12)
		{
			if(Network.isServer)
			EnableAI(currentEvent);
			currentEvent = 11;
			
		}
		if(currentEvent==11 && multiplayerManager.coopKills>=15)
		{
			// Fifteen kills ends the mission; the argument 2 is passed through to the server
			// restart as given.
			multiplayerManager.RestartTheServer(2);
			currentEvent = 12;
			
		}
	}
	
	/// <summary>
	/// Sends the same SWAT members to their checkpoints as the server-side branches of FixedUpdate,
	/// keyed by the event numbers at those points.
	/// </summary>
	void MPStartWalking(int tmpEvent)
	{
			if(tmpEvent==4)
			{
				SWATAI[0].GoToCheckpoint();
			}
			if(tmpEvent==5)
			{
				SWATAI[1].GoToCheckpoint();
				SWATAI[5].GoToCheckpoint();
			}
			if(tmpEvent==1337)
			{
				SWATAI[6].GoToCheckpoint();
				SWATAI[7].GoToCheckpoint();
				SWATAI[8].GoToCheckpoint();
			}
			if(tmpEvent==8)
			{
				SWATAI[9].GoToCheckpoint();
			}
			if(tmpEvent==9)
			{
				SWATAI[12].GoToCheckpoint();
				SWATAI[11].GoToCheckpoint();
			}
	}
	
	
	/// <summary>
	/// On the server a positive event is first forwarded to the other peers through EnableAIRPC.
	/// Every caller then activates the SWAT group fixed for that event number, so each peer runs
	/// the same activations.
	/// </summary>
	public void EnableAI(int tmpEvent)
	{
		if(tmpEvent>0)
		if(Network.isServer)
		{
				multiplayerManager.nView.RPC("EnableAIRPC",RPCMode.Others,tmpEvent);
		}
		if(tmpEvent==3)
		{
				SetAIActive(SWATAI[0]);
				SetAIActive(SWATAI[1]);
				SetAIActive(SWATAI[5]);
		}
		if(tmpEvent==6)
		{
				SetAIActive(SWATAI[2]);
				SetAIActive(SWATAI[3]);
				SetAIActive(SWATAI[4]);
				SetAIActive(SWATAI[10]);
		}
		if(tmpEvent==1337)
		{
			SetAIActive(SWATAI[6]);
			SetAIActive(SWATAI[7]);
			SetAIActive(SWATAI[8]);
		}
		if(tmpEvent==8)
		{
			SetAIActive(SWATAI[9]);
		}
		if(tmpEvent==9)
		{
			SetAIActive(SWATAI[12]);
			SetAIActive(SWATAI[11]);
		}
		if(tmpEvent==10)
		{
			SetAIActive(SWATAI[13]);
			SetAIActive(SWATAI[14]);
		}
	}
	
	private void SetAIActive(MPAI tmpAI)
	{
		// Resets the agent to its parent's origin before enabling navigation. On the server, each
		// listed player is then put back in this view's scope so its updates reach them.
		tmpAI.transform.localPosition = Vector3.zero;
		tmpAI.navAgent.enabled =  true;
		tmpAI.isActive = true;
		NetworkView tmpNetView = tmpAI.GetComponent<NetworkView>();
		if(Network.isServer)
		foreach(PlayersList tmpPlayer in multiplayerManager.playersList)
		{
			tmpNetView.SetScope(tmpPlayer.playerNetwork,true);
		}
	}
	
	/// <summary>
	/// The server spawns one networked enemy per SWATS slot at (-20, 0, 0) and removes every player
	/// from its scope. Clients get no updates for an enemy until SetAIActive restores its scope.
	/// </summary>
	public void CreateMultiplayerAI()
	{
		if(Network.isServer)
		for(int x=0;x<SWATS.Length;x++)
		{
				
				
				NetworkView tmpNetView = ((Transform) Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20f,0f,0f), Quaternion.Euler(0f, 30f, 0f), 0)).gameObject.GetComponent<NetworkView>();
				foreach(PlayersList tmpPlayer in multiplayerManager.playersList)
				{
					tmpNetView.SetScope(tmpPlayer.playerNetwork,false);
				}
		}
	}
	
	public void SendChatMessageToServer()
	{
		if(multiplayerManager.chat.inputField==null)
		{
			multiplayerManager.chat.getInputField();
		}
		// The sender's name is prefixed. The message goes to the server with the value 2 as its
		// first argument, then the input is cleared and hidden.
		string tmpMsg = playerSettings.multiplayerName+": "+multiplayerManager.chat.inputField.text;
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage",RPCMode.Server,2, tmpMsg);
		
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
}
