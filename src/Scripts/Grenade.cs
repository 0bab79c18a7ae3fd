/*
 * Runs a thrown grenade's timed fuse and its blast: type 1 deals damage that falls off with
 * distance, and type 2 blinds players and stalls enemies. When the fuse runs out, Explode spawns
 * the effects and casts a line-of-sight ray to each tagged player and enemy before it removes the
 * grenade. In multiplayer, the owning peer streams position and rotation, other peers smooth
 * toward them, and damage is only sent from the owner or the server.
 */
using UnityEngine;

public class Grenade : MonoBehaviour {
	public Transform explosionPrefab;
	public AudioSource audio;
	public AudioClip collideSound;
	public AudioClip stunSound;
	public bool multiplayer;
	public MultiplayerManager multiplayerManager;
	NetworkView nView;
	public Transform grenadeSmoke;
	
	public int type = 1;
	
	float lifeTime = 4f;
	
	private Vector3 currentPosition = Vector3.zero;
	private Quaternion currentRotation = Quaternion.identity;
	
	void Start () {
		nView = GetComponent<NetworkView>();
		// Explode and OnCollisionEnter read settings from this manager, so an object tagged
		// "Multiplayer Manager" must exist when the grenade starts.
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
	}
	
	void Update () {
		if(multiplayer){
			
			if(!nView.isMine){
				// Peers that don't own the grenade ease toward the last pose received in
				// OnSerializeNetworkView, closing about 10×deltaTime of the gap each frame.
				transform.position = Vector3.Lerp(transform.position, currentPosition, 10f*Time.deltaTime);
				transform.rotation = Quaternion.Lerp(transform.rotation, currentRotation, 10f*Time.deltaTime);
			}
			
		}
	}
	
	void FixedUpdate () {
		if(lifeTime > 0){
			// The fuse counts down by a fixed 0.02 per physics step rather than by
			// Time.fixedDeltaTime, so a lifeTime of 4 lasts 200 steps. Because the check sits
			// inside the lifeTime > 0 branch, Explode runs only once.
			lifeTime -= 0.02f;
			if(lifeTime <= 0){
				Explode();	
			}
		}
	}
	
	void Explode () {
		Transform particle = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		if(type == 1 && multiplayerManager.playerSettings.graphicsLevel != 1){
			Instantiate(grenadeSmoke, transform.position, Quaternion.identity);
		}
		
		// The mask holds every layer except 13, so the line-of-sight rays pass through objects on
		// that layer.
		int backgroundLayer = 1 << 13; 
		backgroundLayer = ~backgroundLayer;
		
		GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
		foreach(GameObject player in players){
			Vector3 groundedPosition = player.transform.position;
			groundedPosition.y += 0.5f;
			// The ray starts 1.7 above the grenade and aims 0.5 above the target's position. The
			// target counts only if the first collider the ray hits is tagged Player.
			Vector3 targetPosition = groundedPosition-(new Vector3(transform.position.x,transform.position.y+1.7f,transform.position.z));
			
			RaycastHit hit;
			if (Physics.Raycast(new Vector3(transform.position.x,transform.position.y+1.7f,transform.position.z), targetPosition, out hit,Mathf.Infinity,backgroundLayer)){
				if(hit.transform.tag == "Player"){
					float distance = Vector3.Distance(transform.position, player.transform.position);
				
					if(type == 1 && distance < 12f){
						if(!multiplayer){
							// Damage is 130 minus 10 per unit of distance. At distance 5 this
							// gives 80, and just under 12 it gives about 10.
							player.GetComponent<PlayerStats>().GetHit(130f-(distance/10f*100f));
						}
						
						// Only the peer that owns the grenade reports damage, so each hit is sent
						// once. Targets with no health left are skipped.
						if(multiplayer && nView.isMine){
							MPPlayerSettings mpPlayerSettings = hit.transform.GetComponent<MPPlayerSettings>();
							if(mpPlayerSettings.currentHealth > 0){
								multiplayerManager.DamageTDMPlayer(Network.player, mpPlayerSettings.nView.viewID, (130f-(distance/10f*100f)));
							}
						}
					}
				
					if(type == 2){
						Vector3 heading = transform.position - player.transform.position;
						Vector3 forward = player.transform.forward;
						// This is the angle between the player's facing and the direction to the
						// grenade. For example, at 60° the flash is 15−10 = 5. A player facing
						// away is flashed only within 3 units.
						float angle = Vector3.Angle(heading, forward);
						float amount = 0;
						if(angle < 20){
							amount = 8;	
						} else if(angle < 90){
							amount = 15f-(10f*angle/60f);	
						} else if(distance < 3){
							amount = 3;	
						}
						
						if(amount > 0){
							if(!multiplayer){
								player.GetComponent<PlayerController>().showFlash = amount;
								AudioSource audio = particle.GetComponent<AudioSource>();
								audio.pitch = 1;
								// A spatialBlend of 0 plays the stun sound as 2D through the
								// explosion's source, so its volume does not depend on where it is
								// heard.
								audio.spatialBlend = 0;
								if(multiplayerManager.playerSettings.sfxEnabled){
									audio.PlayOneShot(stunSound);
								}
								
							}
							
							if(multiplayer){
								// In multiplayer, only the locally owned player gets the flash and
								// sound.
								if(player.GetComponent<NetworkView>().isMine){
									player.GetComponent<PlayerController>().showFlash = amount;
									AudioSource audio = particle.GetComponent<AudioSource>();
									audio.pitch = 1;
									audio.spatialBlend = 0;
									if(multiplayerManager.playerSettings.sfxEnabled){
										audio.PlayOneShot(stunSound);
									}
								}
							}
						}
					}
				}
			}
		}
		
		// Enemies are handled only in single player or on the server. The server applies hits
		// itself and then relays them to the other peers through the DamageAI RPC.
		if(!multiplayer || (multiplayer && Network.isServer)){
			GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");	
			foreach(GameObject enemy in enemies){
				Vector3 groundedPosition = enemy.transform.position;
				groundedPosition.y += 0.5f;
				Vector3 targetPosition = groundedPosition-(new Vector3(transform.position.x,transform.position.y+1.7f,transform.position.z));
				
				RaycastHit hit;
				if (Physics.Raycast(new Vector3(transform.position.x,transform.position.y+1.7f,transform.position.z), targetPosition, out hit,Mathf.Infinity,backgroundLayer)){
					if(hit.transform.tag == "Enemy"){
						float distance = Vector3.Distance(transform.position, enemy.transform.position);
						if(type == 1 && distance < 12f){
							if(!multiplayer){
								AI enemyScript = enemy.GetComponent<AI>();
								// The team check skips enemies on the local player's team.
								if(multiplayerManager.playerSettings.team != enemyScript.Team){
									enemyScript.GetHit((130f-(distance/10f*100f)),0f);
								}
							}
							if(multiplayer){
								MPAI enemyScript = enemy.GetComponent<MPAI>();
								if(multiplayerManager.team != enemyScript.Team){
									enemyScript.GetHit((130f-(distance/10f*100f)),0f);
									multiplayerManager.nView.RPC("DamageAI",RPCMode.Others,enemyScript.id,(130f-(distance/10f*100f)),0f);
								}
							}
						}
				
						if(type == 2){
							Vector3 heading = transform.position - enemy.transform.position;
							Vector3 forward = enemy.transform.forward;
							float angle = Vector3.Angle(heading, forward);
							float amount = 0;
							// Enemies use a coarser rule than players: 8 if they face within 90°
							// of the grenade, otherwise 4.
							if(angle < 90){
								amount = 8;	
							} else{
								amount = 4;	
							}
							if(amount > 0){
								if(!multiplayer){
									AI enemyScript = enemy.GetComponent<AI>();
									if(multiplayerManager.playerSettings.team != enemyScript.Team){
										enemyScript.takeABreak = amount;
									}
								}
								if(multiplayer){
									MPAI enemyScript = enemy.GetComponent<MPAI>();
									if(multiplayerManager.team != enemyScript.Team){
										enemyScript.takeABreak = amount;
									}
								}
							}
						}
					}
				}
			}
		}
		
		if(!multiplayer){
			Destroy(gameObject);
		} else{
			// The owner clears the buffered RPCs in the group that matches the grenade type before
			// the object is destroyed.
			if(nView.isMine){
				if(type == 1){
					Network.RemoveRPCsInGroup(multiplayerManager.grenadeGroup);
				}
				if(type == 2){
					Network.RemoveRPCsInGroup(multiplayerManager.stunGroup);
				}
			}
			Destroy(gameObject);
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if(multiplayerManager.playerSettings.sfxEnabled){
			audio.PlayOneShot(collideSound);
		}
    }
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
		Vector3 syncPosition = Vector3.zero;
		Quaternion syncRotation = Quaternion.identity;
		// The writer and the reader must serialize position and then rotation in the same order,
		// or the received values get mixed up.
		if(stream.isWriting){
			syncPosition = transform.position;
			syncRotation = transform.rotation;
			stream.Serialize(ref syncPosition);
			stream.Serialize(ref syncRotation);
		} else{
			stream.Serialize(ref syncPosition);
			stream.Serialize(ref syncRotation);
			
			currentPosition = syncPosition;
			currentRotation = syncRotation;
		}
	}
}
