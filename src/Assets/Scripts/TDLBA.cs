using UnityEngine;
using UnityEngine.UI;

public class TDLBA : MonoBehaviour {

	public Button theButton;
}
