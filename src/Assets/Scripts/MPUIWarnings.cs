using UnityEngine;

public class MPUIWarnings : MonoBehaviour {

	public GameObject[] warnings = new GameObject[5];

	public void ShowWarning(int id)
	{
		warnings[id].SetActive(true);
	}

	// Called by the OK button of the warning's panel
	public void HideWarning(int id)
	{
		warnings[id].SetActive(false);
	}
}
