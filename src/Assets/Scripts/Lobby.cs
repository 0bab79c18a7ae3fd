/*
 * Drives the multiplayer lobby screen. On start it links itself to the multiplayer manager, and a
 * client registers its name with the server over RPC. Button handlers change the mission, team and
 * ready state on the manager, refresh the preview and team labels, and broadcast the change. Each
 * such press also counts toward a spam limit, which FixedUpdate enforces by disconnecting. Chat
 * text goes to the server with the player's name prepended.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lobby : MonoBehaviour
{
    public MultiplayerManager multiplayerManager;
    public PlayerSettings playerSettings;
    public Text playersText;
    public Image mpMissionPreview;
    public Text mpMissionName;
    public Text copsTeam;
    public Text robbersTeam;
    public Chat chat;
    public InputField chatInput;
    public GameObject readyButton;
    public Text readyButtonText;
    public GameObject[] mapArrow = new GameObject[2];
    public Sprite[] missions = new Sprite[3];
    /// <summary>
    /// 0 means not ready and 1 means ready; IamReady toggles it and UnReady resets it.
    /// </summary>
    int ready;

    /// <summary>
    /// Time.time of the first counted press in the current window, or 0 when no window is open;
    /// spams counts the presses in that window.
    /// </summary>
    float spamWatch;
    int spams;

    // Use this for initialization
    void Start()
    {
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        multiplayerManager.lobby = this;
        playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
        playerSettings.loadingScreen.showLoading = false;
        if (Network.isClient)
        {
            // Only clients register here; a host skips this call.
            multiplayerManager.nView.RPC("RegisterPlayer", RPCMode.Server, playerSettings.multiplayerName, Network.player);
        }
        ready = 0;

        playerSettings.ShowAdmobBanner();

        if (playerSettings.interstitialReady)
        {
            playerSettings.CreateInterstitialAd();
        }
    }

    /// <summary>
    /// Once a window is more than 10 seconds old, it is closed and the count cleared. Before that,
    /// more than 10 presses shows warning 3 and disconnects: for example, 11 presses within 10
    /// seconds of the first one.
    /// </summary>
    void FixedUpdate()
    {

        if (spamWatch > 0)
        {
            if ((Time.time - spamWatch) > 10)
            {
                spamWatch = 0;
                spams = 0;
            }
            else
            {
                if (spams > 10)
                {
                    multiplayerManager.mpUiWarnings.ShowWarning(3);
                    multiplayerManager.Disconnect();
                }
            }
        }
    }

    void SpamController()
    {
        if (spamWatch <= 0)
        {
            spamWatch = Time.time;
        }
        spams = spams + 1;
    }

    public void UpdateGameInfoUI()
    {
        // mission is 1-based and indexes missions directly, so it must stay within
        // 1..missions.Length. Names exist for values 1 to 6, and any other value keeps the
        // previous name.
        mpMissionPreview.sprite = missions[multiplayerManager.mission - 1];
        if (multiplayerManager.mission == 1)
        {
            mpMissionName.text = "Bank Robbery";
        }
        if (multiplayerManager.mission == 2)
        {
            mpMissionName.text = "Casino Robbery";
        }
        if (multiplayerManager.mission == 3)
        {
            mpMissionName.text = "Jewelry Robbery";
        }
        if (multiplayerManager.mission == 4)
        {
            mpMissionName.text = "Museum Robbery";
        }
        if (multiplayerManager.mission == 5)
        {
            mpMissionName.text = "Bank Robbery 2";
        }
        if (multiplayerManager.mission == 6)
        {
            mpMissionName.text = "Bet Robbery";
        }

        // The selected team's label turns red and the other turns white; any other team value
        // leaves both colours unchanged.
        if (multiplayerManager.team == Teams.SWAT)
        {
            copsTeam.color = new Color(1, 0, 0);
            robbersTeam.color = new Color(1, 1, 1);
        }
        if (multiplayerManager.team == Teams.ROBBER)
        {
            copsTeam.color = new Color(1, 1, 1);
            robbersTeam.color = new Color(1, 0, 0);
        }
        playersText.text = multiplayerManager.gamePlayers;
    }


    /// <summary>
    /// type selects the action: 1 steps the mission back (not below 1), 2 steps it forward (not
    /// past missions.Length), 3 picks SWAT and 4 picks ROBBER. Other values change nothing but
    /// still refresh and broadcast. For example, with three sprites and mission 3, type 2 leaves it
    /// at 3.
    /// </summary>
    public void UpdateGameInfo(int type)
    {
        SpamController();

        if (type == 1)
        {
            if (multiplayerManager.mission > 1)
            {
                multiplayerManager.mission = multiplayerManager.mission - 1;
            }
        }
        if (type == 2)
        {
            if (multiplayerManager.mission < missions.Length)
            {
                multiplayerManager.mission = multiplayerManager.mission + 1;
            }
        }
        if (type == 3)
        {
            multiplayerManager.team = Teams.SWAT;
        }
        if (type == 4)
        {
            multiplayerManager.team = Teams.ROBBER;
        }
        UpdateGameInfoUI();

        // The team goes over the network as an int: 1 for SWAT, 2 for ROBBER and 0 for anything
        // else.
        int tmpTeam = 0;
        if (multiplayerManager.team == Teams.SWAT)
        {
            tmpTeam = 1;
        }
        if (multiplayerManager.team == Teams.ROBBER)
        {
            tmpTeam = 2;
        }
        multiplayerManager.nView.RPC("Client_UpdateGameInfo", RPCMode.All, "-", multiplayerManager.mission, tmpTeam, playerSettings.multiplayerName);
    }

    public void SendDisconnectRequest()
    {
        multiplayerManager.Disconnect();
    }

    /// <summary>
    /// Toggles the flag, swaps the button caption and colour, stamps inactivity, and reports the
    /// new state to the server with the trailing value 1; the level script sends the same RPC with
    /// 2.
    /// </summary>
    public void IamReady()
    {
        SpamController();
        multiplayerManager.inactivity = Time.time;

        if (ready == 0)
        {
            ready = 1;
            readyButtonText.text = "I'm not ready";
            readyButtonText.color = new Color(1, 0, 0);
        }
        else if (ready == 1)
        {
            ready = 0;
            readyButtonText.text = "I'm ready";
            readyButtonText.color = new Color(1, 1, 1);

        }
        multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, ready, playerSettings.multiplayerName, Network.player, 1);
    }

    /// <summary>
    /// Resets the flag and button locally only; nothing is sent to the server.
    /// </summary>
    public void UnReady()
    {
        ready = 0;
        readyButtonText.text = "I'm ready";
        readyButtonText.color = new Color(1, 1, 1);
    }

    /// <summary>
    /// Sends the named line to the server with the value 1 as the first argument (the level chat
    /// sends 2), then clears the box. No filtering is done here.
    /// </summary>
    public void SendChatMessageToServer()
    {
        multiplayerManager.inactivity = Time.time;
        string message = (playerSettings.multiplayerName + ": " + chatInput.text);
        multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 1, message);
        chatInput.text = string.Empty;
    }
}
