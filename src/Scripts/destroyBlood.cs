using UnityEngine;

public class destroyBlood : MonoBehaviour {

	public AudioSource audio;
	public PlayerSettings playerSettings;
	
	public float destroyTime = .5f;
	
	// Use this for initialization
	void Start () {
	
		// Settings are looked up only when an AudioSource is assigned.
		if(audio != null){
			playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
			if(!playerSettings.sfxEnabled){
				audio.enabled = false;	
			} else{
				audio.Play();	
			}
		}
		
		// Runs whether or not sound played; the default lifetime is 0.5 s.
		Destroy(gameObject,destroyTime);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
