/*
 * In Awake, sets the CanvasScaler to match width or height by comparing the main camera's aspect
 * with 9:16.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasResizer : MonoBehaviour {

	private CanvasScaler cs;

	void Awake()
	{
		cs = GetComponent<CanvasScaler>();
		Debug.Log(Camera.main.aspect + " asdf " + 9f/16f + " a " + 1080f/2220f);
		if (Camera.main.aspect < 9f/16f)
		{
			cs.matchWidthOrHeight = 0f; //narrower than 9:16: match width
		} else {
			cs.matchWidthOrHeight = 1f; //match height
		}
	}
}
