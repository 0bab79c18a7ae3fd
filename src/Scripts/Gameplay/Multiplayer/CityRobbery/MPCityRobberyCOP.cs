/*
 * Runs the cop side of the multiplayer city robbery level as a numbered event sequence held in
 * currentEvent. FixedUpdate first plays a timed intro through two security cameras, where the SWAT
 * officers shoot and one is hit. It then waits on the client's x position or on coopKills. A
 * client that crosses a threshold sets a special event code and sends it to the other peers
 * through the ChangeEvent RPC. Each peer whose currentEvent holds that code runs the matching
 * block, where the server wakes the next robber group through EnableAI. Update loops a cut-off
 * gunfire sound and starts the mission music, and OnGUI draws the camera overlay and a fading
 * objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPCityRobberyCOP : MonoBehaviour {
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
    /// Vertical offset of the scanline overlay. It rises from -20 toward 0 at 50 units per second
    /// and then wraps, so the texture scrolls in a loop about every 0.4 s.
    /// </summary>
    private float secEffectTop = -20f;

    //TEAM
    public Transform [] SWATS = new Transform[2];
    /// <summary>
    /// Fifteen robber slots, indexed 0 to 14 by FixedUpdate and EnableAI, against the two SWAT
    /// slots above.
    /// </summary>
    public Transform[] Robbers = new Transform[15];
    public MPAI[] SWATAI = new MPAI[2];
    public MPAI[]RobberAI = new MPAI[15];

    //SHOOTING SOUNDS
    private float lastShot;
    private float ssStartTime; //start/end - shooting sound
    /// <summary>
    /// Counts ssRate ticks, and the sound plays only on positive counts. At 15 the count drops to
    /// -6, so after shots 1 to 14 (about 2.1 s) there are 7 silent ticks (15, then -5 to 0), about
    /// 1.05 s, before shooting resumes.
    /// </summary>
    private int shoots; //counter for the cut off shooting sound
    private float ssRate = 0.15f; //shooting sound cut off rate
    /// <summary>
    /// Absolute Time.time deadline, tested as Time.time - nextEventIn &gt; 0. Step 2 pushes it
    /// 100000000 s ahead, so step 3 waits until something sets it earlier.
    /// </summary>
    public float nextEventIn; //event delay

    //BLOOD
    public Transform blood;

    public Transform checkpoint1;
    public Transform checkpoint2;
    public Transform checkpoint3;

    public Texture2D objectiveWindows;
    /// <summary>
    /// Alpha of the objective window and text. It falls at 1 per second once currentEvent reaches
    /// 3.
    /// </summary>
    private float objFade = 1f;
    public GUIStyle infoStyle;
    public GameObject pausePanel;
    public GameObject gameOverPanel;
    public GameObject missionPassedPanel;
    public Button resumeButton;
    public Button disconnectButton;

    public AudioClip cutGunSound;
    public AudioSource musicAudio;

    // Use this for initialization
    void Start () {
        // Finds the shared objects by tag and stores this component as
        // multiplayerManager.cityRobberyCop.
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        multiplayerManager.cityRobberyCop = this;
        multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
        currentEvent = 0;
        playerSettings = GameObject.FindGameObjectWithTag ("Player Settings").GetComponent<PlayerSettings> ();
        backgroundMusic = GameObject.FindGameObjectWithTag ("Music").GetComponent<Music> ();
        musicAudio = backgroundMusic.GetComponent<AudioSource>();

        // Camera 1 shows during the intro; step 2 swaps to camera 2, and step 4 turns camera 2
        // off.
        SecurityCamera1.SetActive(true);
        SecurityCamera2.SetActive(false);

        // Only the SWAT AI are cached here; RobberAI is not filled in this method, yet later code
        // indexes it.
        for(int x = 0; x < SWATS.Length; x++) {
            SWATAI[x] = SWATS[x].GetComponent<MPAI>();
        }
        // An ssStartTime of -1 means no shot time is set, and the gunfire loop in Update runs
        // without limit while it stays -1.
        ssStartTime = -1;
        lastShot = Time.time;
        // Starting at 1 makes step 1 fire 2 s after Start.
        currentEvent = 1;
        nextEventIn = Time.time + 2f;

        playerSettings.HideAdmobBanner ();

    }

    void Update() {
        // Audio runs only on clients, and the server returns before any of it.
        if(playerSettings.isServer) {
            return;
        }

        // Loops while no shot time is set, or for under 1 s after step 3 sets it. With a shot at
        // 10.0 the loop stops at 11.0. Step 3's shoots = -1 makes the next tick 0, which is
        // silent, and the tick after that plays.
        if(Time.time - ssStartTime < 1f && ssStartTime != -1f || ssStartTime == -1f) {
            if(Time.time - lastShot > ssRate) {
                shoots++;
                lastShot = Time.time;
                if(shoots == 15) {
                    shoots = -6;
                }
                if(shoots > 0 && playerSettings.sfxEnabled) {
                    shootingSounds.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
                }
            }
        }

        // Once coopKills reaches 2, mission music starts at volume 0.1 and restarts whenever it
        // stops.
        if ((multiplayerManager.coopKills >= 2) && !playerSettings.isServer) {
            if(playerSettings.musicEnabled && !musicAudio.isPlaying) {
                musicAudio.volume = 0.1f;
                musicAudio.clip = backgroundMusic.missionMusic;
                musicAudio.Play();
            }
        }
    }

    void OnGUI() {
        // Events 1 to 4 are the security-camera intro, with the overlay and the waiting message.
        if(currentEvent >= 1 && currentEvent <= 4) {

            secEffectTop += 50 * Time.deltaTime;
            if(secEffectTop > -0.1f) {
                secEffectTop = -20f;
            }
            GUI.color = new Color(1, 1, 1, 0.7f);
            GUI.DrawTexture(new Rect(0f, secEffectTop, Screen.width, Screen.height + 30), secgui1);
            GUI.color = new Color(1, 1, 1, 1);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), secgui2);
            GUI.color = new Color(1, 0, 0);

            // A non-positive timeUntilAutostart shows only the wait text; otherwise the countdown
            // is appended.
            if(multiplayerManager.timeUntilAutostart <= 0 ) {
                GUI.Label(new Rect(0f, 10f, Screen.width, 40f), "Please wait for all players", infoStyle);
            } else if(multiplayerManager.timeUntilAutostart > 0) {
                GUI.Label(new Rect(0f, 10f, Screen.width, 40f), "Please wait for all players\n" + multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
            }


            GUI.color = new Color(1, 1, 1);

        }

        // The objective is drawn every frame, and once the fade reaches 0 it is invisible.
        if(currentEvent >= 3 && objFade > 0) {
            objFade -= 1 * Time.deltaTime;
        }

        GUI.color = new Color(1f, 1f, 1f, objFade);
        // Centered horizontally and placed 100 px above the bottom edge.
        GUI.DrawTexture(new Rect((Screen.width / 2) - (objectiveWindows.width / 2), Screen.height - 100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
        GUI.Label(new Rect(0f, Screen.height - 200, Screen.width, 280f), "Objective:\nThe robbers have tried to rob this jewelry store.\nYour team can't handle the situation! Help them!", infoStyle);
        GUI.color = new Color(1f, 1f, 1f, 1f);
    }

    void FixedUpdate() {
        // The blocks are sequential ifs, so one call can pass through several of them. A block
        // that sets 1337 is followed in the same call by the 1337 block, which sets 7. Step 1
        // makes SWAT 0 shoot after 2 s, and step 2 does the same for SWAT 1 one second later.
        if(currentEvent == 1 && Time.time - nextEventIn > 0) {//OFFICER AI - 1
            SWATAI[0].shooting = true;
            currentEvent = 2;
            nextEventIn = Time.time + 1f;
        }

        if(currentEvent == 2 && Time.time - nextEventIn > 0f) {
            SWATAI[1].shooting = true;
            currentEvent = 3;
            nextEventIn = Time.time + 100000000;

            SecurityCamera1.SetActive(false);
            SecurityCamera2.SetActive(true);

            // Clients report readiness with level code 2, and a peer that is not connected calls
            // GameAlreadyStarted instead.
            if(Network.isClient) {
                multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 2);
            }

            if (Network.peerType == NetworkPeerType.Disconnected) {
                multiplayerManager.GameAlreadyStarted();
            }
        }

        // Also requires robber 0's AI component to be enabled. Officer 0 takes 110 damage, and two
        // blood effects spawn, at his position and 1.2 above it.
        if(currentEvent == 3 && Time.time - nextEventIn > 0f && RobberAI[0].enabled) {//ROBBER SHOOTS OFFICER
            currentEvent = 4;
            SWATAI[0].GetHit(110, 0);
            shoots = -1;
            if(playerSettings.sfxEnabled) {
                shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
            }
            ssStartTime = Time.time;
            Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
            Instantiate(blood, SWATS[0].transform.position + new Vector3(0, 1.2f, 0), Quaternion.identity);
            nextEventIn = Time.time + 0.5f;
        }

        // After 0.5 s the camera view ends and SWAT 1 is hidden. Clients spawn their player, and
        // the server sends robber 0 searching. The banner shows only at graphicsLevel 3.
        if(currentEvent == 4 && Time.time - nextEventIn > 0) {
            currentEvent = 5;
            SecurityCamera2.SetActive(false);
            SWATS[1].gameObject.SetActive(false);

            if(Network.isClient) {
                multiplayerManager.SpawnPlayer();
            }
            nextEventIn = Time.time + 2f;

            if(playerSettings.graphicsLevel == 3) {
                playerSettings.ShowAdmobBanner ();
            }

            if(Network.isServer) {
                RobberAI[0].search = true;
            }
        }

        if(currentEvent == 5 && Time.time - nextEventIn > 0) {
            currentEvent = 6;
        }

        // Steps 6 to 11 wait on the client for Player x to drop below 94, 76 (or 4 kills), 72, 68,
        // 58 and 36 in turn. Only clients read Player here.
        if(currentEvent == 6) {
            if (Network.isClient){
                if(Player.transform.position.x < 94) {
                    currentEvent = 1337;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        // Server: robber 1 searches if it exists, and EnableAI wakes robbers 2 and 3, sending 2 to
        // a checkpoint and 3 searching. Every peer then moves to 7.
        if(currentEvent == 1337) {
            if(Network.isServer) {
                if(Robbers[1] != null) {
                    RobberAI[1].search = true;
                }
                EnableAI(currentEvent);
                RobberAI[2].GoToCheckpoint();
                RobberAI[3].search = true;
            }
            currentEvent = 7;
        }

        if(currentEvent == 7) {
            if (Network.isClient){
                if(multiplayerManager.coopKills >= 4 || Player.transform.position.x <= 76)
                {
                    currentEvent = 1338;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        if(currentEvent == 1338) {
            if(Network.isServer) {
                if(Robbers[2] != null) {
                    RobberAI[2].search = true;
                }
                EnableAI(currentEvent);
                RobberAI[4].search = true;
                RobberAI[5].GoToCheckpoint();
            }
            currentEvent = 8;
        }

        if(currentEvent == 8) {
            if (Network.isClient){
                if(Player.transform.position.x < 72) {
                    currentEvent = 1339;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        // Unlike the other codes, 1339 wakes no new group; it only sets robber 5 searching if it
        // exists.
        if(currentEvent == 1339) {
            if(Network.isServer) {
                if(Robbers[5] != null) {
                    RobberAI[5].search = true;
                }
            }
            currentEvent = 9;
        }

        if(currentEvent == 9) {
            if (Network.isClient){
                if(Player.transform.position.x < 68) {
                    currentEvent = 13391;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        if(currentEvent == 13391) {
            if(Network.isServer) {
                EnableAI(currentEvent);
                RobberAI[6].search = true;
                RobberAI[7].search = true;
            }
            currentEvent = 10;
        }

        if(currentEvent == 10) {
            if (Network.isClient){
                if(Player.transform.position.x < 58){//default 58
                    currentEvent = 13392;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        if(currentEvent == 13392) {
            if(Network.isServer) {
                EnableAI(currentEvent);
                RobberAI[8].search = true;
                RobberAI[9].search = true;
            }
            currentEvent = 11;
        }

        if(currentEvent == 11) {
            if (Network.isClient){
                if(Player.transform.position.x < 36) {
                    currentEvent = 13393;
                    multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, currentEvent);
                }
            }
        }

        if(currentEvent == 13393) {
            if(Network.isServer) {
                EnableAI(currentEvent);
                RobberAI[10].search = true;
                RobberAI[11].search = true;
                RobberAI[12].search = true;
            }
            currentEvent = 12;
        }

        // Steps 12 and 13 depend only on coopKills and run on every peer. At 12 kills the server
        // wakes robbers 13 and 14, and at 15 kills the server restarts with code 2.
        if(currentEvent == 12 && multiplayerManager.coopKills >= 12) {
            if(Network.isServer) {
                EnableAI(currentEvent);
            }
            currentEvent = 13;
        }

        if(currentEvent == 13 && multiplayerManager.coopKills >= 15) {
            multiplayerManager.RestartTheServer(2);
            currentEvent = 14;
        }

    }

    #region SERVER RELATED CODE
    //RPC CALLS FROM SERVER TO CLIENT
    public void EnableAI(int tmpEvent) {
        // On the server, any positive code is first forwarded to the other peers through
        // EnableAIRPC, then the matching group is activated locally. Codes 1, 1337, 1338, 13391,
        // 13392 and 12 wake two robbers each, 13393 wakes three, and any other code wakes none.
        if(tmpEvent > 0) {
            if(Network.isServer) {
                multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
            }
        }

        if (tmpEvent == 1) {
            SetAIActive(RobberAI[0]);
            SetAIActive(RobberAI[1]);
        }

        if (tmpEvent == 1337) {
            SetAIActive(RobberAI[2]);
            SetAIActive(RobberAI[3]);
        }

        if (tmpEvent == 1338) {
            SetAIActive(RobberAI[4]);
            SetAIActive(RobberAI[5]);
        }

        if (tmpEvent == 13391) {
            SetAIActive(RobberAI[6]);
            SetAIActive(RobberAI[7]);
        }

        if (tmpEvent == 13392) {
            SetAIActive(RobberAI[8]);
            SetAIActive(RobberAI[9]);
        }

        if (tmpEvent == 13393) {
            SetAIActive(RobberAI[10]);
            SetAIActive(RobberAI[11]);
            SetAIActive(RobberAI[12]);
        }
        if (tmpEvent == 12) {
            SetAIActive(RobberAI[13]);
            SetAIActive(RobberAI[14]);
        }
    }

    private void SetAIActive(MPAI tmpAI) {
        // Resets the robber to its parent's origin, enables navigation and marks it active. On the
        // server it also makes its NetworkView visible to each listed player, undoing the hidden
        // scope set by CreateMultiplayerAI.
        tmpAI.transform.localPosition = Vector3.zero;
        tmpAI.navAgent.enabled = true;
        tmpAI.isActive = true;

        if(Network.isServer) {
            NetworkView tmpNetworkView = tmpAI.GetComponent<NetworkView>();
            foreach(PlayersList tmpPlayer in multiplayerManager.playersList) {
                tmpNetworkView.SetScope(tmpPlayer.playerNetwork, true);
            }
        }
    }

    public void CreateMultiplayerAI() {
        if(Network.isServer) {
            for(int x = 0; x < Robbers.Length; x++) {
                // Spawns one mpEnemy per robber slot at (-20, 0, 0) with a 30° yaw in group 0. The
                // object is hidden from the players in playersList at this moment.
                NetworkView tmpNetworkView = ((Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20, 0, 0), Quaternion.Euler(0f, 30f, 0f), 0)).gameObject.GetComponent<NetworkView>();

                foreach(PlayersList tmpPlayer in multiplayerManager.playersList) {
                    tmpNetworkView.SetScope(tmpPlayer.playerNetwork, false);
                }
            }
        }
    }

    public void SendChatMessageToServer() {
        // The input field is fetched lazily. The message is prefixed with the player's name and
        // sent to the server with level code 2, and then the input is cleared and hidden.
        if (multiplayerManager.chat.inputField == null) {
            multiplayerManager.chat.getInputField ();
        }
        string chatMessage = playerSettings.multiplayerName + ": " + multiplayerManager.chat.inputField.text;
        multiplayerManager.nView.RPC ("OnPlayerSendChatMessage", RPCMode.Server, 2, chatMessage);
        multiplayerManager.chat.inputField.text = string.Empty;
        multiplayerManager.chat.ChatInput.SetActive(false);
    }
    #endregion
}
