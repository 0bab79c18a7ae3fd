/*
 * Runs a scripted bank-robbery mission as a state machine held in currentEvent. Start caches
 * components, hides the player and the SWAT units, and enters state 1. FixedUpdate then moves the
 * mission through two security-camera shots, player control, a robbery that only progresses while
 * both the player and the teammate stand in one zone, an alarm, and SWAT waves released at rising
 * kill counts. OnGUI draws the camera overlay, the objective, and the robbery progress from the
 * same state. Update plays a gunfire burst whenever FixedUpdate sets shoots to 1.
 */
using UnityEngine;

public class BankRobberyRobber : MonoBehaviour {

	public PlayerSettings playerSettings;
	
	public GameObject Player;
	public PlayerStats playerStats;
	public Music backgroundMusic;
	/// <summary>
	/// Mission step. It runs 1 and 2 for the cameras, 3 for the robbery and 557 once the robbery is
	/// done. Steps 4 to 11 cover the alarm and the SWAT waves, and each is entered from exactly one
	/// earlier step.
	/// </summary>
	private int currentEvent;
	
	//Security Camera Stuff
	public GameObject SecurityCamera1;
	public GameObject SecurityCamera2;
	public	Texture2D	secgui1;
	public	Texture2D	secgui2;
	private float	secEffectTop=-20;
	/// <summary>
	/// Seconds between shots in a gunfire burst.
	/// </summary>
	private float	ssRate=0.15F;
	
	public GameObject shootingSounds;
	private float lastShot;
	/// <summary>
	/// Burst counter. Zero means silent. It counts up to 10 and then resets to 0, so a burst
	/// started at 1 plays nine shots.
	/// </summary>
	private int shoots;
	
	/// <summary>
	/// Time (from Time.time) at which the current timed step may advance.
	/// </summary>
	private float	nextEventIn;
	
	//Entire Scene
	public GameObject Civilians;
	public Transform[] SWATS=new Transform[2];
	public Transform[] Robbers=new Transform[15];
	public AI[] SWATAI=new AI[2];
	public AI[] RobberAI=new AI[15];
	
	
	public Transform blood;
	
	public Transform stairs;
	
	
	
	public Texture2D	objectiveWindows;
	/// <summary>
	/// Alpha of the objective panel. It counts down by one per second of GUI time, so the panel
	/// fades out as it drops below 1.
	/// </summary>
	private float		objFade=1.0F;
	
	public GUIStyle infoStyle;
	
	/// <summary>
	/// True only while the player and the teammate are both inside the robbery zone during step 3
	/// or 557.
	/// </summary>
	private		bool	robbing;
	private		float 	stolenMoney;
	
	public		Texture2D ingot;
	/// <summary>
	/// Number of ingot icons drawn in the progress row.
	/// </summary>
	private		int		ingotid;
	/// <summary>
	/// Value of stolenMoney when the last ingot icon was added.
	/// </summary>
	private		float	lastMoney;
	
	public GUIStyle skipStyle;
	
	void Start () {
	
		currentEvent=0;	
		playerSettings=GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		backgroundMusic=GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		
		
		playerStats=Player.GetComponent<PlayerStats>();
		
		// The player stays inactive until step 3, so the camera intro cannot be interrupted by
		// play.
		Player.SetActive(false);
		SecurityCamera1.SetActive(true);
		
		SecurityCamera2.SetActive(false);
		
		for(int x=0;x<Robbers.Length;x++){
			RobberAI[x]=Robbers[x].GetComponent<AI>();
		}
			
		// Reaction time depends on difficulty with random jitter. Difficulty 1 gives 0.8 to 1.2, 2
		// gives 0.4 to 0.8, and 3 gives 0.2 to 0.5. Index 0 is then forced to 1.0 whatever the
		// difficulty.
		for(int y=0;y<SWATS.Length;y++){
				SWATAI[y]=SWATS[y].GetComponent<AI>();
		
			if(playerSettings.difficulty==1){
				SWATAI[y].reactionTime=1.0F+Random.Range(-0.2F,0.2F);
			}	
			if(playerSettings.difficulty==2){
				SWATAI[y].reactionTime=0.6F+Random.Range(-0.2F,0.2F);
			}
			if(playerSettings.difficulty==3){
				SWATAI[y].reactionTime=0.3F+Random.Range(-0.1F,0.2F);
			}
			if(y==0 || y==5){
				SWATAI[y].reactionTime=1.0F;
			}	
			// SWAT units start inactive and are switched on in waves by FixedUpdate.
			SWATS[y].gameObject.SetActive(false);
		}	
		currentEvent=1;
		// The first camera shot lasts 2.5 seconds.
		nextEventIn=Time.time+2.5F;
		
		objFade=40;
		
		lastMoney=0;
		ingotid=1;
		
		playerSettings.HideAdmobBanner();
	}
	
	void Update () {
		
		// With a 0.15 s spacing the nine shots of a burst take about 1.35 s. The first shot plays
		// as soon as the burst starts, because lastShot is older than 0.15 s.
		if(shoots>0 && Time.time-lastShot>ssRate){
			shoots++;
			lastShot=Time.time;
			
			shootingSounds.GetComponent<AudioSource>().PlayOneShot(SWATAI[0].shotSound);
			
			if(shoots==10)shoots=0;
		
		}
		
	}
	
	void OnGUI(){
	
		
		if(currentEvent==1 || currentEvent==2){
			
			// Scrolls the overlay down at 50 px per second from -20. It wraps back at -0.1, so the
			// scan band loops about every 0.4 s.
			secEffectTop+=50*Time.deltaTime;
			if(secEffectTop>-0.1F)secEffectTop=-20;
	
			GUI.color = new Color(1, 1, 1, 0.7F);		
			GUI.DrawTexture(new Rect(0, secEffectTop, Screen.width, Screen.height+30), secgui1);
			GUI.color = new Color(1, 1, 1, 1);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), secgui2);
			
			
			// Skipping sets step 2 with the timer already expired, so the next FixedUpdate goes
			// straight to step 3. The second camera is never shown in that case.
			if(GUI.Button(new Rect(Screen.width/2-200*playerSettings.GUIResolution/2, 10, 200*playerSettings.GUIResolution, 150*playerSettings.GUIResolution), "Skip", skipStyle)){
				SecurityCamera1.SetActive(false);
				nextEventIn=Time.time;
				currentEvent=2;
			}
			
			
		}	
		
		
		if(objFade>0)objFade-=1*Time.deltaTime;
		GUI.color = new Color(1, 1, 1, objFade);
		GUI.DrawTexture(new Rect(Screen.width/2-objectiveWindows.width/2, Screen.height-100, objectiveWindows.width, objectiveWindows.height), objectiveWindows);
		// Once the alarm step (4) is reached, the objective text switches to the escape task.
		if(currentEvent>3){
			GUI.Label(new Rect(0,Screen.height-200, Screen.width, 280), "New Objective:\n"+
        		  "Seems that someone alerted the SWATS Team!\n"+
        			"Kill all SWATS and escape the bank!",infoStyle);	
		}else{
				GUI.Label(new Rect(0,Screen.height-200, Screen.width, 280), "Objective:\n"+
	          			  "Your team took control over the bank!\n"+
	          				"Find the safe and steal as much gold as you can grab!",infoStyle);
		}
		
		GUI.color = new Color(1, 1, 1, 1);
		
		
		if(robbing && !playerSettings.gamePaused){
		
			if(stolenMoney<2000000){
						
			// Ingots are drawn 80 px apart. The first is at the screen centre minus 200, and a
			// fifth would be at the centre plus 120.
			for(int x=1;x<=ingotid;x++){
				GUI.DrawTexture(new Rect(Screen.width/2-280+80*x,Screen.height/2-60,80,60),ingot);
			}
						// Progress grows 1800 per physics step, so one ingot is added roughly
						// every five steps (9000). Once the count passes 5, the row restarts from
						// empty.
						if(stolenMoney-lastMoney>=8000){
							lastMoney=stolenMoney;
							ingotid++;
						}
						if(ingotid>5){
							ingotid=0; 
						}
							
			
					// Each label is drawn in black 1 px down and right, then in colour on top, as
					// a drop shadow. infoStyle is reset to white size 18 afterwards, because the
					// objective label shares it.
					infoStyle.normal.textColor=Color.black;
					infoStyle.fontSize = 24;
		        	GUI.Label(new Rect(1,-89,Screen.width,Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
		        	infoStyle.normal.textColor=Color.red;
		        	GUI.Label(new Rect(0,-90,Screen.width,Screen.height), "Robbery in progress!\nPlease Wait", infoStyle);
				
		        	infoStyle.normal.textColor=Color.black;
					infoStyle.fontSize = 24;
			        GUI.Label(new Rect(1,31,Screen.width,Screen.height), "$"+stolenMoney,infoStyle);
			        infoStyle.normal.textColor=new Color(0,0.7f,0);
			        GUI.Label(new Rect(0,30,Screen.width,Screen.height), "$"+stolenMoney,infoStyle);
					infoStyle.normal.textColor=Color.white;
					infoStyle.fontSize = 18;
			}else{
				infoStyle.normal.textColor=Color.black;
				infoStyle.fontSize = 24;
	        	GUI.Label(new Rect(1,-49,Screen.width,Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
	        	infoStyle.normal.textColor=Color.red;
	        	GUI.Label(new Rect(0,-50,Screen.width,Screen.height), "Robbery Complete!\nGet out of the bank", infoStyle);
				infoStyle.normal.textColor=Color.white;
				infoStyle.fontSize = 18;
			}
		}
		
	}
	
	void FixedUpdate(){
	
		//setting the camera
		
		if(currentEvent==1 && Time.time-nextEventIn>0){
			SecurityCamera1.SetActive(false);
			SecurityCamera2.SetActive(true);
			
			currentEvent=2;
			nextEventIn=Time.time+6;
		}
		
		if(currentEvent==2 && Time.time-nextEventIn>0){
			currentEvent=3;
		
			SecurityCamera2.SetActive(false);
			Player.SetActive(true);
			// The player's rotation is reset so every run starts facing the same way. The banner
			// hidden in Start is shown again only at graphics level 3.
			Player.transform.eulerAngles=new Vector3(0,0,0);
			
			nextEventIn=Time.time+1;
			
			if(playerSettings.graphicsLevel==3){
				playerSettings.ShowAdmobBanner();
			}	
		}
		
		
		
		//When all team is there, start robbery
		if(currentEvent==3){
			
			// The robbery zone is x from 5 to 20 and z between -27.4 and -7.4. The player must be
			// inside it before the teammate is even checked.
			if(Player.transform.position.x>=5){
				if(Player.transform.position.x<=20){
					if(Player.transform.position.z<-7.4F){
						if(Player.transform.position.z>-27.4F){
				
							if(playerStats.playerController.teamAI.gameObject.transform.position.x>=5){
								if(playerStats.playerController.teamAI.gameObject.transform.position.x<=20){
									if(playerStats.playerController.teamAI.gameObject.transform.position.z<-7.4F){
										if(playerStats.playerController.teamAI.gameObject.transform.position.z>-27.4F){
											robbing=true;	
											// Adds 1800 per physics step. At a 0.02 s fixed step,
											// reaching 2,000,000 takes about 1112 steps, or
											// roughly 22 s.
											if(stolenMoney<2000000)stolenMoney+=450*4;
											
										}else{
											// The hint is shown for 2 s. It replaces another HUD
											// message only after that message has expired, but it
											// keeps refreshing itself while the teammate is still
											// outside.
											if(playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo=="You can't steal alone. Call your teammate!"){
												playerStats.playerController.playerHud.bigInfo="You can't steal alone. Call your teammate!";
												playerStats.playerController.playerHud.bigInfoT=2.0F;
											}	
											robbing=false;
										}
									}else{
										if(playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo=="You can't steal alone. Call your teammate!"){
											playerStats.playerController.playerHud.bigInfo="You can't steal alone. Call your teammate!";
											playerStats.playerController.playerHud.bigInfoT=2.0F;
										}	
										robbing=false;
									}
								}else{
									if(playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo=="You can't steal alone. Call your teammate!"){
										playerStats.playerController.playerHud.bigInfo="You can't steal alone. Call your teammate!";
										playerStats.playerController.playerHud.bigInfoT=2.0F;
									}	
									robbing=false;
								}
							}else{
								if(playerStats.playerController.playerHud.bigInfoT<=0 || playerStats.playerController.playerHud.bigInfo=="You can't steal alone. Call your teammate!"){
									playerStats.playerController.playerHud.bigInfo="You can't steal alone. Call your teammate!";
									playerStats.playerController.playerHud.bigInfoT=2.0F;
								}	
								robbing=false;
							}
							
						}else{
							robbing=false;
						}
					}else{
						robbing=false;
					}
				}else{
					robbing=false;	
				}
			}else{
				robbing=false;
			}
		}	
		
		
		if(currentEvent==557){
			// In step 557 this only ever clears robbing. Once the player or the teammate leaves
			// the zone, the next check below starts the alarm.
			if(Player.transform.position.x>=5){
				if(Player.transform.position.x<=20){
					if(Player.transform.position.z<-7.4F){
						if(Player.transform.position.z>-27.4F){
	
							if(playerStats.playerController.teamAI.gameObject.transform.position.x>=5){
								if(playerStats.playerController.teamAI.gameObject.transform.position.x<=20){
									if(playerStats.playerController.teamAI.gameObject.transform.position.z<-7.4F){
										if(playerStats.playerController.teamAI.gameObject.transform.position.z>-27.4F){
											
										}else{
										
											robbing=false;
										}
									}else{
										
										robbing=false;
									}
								}else{
									
									robbing=false;
								}
							}else{
								
								robbing=false;
							}
							
						}else{
							
							robbing=false;
						}
					}else{
						
						robbing=false;
					}
				}else{
					
					robbing=false;
				}
			}else{
				
				robbing=false;
			}	
		}
		

		//if robbery finished with continue
		if(currentEvent==3 && robbing && stolenMoney>=2000000){
			// Runs once, because the step changes to 557. It sends the teammate toward the stairs
			// and activates the first SWAT units.
			playerStats.playerController.teamAI.navCheckpoint=stairs;	
		
			SWATS[0].gameObject.SetActive(true);
			SWATS[1].gameObject.SetActive(true);
			SWATS[5].gameObject.SetActive(true);	
			
			if(playerSettings.graphicsLevel==3){
				playerSettings.ShowAdmobBanner();
			}	
			
			currentEvent=557;
		}
		
		if(currentEvent==557 && stolenMoney>=2000000 && !robbing){
			
			currentEvent=4;
			objFade=30;
			
			// Mission music starts only if music is enabled and nothing is already playing.
			// Setting shoots to 1 starts the burst in Update.
			if(playerSettings.musicEnabled && !backgroundMusic.GetComponent<AudioSource>().isPlaying){
				backgroundMusic.GetComponent<AudioSource>().volume=0.1F;
				backgroundMusic.GetComponent<AudioSource>().clip=backgroundMusic.missionMusic;
				backgroundMusic.GetComponent<AudioSource>().Play();	
			}	
			
			shoots=1;
		}
		
		
		// Fires on the fourth shot of the burst, about 0.45 s after it starts.
		if(currentEvent==4 && shoots>=5){
			
			currentEvent=5;
			
			for(int x=0;x<Robbers.Length;x++){
				// Robber 4 is killed by a hit of 110 and gets blood at two heights. Every other
				// robber and all civilians are removed instead.
				if(x==4){
					RobberAI[x].GetHit(110,0);
					Instantiate(blood,Robbers[x].transform.position,Quaternion.identity);	
					Instantiate(blood,Robbers[x].transform.position+new Vector3 (0,1.2F,0) ,Quaternion.identity);	
					
					nextEventIn=Time.time+0.5F;
				}else{
					Robbers[x].gameObject.SetActive(false);
				}
			}
			
			Civilians.SetActive(false);
			
			SWATAI[0].GoToCheckpoint();
		}
		
		// Later waves unlock at total kill counts of 1, 2, 6, 9, 11 and 12. The kill-6 wave also
		// needs the player within 6 units of the stairs.
		if(currentEvent==5 && playerStats.kills>=1){
			currentEvent=6;
			SWATAI[1].GoToCheckpoint();
			SWATAI[5].GoToCheckpoint();
		}
		
		if(currentEvent==6 && playerStats.kills>=2){
			currentEvent=7;
			SWATS[2].gameObject.SetActive(true);
			SWATS[3].gameObject.SetActive(true);
			SWATS[4].gameObject.SetActive(true);
			SWATS[10].gameObject.SetActive(true);
		}
		
		if(currentEvent==7 && Vector3.Distance(Player.transform.position,stairs.transform.position)<6 && playerStats.kills>=6){
			SWATS[6].gameObject.SetActive(true);
			SWATS[7].gameObject.SetActive(true);
			SWATS[8].gameObject.SetActive(true);
			SWATAI[6].GoToCheckpoint();
			SWATAI[7].GoToCheckpoint();
			SWATAI[8].GoToCheckpoint();
			currentEvent=8;
		}
		
		if(currentEvent==8 && playerStats.kills>=9){
			SWATS[9].gameObject.SetActive(true);
			SWATAI[9].GoToCheckpoint();
			currentEvent=9;
		}
		
		if(currentEvent==9 && playerStats.kills>=11){
			currentEvent=10;
			SWATS[12].gameObject.SetActive(true);
			SWATS[11].gameObject.SetActive(true);
			SWATAI[12].GoToCheckpoint();
			SWATAI[11].GoToCheckpoint();
		}
		
		if(currentEvent==10 && playerStats.kills>=12){
			currentEvent=11;
			SWATS[13].gameObject.SetActive(true);
			SWATS[14].gameObject.SetActive(true);
		}
	}
	
}
