/*
 * Runs the client side of a cops-versus-robbers match scene. Start hands the spawn points, the two
 * team prefabs, the chat and this component to the MultiplayerManager, and a client then asks the
 * server by RPC to register it. Every update callback, OnGUI and public method returns at once on
 * the server, so all of their logic is client-only. FixedUpdate times the five-second result
 * panels and the 180-second match clock. Update runs the team-select menu, and the public methods
 * send team choice and chat to the server. SpamController counts real team changes; more than ten
 * within ten seconds of the first makes FixedUpdate warn and disconnect.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayersList
{
 public string pName;
 public Teams team;
 public int kills;
 public bool ready;
 public bool alive;
 public NetworkPlayer playerNetwork;
 public NetworkPlayer lastDamager;
 public MPPlayerSettings mpPlayerSettings;
}

public class TDMLevel : MonoBehaviour {

	public MultiplayerManager multiplayerManager;
	/// <summary>
	/// Index 0 finds the cop spawn points and index 1 the robber ones, matching the prefab order
	/// used in Start.
	/// </summary>
	public string[] spawnTags = new string[2];
	public Transform copsPlayer;
	public Transform robbersPlayer;
	public GameObject securityCamera;
	public bool			showMainPanel;
	/// <summary>
	/// Each of these three fields holds the time its panel was triggered. A value above 0 means
	/// showing, and FixedUpdate sets it to 0 once five seconds have passed.
	/// </summary>
	public float		showCopsWon= -1 ;
	public float		showRobbersWon= -1;
	public float		showTimeOut = -1;
	public Text[]		infoMessages = new Text[2];
	public string		bestPlayer = string.Empty;
	private bool 		showStartMessage;

	public GameObject   pausePanel;
	public GameObject   copsWonPanel;
	public GameObject   robbersWonPanel;
	public Text			copBestName;
	public Text			robberBestName;
	public GameObject   timeOutPanel;
	public GameObject   mainPanel;
	public Text			selectTeamText;
	public GameObject	startMessage;
	public Text			copsPlayers;
	public Text			robbersPlayers;
	public Button		resumeButton;
	public Button		disconnectButton;
	public Button		copsTeamButton;
	public Button		robbersTeamButton;
	public Text			copsTeamButtonText;
	public Text			robbersTeamButtonText;
	public Texture2D	pauseTex;
	public Texture2D	chatTex;
	/// <summary>
	/// 0 is no team, 1 is cops (Teams.SWAT) and 2 is robbers (Teams.ROBBER), as mapped in
	/// SelectTeam.
	/// </summary>
	public int currentTeam = 0;
	/// <summary>
	/// Chat-icon touches within two seconds of the last toggle are ignored, so a held finger does
	/// not flip the chat every frame.
	/// </summary>
	private float lastChatTouch;
	/// <summary>
	/// Set when Update first sees the menu and binds its buttons. Cleared, with an unpause, once
	/// the menu hides, so the buttons are rebound next time.
	/// </summary>
	private bool localPause;
	/// <summary>
	/// Start time of the current spam window, or 0 when none is open. spams counts team changes
	/// inside that window.
	/// </summary>
	private float spamWatch;
	private int spams;
	/// <summary>
	/// Time of the last security camera toggle. Because it starts at 0, the first refresh happens
	/// once three seconds of game time have passed.
	/// </summary>
	private float reactiveateSecurityCamera;

	void Start () 
	{
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.tdmLevel = this;
		// Both arrays are indexed 0 for cops and 1 for robbers.
		multiplayerManager.tdmSpawnLocations[0] = GameObject.FindGameObjectsWithTag(spawnTags[0]);
		multiplayerManager.tdmSpawnLocations[1] = GameObject.FindGameObjectsWithTag(spawnTags[1]);
		multiplayerManager.tdmPlayerPrefabs[0] = copsPlayer;
		multiplayerManager.tdmPlayerPrefabs[1] = robbersPlayer;
		multiplayerManager.chat = GameObject.FindGameObjectWithTag("Chat").GetComponent<Chat>();
		multiplayerManager.playerSettings.loadingScreen.showLoading = false;
		// Only clients register; the server's own scene sends no RegisterPlayer.
		if(Network.isClient)
			multiplayerManager.nView.RPC("RegisterPlayer", RPCMode.Server, multiplayerManager.playerSettings.multiplayerName,  Network.player);
		// Pausing then unpausing leaves a known state: the pause and main panels are hidden,
		// gamePaused is false, and the banner is shown then hidden unless graphicsLevel is 3.
		pauseGame();
		unPauseGame();
	}

	private void FixedUpdate()
	{
		if(Network.isServer)return;
		if(spamWatch > 0)
		{
			// The window closes ten seconds after the first counted change. For example, a first
			// change at t=100 clears the counters on the first step after t=110.
			if(Time.time - spamWatch > 10)
			{
				spamWatch = 0;
				spams = 0; 
			}
			else
				if(spams > 10)
			{
				// Reached only while the window is open and more than ten changes have been
				// counted.
				multiplayerManager.mpUiWarnings.ShowWarning(3);
				multiplayerManager.Disconnect();
			}
		}

		// Cops won
		if(showCopsWon > 0)
		{
			// while less than 5 seconds elapsed from winning
			if(Time.time - showCopsWon < 5)
			{
				// The panel is switched on and the best player's name is filled in once. After
				// five seconds the else branch hides the panel, zeroes the timer and returns to
				// the team-select menu.
				if(!copsWonPanel.activeSelf)
				{
					copsWonPanel.SetActive(true);
					copBestName.text = "Best player:\n<color=orange>"+bestPlayer+"</color>";
				}
			}
			else
			{ 
				copsWonPanel.SetActive(false);
				showCopsWon = 0;
				showMainPanel = true;
				mainPanel.SetActive(true);
			}
		}

		// Robbers won
		if(showRobbersWon > 0)
		{
			// while less than 5 seconds elapsed from winning
			if(Time.time - showRobbersWon < 5)
			{
				if(!robbersWonPanel.activeSelf)
				{
					robbersWonPanel.SetActive(true);
					robberBestName.text = "Best player:\n<color=orange>"+bestPlayer+"</color>";
				}
			}
			else
			{
				robbersWonPanel.SetActive(false);
				showRobbersWon= 0;
			 	showMainPanel = true;
				mainPanel.SetActive(true);
			}
		}

		// Time out
		if(showTimeOut > 0)
		{
			// while less than 5 seconds elapsed from the time out
			if(Time.time - showTimeOut < 5)
			{
				// Same five-second cycle as the win panels, but without a best-player name.
				if(!timeOutPanel.activeSelf)
				{
					
					timeOutPanel.SetActive(true);
				}
			}
			else
			{
				timeOutPanel.SetActive(false);
				showTimeOut= 0;
				showMainPanel = true;
				mainPanel.SetActive(true);
			}
		}

		if(multiplayerManager.matchStarted)
		{
			// Compute the time remaining
			float time = 180-(Time.time - multiplayerManager.gameOverTimer);
			// time counts down from gameOverTimer. For example, gameOverTimer 50 and Time.time 125
			// give 105 s, which the floors below turn into "01" and "45" for display as 01:45.
			// Once time reaches 0, the text keeps its last value.
			if(showMainPanel)
			{
				if(time > 0)
				{
					string minutes = Mathf.Floor( time / 60 ).ToString( "00" );
					string seconds = Mathf.Floor( time % 60 ).ToString( "00" );
					infoMessages[1].text = "Please wait until the current match end!\n"+minutes+":"+seconds;
				}
			}
			else if(!showMainPanel)
			{
				// During play the start message shows for the first ten seconds of the match (time
				// above 170). showStartMessage keeps SetActive from being called on every step.
				if(time > 170)
				{
					if(!showStartMessage)
					{
						showStartMessage = true;
						startMessage.SetActive(true);
					}
				}
				else
				if(showStartMessage)
				{
					showStartMessage = false;
					startMessage.SetActive(false);
				}
			}
		}
	}


	// Receives a spam message
	private void SpamController()
	{
		if(Network.isServer)
			return;
		// The first counted change opens the window that FixedUpdate measures.
		if(spamWatch<=0)
		   spamWatch = Time.time;
		spams ++;
	}

	void Update () 
	{
		if(Network.isServer)
			return;

		// Leaving the menu after having been in it unpauses exactly once.
		if(!showMainPanel && localPause)
		{
			localPause = false;
			unPauseGame();
		}
		// If the menu is visible
		if(showMainPanel)
		{

			// Every three seconds the camera object is toggled off and on. SelectTeam(currentTeam)
			// then sends no RPC and counts no spam, because the team is unchanged; it only
			// refreshes the labels and multiplayerManager.team.
			if(Time.time - reactiveateSecurityCamera >= 3)
			{
					reactiveateSecurityCamera = Time.time;
					multiplayerManager.tdmLevel.securityCamera.SetActive(false);
					multiplayerManager.tdmLevel.securityCamera.SetActive(true);
					SelectTeam(currentTeam);
			}

			if(!localPause)
			{
				localPause = true;
				// Removing the listeners before adding keeps each button bound to a single
				// handler, even though this block runs every time the menu reappears.
				resumeButton.onClick.RemoveAllListeners();
				disconnectButton.onClick.RemoveAllListeners();
			    resumeButton.onClick.AddListener(()=>{
					unPauseGame();
				});
				disconnectButton.onClick.AddListener(()=>{
					disconnectFromGame();
				});
			}
			// Detects if the player presses pause on the android device
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if(!multiplayerManager.playerSettings.gamePaused)
				pauseGame();
			}
			// If we are touching something
			if(Input.touchCount > 0) 
			{
				// Iterate through every touch
				foreach (Touch touch in Input.touches) 
				{
					// Touch positions start at the bottom-left while OnGUI draws from the
					// top-left, so this rectangle matches the pause icon drawn at y 10. For
					// example, GUIResolution 1 on a 720-pixel-high screen covers x 10–138 and y
					// 582–710.
					if(new Rect(10,Screen.height-128*multiplayerManager.playerSettings.GUIResolution-10, 128*multiplayerManager.playerSettings.GUIResolution, 128*multiplayerManager.playerSettings.GUIResolution).Contains(touch.position))
					{
						pauseGame();
					}
					else
						// If the chat icon is touched
						if(new Rect(20+ 128*multiplayerManager.playerSettings.GUIResolution,Screen.height-128*multiplayerManager.playerSettings.GUIResolution-10, 128*multiplayerManager.playerSettings.GUIResolution, 128*multiplayerManager.playerSettings.GUIResolution).Contains(touch.position)
					   && Time.time - lastChatTouch > 2)
					{
						lastChatTouch = Time.time;
						// If the chat is active we hide it
						if(multiplayerManager.chat.ChatInput.activeSelf)
						{
							multiplayerManager.chat.ChatInput.SetActive(false);
						}
						// If the chat is not active we show it
						else if(!multiplayerManager.chat.ChatInput.activeSelf)
						{
							multiplayerManager.chat.ChatInput.SetActive(true);
						}
					}
				}
			}
		}
	}
	// Receives every frame to draw on resolution independent gui
	private void OnGUI()
	{
		// Icons are 128 px scaled by GUIResolution, with the chat icon 10 px right of the pause
		// icon. The touch rectangles in Update must match these.
		if(Network.isServer)return;
		// If the menu is visible
		if(showMainPanel)
		{
			// Pause button
			GUI.DrawTexture(new Rect(10, 10, 128*multiplayerManager.playerSettings.GUIResolution, 128*multiplayerManager.playerSettings.GUIResolution), pauseTex);
			// Chat button
			GUI.DrawTexture(new Rect(20 + 128*multiplayerManager.playerSettings.GUIResolution, 10, 128*multiplayerManager.playerSettings.GUIResolution, 128*multiplayerManager.playerSettings.GUIResolution), chatTex);
		}
	}

	public void SelectTeam(int teamid)
	{
		if(Network.isServer)
			return;
		// Only an actual change sends SetPlayerTeam and counts toward the spam limit. The chosen
		// team's label turns red.
		if(currentTeam!=teamid)
		{
			SpamController();
			if(teamid == 1)
			{
				copsTeamButtonText.color = Color.red;
				robbersTeamButtonText.color = Color.white;
			}

			if(teamid == 2)
			{
				copsTeamButtonText.color = Color.white;
				robbersTeamButtonText.color = Color.red;
			}

			if(teamid == 0)
			{
				copsTeamButtonText.color = Color.white;
				robbersTeamButtonText.color = Color.white;
			}
			multiplayerManager.nView.RPC("SetPlayerTeam", RPCMode.Server, Network.player, teamid);
		}

		// Choosing team 0 shows the prompt again and resets both labels to white.
		if(teamid != 0)
		{
			selectTeamText.text = "Team selected successfully!";
			selectTeamText.color = Color.white;
		}
		else
		{
			selectTeamText.gameObject.SetActive(true);
			selectTeamText.text = "Please select your team"; 
			selectTeamText.color = Color.white;
			copsTeamButtonText.color = Color.white;
			robbersTeamButtonText.color = Color.white;
		}

		// Only 0, 1 and 2 map to a Teams value.
		if(teamid == 0)
			multiplayerManager.team = Teams.NONE;
		if(teamid == 1)
			multiplayerManager.team = Teams.SWAT;
		if(teamid == 2)
			multiplayerManager.team = Teams.ROBBER;
		currentTeam = teamid;
	}

	// Updates the player watcher against inactivity
	public void UpdateInactivity()
	{
		if(Network.isServer)
			return;
		// Stamps the last activity time on the manager.
		multiplayerManager.inactivity = Time.time;
	}
	// Send chat message
	public void SendChatMessageToServer()
	{
		if(Network.isServer)
			return;
		// The input field is fetched lazily before its first use.
		if(multiplayerManager.chat.inputField == null)
		{
			multiplayerManager.chat.getInputField();
		}
		// The text is prefixed with the player's multiplayer name. After sending, the field is
		// cleared and the input is hidden.
		string msg = multiplayerManager.playerSettings.multiplayerName+": "+multiplayerManager.chat.inputField.text;
		multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, msg);
		multiplayerManager.chat.inputField.text = string.Empty;
		multiplayerManager.chat.ChatInput.SetActive(false);
	}
	// Pauses the game
	public void pauseGame()
	{
		if(Network.isServer)
			return;
		// Banner toggling is skipped when graphicsLevel is 3.
		if(multiplayerManager.playerSettings.graphicsLevel != 3)multiplayerManager.playerSettings.ShowAdmobBanner();
		multiplayerManager.playerSettings.gamePaused = true;
		pausePanel.SetActive(true);
		mainPanel.SetActive(false);
	}
	
	public void unPauseGame()
	{
		if(Network.isServer)
			return;
		if(multiplayerManager.playerSettings.graphicsLevel != 3)multiplayerManager.playerSettings.HideAdmobBanner();
		multiplayerManager.playerSettings.gamePaused = false;
		pausePanel.SetActive(false);
		// mainPanel comes back only while the menu is active; during play it stays hidden.
		if(localPause && showMainPanel)
		{
			mainPanel.SetActive(true);
		}
	}
	
	public void disconnectFromGame()
	{
		if(Network.isServer)return;
		multiplayerManager.Disconnect();
	}
}
