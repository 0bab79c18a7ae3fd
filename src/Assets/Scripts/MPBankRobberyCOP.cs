/*
 * Runs the cop side of a cooperative bank-robbery level as a numbered event sequence. FixedUpdate
 * advances currentEvent on timers, on the shared coopKills count and on the player's distance to
 * the stairs. The server activates robber groups through EnableAI, which sends the same event
 * number to the other peers. Update plays looping gunfire and mission music on clients only. OnGUI
 * draws the security-camera overlay for events 1–2 and an objective panel that fades out from
 * event 3 on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPBankRobberyCOP : MonoBehaviour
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
		private float lastShot = 0f; 
		/// <summary>
		/// Holds -1 while the gunfire loop should run without end. Once set to a time, the loop
		/// plays only for one second after it.
		/// </summary>
		private float ssStartTime;
		/// <summary>
		/// Counts ticks of the gunfire loop; a sound plays only while it is positive.
		/// </summary>
		private int shoots;
		public float nextEventIn; 

		public Transform[] SWATS = new Transform[2];
		public MPAI[] SWATAI = new MPAI[2];

		public Transform[] Robbers = new Transform[15];
		public MPAI[] RobberAI = new MPAI[15];
    
		public Transform blood;
		public Transform stairs;
		public Texture2D objectiveWindows;
		public GUIStyle infoStyle;

		/// <summary>
		/// Alpha of the objective panel; it falls from 1 once event 3 starts.
		/// </summary>
		private float objFade = 1f;

		public GameObject pausePanel;
		public GameObject gameOverPanel;
		public GameObject missionPassedPanel;
		/// <summary>
		/// Vertical offset of the scrolling scanline texture; it runs from -20 toward 0, then
		/// wraps.
		/// </summary>
		private float secEffectTop = -20f; 
    
		public Button resumeButton;
		public Button disconnectButton;
		private float ssRate = 0.15f;
		public AudioClip cutGunSound;
		public AudioSource musicAudio;
		
		// Use this for initialization
		void Start ()
		{
				multiplayerManager = GameObject.FindGameObjectWithTag ("Multiplayer Manager").GetComponent<MultiplayerManager> ();
				multiplayerManager.bankRobberyCop = this;
				multiplayerManager.chat = GameObject.FindGameObjectWithTag ("Chat").GetComponent<Chat>();
				currentEvent = 0;
				playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
				backgroundMusic = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
				musicAudio = backgroundMusic.GetComponent<AudioSource>();
				SecurityCamera1.SetActive(true);
				SecurityCamera2.SetActive(false);
			
				// Each SWATS entry must carry an MPAI component, and both arrays must hold at
				// least two entries for the indexing below.
				for(int i = 0; i < SWATS.Length; i++){
					SWATAI[i]=SWATS[i].GetComponent<MPAI>();
				}
			
				SWATAI[0].shooting = true;
				SWATAI[1].lastShot=Time.time;
				SWATAI[1].shooting = true;
				// The -1 sentinel keeps the gunfire loop in Update running until event 3 sets a
				// real start time.
				ssStartTime = -1;
				lastShot = Time.time;     
				currentEvent = 1;
				// Event 1 ends 3.5 seconds after the scene starts.
				nextEventIn = Time.time +  3.5f;
				playerSettings.HideAdmobBanner();
		}
	
		// Update is called once per frame
		void Update ()
		{

				// The server plays no gunfire and no music.
				if(playerSettings.isServer){
					return;
				}


				// Ticks every ssRate (0.15 s). From 1 to 14 a shot plays, then 15 wraps to -6, so
				// there are seven silent ticks (-6 through 0). That gives bursts of 14 shots,
				// about 2.1 s, with pauses of about 1.05 s.
				if((Time.time - ssStartTime) < 1 && ssStartTime != -1 || ssStartTime == -1){
					if(Time.time-lastShot>ssRate){
						shoots+=1;
						lastShot = Time.time;
						if(shoots == 15){
							shoots = -6;
						}
						
						if(shoots>0){
							if(playerSettings.sfxEnabled){
								shootingSounds.GetComponent<AudioSource>().PlayOneShot(cutGunSound);
							}
						}
					}
				}

				// The music restarts whenever it is not playing once coopKills reaches 2, so it
				// loops for as long as that holds.
				if(multiplayerManager.coopKills >= 2 && !playerSettings.isServer && playerSettings.musicEnabled && !musicAudio.isPlaying){
						musicAudio.volume = 0.1f;
						musicAudio.clip = backgroundMusic.missionMusic;
						musicAudio.Play();
				}
		}

		void OnGUI (){

				if(currentEvent == 1 || currentEvent == 2){
						// At 50 px/s the offset climbs from -20 to past -0.1 in about 0.4 s, then
						// resets, which gives a repeating scanline drift.
						secEffectTop += 50 * Time.deltaTime;

						if(secEffectTop > -0.1f){
							secEffectTop = -20f;
						}

						GUI.color = new Color(1, 1, 1, 0.7f);

						GUI.DrawTexture(new Rect(0f, secEffectTop, Screen.width, Screen.height + 30), secgui1);


						GUI.color = new Color(1, 1, 1, 1f);
						GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), secgui2);

						GUI.color = new Color(1, 0, 0);
						// timeUntilAutostart at or below zero shows only the wait message; a
						// positive value adds the countdown.
						if(multiplayerManager.timeUntilAutostart <= 0){
							GUI.Label(new Rect(0f, 10f, Screen.width, 40f), "Please wait for all players", infoStyle);
						} else if(multiplayerManager.timeUntilAutostart > 0){
							GUI.Label(new Rect(0f, 10f, Screen.width, 40f), "Please wait for all players\n" + multiplayerManager.timeUntilAutostart + " seconds until the game will automatically start", infoStyle);
						}

						GUI.color = new Color(1, 1, 1);
				}

				// At 1 per second the panel is gone about one second into event 3. Before that, it
				// is drawn at full alpha.
				if(currentEvent >= 3){
					if(objFade > 0){
						objFade -= 1f * Time.deltaTime;
					}
				}

				GUI.color = new Color(1, 1, 1, objFade);
				GUI.DrawTexture(new Rect(Screen.width/2 - objectiveWindows.width/2 , Screen.height - 100f, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
				GUI.Label(new Rect(0, Screen.height - 200f, Screen.width, 280f), "Objective:\nThe robbers are fully armed and your team can't handle them!\nHelp your team by clearing the bank of robbers.", infoStyle);

				GUI.color = new Color(1, 1, 1, 1f);
		}

		void FixedUpdate ()
		{

				if(currentEvent == 1){

						// Keeps both SWAT units firing through the intro. SWAT 1's lastShot is
						// refreshed every step.
						SWATAI[0].shooting = true;
						SWATAI[1].lastShot = Time.time;
						SWATAI[1].shooting = true;
				
						if((Time.time - nextEventIn) > 0){
								SecurityCamera1.SetActive(false);
								SecurityCamera2.SetActive(true);     
								currentEvent = 2;
								// The large offset holds event 2 until something else moves
								// nextEventIn earlier, since it is public.
								nextEventIn = Time.time + 100000000;

								// A client tells the server it is ready; a disconnected peer is
								// treated as a game that has already started.
								if(Network.isClient){
									multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName,  Network.player, 2);
								}

								if(Network.peerType == NetworkPeerType.Disconnected){
									multiplayerManager.GameAlreadyStarted();
								}
						}
				}

				if(currentEvent == 2){
						if((Time.time - nextEventIn) > 0 ){
								currentEvent = 3;
								SecurityCamera2.SetActive(false);
								// Event 3 waits one second.
								nextEventIn = Time.time + 1;

								if(playerSettings.graphicsLevel == 3)
										playerSettings.ShowAdmobBanner();

						}
				}

				if(currentEvent == 3){
						// Event 3 also needs robber 0's MPAI to be enabled. Then SWAT 0 takes 110
						// damage and blood is spawned at two heights.
						if(((Time.time - nextEventIn) > 0) && RobberAI[0].enabled == true){ 
								currentEvent = 4;
								SWATAI[0].GetHit(110,0);
								// Setting -1 with a fresh ssStartTime gives one silent tick (0),
								// then shots resume for what is left of the one-second window.
								shoots = -1;

								if(playerSettings.sfxEnabled){
									shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
								}
								ssStartTime = Time.time;

								Instantiate(blood, SWATS[0].transform.position, Quaternion.identity);
								Instantiate(blood, SWATS[0].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);
								nextEventIn = Time.time + 0.5f;
								if(playerSettings.graphicsLevel == 3)
										playerSettings.ShowAdmobBanner();
						}
				}

				// Half a second later SWAT 1 is hit the same way. That is still inside the window
				// that event 3 opened, so ssStartTime is not reset.
				if(currentEvent == 4){
						if((Time.time - nextEventIn) > 0){
								currentEvent = 5;
								SWATAI[1].GetHit(110,0);
								shoots = -1;
                
								if(playerSettings.sfxEnabled){
									shootingSounds.GetComponent<AudioSource>().PlayOneShot(RobberAI[0].shotSound);
								}
								Instantiate(blood, SWATS[1].transform.position, Quaternion.identity);
								Instantiate(blood, SWATS[1].transform.position + new Vector3(0,1.2f,0), Quaternion.identity);

								// Only the server moves robbers 0 and 1. Their positions reach
								// clients through their NetworkViews.
								if(Network.isServer){
									RobberAI[0].GoToCheckpoint();
									RobberAI[1].GoToCheckpoint();
								}

								nextEventIn = Time.time + 0.5f;
						}
				}

				// This needs coopKills to be exactly 5 when the step runs. Events 7 and 8 use the
				// same exact match, with 8 and 10.
				if(currentEvent == 5 && multiplayerManager.coopKills == 5){
						if(Network.isServer){
							EnableAI(currentEvent);
							RobberAI[5].GoToCheckpoint();
							RobberAI[6].GoToCheckpoint();
						}

						currentEvent = 6;
				}

				if(currentEvent == 6 && multiplayerManager.coopKills >= 7){
						if(Network.isClient){
							// A client within 7 units of the stairs triggers event 1337 and sends
							// it to every other peer.
							if(Vector3.Distance(stairs.position, Player.transform.position) < 7){
									currentEvent = 1337;
									multiplayerManager.nView.RPC("ChangeEvent", RPCMode.Others, 1337);
							}
						}
				}

				// Event 1337 is a side step between 6 and 7 that releases robber 8.
				if(currentEvent == 1337){
						if(Network.isServer){
							EnableAI(currentEvent);						
							RobberAI[8].GoToCheckpoint();
						}
						currentEvent = 7;
				}

				if(currentEvent == 7 && multiplayerManager.coopKills == 8){
					if(Network.isServer){
						EnableAI(currentEvent);
						RobberAI[9].GoToCheckpoint();
					}

					currentEvent = 8;
				}

				if(currentEvent == 8 && multiplayerManager.coopKills == 10){
						if(Network.isServer){
							EnableAI(currentEvent);
						}

						currentEvent = 9;
				}

				if(currentEvent == 9 && multiplayerManager.coopKills >= 13){
					if(Network.isServer){
					 	EnableAI(currentEvent);
					}

					currentEvent = 10;
				}

				// At 15 kills the level ends with a server restart. Event 11 has no handler, so
				// the sequence stops there.
				if(currentEvent == 10 && multiplayerManager.coopKills >= 15){
						multiplayerManager.RestartTheServer(2);
						currentEvent = 11;
				}     
		}

		public void EnableAI(int tmpEvent){

			// The server sends the event number on, so clients run this same method and activate
			// the same robbers locally.
			if(tmpEvent > 0 && Network.isServer){
				multiplayerManager.nView.RPC("EnableAIRPC", RPCMode.Others, tmpEvent);
			}

			// Event-to-robber map: 1→0–4, 5→5–7, 1337→8, 7→9, 8→10, 11, 12, 14, 9→13.
			if(tmpEvent == 1){
				SetAIActive(RobberAI[0]);
				SetAIActive(RobberAI[1]);
				SetAIActive(RobberAI[2]);
				SetAIActive(RobberAI[3]);
				SetAIActive(RobberAI[4]);
			}

			if(tmpEvent == 5){
				SetAIActive(RobberAI[5]);
				SetAIActive(RobberAI[6]);
				SetAIActive(RobberAI[7]);
			}

			if(tmpEvent == 1337){					
				SetAIActive(RobberAI[8]);
			}
			
			if(tmpEvent == 7){
				SetAIActive(RobberAI[9]);
			}

			if(tmpEvent == 8){	
				SetAIActive(RobberAI[10]);
				SetAIActive(RobberAI[11]);
				SetAIActive(RobberAI[12]);
				SetAIActive(RobberAI[14]);
			}

			if(tmpEvent == 9){					
				SetAIActive(RobberAI[13]);
			}

		}

		/// <summary>
		/// Mirrors the GoToCheckpoint calls in FixedUpdate, keyed by the same event numbers. Event
		/// 4 here matches the server's step in event 4.
		/// </summary>
		private void MPStartWalking(int tmpEvent){

			if(tmpEvent == 4){
				RobberAI[0].GoToCheckpoint();
				RobberAI[1].GoToCheckpoint();
			}

			if(tmpEvent == 5){
				RobberAI[5].GoToCheckpoint();
				RobberAI[6].GoToCheckpoint();
			}

			if(tmpEvent == 1337){
				RobberAI[8].GoToCheckpoint();
			}

			if(tmpEvent == 7){
				RobberAI[9].GoToCheckpoint();
			}
		}

		private void SetAIActive(MPAI tmpAI){
			// Snaps the robber to its parent's origin before its nav agent is turned on.
			tmpAI.transform.localPosition = Vector3.zero;
			tmpAI.navAgent.enabled = true;
			tmpAI.isActive = true;

			if(Network.isServer){
				
				NetworkView tmpNView = tmpAI.GetComponent<NetworkView>();
				
				// Turns network scope on for each listed player, so the server starts sending this
				// robber's state to them.
				foreach(PlayersList tmpPlayer in multiplayerManager.playersList){
					tmpNView.SetScope(tmpPlayer.playerNetwork, true);
				}
			}
		}

		public void CreateMultiplayerAI(){

			if(Network.isServer){
				// Spawns one networked enemy for each Robbers slot (15 by default) at (-20,0,0),
				// turned 30° about Y. Scope is off for each player, so the enemy stays hidden
				// until SetAIActive enables it.
				for(int i = 0; i < Robbers.Length; i++){
					NetworkView tmpNView =((Transform)Network.Instantiate(levelSettings.mpEnemy, new Vector3(-20,0,0), Quaternion.Euler(0, 30, 0),0)).gameObject.GetComponent<NetworkView>();

					foreach(PlayersList tmpPlayer in multiplayerManager.playersList){
						tmpNView.SetScope(tmpPlayer.playerNetwork, false);
					}
				}
			}
		}

		public void SendChatMessageToServer(){
		
				// Fetches the input field lazily if Chat has not yet cached it.
				if(multiplayerManager.chat.inputField == null)
						multiplayerManager.chat.getInputField();
		
				string tmpChatMessage = playerSettings.multiplayerName + ": " + multiplayerManager.chat.inputField.text;
				// Sends the message to the server with the name prefixed, then clears and hides
				// the input.
				multiplayerManager.nView.RPC("OnPlayerSendChatMessage", RPCMode.Server, 2, tmpChatMessage);
				multiplayerManager.chat.inputField.text = string.Empty;
				multiplayerManager.chat.ChatInput.SetActive(false);
		}
}
