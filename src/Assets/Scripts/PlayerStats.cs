using UnityEngine;

public class PlayerStats : MonoBehaviour {

	public int kills;
	public int maxKills;
	public bool missionPassed;
	public PlayerController playerController;

	public void GetHit(float damage)
	{
	}
}
