/*
 * Drives one bot each frame. While a break timer runs it stands still; otherwise it picks the
 * nearest visible opponent every reactionTime, turns toward it and shoots in bursts, or else walks
 * after its leader or turns back to its checkpoint pose. Its targets are the player, found by tag
 * at Awake, and objects tagged Enemy that carry an AI. Other bots hurt it through GetHit, which
 * handles hit recovery and death. Update leaves the chosen state in currentAnim, and AIAnimations
 * plays it near the end of the frame.
 */
using UnityEngine;
using UnityEngine.AI;

public class AI : MonoBehaviour {

	public Teams Team;
	public Transform Enemy;

	public float shootingDistance = 30f;
	public AudioClip shotSound;
	public ParticleSystem muzzleFlash;
	public bool shooting = false;

	public float health = 100f;
	public float reactionTime = 0.2f;
	public float fireRate = 0.1f;

	public Transform navCheckpoint;
	public Quaternion cpRotation;
	public bool follow;
	public bool efollow;
	public bool friendly;
	public bool inactive;

	public AudioClip[] footstepSounds = new AudioClip[5];

	public float takeABreak = 0f;

	PlayerSettings playerSettings;
	Animation animation;
	AudioSource audio;
	NavMeshAgent navAgent;
	Transform player;
	PlayerStats playerStats;

	bool muzzleActive;
	float lastShot;
	int shoots;
	float startShootingTime;
	float spottedTime;
	float sHit = 0;

	// 0 dead, 1 idle, 2 run, 3 fire, 4 hit
	int currentAnim = 1;
	float lastHit;
	float hitTime;

	float footstepRate = 0.35f;
	float lastFootstep;
	float lastCheckForEnemies;

	void Awake()
	{
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if(p != null)
		{
			player = p.transform;
			playerStats = p.GetComponent<PlayerStats>();
		}
		navAgent = GetComponent<NavMeshAgent>();
		animation = GetComponent<Animation>();
		audio = GetComponent<AudioSource>();

		lastHit = -1;
		// Hit recovery lasts one play of BOT_Hit: Update returns the bot to idle once that much
		// time has passed since lastHit, where -1 means no hit is in progress.
		hitTime = animation["BOT_Hit"].length;
		spottedTime = -1f;
		lastShot = -1f;
		Enemy = null;
	}

	void Start()
	{
		if(navCheckpoint != null)
			cpRotation = navCheckpoint.rotation;
	}

	void Update()
	{
		if(health <= 0)
			return;

		// takeABreak is a number of seconds to stand still; while it runs, nothing else in Update
		// happens.
		if(takeABreak > 0)
		{
			navAgent.Stop();
			takeABreak -= Time.deltaTime;
			return;
		}

		if(lastHit != -1 && Time.time - lastHit > hitTime)
		{
			lastHit = -1;
			currentAnim = 1;
		}

		if(!navAgent.pathPending && currentAnim == 2 && navAgent.remainingDistance <= navAgent.stoppingDistance)
		{
			if(!navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0f)
			{
				currentAnim = 1;
			}
		}

		//the 'rooting'
		if(currentAnim == 1 && navCheckpoint != null && !follow && !friendly && !shooting)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, cpRotation, 0.1f);
		}

		if(inactive)
		{
			Enemy = null;
			shooting = false;
		}

		if(Enemy != null && !IsAlive(Enemy))
		{
			Enemy = null;
			spottedTime = -1;
			shooting = false;
		}

		if(Enemy == null && !inactive)
		{
			if(Time.time - lastCheckForEnemies > reactionTime)
			{
				lastCheckForEnemies = Time.time;
				CheckForEnemies();
			}
		}

		if(Enemy != null)
		{
			if(CanSee(Enemy))
			{
				if(spottedTime == -1)
				{
					spottedTime = Time.time;
					// Setting lastShot ahead delays the first burst step until reactionTime plus
					// fireRate after spotting, which is 0.3 s with the defaults.
					lastShot = spottedTime + reactionTime;
				}

				shooting = true;
			}else{
				spottedTime = -1;
				shooting = false;
				if(!efollow)
					Enemy = null;
			}
		}

		if(shooting && lastHit == -1)
		{
			// Rooting
			if(currentAnim == 1 || currentAnim == 3)
			{
				if(Enemy != null)
				{
					Vector3 lookPos = Enemy.position - transform.position;
					lookPos.y = 0;
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookPos), 0.2f);
				}
			}

			if(Time.time - spottedTime > reactionTime)
			{
				// Robbers keep the idle pose while Fire plays the shot clip directly; cops
				// cross-fade into the fire state.
				if(Team == Teams.ROBBER)
					currentAnim = 1;

				navAgent.Stop();

				if(Time.time - lastShot > fireRate)
				{
					shoots++;
					lastShot = Time.time;

					if(!muzzleActive)
					{
						muzzleActive = true;
						muzzleFlash.Play();
						startShootingTime = Time.time;
					}

					// The first step of a burst only lights the muzzle flash. With fireRate 0.1, 1
					// / fireRate is 10: steps 2 to 9 call Fire, and step 10 ends the burst and
					// pushes lastShot a second ahead, so the next burst starts at least 1.1 s
					// later.
					if(shoots > 1)
					{
						if(shoots < 1 / fireRate)
						{
							// GetHit sets sHit when the bot is hit while running; for reactionTime
							// after that moment the bot holds fire and stands idle.
							if(Time.time - sHit > reactionTime)
							{
								Fire();
							}else{
								if(currentAnim != 1)
									animation.Stop();
								currentAnim = 1;
							}
						}

						if(shoots >= 1 / fireRate)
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
		}else{
			if(muzzleActive)
			{
				muzzleActive = false;
				startShootingTime = -1;
				muzzleFlash.Stop();
			}
		}

		Follow();

		AIAnimations();

		// Stop is called during a break, while shooting and on reaching a leader, so a running bot
		// resumes here each frame.
		if(currentAnim == 2)
		{
			if(!navAgent.pathPending)
				navAgent.Resume();
		}

		if(startShootingTime != -1 && muzzleActive && Time.time - startShootingTime > 3)
		{
			shooting = false;
			muzzleActive = false;
			startShootingTime = -1;
			muzzleFlash.Stop();
			currentAnim = 1;
		}
	}

	void Fire()
	{
		if(Team == Teams.COP)
		{
			animation.CrossFade("BOT_Fire");
			currentAnim = 3;
		}

		if(Team == Teams.ROBBER)
		{
			animation.Stop("BOT_Fire");
			animation.Play("BOT_Fire");
		}

		if(playerSettings.sfxEnabled)
			audio.PlayOneShot(shotSound);

		if(Enemy != null)
		{
			//Hit enemy
			int shootingDistances = (int)Vector3.Distance(Enemy.position, transform.position);
			// This uses integer maths, and Random.Range excludes its upper bound. At 15 m with
			// difficulty 2, (5 + 1) / 2 = 3, which gives 1 or 2: a half chance. At 3 m, (1 + 1) /
			// 2 = 1, and Range(1, 1) returns 1: a sure hit.
			if(Random.Range(1, (shootingDistances / 3 + 1) / playerSettings.difficulty) == 1)
			{
				float dmg = 10f;
				if(Enemy == player)
					playerStats.GetHit(dmg);
				else
					Enemy.GetComponent<AI>().GetHit(dmg, 0f);

				// look again, and react again, before the next hit
				Enemy = null;
				spottedTime = -1;
				shooting = false;
			}
		}
	}

	// The team mate walks after the player; a follower after its enemy, an efollower after the one it lost from sight
	void Follow()
	{
		if(shooting || lastHit != -1)
			return;

		Transform leader = null;
		if(friendly)
			leader = player;
		else if(!inactive && efollow && Enemy != null)
			leader = Enemy;
		else if(!inactive && follow && !friendly && Enemy == null && Team != playerSettings.team && IsAlive(player))
			leader = player;

		if(leader == null || !leader.gameObject.activeInHierarchy)
			return;

		// Within 3 m of the leader a running bot stops; beyond that distance the destination is
		// refreshed every frame.
		if(Vector3.Distance(leader.position, transform.position) > 3f)
		{
			navAgent.destination = leader.position;
			currentAnim = 2;
		}else if(currentAnim == 2){
			navAgent.Stop();
			currentAnim = 1;
		}
	}

	// The nearest enemy in range and sight: a bot of the other team, or the player if this bot is against the player's team
	void CheckForEnemies()
	{
		// Starting high lets the player, who is checked first, win if visible; a bot replaces the
		// player only when strictly nearer.
		float dist = 9999999;

		if(player != null && Team != playerSettings.team && IsAlive(player) && CanSee(player))
		{
			dist = Vector3.Distance(player.position, transform.position);
			Enemy = player;
		}

		GameObject[] bots = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(GameObject bot in bots)
		{
			AI ai = bot.GetComponent<AI>();
			if(ai != null && ai.Team != Team && IsAlive(bot.transform) && CanSee(bot.transform))
			{
				float newDist = Vector3.Distance(bot.transform.position, transform.position);
				if(newDist < dist)
				{
					dist = newDist;
					Enemy = bot.transform;
				}
			}
		}
	}

	bool CanSee(Transform target)
	{
		// The ray runs from eye height, 1.7 m up, toward a point 0.5 m above the target's feet,
		// and counts only if the first collider it meets is on the target's own transform.
		Vector3 fwd = new Vector3(target.position.x, target.position.y+0.5f, target.position.z) - new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z);
		RaycastHit hit;
		if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y+1.7f, transform.position.z), fwd, out hit, shootingDistance))
		{
			return hit.transform == target;
		}
		return false;
	}

	bool IsAlive(Transform target)
	{
		if(target == null || !target.gameObject.activeInHierarchy)
			return false;
		if(target == player)
			return playerStats.health > 0;
		return target.GetComponent<AI>().health > 0;
	}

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
					audio.PlayOneShot(footstepSounds[Random.Range(0, footstepSounds.Length)]);
				}
			}
		}

		if(currentAnim == 4)
		{
			animation.CrossFade("BOT_Hit", 0.1f);
		}
	}

	public void GetHit(float damage, float revtime)
	{
		if(currentAnim == 0)
			return;

		health -= damage;

		// Play Animation
		if(health > 0)
		{
			// A hit does not stop a running bot; it only sets sHit, which holds its fire.
			if(currentAnim == 2)
			{
				sHit = Time.time+revtime;
			}

			if(currentAnim == 1 || currentAnim == 3 || currentAnim == 4)
			{
				lastHit = Time.time+revtime;
				animation.Stop();
				currentAnim = 4;
			}
		}else{
			// Any death of a bot not on the player's team adds to the player's kills, whichever
			// shooter dealt it.
			if(Team != playerSettings.team && playerStats != null)
				playerStats.kills++;

			currentAnim = 0;
			lastHit = -1;
			shooting = false;
			navAgent.Stop();
			GetComponent<CapsuleCollider>().enabled = false;
			navAgent.enabled = false;
			animation.Play("BOT_Die");
			muzzleFlash.Stop();
			Destroy(gameObject, 10);
		}
	}

	/// <summary>
	/// Sends a living bot back to its checkpoint; on arrival Update sets it idle and turns it to
	/// the saved rotation.
	/// </summary>
	public void GoToCheckpoint()
	{
		if(navCheckpoint != null && health > 0)
		{
			navAgent.destination = navCheckpoint.position;
			currentAnim = 2;
		}
	}
}
