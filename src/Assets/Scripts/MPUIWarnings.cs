/*
 * Turns on the warning object at the given index, 0 to 4 by default.
 */
using UnityEngine;

public class MPUIWarnings : MonoBehaviour {

	public GameObject[] warnings = new GameObject[5];

	public void ShowWarning(int id)
	{
		warnings[id].SetActive(true);
	}
}
