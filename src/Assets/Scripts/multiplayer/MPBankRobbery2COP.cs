/*
 * Runs the cop-side scripted sequence of a co-op bank level as a numbered event machine in
 * currentEvent. Start begins an intro with security-camera overlays and a looping gunfire sound.
 * FixedUpdate then advances events by timers and by the manager's coopKills count, while the
 * server activates robber groups through EnableAI and sends some to checkpoints. A client that
 * passes the stairs triggers event 1337 for the other peers. OnGUI draws the intro overlays and a
 * fading objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPBankRobbery2COP : MonoBehaviour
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
    public GameObject shootingSounds;

    /// <summary>
    /// The two scripted officers; Start fills SWATAI from them in the same order, and events 3 and
    /// 4 shoot them.
    /// </summary>
    public Transform[] SWATS = new Transform[2];
    /// <summary>
    /// The EnableAI groups together cover indices 0 to 16 once each, which matches the final kill
    /// threshold of 17.
    /// </summary>
    public Transform[] Robbers = new Transform[17];
    public MPAI[] SWATAI = new MPAI[2];
    public MPAI[] RobberAI = new MPAI[17];

    /// <summary>
    /// Used by the gunfire loop in Update: lastShot is the last tick time, and shoots is the
    /// position within a burst. ssStartTime is -1 while the loop runs without end, or else the time
    /// from which it runs one more second.
    /// </summary>
    private float lastShot;
    private float ssStartTime;
    private int shoots;
    public float nextEventIn;
    private float secEffectTop = -20;
    private float ssRate = 0.15f;
    public Transform blood;
    public Transform stairs;

    public Texture2D objectiveWindows;
    public GUIStyle infoStyle;
    /// <summary>
    /// Alpha of the objective window; it stays fully visible until event 3 starts the fade.
    /// </summary>
    private float objFade = 1f;

    public GameObject pausePanel;
    public GameObject gameOverPanel;
    public GameObject missionPassedPanel;
    public Button resumeButton;
    public Button disconnectButton;

    public AudioClip cutGunSound;
    public AudioSource musicAudio;

    // Use this for initialization
    void Start()
    {
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        multiplayerManager.bankRobbery2Cop = this;
        multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();

        currentEvent = 0;
        playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
        backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
        musicAudio = backgroundMusic.GetComponent<AudioSource>();
        SecurityCamera1.SetActive(true);
        SecurityCamera2.SetActive(false);

        // SWATAI must be at least as long as SWATS, because each officer's AI is stored at the
        // same index.
        for (int x = 0; x < SWATS.Length; x++)
        {
            SWATAI[x] = SWATS[x].GetComponent<MPAI>();
        }
        SWATAI[0].shooting = true;
        SWATAI[1].lastShot = Time.time;
        SWATAI[1].shooting = true;
        ssStartTime = -1;
        lastShot = Time.time;
        currentEvent = 1;
        // Event 1, the camera intro, lasts 3.5 seconds; ssStartTime = -1 above leaves the gunfire
        // loop unbounded until event 3.
        nextEventIn = Time.time + 3.5f;

        playerSettings.HideAdmobBanner();
    }

    // Update is called once per frame
    void Update()
    {
        // None of Update runs when playerSettings marks this instance as the server.
        if (playerSettings.isServer)
            return;

        // Reads as (within 1 s of ssStartTime and it is set) or unset. Every 0.15 s a tick
        // advances shoots, and reaching 15 resets it to -6. So ticks 1 to 14 each play a shot
        // (about 2.1 s), followed by 7 silent ticks (about 1.05 s) before the next burst.
        if (Time.time - ssStartTime < 1 && ssStartTime != -1 || ssStartTime == -1)
        {
            if (Time.time - lastShot > ssRate)
            {
                shoots = shoots + 1;
                lastShot = Time.time;
                if (shoots == 15)
                {
                    shoots = -6;
                }
                if (shoots > 0)
                {
                    if (playerSettings.sfxEnabled)
                    {
                        shootingSounds.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
                    }
                }
            }
        }

        // From the second kill on, mission music starts at volume 0.1 whenever music is enabled
        // and the source is not playing, so it starts again after it ends.
        if (multiplayerManager.coopKills >= 2)
        {
            if (!playerSettings.isServer)
            {
                if (playerSettings.musicEnabled)
                {
                    if (!musicAudio.isPlaying)
                    {
                        musicAudio.volume = 0.1f;
                        musicAudio.clip = backgroundMusic.missionMusic;
                        musicAudio.Play();
                    }
                }

            }
        }
    }


    void OnGUI()
    {
        // During events 1 and 2, the first overlay scrolls down 50 px per second from -20 and
        // snaps back near 0, about every 0.4 s. The second overlay is a static frame, and the
        // label adds the autostart countdown while it is positive.
        if (currentEvent == 1 || currentEvent == 2)
        {
            secEffectTop += 50 * Time.deltaTime;
            if (secEffectTop > -0.1f)
            {
                secEffectTop = -20;
            }
            GUI.color = new Color(1f, 1f, 1f, 0.7f);
            GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height + 30), secgui1);
            GUI.color = new Color(1f, 1f, 1f, 1f);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);
            GUI.color = new Color(1f, 0f, 0f);
            if (multiplayerManager.timeUntilAutostart <= 0)
            {
                GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players", infoStyle);
            }
            else if (multiplayerManager.timeUntilAutostart > 0)
            {
                GUI.Label(new Rect(0, 10, Screen.width, 40), "Please wait for all players\n" + multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
            }
            GUI.color = new Color(1f, 1f, 1f);
        }

        // From event 3, alpha drops one unit per second, so the objective is gone after about a
        // second.
        if (currentEvent >= 3)
        {
            if (objFade > 0)
            {
                objFade -= 1 * Time.deltaTime;
            }
        }
        GUI.color = new Color(1f, 1f, 1f, objFade);
        GUI.DrawTexture(new Rect(Screen.width / 2 - objectiveWindows.width / 2, Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
        GUI.Label(new Rect(0, Screen.height - 200, Screen.width, 280), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team by clearing the bank of robbers.", infoStyle);
        GUI.color = new Color(1f, 1f, 1f, 1f);
    }

    void FixedUpdate()
    {
        // Keeps both officers firing through the intro; when it ends, switches cameras and pushes
        // nextEventIn so far out that no timer here ends event 2.
        if (currentEvent == 1)
        {
            SWATAI[0].shooting = true;
            SWATAI[1].lastShot = Time.time;
            SWATAI[1].shooting = true;

            if (Time.time - nextEventIn > 0)
            {
                SecurityCamera1.SetActive(false);
                SecurityCamera2.SetActive(true);
                currentEvent = 2;
                nextEventIn = Time.time + 100000000;

                // A client reports with the trailing value 2 that it has finished the intro; a
                // fully disconnected instance calls GameAlreadyStarted instead.
                if (Network.isClient)
                {
                    multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
                }

                if (Network.peerType == NetworkPeerType.Disconnected)
                {
                    multiplayerManager.GameAlreadyStarted();
                }
            }
        }
        // Event 2 ends only once nextEventIn has been moved back into the past, which nothing in
        // this class does; event 3 then follows a second later.
        if (currentEvent == 2 && (Time.time - nextEventIn > 0))
        {
            currentEvent = 3;
            SecurityCamera2.SetActive(false);
            nextEventIn = Time.time + 1;
            if (playerSettings.graphicsLevel == 3)
            {
                playerSettings.ShowAdmobBanner();
            }
        }
        // Waits until the first robber's AI is enabled, then kills officer 0 with 110 damage and
        // puts blood at the body and 1.2 m above it. Setting ssStartTime gives the gunfire loop
        // one more second, and shoots = -1 delays its next sound by two ticks.
        if (currentEvent == 3 && (Time.time - nextEventIn > 0))
        {
            if (RobberAI[0].enabled)
            {
                print(true);
                currentEvent = 4;
                SWATAI[0].GetHit(110, 0);
                shoots = -1;

                if (playerSettings.sfxEnabled)
                {
                    shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
                }
                ssStartTime = Time.time;
                Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
                Instantiate(blood, SWATS[0].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
                nextEventIn = Time.time + 0.5f;
                if (playerSettings.graphicsLevel == 3)
                {
                    playerSettings.ShowAdmobBanner();
                }
            }
        }

        // Half a second later, officer 1 is killed the same way; only the server sends robbers 0
        // and 1 toward their checkpoints.
        if (currentEvent == 4)
        {
            if (Time.time - nextEventIn > 0)
            {
                currentEvent = 5;
                SWATAI[1].GetHit(110, 0);
                shoots = -1;

                if (playerSettings.sfxEnabled)
                {
                    shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
                }
                Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);
                Instantiate(blood, SWATS[1].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
                if (Network.isServer)
                {
                    RobberAI[0].GoToCheckpoint();
                    RobberAI[1].GoToCheckpoint();
                }
                nextEventIn = Time.time + 0.5f;
            }
        }

        // From here on, kill counts gate progress. The blocks are sequential ifs, so several
        // events can pass in one step when enough kills are already counted.
        if (currentEvent == 5)
        {
            if (multiplayerManager.coopKills >= 3)
            {
                if (Network.isServer)
                {
                    RobberAI[4].GoToCheckpoint();
                }
                currentEvent = 6;
            }
        }

        if (currentEvent == 6)
        {
            if (multiplayerManager.coopKills >= 4)
            {
                // Only a client checks its own Player's z against the stairs; it jumps to 1337 and
                // sends ChangeEvent to the other peers.
                if (Network.isClient)
                {
                    if (Player.transform.position.z >= stairs.transform.position.z)
                    {
                        currentEvent = 1337;
                        multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, 1337);
                    }
                }
            }
        }

        // Event 1337 lasts one step: the server activates robbers 5 to 7 and sends robber 5 out,
        // then the peer moves to event 7. On the triggering client, this happens in the same step
        // that set 1337.
        if (currentEvent == 1337)
        {
            if (Network.isServer)
            {
                EnableAI(currentEvent);
                RobberAI[5].GoToCheckpoint();
            }
            currentEvent = 7;
        }

        if (currentEvent == 7)
        {
            if (multiplayerManager.coopKills >= 7)
            {
                currentEvent = 8;
            }
        }

        if (currentEvent == 8)
        {
            if (multiplayerManager.coopKills >= 8)
            {
                if (Network.isServer)
                {
                    EnableAI(currentEvent);
                }
                currentEvent = 9;
            }
        }

        // At 11 kills, robbers 11, 12 and 16 are activated but only 11 is sent out; robber 12
        // follows at 12 kills.
        if (currentEvent == 9)
        {
            if (multiplayerManager.coopKills >= 11)
            {
                if (Network.isServer)
                {
                    EnableAI(currentEvent);
                    RobberAI[11].GoToCheckpoint();
                }
                currentEvent = 10;
            }
        }

        if (currentEvent == 10)
        {
            if (multiplayerManager.coopKills >= 12)
            {
                if (Network.isServer)
                {
                    RobberAI[12].GoToCheckpoint();
                }
                currentEvent = 11;
            }
        }

        if (currentEvent == 11)
        {
            if (multiplayerManager.coopKills >= 13)
            {
                if (Network.isServer)
                {
                    EnableAI(currentEvent);
                    RobberAI[13].GoToCheckpoint();
                    RobberAI[14].GoToCheckpoint();
                }
                currentEvent = 12;
            }
        }

        // RestartTheServer(2) is called on whichever peer gets here; event 13 has no block, so the
        // sequence stops.
        if (currentEvent == 12)
        {
            if (multiplayerManager.coopKills >= 17)
            {
                multiplayerManager.RestartTheServer(2);
                currentEvent = 13;
            }
        }
    }

    /// <summary>
    /// On the server, forwards the event number to the other peers before activating locally; other
    /// peers only activate. Groups: 1 → robbers 0-4, 1337 → 5-7, 8 → 8-10, 9 → 11, 12 and 16, 11 →
    /// 13-15. Any other number above 0 is still forwarded but activates nothing.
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
        if (tmpEvent == 1)
        {
            SetAIActive(RobberAI[0]);
            SetAIActive(RobberAI[1]);
            SetAIActive(RobberAI[2]);
            SetAIActive(RobberAI[3]);
            SetAIActive(RobberAI[4]);
        }
        if (tmpEvent == 1337)
        {
            SetAIActive(RobberAI[5]);
            SetAIActive(RobberAI[6]);
            SetAIActive(RobberAI[7]);
        }
        if (tmpEvent == 8)
        {
            SetAIActive(RobberAI[8]);
            SetAIActive(RobberAI[9]);
            SetAIActive(RobberAI[10]);
        }
        if (tmpEvent == 9)
        {
            SetAIActive(RobberAI[11]);
            SetAIActive(RobberAI[12]);
            SetAIActive(RobberAI[16]);
        }
        if (tmpEvent == 11)
        {
            SetAIActive(RobberAI[13]);
            SetAIActive(RobberAI[14]);
            SetAIActive(RobberAI[15]);
        }
    }

    /// <summary>
    /// Repeats the GoToCheckpoint calls that FixedUpdate makes on the server, keyed by the event
    /// being left: 4 → robbers 0 and 1, 5 → 4, 1337 → 5, 9 → 11, 10 → 12, 11 → 13 and 14.
    /// </summary>
    void MPStartWalking(int tmpEvent)
    {
        if (tmpEvent == 4)
        {
            RobberAI[0].GoToCheckpoint();
            RobberAI[1].GoToCheckpoint();
        }
        if (tmpEvent == 5)
        {
            RobberAI[4].GoToCheckpoint();
        }
        if (tmpEvent == 1337)
        {
            RobberAI[5].GoToCheckpoint();
        }
        if (tmpEvent == 9)
        {
            RobberAI[11].GoToCheckpoint();
        }
        if (tmpEvent == 10)
        {
            RobberAI[12].GoToCheckpoint();
        }
        if (tmpEvent == 11)
        {
            RobberAI[13].GoToCheckpoint();
            RobberAI[14].GoToCheckpoint();
        }
    }

    /// <summary>
    /// Moves the robber to its parent's origin, turns on navigation and marks it active. On the
    /// server, it also sets its NetworkView scope to true for every listed player, the reverse of
    /// CreateMultiplayerAI.
    /// </summary>
    void SetAIActive(MPAI tmpAI)
    {
        tmpAI.transform.localPosition = Vector3.zero;
        tmpAI.navAgent.enabled = true;
        tmpAI.isActive = true;

        if (Network.isServer)
        {
            NetworkView nView = tmpAI.GetComponent<NetworkView>();
            foreach (PlayersList player in multiplayerManager.playersList)
            {
                nView.SetScope(player.playerNetwork, true);
            }
        }
    }

    /// <summary>
    /// Server only: network-instantiates one enemy per Robbers slot at (-20, 0, 0), facing 30°
    /// around y, in group 0. Each one is taken out of every listed player's scope.
    /// </summary>
    public void CreateMultiplayerAI()
    {
        if (Network.isServer)
        {
            for (int x = 0; x < Robbers.Length; x++)
            {
                Transform tmpEnemy = (Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20, 0, 0), Quaternion.Euler(0, 30, 0), 0);
                NetworkView nView = tmpEnemy.gameObject.GetComponent<NetworkView>();
                foreach (PlayersList player in multiplayerManager.playersList)
                {
                    nView.SetScope(player.playerNetwork, false);
                }
            }
        }
    }

    /// <summary>
    /// Gets the input field on first use, sends the named line to the server with the value 2, then
    /// clears and hides the chat input.
    /// </summary>
    public void SendChatMessageToServer()
    {
        if (multiplayerManager.chat.inputField == null)
        {
            multiplayerManager.chat.getInputField();
        }
        string message = (playerSettings.multiplayerName + ": " + multiplayerManager.chat.inputField.text);

        multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, message);
        multiplayerManager.chat.inputField.text = string.Empty;
        multiplayerManager.chat.ChatInput.SetActive(false);
    }
}
