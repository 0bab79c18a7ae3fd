/*
 * The rank, name and kill texts of one leaderboard row, which removes itself by destroying its
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPlayerInfo : MonoBehaviour {

	public Text rank;
	public new Text name;
	public Text kills;

	public void DestroyPlayerRow()
	{
		Destroy(gameObject);
	}
}
