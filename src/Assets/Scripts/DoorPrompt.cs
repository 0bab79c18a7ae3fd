/*
 * Holds a UI Button reference; the bet robbery builder assigns it on the crack button.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoorPrompt : MonoBehaviour {

	public Button theButton;
}
