using UnityEngine;

public class PlayerController : MonoBehaviour {

	public AI teamAI;
	public PlayerHud playerHud;
	public float showFlash;
	public bool spectatePlayer;
}
