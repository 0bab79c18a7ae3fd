/*
 * Shows a loading overlay while showLoading is true. Update switches the loadingSc2 object on or
 * off only when the flag changes, using loadingOn to remember the last state, and OnGUI draws
 * loadingSc1 in the centre of the screen.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	public MultiplayerManager multiplayerManager;
	public Texture2D loadingSc1;
	public GameObject loadingSc2;
	public bool showLoading;
	private bool loadingOn;

	void Start () 
	{
				multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
	}
	
	void Update () 
	{
	if(showLoading)
	{
	if(!loadingOn)
	{
	loadingOn = true;
	loadingSc2.SetActive(true);
	}
	}
		else
		{
		if(loadingOn)
		{
		loadingOn = false;
		loadingSc2.SetActive(false);
		}
		}

	}
	void OnGUI()
	{
	if(showLoading)
	{
	// For example, a 1920-wide screen and a 256-wide texture give x = 960 - 128 = 832.
	GUI.DrawTexture(new Rect(Screen.width /2 - loadingSc1.width /2,Screen.height /2 - loadingSc1.height /2,loadingSc1.width,loadingSc1.height),loadingSc1);
	}
	}
}
