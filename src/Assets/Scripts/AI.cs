using UnityEngine;

public class AI : MonoBehaviour {

	public Teams Team;
	public Transform Enemy;
	public AudioClip shotSound;
	public bool shooting = false;
	public float health = 100f;
	public float reactionTime = 0.2f;
	public Transform navCheckpoint;
	public Quaternion cpRotation;
	public bool follow;
	public bool efollow;
	public bool friendly;
	public bool inactive;
	public float takeABreak = 0f;

	public void GetHit(float damage, float revtime)
	{
	}

	public void GoToCheckpoint()
	{
	}
}
