/*
 * Shows bigInfo in the big text while its countdown timer is positive, and clears the text
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHud : MonoBehaviour {

	public Text bigInfoText;
	public string bigInfo;
	public float bigInfoT;

	void Update ()
	{
		if(bigInfoT > 0)
			bigInfoT -= Time.deltaTime;
		if(bigInfoT > 0)
			bigInfoText.text = bigInfo;
		else
			bigInfoText.text = string.Empty;
	}
}
