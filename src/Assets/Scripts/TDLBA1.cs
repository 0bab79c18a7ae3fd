using UnityEngine;
using UnityEngine.UI;

public class TDLBA1 : MonoBehaviour {

	public Button theButton;
}
