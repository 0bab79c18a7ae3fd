/*
 * Runs the main menu. ShowMenu and MP_ShowMenu only queue a panel index, and Update plays that
 * panel's show animation once hideOverTime has passed, so the new panel appears after the previous
 * hide clip ends. Button handlers write choices into PlayerSettings and MultiplayerManager, which
 * Start finds by tag, and then save them. Coroutines fetch comma-separated text from the database
 * address and build UI rows from it: the server list, the top-player table and the player's rank.
 * StartMission turns the chosen team and mission into a scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MainMenu : MonoBehaviour {

	public PlayerSettings playerSettings;
	public MultiplayerManager multiplayerManager;

	/// <summary>
	/// Each entry needs an Animation with "MenuHide" and "MenuShow" clips; MPMenusTransform entries
	/// need "MenuHide2" and "MenuShow2".
	/// </summary>
	public Transform[] MenusTransform = new Transform[5];
	public Transform[] MPMenusTransform = new Transform[5];
	/// <summary>
	/// A value of -1 means no panel is queued; any other value is the index Update will show once
	/// hideOverTime passes.
	/// </summary>
	private int showId;
	private int mpShowId;
	/// <summary>
	/// Time at which the latest hide animation ends. Both menu sets share it, so a queued show in
	/// either set waits on whichever hide ran last.
	/// </summary>
	public float hideOverTime;

	public Text easyButton;
	public Text normalButton;
	public Text hardButton;
	public Text copButton;
	public Text robberButton;
	public Slider lookSlider;
	public Slider resSlider;
	public Toggle musicToggle;
	public Toggle sfxToggle;
	public Text lowButton;
	public Text medButton;
	public Text highButton;

	public Text startButton;
	public Text coopButton;
	public Text tdmButton;
	public Text mpName;
	public Text mpIName;
	public Text hostButton;
	public Text mpInfo;
	public Text monthly;
	public Text global;
	public Image serversList;
	public Text serverRow;
	/// <summary>
	/// True only after MP_ShowMenu(1). While it is true, Update asks for the server list again
	/// every 6 seconds.
	/// </summary>
	private bool autoRefresh;
	private float lastHostsRequests;
	public Text searching;
	private bool updateActive;
	public Image missionPreview;
	public Text missionName;
	private int team;
	private int mission;
	/// <summary>
	/// Rows from the last server-list build. They are destroyed and replaced each time a response
	/// arrives.
	/// </summary>
	public ServerInfo[] serverInfo = new ServerInfo[0];
	public Sprite[] missions = new Sprite[2];
	public Image mpMissionPreview;
	public Text mpMissionName;

	public bool test;
	public GameObject loadingMsg;
	public GameObject topPlayersList;
	public Text topPlayerInfo;
	/// <summary>
	/// Holds the time of the last top-list fetch, and inside LoadTop it briefly holds the delay
	/// before the next fetch.
	/// </summary>
	private float lastTopSelect;
	/// <summary>
	/// A value of 1 highlights the monthly label and 2 the global label. The value is sent as the
	/// type parameter of the top-list request.
	/// </summary>
	public int topType = 1;
	public TopPlayerInfo[] topRow = new TopPlayerInfo[0];
	/// <summary>
	/// Starts at -1000, so the first UpdateMPInfo call passes the 100-second check and fetches the
	/// rank at once.
	/// </summary>
	private float lastRankUpdate = -1000;
	private int tdmRank;
	private int tdmRankKills;

	// Use this for initialization
	void Start () 
	{
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		playerSettings.LoadPlayerSettings();
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		team = 0;
		mission = 1;
		showId = -1;
		mpShowId = -1;
		// The first queued show of panel 0 waits one "MenuHide" clip length from now.
		hideOverTime = Time.time + MenusTransform[0].GetComponent<Animation>()["MenuHide"].length;
		ShowMenu(0);
		// UpdateMenu and UpdateGraphics do nothing while this flag is false. This keeps the stored
		// settings loaded into sliders and toggles from being written back and saved during setup.
		updateActive = false;
		LoadSettingsUIValues();
		easyButton.color = new Color(1,1,1);
		normalButton.color = new Color(1,1,1);
		hardButton.color = new Color(1,1,1);
		if(playerSettings.difficulty == 1)
		{
		easyButton.color = new Color(1,0,0);
		}
		if(playerSettings.difficulty == 2)
		{
		normalButton.color = new Color(1,0,0);
		}
		if(playerSettings.difficulty == 3)
		{
		hardButton.color = new Color(1,0,0);
		}
		updateActive = true;
		playerSettings.HideAdmobBanner();

		// Shows warning 4 only when both the manager's up time and the time since it was last
		// shown exceed 900 seconds (15 minutes) and the "gamerated" preference is not 1.
		if(Time.time - multiplayerManager.upTime > 900 && Time.time - multiplayerManager.lastShown > 900 && PlayerPrefs.GetInt("gamerated") != 1)
		{
		multiplayerManager.lastShown = Time.time;
		multiplayerManager.mpUiWarnings.ShowWarning(4);
		}


	}
	
	// Update is called once per frame
	void Update ()	
	{
	// On the first frame, this queues panel 0 again and sets test so the step runs only once.
	if(test == false)
	{
	test = true;
	ShowMenu(0);
	}
	// A queued panel is shown only once the current hide clip has finished. The index is then
	// cleared so the show clip plays only once.
	if(showId != -1 && Time.time - hideOverTime >= 0)
	{
	MenusTransform[showId].GetComponent<Animation>().Play("MenuShow");
	showId = -1;
	}
	if(mpShowId != -1 && Time.time - hideOverTime >= 0)
	{
	MPMenusTransform[mpShowId].GetComponent<Animation>().Play("MenuShow2");
	mpShowId = -1;
	}
		// Periodic refreshes pass 0, so the list's scroll position is not reset.
		if(autoRefresh && Time.time - lastHostsRequests > 6)
		{
		lastHostsRequests = Time.time;
		StartCoroutine(LoadServersList(0));
		}
	}
	/// <summary>
	/// Plays the hide clip and moves hideOverTime to its end. A panel queued with ShowMenu
	/// afterwards appears only after this clip finishes.
	/// </summary>
	public void HideMenu(int menu)
	{
	MenusTransform[menu].GetComponent<Animation>().Play("MenuHide");
	hideOverTime = Time.time + MenusTransform[menu].GetComponent<Animation>()["MenuHide"].length;
	}
	public void ShowMenu(int menu)
	{
	showId = menu;
	}
	public void MP_HideMenu(int menu)
	{
	MPMenusTransform[menu].GetComponent<Animation>().Play("MenuHide2");
	// An extra 0.1 seconds is added past the clip length before the next multiplayer panel may
	// show.
	hideOverTime = Time.time + MPMenusTransform[menu].GetComponent<Animation>()["MenuHide2"].length + 0.1f;
	}
	/// <summary>
	/// Index 0 refreshes the player info. Index 1 starts the server list and turns on auto refresh.
	/// Index 4 loads the monthly top list. Every index other than 1 turns auto refresh off.
	/// </summary>
	public void MP_ShowMenu(int menu)
	{
	mpShowId = menu;
		if(menu == 0)
		{
		UpdateMPInfo();
		}
		if(menu == 1)
		{
		autoRefresh = true;
		searching.gameObject.SetActive(true);
		StartCoroutine(LoadServersList(1));
		}
		else
		{
		autoRefresh = false;
		}
		if(menu == 4)
		{
		topType = 1;
		monthly.color = Color.red;
		global.color = Color.white;
		loadingMsg.SetActive(true);
		loadingMsg.GetComponent<Text>().text = "Loading...";
		StartCoroutine(LoadTop());
		}
	}

	public void SelectTop(int type)
	{
	// Clicks for the type already shown are ignored, and so are clicks while "Loading..." is
	// displayed. This leaves at most one top-list fetch started per switch.
	if(topType != type && (loadingMsg.activeSelf == false || loadingMsg.GetComponent<Text>().text != "Loading..."))
{
	topType = type;
		monthly.color = Color.white;
		global.color = Color.white;
		if(type == 1)
		{
		monthly.color = Color.red;
		}
		if(type == 2)
		{
		global.color = Color.red;
		}
	loadingMsg.SetActive(true);
	loadingMsg.GetComponent<Text>().text = "Loading...";
	StartCoroutine(LoadTop());
        
        }
	}

    /// <summary>
    /// The response is read as "rank,kills". int.Parse throws if either field is not a number, and
    /// a missing second field throws an index error. On a request error, the old values are kept.
    /// The UpdateMPInfo call at the end does not fetch again, because lastRankUpdate was just set.
    /// </summary>
    IEnumerator GetPlayerRank()
    {

        string url = playerSettings.db_Address + "getfullrank.php?nick=" + WWW.EscapeURL(playerSettings.multiplayerName);


        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            
             string[] data = www.text.Split(',');
            tdmRank = int.Parse(data[0]);
            tdmRankKills = int.Parse(data[1]);
            UpdateMPInfo();
        }
    }
    IEnumerator LoadTop()
    {

        // The wait is 3 seconds minus the time since the previous fetch, with a floor of 0.2
        // seconds. If the last fetch was at 10 s and it is now 11 s, the wait is 2 s. If it is now
        // 20 s, 3 - 10 = -7, so the wait becomes 0.2 s.
        lastTopSelect = 3 - (Time.time - lastTopSelect);
        if(lastTopSelect <= 0)
        {
        lastTopSelect = 0.2f;
        }
        yield return new WaitForSeconds(lastTopSelect);
        lastTopSelect = Time.time;

        string url = playerSettings.db_Address + "index.php?type=" + topType;


        WWW www = new WWW(url);
        yield return www;
        if (!(string.IsNullOrEmpty(www.error)))
        {
            loadingMsg.GetComponent<Text>().text = "ERROR: Can't load data!";
        }
        else
        {
            // The old rows are destroyed only after a successful response, so on an error the
            // previous table stays visible.
            if(topRow.Length > 0)
            {
            foreach(TopPlayerInfo sI in topRow)
                {
                if(sI != null)
                    {
                    sI.DestroyPlayerRow();
                    }
                }
                topRow = new TopPlayerInfo[0];
            }
            loadingMsg.SetActive(false);
            string[] data = www.text.Split(',');
            if (data.Length > 0)
            {
                // The response is read in groups of three fields. The first field of each group
                // only triggers creating a row; the rank shown is the position plus 1, the second
                // field is the name and the third is the kills. Reading stops after 30 fields,
                // which fills the 10 slots, and each row sits 20 units below the one before it,
                // starting at y 99.89.
                topRow = new TopPlayerInfo[10];
                int step = 0;
                int realStep = 0;
                for (int i = 0; i < 30 && i < data.Length; i++)
                {
                    if (step == 0)
                    {
                        Text sR1 = Instantiate(topPlayerInfo);
                        sR1.transform.SetParent(topPlayersList.transform, false);
                        sR1.rectTransform.localPosition = new Vector3(0, 99.89f - (realStep * 20), 0);
                        topRow[realStep] = sR1.GetComponent<TopPlayerInfo>();
                        topRow[realStep].rank.text = (realStep + 1).ToString();
                    }
                    if (step == 1)
                    {
                        topRow[realStep].name.text = data[i];
                    }
                    if (step == 2)
                    {
                        topRow[realStep].kills.text = data[i];
                    }

                    step++;
                    if (step == 3)
                    {
                        realStep++;
                        step = 0;
                    }

                }
                loadingMsg.SetActive(false);
            }
            else
            {
                loadingMsg.GetComponent<Text>().text = "ERROR: Can't load data!";
            }
        }
    }
	/// <summary>
	/// An empty nickname is replaced with "Player" plus a number from 1000 to 9999 (the upper bound
	/// of Random.Range for ints is exclusive), and that name is saved. A rank of 0 shows as "???".
	/// The rank is fetched again at most once every 100 seconds.
	/// </summary>
	public void UpdateMPInfo()
	{
		if(playerSettings.multiplayerName.Length <= 0)
		{
		playerSettings.multiplayerName = "Player" + Random.Range(1000,10000);
		playerSettings.SavePlayerSettings();
		}
		string tRank;

        if (tdmRank == 0)
        {
            tRank = "???";
        }
        else
        {
            tRank = tdmRank.ToString() + " | Kills: " + tdmRankKills.ToString();
        }
        mpInfo.text = "Nickname: " + playerSettings.multiplayerName + "\nTDM Global Rank: " + tRank;

        if (Time.time - lastRankUpdate > 100)
        {
            lastRankUpdate = Time.time;
            StartCoroutine(GetPlayerRank());
        }
	}

	/// <summary>
	/// Only graphics levels 1 to 3 change the button colours; any other level leaves them as they
	/// are.
	/// </summary>
	public void LoadSettingsUIValues()
	{
	lookSlider.value = playerSettings.lookSensitivity;
	resSlider.value = playerSettings.GUIResolution;
	musicToggle.isOn = playerSettings.musicEnabled;
	sfxToggle.isOn = playerSettings.sfxEnabled;
		if(playerSettings.graphicsLevel == 1)
		{
		lowButton.color = new Color(1,0,0);
		medButton.color = new Color(1,1,1);
		highButton.color = new Color(1,1,1);
		}
		else if(playerSettings.graphicsLevel == 2)
		{
		lowButton.color = new Color(1,1,1);
		medButton.color = new Color(1,0,0);
		highButton.color = new Color(1,1,1);
		}
		else if(playerSettings.graphicsLevel == 3)
		{
		lowButton.color = new Color(1,1,1);
		medButton.color = new Color(1,1,1);
		highButton.color = new Color(1,0,0);
		}
	}
	/// <summary>
	/// Handles these ids: 1 to 3 set the difficulty, 4 and 5 pick the cop or robber team, 6 copies
	/// the slider and toggle values into settings, 11 and 12 set the game type, and 13 sets the
	/// nickname. Every id is ignored while updateActive is false.
	/// </summary>
	public void UpdateMenu(int id)
	{
	if(updateActive)
	{
		if(id == 1)
		{
		playerSettings.difficulty = 1;
		easyButton.color = new Color(1,1,1);
		normalButton.color = new Color(1,1,1);
		hardButton.color = new Color(1,1,1);
			if(playerSettings.difficulty == 1)
			{
			easyButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 2)
			{
			normalButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 3)
			{
			hardButton.color = new Color(1,0,0);
			}
		playerSettings.SavePlayerSettings();
		}
		if(id == 2)
		{
		playerSettings.difficulty = 2;
		easyButton.color = new Color(1,1,1);
		normalButton.color = new Color(1,1,1);
		hardButton.color = new Color(1,1,1);
			if(playerSettings.difficulty == 1)
			{
			easyButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 2)
			{
		normalButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 3)
			{
			hardButton.color = new Color(1,0,0);
			}
		playerSettings.SavePlayerSettings();
		}
		if(id == 3)
		{
		playerSettings.difficulty = 3;
		easyButton.color = new Color(1,1,1);
		normalButton.color = new Color(1,1,1);
		hardButton.color = new Color(1,1,1);
			if(playerSettings.difficulty == 1)
			{
			easyButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 2)
			{
			normalButton.color = new Color(1,0,0);
			}
			if(playerSettings.difficulty == 3)
			{
			hardButton.color = new Color(1,0,0);
			}
		playerSettings.SavePlayerSettings();
		}
		if(id == 4)
		{
		team = 1;
		copButton.color = new Color(1,0,0);
		robberButton.color = new Color(1,1,1);
		// Picking a team clears the "Please select a team!" prompt that StartMission may have
		// shown.
		startButton.text = "Start Game";
		startButton.color = new Color(1,1,1);
		}
		if(id == 5)
		{
		team = 2;
		robberButton.color = new Color(1,0,0);
		copButton.color = new Color(1,1,1);
		startButton.text = "Start Game";
		startButton.color = new Color(1,1,1);
		}
		if(id == 6)
		{
		playerSettings.lookSensitivity = lookSlider.value;
		playerSettings.GUIResolution = resSlider.value;
		playerSettings.musicEnabled = musicToggle.isOn;
		playerSettings.sfxEnabled = sfxToggle.isOn;
		playerSettings.SavePlayerSettings();
		}
		if(id == 11)
		{
		multiplayerManager.gameType = GameType.Coop;
		hostButton.text = "Host";
		hostButton.color = new Color(1,1,1);
		coopButton.color = new Color(1,1,1);
		tdmButton.color = new Color(1,1,1);
			if(multiplayerManager.gameType == GameType.Coop)
			{
			coopButton.color = new Color(1,0,0);
			}
			if(multiplayerManager.gameType == GameType.TDM)
			{
			tdmButton.color = new Color(1,0,0);
			}
		}
		if(id == 12)
		{
		multiplayerManager.gameType = GameType.TDM;
		hostButton.text = "Host";
		hostButton.color = new Color(1,1,1);
		coopButton.color = new Color(1,1,1);
		tdmButton.color = new Color(1,1,1);
			if(multiplayerManager.gameType == GameType.Coop)
			{
			coopButton.color = new Color(1,0,0);
			}
			if(multiplayerManager.gameType == GameType.TDM)
			{
			tdmButton.color = new Color(1,0,0);
			}
		}
		if(id == 13)
		{
		 // A non-empty name is saved, and lastRankUpdate is set to -100 so the next UpdateMPInfo
		 // call fetches the rank for the new name whenever Time.time is above 0. An empty name
		 // shows the mpIName hint instead.
		 if(mpName.text.Length > 0)
		 {
		 playerSettings.multiplayerName = mpName.text;
		 playerSettings.SavePlayerSettings();
             lastRankUpdate = -100;
		 }
		 else
		 {
		 mpIName.gameObject.SetActive(true);
		 }
		}
	}
	}
	public void UpdateGraphics(int level)
	{
	if(updateActive)
	{
	playerSettings.graphicsLevel = level;
		if(level == 1)
		{
		lowButton.color = new Color(1,0,0);
		medButton.color = new Color(1,1,1);
		highButton.color = new Color(1,1,1);
		}
		else if(level == 2)
		{
		lowButton.color = new Color(1,1,1);
		medButton.color = new Color(1,0,0);
		highButton.color = new Color(1,1,1);
		}
		else if(level == 3)
		{
		lowButton.color = new Color(1,1,1);
		medButton.color = new Color(1,1,1);
		highButton.color = new Color(1,0,0);
		}
	playerSettings.SavePlayerSettings();
	}
	}
	/// <summary>
	/// Arrow 1 steps back and arrow 2 steps forward, keeping the mission between 1 and
	/// missions.Length. The mission number is 1-based, so the sprite used is missions[mission-1].
	/// Stepping back from mission 5 also clears any start-button message.
	/// </summary>
	public void MissionSelect(int arrow)
	{
		if(arrow == 1)
		{
			if(mission == 5)
			{
			startButton.text = "Start Game";
			startButton.color = new Color(1,1,1);
			}
			if(mission > 1)
			{
			mission--;
			}
		}
		if(arrow == 2)
		{
			if(mission < missions.Length)
			{
			mission++;	
			}
		}	
		missionPreview.sprite = missions[mission-1];
		if(mission == 1)
		{
		missionName.text = "Bank Robbery";
		}
		if(mission == 2)
		{
		missionName.text = "Casino Robbery";
		}
		if(mission == 3)
		{
		missionName.text = "Jewelry Robbery";
		}
		if(mission == 4)
		{
		missionName.text = "Museum Robbery";
		}
		if(mission == 5)
		{
		missionName.text = "Bank Robbery 2";
		}
    		if(mission == 6)
		{
		missionName.text = "Bet Robbery";
		}
	}
	/// <summary>
	/// A team value of 0 means no team is chosen yet, so only a prompt is shown. Otherwise the team
	/// and the loading-screen flag are set and the scene is loaded by name. Mission 3 loads the
	/// scene named "City Robbery".
	/// </summary>
	public void StartMission()
	{
		if(team == 0)
		{
		startButton.text = "Please select a team!";
		startButton.color = new Color(1,0,0);
		}
		else if(mission == 7)
		{
		startButton.text = "Invalid mission!";
		startButton.color = new Color(1,0,0);
		}
		else
		{
        		playerSettings.allowBanner = false;
	        	playerSettings.ShowAdmobBanner();
			if(team == 1)
			{
			playerSettings.team = Teams.SWAT;
			playerSettings.loadingScreen.showLoading = true;
			}
			if(team == 2)
			{
			playerSettings.team = Teams.ROBBER;
			playerSettings.loadingScreen.showLoading = true;
			}
			if(mission == 1)
			{
			Application.LoadLevel("Bank Robbery");
			}
			if(mission == 2)
			{
			Application.LoadLevel("Casino Robbery");
			}
			if(mission == 3)
			{
			Application.LoadLevel("City Robbery");
			}
			if(mission == 4)
			{
			Application.LoadLevel("Museum Robbery");
			}
			if(mission == 5)
			{
			Application.LoadLevel("Bank Robbery 2");
			}
            if (mission == 6)
            {
                Application.LoadLevel("Bet Robbery");
            }
		}
	}
	public void BeginHost()
	{
		multiplayerManager.BeginHost();
	}
    /// <summary>
    /// The response holds six fields per server: host name, current players, max players, type, IP
    /// and port. The server count is (Length - 1) / 6, so a trailing field is ignored; for example,
    /// 13 fields give 2 servers. Rows are placed 30 units apart, starting at y -21.
    /// </summary>
    IEnumerator LoadServersList(int firstTime)
    {
        string url = playerSettings.db_Address + "masterserver.php?action=get&version=" + multiplayerManager.version;

        // Start a download of the given URL
        WWW www = new WWW(url);

        // Wait for download to complete
        yield return www;
        // The old rows are cleared after every response, including failed ones.
        if (serverInfo.Length > 0)
        {
            foreach (ServerInfo sI in serverInfo)
            {
                if (sI != null)
                {
                    sI.DestroyServerRow();
                }
            }
            serverInfo = new ServerInfo[0];
        }
        if (!(string.IsNullOrEmpty(www.error)))
        {
            
            searching.gameObject.SetActive(true);
            searching.text = "ERROR: No servers found. This could be a problem with our servers or a problem with your network connection! Please ensure that your network is active or try again later.";
        }
        else
        {
           
            string[] data = www.text.Split(',');
            if (data.Length <= 0)
            {
              
                print(data.Length);
                searching.text = "ERROR: No servers found.\nPlease try again later.";
            }
            else
            {
                searching.gameObject.SetActive(false);
                int newServers = (data.Length - 1) / 6;
                if (newServers > 0)
                {
                    serverInfo = new ServerInfo[newServers];
                    // With 7 or fewer servers the list is 232 high, with 8 it is 250, and with
                    // more it is 30 per server; 10 servers give a height of 300.
                    if (newServers <= 7)
                        serversList.rectTransform.sizeDelta = new Vector2(237.6f, 232);
                    if (newServers == 8)
                        serversList.rectTransform.sizeDelta = new Vector2(237.6f, 250);
                    if (newServers > 8)
                        serversList.rectTransform.sizeDelta = new Vector2(237.6f, newServers*30);
                    int servStep = 0;
                    int step = 0;
                    string plString = "0/0";
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (servStep >= newServers)
                            break;
                        if (step == 0)
                        {
                            Text sR1 = Instantiate(serverRow);
                            sR1.transform.SetParent(serversList.transform, false);
                            sR1.rectTransform.localPosition = new Vector3(0, -21 - (servStep * 30), 0);
                            serverInfo[servStep] = sR1.GetComponent<ServerInfo>();
                            serverInfo[servStep].Host.text = data[i];
                        }
                        if (step == 1)
                        {
                            plString = data[i];
                        }
                        if (step == 2)
                        {
                            // The field from step 1 and the field from step 2 are joined as
                            // "current/max". plString is then reset for the next server.
                            serverInfo[servStep].Players.text = plString + "/" + data[i];
                            plString = "0/0";
                        }
                        if (step == 3)
                        {
                            serverInfo[servStep].Type.text = data[i];
                        }
                        if (step == 4)
                        {
                            serverInfo[servStep].ipAddress = data[i];
                        }
                        if (step == 5)
                        {
                            // A port that is not a number makes int.Parse throw, which ends the
                            // coroutine and leaves the rows partly filled.
                            serverInfo[servStep].port = int.Parse(data[i]);
                            serverInfo[servStep].playerSettings = playerSettings;
                        }

                        step++;
                        if (step == 6)
                        {
                            servStep++;
                            step = 0;
                        }
                    }
                    if (servStep > 0)
                    {
                        searching.gameObject.SetActive(false);
                    }
                    else
                    {
                        searching.gameObject.SetActive(true);
                        searching.text = "ERROR: No servers found.\nPlease try again later.";
                    }
                    // Only the first load moves the list to y -1000.
                    if (firstTime == 1)
                    {
                        serversList.transform.localPosition = new Vector3(serversList.transform.localPosition.x, -1000, serversList.transform.localPosition.z);
                    }
                }
                else
                {
                    searching.gameObject.SetActive(true);
                    searching.text = "ERROR: No servers found.\nPlease try again later.";
                }
            }
        }
    }

	/// <summary>
	/// Resets the stored settings, then reloads the UI with updateActive turned off so the handlers
	/// do not save values while the UI is refreshed.
	/// </summary>
	public void DefaultSettings()
	{
	playerSettings.ResetSettings();
	updateActive = false;
	LoadSettingsUIValues();
	updateActive = true;
	}
	public void QuitGame()
	{
	Application.Quit();
	}
}
