/*
 * Holds a UI Button reference; the jewelry store builder assigns it on the steal button.
 */
using UnityEngine;
using UnityEngine.UI;

public class JewelryPrompt : MonoBehaviour {

	public Button theButton;
}
