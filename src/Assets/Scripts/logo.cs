/*
 * Fades a red title label in and then out, and then loads the scene at build index 1.
 */
using UnityEngine;

public class logo : MonoBehaviour {

	public GUIStyle logoStyle;
	private int step;
	private float alpha;

	// Use this for initialization
	void Start () {
		alpha = 0f;
		step = 1;
	}
	
	void OnGUI () {
		logoStyle.fontSize = Screen.height/10;
		logoStyle.normal.textColor = new Color(1,0,0,alpha);
		GUI.Label(new Rect(0,0,Screen.width,Screen.height),"DraroRel Games",logoStyle);


		}

	void Update()
	{
		if(step == 1)
		{
			// Alpha rises at 0.5 per second until it reaches 2, which takes about 4 seconds. It is
			// then reset to 1 and fades to 0 over about 2 seconds.
			if(alpha < 2)
			{
			alpha += Time.deltaTime*0.5f;
			}
			else
			{
			alpha = 1;
			step = 2;
			}
		}
		else if(alpha > 0)
		{
		alpha -= Time.deltaTime*0.5f;
		}
		else
		{
		Application.LoadLevel(1);
		}
	}
}
