/*
 * Persistent music player that survives scene loads. It starts the main track when scene index 2
 * loads with music enabled. Each frame it stops playback when musicEnabled is off and restarts it
 * only while scene 2 is loaded.
 */
using UnityEngine;

public class Music : MonoBehaviour 
{
	public PlayerSettings playerSettings;
	public AudioClip mainMusic;
	public AudioClip missionMusic;
	public AudioSource audioSource;
	private int clevel;

	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		audioSource = GetComponent<AudioSource>();
	}
		
	// Update is called once per frame
	void Update () 
	{
		if(!playerSettings.musicEnabled)
		{
			if(audioSource.isPlaying)
				audioSource.Stop();
		}
		else
		{
			if(!audioSource.isPlaying && clevel == 2)
				audioSource.Play();
		}
	}
	void OnLevelWasLoaded(int level)
	{
		clevel = level;
		// Every scene load stops the current track, so only scene 2 starts one again.
		audioSource.Stop();
		if(level == 2 && playerSettings.musicEnabled)
		{
			GetComponent<AudioSource>().clip = mainMusic;
			GetComponent<AudioSource>().volume = 1;
			GetComponent<AudioSource>().Play();
		}
	}
}
