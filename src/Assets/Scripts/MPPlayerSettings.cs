/*
 * Holds a networked player's health, 100 at start, and its NetworkView, taken from the object if
 * unset.
 */
using UnityEngine;

public class MPPlayerSettings : MonoBehaviour {

	public float currentHealth = 100;
	public NetworkView nView;

	void Awake ()
	{
		if(nView == null)
			nView = GetComponent<NetworkView>();
	}
}
