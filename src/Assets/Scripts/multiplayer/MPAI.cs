/*
 * Runs one bot in a networked cop-versus-robber match. On start it claims the first free spawn
 * slot of the current mission's layout for the team opposite the manager's team, registers itself
 * in the manager's arrays at that slot index, and takes range settings from the index. On the
 * server, or when local is set, Update walks it to a checkpoint, picks the nearest visible enemy
 * among four tracked players, fires timed bursts with a random hit roll, and encodes its state as
 * currentAction. OnSerializeNetworkView sends position, rotation and currentAction from the
 * server, and other peers only replay them as movement, animation and effects.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class MPAI : MonoBehaviour
{
    /// <summary>
    /// Slot index claimed in Start. It is also the key the manager uses in SetEnemy and HideEnemy.
    /// </summary>
    public int id;
    /// <summary>
    /// When set, the agent is enabled in Start, and the bot skips target search, line-of-sight
    /// checks and the hit roll.
    /// </summary>
    public bool local;
    /// <summary>
    /// Left false by Start. While false, neither Update's behaviour nor network serialization runs.
    /// </summary>
    public bool isActive;
    public PlayerSettings playerSettings;
    public MultiplayerManager multiplayerManager;

	//Network Sync
	public Vector3 currentPosition = Vector3.zero;
	/// <summary>
	/// Last pose received from the server. A zero position means nothing has arrived yet, so the
	/// client does not move the bot.
	/// </summary>
	public Quaternion currentRotation = Quaternion.identity;

	public Animation animation;
	public AudioSource audio;
	/// <summary>
	/// State code shared with clients: 0 idle, 1 running, 2 firing with muzzle flash, 4 hit
	/// reaction.
	/// </summary>
	public int currentAction;
    public Teams Team;
    /// <summary>
    /// Current target. Any roll that hits clears it, so the bot must pick a target again.
    /// </summary>
    public Transform Enemy;
    private bool fullSpawned = false;

    /// <summary>
    /// Parallel to mpPlayerSettings: slot i of both arrays refers to the same player, filled by
    /// AddEnemy.
    /// </summary>
    public GameObject[] Enemies = new GameObject[4];
    public MPPlayerSettings[] mpPlayerSettings = new MPPlayerSettings[4];
    public MPPlayerSettings currentMpPlayerSettings;

    /// <summary>
    /// Raycast range for spotting and aiming. Some values (70, 90, 100, 110) also change the hit
    /// odds in Update.
    /// </summary>
    public float shootingDistance;

    public AudioClip shotSound;
    public ParticleSystem muzzleFlash;
    bool muzzleActive;
    /// <summary>
    /// Time of the last shot. After a burst it is set one second ahead, which forces a pause.
    /// </summary>
    public float lastShot;
    public bool shooting = false;
    /// <summary>
    /// While true, Update does not turn the bot toward the checkpoint's rotation when idle.
    /// </summary>
    public bool seeking = false;

    /// <summary>
    /// Shots in the current burst. It resets once it reaches 1/fireRate.
    /// </summary>
    int shoots;
    float startShootingTime;

    public float health = 100f;
    /// <summary>
    /// Delay before the first shot after spotting a target, and the interval between target scans.
    /// Start sets it randomly.
    /// </summary>
    public float reactionTime = 0.2f;
    public float fireRate = 0.1f;

    public NavMeshAgent navAgent;
    public Transform navCheckpoint;
    /// <summary>
    /// Facing copied from the checkpoint. The bot turns to it when idle.
    /// </summary>
    public Quaternion cpRotation;
    public bool search = false;
    float lastSearch;

    /// <summary>
    /// Animation state: 0 dead, 1 idle, 2 running, 3 firing (cops), 4 hit. AIAnimations reads it.
    /// </summary>
    int currentAnim;
    /// <summary>
    /// Time a hit reaction started, or -1 when none is playing. While set, firing and idle or run
    /// animations are held back.
    /// </summary>
    float lastHit;
    float hitTime;

    public AudioClip[] footstepSounds = new AudioClip[5];
    float footstepRate = 0.35f;

    /// <summary>
    /// Time the current target was first seen, or -1 before that.
    /// </summary>
    public float spottedTime;
    /// <summary>
    /// Time of a hit taken while running. For reactionTime after it, shots are held back.
    /// </summary>
    float sHit = 0;
    float lastFootstep;
	float lastCheckForPlayers;
	/// <summary>
	/// Slot index claimed in Start. It stays 0 if no slot is free.
	/// </summary>
	int aiCreated = 0;

	/// <summary>
	/// Seconds left in a pause that stops the agent and skips all of Update until it runs out.
	/// </summary>
	public float takeABreak = 0f;

	void Start()
	{
        playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        // The agent stays off until the end of Start, so nothing moves it while the bot is being
        // attached to its slot.
        navAgent = GetComponent<NavMeshAgent>();
        navAgent.enabled = false;
        animation = GetComponent<Animation>();
        audio = GetComponent<AudioSource>();

		lastHit = -1;
		// Length of the hit clip. Update uses it to end the hit reaction.
		hitTime = animation["BOT_Hit"].length;
		spottedTime = -1f;
		lastShot = -1f;
		shooting = false;

		aiCreated = 0;

		// Each mission branch scans its layout for the first spawn slot marked free and takes it.
		// The bot moves under that slot and is placed 1000 units above the slot's origin. It is
		// stored at the slot index in both the layout's AI array and mpAI. The scan stops at the
		// first free slot. If none is free, the bot keeps its defaults and aiCreated stays 0.
		if(multiplayerManager.mission == 1)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.bankRobberyCop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.bankRobberyCop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.bankRobberyCop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						// Random.Range on floats gives -0.1 to 0.2, so reaction time falls between
						// 0.1 and 0.4 seconds.
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						if(i==8) 	shootingDistance = 25;
						else if(i==9)	shootingDistance = 40f;
						else 		shootingDistance = 30f;			
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.bankRobberyRobber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.bankRobberyRobber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.bankRobberyRobber.SWATAI[i] = this;
						seeking = true;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						if(i==8) 	shootingDistance = 25;
						else if(i==9)	shootingDistance = 40f;
						else 		shootingDistance = 30f;			
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(multiplayerManager.mission == 2)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.casinoRobberyCop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.casinoRobberyCop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.casinoRobberyCop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						// Every index from 0 to 14 falls into one of these three ranges. The
						// farther ranges also set the hit-odds overrides in Update.
						if(i==0 || i==1)	shootingDistance = 70f;
						else if(i>=2 && i<=5)	shootingDistance = 60f;
						else if(i>=6 && i<=14)	shootingDistance = 100f;
						if(i==12 || i==14)	seeking = true;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.casinoRobberyRobber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.casinoRobberyRobber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.casinoRobberyRobber.SWATAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						seeking = true;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						if(i==0 || i==1 || i==2)	shootingDistance = 110f;
						else if(i==12)	shootingDistance = 80f;
						else			shootingDistance = 60f;
						seeking = true;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(multiplayerManager.mission == 3)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.cityRobberyCop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.cityRobberyCop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.cityRobberyCop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						if(i==8) 	shootingDistance = 25f;
						else if(i==9)	shootingDistance = 40f;
						else 		shootingDistance = 30f;			
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.cityRobberyRobber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.cityRobberyRobber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.cityRobberyRobber.SWATAI[i] = this;
						seeking = true;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						if(i==8) 	shootingDistance = 25f;
						else if(i==9)	shootingDistance = 40f;
						else 		shootingDistance = 30f;			
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(multiplayerManager.mission == 4)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.museumRobberyCop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.museumRobberyCop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.museumRobberyCop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 90;
						seeking = false;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				// This layout has 33 cop slots, more than the 15 in the other missions.
				for(int i=0; i<33; i++)
				{
					MPAISPAWN ms = multiplayerManager.museumRobberyRobber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.museumRobberyRobber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.museumRobberyRobber.SWATAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						seeking = true;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 90;
						// This overrides the true set a few lines above, so these bots start
						// without seeking.
						seeking = false;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(multiplayerManager.mission == 5)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<17; i++)
				{
					MPAISPAWN ms = multiplayerManager.bankRobbery2Cop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.bankRobbery2Cop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.bankRobbery2Cop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 60;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				// Mission 5 scans 17 robber slots and 18 cop slots.
				for(int i=0; i<18; i++)
				{
					MPAISPAWN ms = multiplayerManager.bankRobbery2Robber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.bankRobbery2Robber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.bankRobbery2Robber.SWATAI[i] = this;
						seeking = true;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 60;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(multiplayerManager.mission == 6)
		{
			if(multiplayerManager.team == Teams.COP && Team == Teams.ROBBER)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.betRobberyCop.Robbers[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.betRobberyCop.Robbers[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.betRobberyCop.RobberAI[i] = this;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 60;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}

			if(multiplayerManager.team == Teams.ROBBER && Team == Teams.COP)
			{
				for(int i=0; i<15; i++)
				{
					MPAISPAWN ms = multiplayerManager.betRobberyRobber.SWATS[i].GetComponent<MPAISPAWN>();
					if(ms.free)
					{
						ms.free = false;
						transform.parent = multiplayerManager.betRobberyRobber.SWATS[i];
						transform.localPosition = new Vector3(0,1000,0);
						transform.localRotation = Quaternion.identity;
						multiplayerManager.betRobberyRobber.SWATAI[i] = this;
						seeking = true;
						multiplayerManager.mpAI[i] = this;
						multiplayerManager.mpAI[i].id = i;
						reactionTime = 0.2f+Random.Range(-0.1f,0.2f);
						if(ms.checkpoint != null)	navCheckpoint = ms.checkpoint.transform;
						shootingDistance = 60;
						isActive = false;
						aiCreated = i;
						break;
					}
				}
			}
		}

		if(!local)
		{
			navAgent.enabled = false;
		}else{
            navAgent.enabled = true;
		}

		// With a checkpoint the bot starts in the running state, which makes Update resume the
		// agent. Without one it starts idle.
		if(navCheckpoint != null)
		{
			cpRotation = navCheckpoint.rotation;
			currentAnim = 2;
		}else{
			currentAnim = 1;
		}

		Enemy = null;

        // Only the remote copy on a client that took slot 14 reports readiness to the server.
        if(!local && aiCreated == 14 && Network.isClient)
            multiplayerManager.nView.RPC("PlayerReady", RPCMode.Server, 1, playerSettings.multiplayerName, Network.player, 3);
    }   

    /// <summary>
    /// Runs only while the bot is active. The server writes the local pose and currentAction. A
    /// non-server writer sends nothing. A reader stores the values, and Update blends toward them.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
        if (isActive)
        {
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            int ca = 0;

            if (stream.isWriting)
            {
                if (Network.isServer)
                {
                    pos = transform.localPosition;
                    rot = transform.localRotation;
                    ca = currentAction;
                    stream.Serialize(ref pos);
                    stream.Serialize(ref rot);
                    stream.Serialize(ref ca);
                }

            }
            else
            {
                stream.Serialize(ref pos);
                stream.Serialize(ref rot);
                stream.Serialize(ref ca);

                currentPosition = pos;
                currentRotation = rot;
                currentAction = ca;
            }
        }
	}
	
	// Update is called once per frame
	void Update()
	{
        // A dead bot does nothing more. GetHit has already stopped it and scheduled its
        // destruction.
        if (health <= 0)
            return;

	    // A pause skips both the server and client branches below, and the muzzle timeout at the
	    // end of Update.
	    if(takeABreak > 0)
	    {
	        navAgent.Stop();
	        takeABreak -= Time.deltaTime;
	        return;
	    }else
		if (Network.isServer || local)
		{
			// Ends the hit reaction. For example, with a 0.8 s clip and a hit at t=5, the bot
			// returns to idle once Time.time passes 5.8.
			if(lastHit != -1 && Time.time - lastHit > hitTime)
			{
				lastHit = -1;
				currentAnim = 1;
			}

			if(isActive)
			{
                    // Arrival check: the path must be computed and the bot within stopping
                    // distance, and it must have no path left or be standing still. Only then does
                    // running switch to idle.
                    if (!navAgent.pathPending && currentAnim==2 && navAgent.remainingDistance <= navAgent.stoppingDistance)
                    {
                        if (!navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0f)
                        {
                            currentAnim = 1;
                        }
                    }


				//the 'rooting'
                if (currentAnim == 1 && navCheckpoint != null && !seeking)
				{
                    // Turns 10% of the way toward the checkpoint's facing each frame, so the bot
                    // eases into place.
                    transform.rotation = Quaternion.Lerp(transform.rotation, cpRotation, 0.1f);
                }

				// Scans for a target no more often than once per reactionTime.
				if(Enemy == null && !local)
				{
					shooting = false;
					if(Time.time-lastCheckForPlayers > reactionTime)
					{
						lastCheckForPlayers = Time.time;
						CheckForPlayers();
					}
				}

				if(Enemy != null && !local)
				{
					// The aim runs from eye height (1.7 above the bot) to a point 0.5 above the
					// target's position.
					Vector3 fwd = new Vector3(Enemy.position.x, Enemy.position.y+0.5f, Enemy.position.z) - new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z);
					RaycastHit hit;
					if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z),fwd, out hit, shootingDistance))
					{
						// A clear line to a Player starts the reaction timer once. The first shot
						// waits reactionTime, and seeking stops the turn back to the checkpoint.
						if(hit.transform.tag == "Player")
						{
							if(spottedTime == -1)
							{
								spottedTime = Time.time;
								lastShot = spottedTime+reactionTime;
								seeking = true;
							}
						
							shooting = true;
						}else{
							// Line of sight is blocked. A bot that was shooting reports its target
							// as lost, and the spotting timer resets.
							if(shooting)
								multiplayerManager.HideEnemy(id);
							spottedTime = -1;
							shooting = false;
						}
					}
				}

				// Non-local bots never shoot before the match has started.
				if(shooting && !local && !multiplayerManager.matchStarted)
				{
					shooting = false;
				}

				if ((shooting) && lastHit == -1)
				{
					// Rooting
					if (currentAnim == 1 || currentAnim == 3)
					{
						if (Enemy != null)
						{
							Vector3 lookPos = Enemy.position - transform.position;
							Quaternion rotation = Quaternion.LookRotation(lookPos);
							transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 0.2f);
							// Drops pitch and roll so the bot only turns around its vertical axis.
							transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
						}
					}

                    if (Time.time - spottedTime > reactionTime)
                    {
                        // Robbers stand in the idle pose while firing. Cops switch to the firing
                        // state below.
                        if (Team == Teams.ROBBER)
                            currentAnim = 1;

                        navAgent.Stop();

                        if (Time.time - lastShot > fireRate)
                        {
                            shoots++;
                            lastShot = Time.time;

                            if (!muzzleActive)
                            {
                                muzzleActive = true;
                                muzzleFlash.Play();
                                startShootingTime = Time.time;
                            }

                            // With fireRate 0.1, 1/fireRate is 10. Shot 1 only starts the flash,
                            // shots 2 to 9 each fire and roll to hit, and shot 10 ends the burst.
                            // That gives eight attempts per burst.
                            if (shoots > 1)
                            {
                                if (shoots < 1 / fireRate)
                                {
                                    // Right after a hit taken while running, the shot is not fired
                                    // and the bot drops to idle.
                                    if (Time.time - sHit > reactionTime)
                                    {
                                        if (Team == Teams.COP)
                                        {
                                            animation.CrossFade("BOT_Fire");
                                            currentAnim = 3;
                                        }

                                        if (Team == Teams.ROBBER)
                                        {
                                            animation.Stop("BOT_Fire");
                                            animation.Play("BOT_Fire");
                                        }

                                        if (playerSettings.sfxEnabled)
                                            audio.PlayOneShot(shotSound);


                                        if (Enemy != null)
                                        {
                                            //Hit enemy
                                            int shootingDistances = (int)Vector3.Distance(Enemy.position, transform.position);
                                            if (shootingDistance == 100 && shootingDistances > 20)
                                                shootingDistances = 20;
                                            if (shootingDistance == 110)
                                                shootingDistances = 50;
                                            if (shootingDistance == 90)
                                                shootingDistances = 20;
                                            if (shootingDistance == 70 && playerSettings.difficulty >= 2)
                                                shootingDistances = 30 * playerSettings.difficulty;

                                            // Integer Random.Range excludes its upper bound. At 30
                                            // units on difficulty 1 the bound is 11, so 1 comes up
                                            // 1 time in 10. On difficulty 2 the bound is 5, so the
                                            // odds are 1 in 4. For range 110 the distance is
                                            // forced to 50, giving a bound of 17, or 1 in 16. When
                                            // the bound is 1, Range returns 1, so every roll hits.
                                            if (Random.Range(1, (shootingDistances / 3 + 1) / playerSettings.difficulty) == 1)
                                            {
                                                float dmg = 10f;

                                                // Damage goes to the player who owns the target's
                                                // network view. The health check uses the settings
                                                // captured in CheckForPlayers.
                                                if (currentMpPlayerSettings.currentHealth > 0)
                                                {
                                                    multiplayerManager.DamagePlayer(Enemy.GetComponent<NetworkView>().viewID.owner, dmg);
                                                }
                                                else
                                                    if (currentMpPlayerSettings.currentHealth - dmg <= 0)
                                                    {
                                                        multiplayerManager.HideEnemy(this.id);
                                                    }

                                                Enemy = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (currentAnim != 1)
                                            animation.Stop();
                                        currentAnim = 1;
                                    }
                                }

                                // End of burst: lastShot is set one second ahead, so the next
                                // burst can start only after 1 + fireRate seconds.
                                if (shoots >= 1 / fireRate)
                                {
                                    currentAnim = 1;
                                    muzzleActive = false;
                                    startShootingTime = -1;
                                    muzzleFlash.Stop();

                                    lastShot = Time.time + 1;
                                    shoots = 0;
                                }
                            }
                        }
                    }
                }
                else //!shooting
                {
                    if (muzzleActive)
                    {
                        muzzleActive = false;
                        startShootingTime = -1;
                        muzzleFlash.Stop();
                    }
                }

				AIAnimations();

				// Running resumes the agent once its path is ready and tells clients to play the
				// run.
				if(currentAnim == 2)
				{
					if(!navAgent.pathPending)
                        navAgent.Resume();
					currentAction = 1;
				}

                if (currentAnim == 1)
                {
                    currentAction = 0;
                }

                // Set after the idle and running codes, so an active flash always wins and clients
                // replay the shots.
                if (muzzleActive)
                {
                    currentAction = 2;
                }
                
                // Search and Destroy
				if(search && Time.time-lastSearch > 3)
				{
					lastSearch = Time.time;
					GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
					foreach(GameObject p in players)
					{
						if(!p.GetComponent<PlayerController>().spectatePlayer)
						{
							navCheckpoint.transform.position = p.transform.position;
							GoToCheckpoint();
						}
					}
				}
			}
		}else{
			// Do Clientside Logic Stuff Here
			if(!local && isActive)
			{
				if(currentAction == 0)
				{
					currentAnim = 1;
				}
				
				if(currentAction == 1)
				{
					currentAnim = 2;
				}
				
				if(currentAction == 2)
				{
					if (Time.time - lastShot > fireRate)
					{
						lastShot = Time.time;
						
						if (!muzzleActive)
						{
							muzzleActive = true;
							startShootingTime = Time.time;
							muzzleFlash.Play();
						}
						
						if (Team == Teams.COP )
						{
							animation.CrossFade("BOT_Fire");
							currentAnim = 3;
						}
						
						if (Team == Teams.ROBBER )
						{
							animation.Stop("BOT_Fire");
							animation.Play("BOT_Fire");
						}



                        if (playerSettings.sfxEnabled)
                            audio.PlayOneShot(shotSound);
					}
				}else{
					if(muzzleActive)
					{
						muzzleActive = false;
						startShootingTime = -1;
						muzzleFlash.Stop();
					}
				}
				
				if(currentAction == 4)
				{
					currentAnim = 4;
				}

				// Blends 20 × deltaTime of the way toward the received pose each frame. This is
				// skipped until a first update has arrived.
				if(currentPosition != Vector3.zero)
				{
					transform.localPosition = Vector3.Lerp(transform.localPosition, currentPosition, 20 * Time.deltaTime);
					transform.localRotation = Quaternion.Lerp(transform.localRotation, currentRotation, 20 * Time.deltaTime); 
				}

				AIAnimations();
			}
		}

		// Stops any flash that has run for more than 3 seconds and returns the bot to idle. This
		// runs on both the server and client paths.
		if(startShootingTime != -1 && muzzleActive && Time.time - startShootingTime > 3)
		{
			shooting = false;
			muzzleActive = false;
			startShootingTime = -1;
			muzzleFlash.Stop ();
			currentAnim = 1;
			currentAction = 0;
		}
	}

	/// <summary>
	/// Picks the nearest enemy slot that has a clear line within shootingDistance and health above
	/// zero. Distance is measured between the two positions, not along the ray. It does not set
	/// Enemy itself: it stores that slot's settings and reports the choice to the manager. If
	/// nothing qualifies, nothing changes.
	/// </summary>
	public void CheckForPlayers()
	{
		if(Enemy == null)
		{
			int foundPlayer = -1;
			float dist = 9999999;

			for(int i=0; i<Enemies.Length; i++)
			{
				if(Enemies[i] != null)
				{
					GameObject eg = Enemies[i];
					Vector3 fwd = new Vector3(eg.transform.position.x, eg.transform.position.y+0.5f, eg.transform.position.z) - new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z);
					RaycastHit hit;
					if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z),fwd, out hit, shootingDistance))
					{
						if(hit.transform.tag == "Player" && mpPlayerSettings[i].currentHealth > 0)
						{
							float newDist = Vector3.Distance(eg.transform.position, transform.position);
							if(newDist < dist)
							{
								dist = newDist;
								foundPlayer = i;
							}
						}
					}
				}
			}

			if(foundPlayer != -1)
			{
				this.currentMpPlayerSettings = mpPlayerSettings[foundPlayer];
				multiplayerManager.SetEnemy(foundPlayer, this.id);
			}
		}
	}

	/// <summary>
	/// Idle and run clips play only when no hit reaction is active. The hit clip plays whatever
	/// lastHit is. Idle, run and hit are the only states handled here.
	/// </summary>
	void AIAnimations()
	{
		if(lastHit == -1)
		{
			if(currentAnim == 1)
			{
				animation.CrossFade("BOT_Idle");
			}
			
			if(currentAnim == 2)
			{
				animation.CrossFade("BOT_Run");
				
				if(playerSettings.sfxEnabled)
				if(Time.time - lastFootstep > footstepRate)
				{
					lastFootstep = Time.time;
					// Picks one of the footstep clips at random, at most once per footstepRate
					// seconds.
					audio.PlayOneShot(footstepSounds[Random.Range(0,footstepSounds.Length)]);
				}
			}
		}
		
		if(currentAnim == 4)
		{
			animation.CrossFade ("BOT_Hit", 0.1f);
		}
	}

	/// <summary>
	/// revtime pushes the reaction timers forward, which lengthens how long the bot is held back. A
	/// bot in the firing state takes damage without any reaction.
	/// </summary>
	public void GetHit(float damage, float revtime = 0)
	{
		health -= damage;
		
		// Play Animation
		if(health > 0)
		{
			if(currentAnim == 2)
			{
				sHit = Time.time+revtime;
			}
			
			if(currentAnim == 1 || currentAnim == 4)
			{
				lastHit = Time.time+revtime;
				animation.Stop ();
				currentAnim = 4;
				currentAction = 4;
			}
		}else{
			// A bot already dead is not counted again.
			if(currentAnim == 0)
				return;
			
			if(Team != multiplayerManager.team)
				multiplayerManager.coopKills++;
			
			currentAnim = 0;
			lastHit = -1;
			navAgent.Stop();
			GetComponent<CapsuleCollider>().enabled = false;
			GetComponent<NavMeshAgent>().enabled = false;
			animation.Play("BOT_Die");
			muzzleFlash.Stop();
			// Collider and agent are turned off first, so the body neither blocks nor moves while
			// the death clip plays. The object is destroyed 10 seconds later.
			Destroy(this.gameObject, 10);
		}
	}

    /// <summary>
    /// Clears seeking so the bot turns to the checkpoint's facing on arrival. It does nothing if
    /// there is no checkpoint.
    /// </summary>
    public void GoToCheckpoint()
    {
        if (navCheckpoint != null)
        {
            seeking = false;
            navAgent.destination = navCheckpoint.transform.position;
            currentAnim = 2;
        }
    }

	/// <summary>
	/// Fills the first empty one of the four slots and stores the player's settings at the same
	/// index. When all four slots are full the call is ignored. Adding the same player twice takes
	/// two slots.
	/// </summary>
	public void AddEnemy(GameObject enemy)
	{
		for(int i=0; i<4; i++)
		{
			if(Enemies[i] == null)
			{
				Enemies[i] = enemy;
				mpPlayerSettings[i] = enemy.GetComponent<MPPlayerSettings>();
				break;
			}
		}
	}
}
