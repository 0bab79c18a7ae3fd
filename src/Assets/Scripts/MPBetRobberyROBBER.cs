/*
 * Drives a multiplayer bank-robbery level for the robber side as a numbered event state machine
 * held in currentEvent: a timed security-camera intro, breaking the glass door, opening an inner
 * door, a timed safe unlock, looting the safe, then escaping past waves of SWAT AI. FixedUpdate
 * advances the events and moves SWAT trucks, Update animates doors on non-server peers, and OnGUI
 * draws overlays, objectives and counters from the same fields. Peers keep in step through RPCs on
 * multiplayerManager.nView. Only the server activates AI, forwarding each activation code to the
 * other peers through EnableAIRPC.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPBetRobberyROBBER : MonoBehaviour {
    
    public PlayerSettings playerSettings;
    public LevelSettings levelSettings;
    public MultiplayerManager multiplayerManager;
    public GameObject Player;
    public Music backgroundMusic;

    /// <summary>
    /// Event sequence: 1-4 are the intro, 5-8 break-in and unlock, 666 safe open, 777 a one-step
    /// escape trigger, then 9, 1337, 10, 11, 1338, 12, and 13 ends the run. The 13xx values are
    /// hand-off states that run once before moving to 10 or 12.
    /// </summary>
    public int currentEvent;

    //cinematic cutscene
    public GameObject SecurityCamera1, SecurityCamera2;
    public Texture2D secgui1, secgui2;
    /// <summary>
    /// Top edge of the scrolling scanline overlay, cycling between -20 and 0.
    /// </summary>
    private float secEffectTop = -20;
    /// <summary>
    /// Absolute Time.time deadline for the timed intro events, not a duration.
    /// </summary>
    public float nextEventIn;
    public Transform [] SWATS = new Transform[15];
    /// <summary>
    /// Filled from SWATS in Start, so each SWATS slot must be assigned or Start throws.
    /// </summary>
    public MPAI[] SWATAI = new MPAI[15];

    //checkpoints for SWATs to follow
    public Transform checkpoint1, checkpoint2, checkpoint3, checkpoint4;

    //event vars
    public AudioClip breakSound;
    public AudioClip alarmSound;

    public GameObject crackButton;
    public GameObject hackButton;
    public GameObject firstDoor, firstDoorBroken;
    public GameObject secondDoor, safeDoor;
    public GameObject alarm;

    /// <summary>
    /// Seconds left on the safe unlock, lowered by 0.02 per fixed step during event 8; also bounds
    /// the green counter label to 0-60.
    /// </summary>
    private float crackTime = 60;
    /// <summary>
    /// Seconds until the first SWAT truck. Once it runs out it is set to 999, which stops further
    /// counting and keeps the truck spawn from repeating.
    /// </summary>
    private float countDown = 30;
    public GameObject[] swatTrucks = new GameObject[4];
    /// <summary>
    /// Per-truck phase: 0 idle, 1 driving in, 2 arrived.
    /// </summary>
    private int[] trucksMoveStep = new int[3];

    private bool doorOpen = false;
    private bool safeDoorOpen = false;

    //robbery
    private bool inSafe = false;
    /// <summary>
    /// Read here to add loot and to detect the end of looting; nothing in this class sets it.
    /// </summary>
    public bool robbing = false;
    private float stolenMoney = 0f;
    public Texture2D ingot;
    /// <summary>
    /// Number of ingot icons drawn, from 0 to 5, wrapping back to 0.
    /// </summary>
    private int ingotid = 0;
    /// <summary>
    /// stolenMoney value at the last ingot step; the next ingot appears once 8000 more is stolen.
    /// </summary>
    private float lastMoney = 0;

    //objectives
    public Texture2D objectiveWindows;
    /// <summary>
    /// Alpha for the objective window. New objectives set it to 30, so it counts down for 30
    /// seconds of OnGUI time before reaching 0.
    /// </summary>
    private float objFade = 1;
    public GUIStyle infoStyle;
    public GUIStyle skipStyle;

    //pause menu
    public GameObject pausePanel, gameOverPanel, missionPassedPanel;
    public Button resumeButton, disconnectButton;
    
    //sounds
    public AudioClip cutGunSound;
    public AudioSource musicAudio;

    void Start() {
        // The scene must contain objects tagged Multiplayer Manager, Chat, Player Settings and
        // Music, or these lookups throw.
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        // Registers this instance with the manager so manager-side code can reach this script.
        multiplayerManager.betRobberyRobber = this;
        multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();

        currentEvent = 0;
        playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
        backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
        musicAudio = backgroundMusic.GetComponent<AudioSource>();

        SecurityCamera1.SetActive(true);
        SecurityCamera2.SetActive(false);

        // Caches the MPAI component of each SWAT transform so later activation can index SWATAI
        // directly.
        for (int x = 0; x < SWATS.Length; x++)
        {
            SWATAI[x] = SWATS[x].GetComponent<MPAI>();
        }
        
        currentEvent = 1;
        // Event 1 begins with a 2 second wait on the first security camera.
        nextEventIn = Time.time + 2f;

        playerSettings.HideAdmobBanner();
    }

    void Update() {

        // The server peer skips the door animations; only clients rotate the doors.
        if (playerSettings.isServer)
        {
            return;
        }

        if (doorOpen == true)
        {
            OpenDoor();
        }

        if (safeDoorOpen == true)
        {
            OpenSafeDoor();
        }
    }

    void OnGUI() {

        // Events 1-3 show the security-camera look. The scanline texture slides down 50 px per
        // second and jumps back to -20 after about 0.4 s.
        if (currentEvent >= 1 && currentEvent <= 3)
        {
            secEffectTop += 50f * Time.deltaTime;
            if (secEffectTop > -0.1f)
            {
                secEffectTop = -20;
            }

            GUI.color = new Color(1, 1, 1, 0.7f);
            GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height + 30), secgui1);
            GUI.color = new Color(1, 1, 1, 1);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);

            GUI.color = new Color(1, 0, 0);

            // With no autostart countdown running, only the wait message is shown; otherwise the
            // remaining seconds are appended.
            if (multiplayerManager.timeUntilAutostart <= 0)
            {
                GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players", infoStyle);
            }
            else if (multiplayerManager.timeUntilAutostart > 0)
            {
                GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players\n" + multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
            }
            GUI.color = new Color(1, 1, 1);
        }

        //objectives
        if (currentEvent >= 3)
        {
            // The fade starts only once the intro is over, so the first objective stays fully
            // visible during the cutscene.
            if (objFade > 0)
            {
                objFade -= 1.00f * Time.deltaTime;
            }
        }

        GUI.color = new Color(1f, 1f, 1f, objFade);
        GUI.DrawTexture(new Rect(Screen.width / 2 - objectiveWindows.width / 2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);

        // Picks objective text by event. Events 1-4 and 10 onward fall through to the opening
        // text.
        if (currentEvent >= 5 && currentEvent < 9)
        {
            GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "New Objective:\nThe safe door is locked!\nGo and activate the unlock tool!", infoStyle);
        }
        else if (currentEvent == 666)
        {
            GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "New Objective:\nThe safe is open!\nGo and help your partners to steal!", infoStyle);
        }
        else if (currentEvent == 777 || currentEvent == 9)
        {
            GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "New Objective:\nRobbery completed!\nEscape to the van!", infoStyle);
        }
        else
        {
            GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nThere are rumors that this bet center is full of money.\nLet see if that is true and maybe we get rich.", infoStyle);
        }

        GUI.color = new Color(1f, 1f, 1f, 1f);

        //swats countdown
        if (currentEvent >= 5)
        {
            // The red cop countdown waits until the objective window has faded, so the two texts
            // never overlap on screen.
            if (countDown > 0 && countDown <= 30 && objFade <= 0)
            {
                GUI.color = Color.red;
                GUI.Label(new Rect(0, Screen.height - 40, Screen.width, 300), ((int)countDown) + " seconds until cops arrive!", skipStyle);
                GUI.color = new Color(1, 1, 1, 1);
            }

        }

        if (currentEvent >= 8)
        {
            // Drawn 30 px above the cop countdown so both counters can show at once during event
            // 8.
            if (crackTime > 0 && crackTime <= 60 && objFade <= 0)
            {
                GUI.color = Color.green;
                GUI.Label(new Rect(0, Screen.height - 40 - 30, Screen.width, 300), ((int)crackTime) + " seconds until safe door unlocks!", skipStyle);
                GUI.color = new Color(1, 1, 1, 1);
            }
        }
        
        //robbery banner
        if (robbing == true && playerSettings.gamePaused == false) {

            // 2,000,000 is the safe's total. The loop below stays in progress until stolenMoney
            // reaches it.
            if (stolenMoney < 2000000)
            {
                //ingot
                for (int x = 1; x <= ingotid; x++)
                {
                    GUI.DrawTexture(new Rect((Screen.width / 2 - 280) + (80 * x), (Screen.height / 2 - 60), 80, 60), ingot);
                }

                // At 1800 per fixed step, 8000 takes five steps, so a new ingot appears about
                // every fifth physics step.
                if (stolenMoney - lastMoney >= 8000)
                {
                    lastMoney = stolenMoney;
                    ingotid++;
                }

                if (ingotid > 5)
                {
                    ingotid = 0;
                }

                // Each message is drawn twice, first in black offset by 1 px as a shadow, then in
                // colour. infoStyle is shared, so its colour and size are put back to white and 18
                // after the last label.
                infoStyle.normal.textColor = Color.black;
                infoStyle.fontSize = 24;
                GUI.Label(new Rect(1, -89, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
                infoStyle.normal.textColor = Color.red;
                GUI.Label(new Rect(0, -90, Screen.width, Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);

                infoStyle.normal.textColor = Color.black;
                infoStyle.fontSize = 24;
                GUI.Label(new Rect(1, 31, Screen.width, Screen.height), "$" + stolenMoney, infoStyle);
                infoStyle.normal.textColor = new Color(0.0f, 0.7f, 0.0f);
                GUI.Label(new Rect(0, 30, Screen.width, Screen.height), "$" + stolenMoney, infoStyle);
                infoStyle.normal.textColor = Color.white;
                infoStyle.fontSize = 18;
            }
            else
            {
                infoStyle.normal.textColor = Color.black;
                infoStyle.fontSize = 24;
                GUI.Label(new Rect(1, -49, Screen.width, Screen.height), "Robbery Complete!\nGet out of the safe", infoStyle);
                infoStyle.normal.textColor = Color.red;
                GUI.Label(new Rect(0, -50, Screen.width, Screen.height), "Robbery Complete!\nGet out of the safe", infoStyle);

                infoStyle.normal.textColor = Color.white;
                infoStyle.fontSize = 18;
            }
        }
    }

    void FixedUpdate()
    {
        
        // event 1, cinematic cutscene camera 1
        if(currentEvent == 1 && Time.time - nextEventIn > 0)
        {
            SecurityCamera1.SetActive(false);
            SecurityCamera2.SetActive(true);

            currentEvent = 2;
            nextEventIn = Time.time + 6f;
        }

        // event 3, bet center opens
        if (currentEvent == 2 && Time.time - nextEventIn > 0)
        {
            currentEvent = 3;
            // The deadline is pushed 100,000,000 s ahead, so event 3 does not time out here. It
            // waits until something reassigns the public nextEventIn.
            nextEventIn = Time.time + 100000000f;

            // A client reports it is ready to the server. A peer with no connection calls
            // GameAlreadyStarted.
            if (Network.isClient)
            {
                multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
            }


            if (Network.peerType == NetworkPeerType.Disconnected)
            {
                multiplayerManager.GameAlreadyStarted();
            }

        }

        // event 4, cutscene ends
        if (currentEvent == 3 && Time.time - nextEventIn > 0)
        {
            currentEvent = 4;
            SecurityCamera2.SetActive(false);
            nextEventIn = Time.time + 2f;

            // The banner is shown only at graphics level 3; the same check guards the other
            // ShowAdmobBanner calls.
            if (playerSettings.graphicsLevel == 3)
            {
                playerSettings.ShowAdmobBanner();
            }
            
        }
        
        //event 5, let robbers break the door glass
        if (currentEvent == 4 && Network.isClient)
        {
            if (crackButton.activeSelf == false && Vector3.Distance(Player.transform.position, firstDoor.transform.position) < 3)
            {
                crackButton.SetActive(true);
                crackButton.GetComponent<DoorPrompt>().theButton.onClick.RemoveAllListeners();
                crackButton.GetComponent<DoorPrompt>().theButton.onClick.AddListener(() => { CrackGlass(); });
            }
            else if (crackButton.activeSelf == true && Vector3.Distance(Player.transform.position, firstDoor.transform.position) >= 3)
            {
                crackButton.SetActive(false);
            }

        }

        if (currentEvent == 5 && Network.isClient)
        {
            // Reaching this spot moves the local client to event 6 and tells the other peers to
            // open the second door. The event 6 block below then runs in the same step.
            if (Vector3.Distance(Player.transform.position, new Vector3(-12.70938f, -1.70261f, -24.64622f)) < 3)
            {
                currentEvent = 6;
                multiplayerManager.nView.RPC("OpenSecondDoor", RPCMode.Others);
            }
        }

        //event 6, open second door
        if (currentEvent == 6)
        {
            // Starts the door swing, which Update carries out, and moves straight on to event 7.
            doorOpen = true;
            currentEvent = 7;
        }

        //cops come, SWAT trucks
        if (currentEvent >= 5)
        {
            // Counts down 0.02 per fixed step: 30 / 0.02 = 1500 steps, 30 s at a 0.02 s fixed
            // timestep. The upper bound also stops the 999 value from being counted down.
            if (countDown > 0 && countDown < 40) //compensated for lag - gives 30
            {
                countDown -= 0.02f;
            }
            else if (countDown <= 0)
            {
                countDown = 999;
                swatTrucks[0].SetActive(true);
                trucksMoveStep[0] = 1;
            }
        }

        if (trucksMoveStep[0] == 1)
        {
            // Truck 0 drives at 10 units/s toward its stop. Reaching z <= 5 counts as arrival,
            // which releases its two SWATs on the server and sends truck 1 in.
            swatTrucks[0].transform.position = Vector3.MoveTowards(swatTrucks[0].transform.position, new Vector3(-49.6f, -3.49f, 0), Time.deltaTime * 10.0f);

            if (swatTrucks[0].transform.position.z <= 5)
            {
                trucksMoveStep[0] = 2;
                
                if (Network.isServer)
                {
                    EnableAI(9944);
                    SWATAI[0].GoToCheckpoint();
                    SWATAI[1].GoToCheckpoint();
                }

                swatTrucks[1].SetActive(true);
                trucksMoveStep[1] = 1;
            }
        }

        if (trucksMoveStep[1] == 1)
        {
            // Truck 1 drives at 15 units/s and releases SWATs 2 and 3 on arrival. These truck
            // steps run on every peer, but only the server enables AI.
            swatTrucks[1].transform.position = Vector3.MoveTowards(swatTrucks[1].transform.position, new Vector3(23.5f, -3.49f, 0), Time.deltaTime * 15.0f);

            if (swatTrucks[1].transform.position.z <= 5)
            {
                trucksMoveStep[1] = 2;

                if (Network.isServer)
                {
                    EnableAI(9945);
                    SWATAI[2].GoToCheckpoint();
                    SWATAI[3].GoToCheckpoint();
                }
            }
        }

        //event last door
        if (currentEvent == 7 && Network.isClient)
        {

            // Same proximity prompt as the glass door, here for the safe door within 3 units,
            // leading to StartUnlocking.
            if (hackButton.activeSelf == false && Vector3.Distance(Player.transform.position, safeDoor.transform.position) < 3)
            {
                hackButton.SetActive(true);
                hackButton.GetComponent<DoorPrompt>().theButton.onClick.RemoveAllListeners();
                hackButton.GetComponent<DoorPrompt>().theButton.onClick.AddListener(() => { StartUnlocking(); });
            }
            else if (hackButton.activeSelf == true && Vector3.Distance(Player.transform.position, safeDoor.transform.position) >= 3)
            {
                hackButton.SetActive(false);
            }

        }

        if (currentEvent == 8)
        {
            // 60 / 0.02 = 3000 fixed steps, about 60 s, before the safe opens and event 666 shows
            // its objective for 30 s.
            crackTime -= 0.02f;
            
            if (crackTime <= 0)
            {
                objFade = 30;
                currentEvent = 666;
                safeDoorOpen = true;
            }
        }

        // event after safe door opens
        if (currentEvent == 666)
        {
            //in safe
            if (stolenMoney < 2000000)
            {
                if (Network.isClient)
                {
                    // The safe interior is the box x -20.012 to -15.612, z -27.142 to -21.657.
                    // Crossing its edge sends a single enter or exit RPC to the server, and
                    // entering also resets the inactivity timer.
                    if (Player.transform.position.x >= -20.012f && Player.transform.position.x <= -15.612f
                        && Player.transform.position.z >= -27.142f && Player.transform.position.z <= -21.657f)
                    {
                        if (inSafe == false)
                        {
                            multiplayerManager.inactivity = Time.time;
                            inSafe = true;
                            multiplayerManager.nView.RPC("OnPlayerEnterSafe", RPCMode.Server);
                        }

                    }
                    else
                    {
                        if (inSafe == true)
                        {
                            inSafe = false;
                            multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
                        }
                    }
                }
                
                if (robbing)
                {
                    // Loot grows only while robbing is true, by 1800 per fixed step. Reaching
                    // 2,000,000 takes about 1112 steps.
                    stolenMoney += 1800;
                }
            }
            
            // When the safe is empty, the client can only report leaving. Once robbing turns false
            // the level moves to 777, shows the escape objective and sends in trucks 2 and 3.
            if (stolenMoney >= 2000000)
            {
                //exit safe he stole all money
                if (Network.isClient)
                {
                    if (Player.transform.position.x >= -20.012f && Player.transform.position.x <= -15.612f
                        && Player.transform.position.z >= -27.142f && Player.transform.position.z <= -21.657f)
                    {
                        //cant escape
                    }
                    else
                    {
                        //escaped
                        if (inSafe == true)
                        {
                            inSafe = false;
                            multiplayerManager.nView.RPC("OnPlayerExitSafe", RPCMode.Server);
                        }
                    }
                }

                if (robbing == false)
                {
                    currentEvent = 777;
                    objFade = 30;

                    //cops after escape
                    swatTrucks[2].SetActive(true);
                    swatTrucks[3].SetActive(true);

                    if (playerSettings.graphicsLevel == 3)
                    {
                        playerSettings.ShowAdmobBanner();
                    }
                }

            }
        }

        if (currentEvent == 777)
        {
            // 777 acts as a trigger that moves to 9 at once, so the escape SWAT pair (codes 9, AI
            // 4 and 5) is enabled only once.
            currentEvent = 9;
            
            if (Network.isServer)
            {
                EnableAI(currentEvent);
                SWATAI[4].GoToCheckpoint();
                SWATAI[5].GoToCheckpoint();
            }
        }
        
        //go to next part of level
        if (currentEvent == 9 && Network.isClient)
        {
            // A client that passes checkpoint2 on x moves everyone to 1337 through ChangeEvent;
            // the sending peer handles 1337 in the same step.
            if (Player.transform.position.x >= checkpoint2.transform.position.x)
            {
                currentEvent = 1337;
                multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
            }
        }

        // AI bridge way
        if (currentEvent == 1337)
        {
            if (Network.isServer)
            {
                EnableAI(currentEvent);
                SWATAI[6].GoToCheckpoint();
                SWATAI[7].GoToCheckpoint();
                SWATAI[8].GoToCheckpoint();
            }
            currentEvent = 10;
        }

        // Kill-count gates use multiplayerManager.coopKills: 6 kills release SWATs 9 and 10, and
        // 15 kills end the round in event 12.
        if (currentEvent == 10 && multiplayerManager.coopKills >= 6)
        {
            if (Network.isServer)
            {
                EnableAI(currentEvent);
            }
            currentEvent = 11;
        }

        //go to next part of level
        if (currentEvent == 11 && Network.isClient)
        {
            if (Player.transform.position.x >= checkpoint3.transform.position.x)
            {
                currentEvent = 1338;
                multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
            }
        }
        
        // AI second approach
        if (currentEvent == 1338)
        {
            if (Network.isServer)
            {
                EnableAI(currentEvent);
                SWATAI[11].GoToCheckpoint();
                SWATAI[12].GoToCheckpoint();
            }
            currentEvent = 12;
        }

        if (currentEvent == 12 && multiplayerManager.coopKills >= 15)
        {
            // Event 13 has no handler, so after the restart call the state machine stops
            // advancing.
            multiplayerManager.RestartTheServer(2);
            currentEvent = 13;
        }
    }
    
    /// <summary>
    /// Maps an activation code to a group of SWAT slots: 9944 is 0-1, 9945 is 2-3, 9 is 4-5, 1337
    /// is 6-8, 10 is 9-10, 1338 is 11-14. On the server, any positive code is first sent to the
    /// other peers, even one with no group here.
    /// </summary>
    public void EnableAI(int tmpEvent)
    {

        if (tmpEvent > 0)
        {
            if (Network.isServer)
            {
                multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
            }
        }
        
        if (tmpEvent == 9944)
        {
            SetAIActive(SWATAI[0]);
            SetAIActive(SWATAI[1]);
        }

        if (tmpEvent == 9945)
        {
            SetAIActive(SWATAI[2]);
            SetAIActive(SWATAI[3]);
        }

        if (tmpEvent == 9)
        {
            SetAIActive(SWATAI[4]);
            SetAIActive(SWATAI[5]);
        }

        if (tmpEvent == 1337)
        {

            SetAIActive(SWATAI[6]);
            SetAIActive(SWATAI[7]);
            SetAIActive(SWATAI[8]);
        }

        if (tmpEvent == 10)
        {
            SetAIActive(SWATAI[9]);
            SetAIActive(SWATAI[10]);
        }

        if (tmpEvent == 1338)
        {
            SetAIActive(SWATAI[11]);
            SetAIActive(SWATAI[12]);
            SetAIActive(SWATAI[13]);
            SetAIActive(SWATAI[14]);
        }
    }

    /// <summary>
    /// Puts the SWAT back at its parent's origin, turns on its NavMeshAgent and marks it active. On
    /// the server it also opens its NetworkView scope to each listed player, reversing the hidden
    /// scope set in CreateMultiplayerAI.
    /// </summary>
    void SetAIActive(MPAI tmpAI)
    {
        tmpAI.transform.localPosition = Vector3.zero;
        tmpAI.navAgent.enabled = true;

        tmpAI.isActive = true;

        if (Network.isServer)
        {
           NetworkView aiNetwork = tmpAI.GetComponent<NetworkView>();

            foreach (PlayersList player in multiplayerManager.playersList)
            {
                aiNetwork.SetScope(player.playerNetwork, true);
            }
        }
    }

    /// <summary>
    /// On the server, spawns one network enemy per SWATS slot, 15 by default, at (-20, 0, 0). Each
    /// is hidden from every listed player by scope until activated.
    /// </summary>
    public void CreateMultiplayerAI()
    {
        if (Network.isServer)
        {
            for (int x = 0; x < SWATS.Length; x++)
            {
                NetworkView aiNetwork = (Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20, 0, 0), Quaternion.Euler(0, 30, 0), 0) as Transform).gameObject.GetComponent<NetworkView>();

                foreach (PlayersList player in multiplayerManager.playersList)
                {
                    aiNetwork.SetScope(player.playerNetwork, false);
                }
            }
        }
    }

    public void SendChatMessageToServer()
    {
        // Looks up the chat input field first if it is not cached yet, so the text read below does
        // not hit a null field.
        if (multiplayerManager.chat.inputField == null)
        {
            multiplayerManager.chat.getInputField();
        }

        string chatMessage = playerSettings.multiplayerName + ": " + multiplayerManager.chat.inputField.text;

        // The message goes to the server as text already prefixed with the sender's name. The
        // field is then cleared and the chat input hidden.
        multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, chatMessage);

        multiplayerManager.chat.inputField.text = string.Empty;
        multiplayerManager.chat.ChatInput.SetActive(false);
    }

    /// <summary>
    /// Applies the unlock locally, resets the inactivity timer and asks the other peers to start
    /// unlocking as well.
    /// </summary>
    public void StartUnlocking()
    {
        RStartUnlocking();
        multiplayerManager.inactivity = Time.time;
        multiplayerManager.nView.RPC("StartUnlockingI", RPCMode.Others);
    }

    /// <summary>
    /// Starts event 8, the 60 s unlock countdown, with no RPC.
    /// </summary>
    public void RStartUnlocking()
    {
        currentEvent = 8;
        hackButton.SetActive(false);
    }

    /// <summary>
    /// Breaks the glass locally, then notifies only the server, not the other clients.
    /// </summary>
    public void CrackGlass()
    {
        FCrackGlass();
        multiplayerManager.inactivity = Time.time;
        multiplayerManager.nView.RPC("CrackBetGlassDoor", RPCMode.Server);
    }

    /// <summary>
    /// Makes the break-in changes with no RPC: event 5, which starts the cop countdown, swaps in
    /// the broken door with sound and particles, and plays the alarm.
    /// </summary>
    public void FCrackGlass()
    {
        currentEvent = 5;
        crackButton.SetActive(false);
        
        firstDoor.SetActive(false);
        firstDoorBroken.SetActive(true);

        firstDoorBroken.GetComponent<AudioSource>().PlayOneShot(breakSound);
        firstDoorBroken.GetComponent<ParticleSystem>().Play();

        alarm.GetComponent<AudioSource>().PlayOneShot(alarmSound);

        // Mission music starts at volume 0.1 only on non-server peers with music enabled and
        // nothing already playing, so a running track is not restarted.
        if (playerSettings.isServer == false)
        {
            if (playerSettings.musicEnabled == true)
            {
                if (musicAudio.isPlaying == false)
                {
                    musicAudio.volume = 0.1f;
                    musicAudio.clip = backgroundMusic.missionMusic;
                    musicAudio.Play();
                }
            }
        }

        if (playerSettings.graphicsLevel == 3)
        {
            playerSettings.ShowAdmobBanner();
        }
        // Shows the new objective, fully visible at first, then fading.
        objFade = 30;
    }

    private void OpenDoor ()
    {
        // Swings the door 300 degrees per second until its local y reaches 66, about 0.22 s from
        // 0. Clearing the flag stops Update from calling this again.
        if (secondDoor.transform.localEulerAngles.y < 66)
        {
            secondDoor.transform.localEulerAngles = new Vector3(0, secondDoor.transform.localEulerAngles.y + Time.deltaTime * 300, 0);
        }
        else
        {
            doorOpen = false;
        }
    }

    private void OpenSafeDoor()
    {
        // The safe door turns more slowly, 50 degrees per second up to 80, about 1.6 s from 0.
        if (safeDoor.transform.localEulerAngles.y < 80)
        {
            safeDoor.transform.localEulerAngles = new Vector3(0, safeDoor.transform.localEulerAngles.y + Time.deltaTime * 50, 0);
        }
        else
        {
            safeDoorOpen = false;
        }
    }

}
