using UnityEngine;

public class PlayerController : MonoBehaviour {

	public AI teamAI;
	public PlayerHud playerHud;
	public float showFlash;
	public bool spectatePlayer;
	public Texture2D flashTexture;

	void Update ()
	{
		if(showFlash > 0)
			showFlash -= Time.deltaTime;
	}

	void OnGUI ()
	{
		// the stun grenade's white flash, fading out over its last second
		if(showFlash > 0)
		{
			GUI.color = new Color(1f, 1f, 1f, Mathf.Clamp01(showFlash));
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), flashTexture);
			GUI.color = Color.white;
		}
	}
}
