using UnityEngine;

public class TriggerScript : MonoBehaviour {

	public bool triggered = false;

	void OnTriggerEnter2D(Collider2D other) {
		triggered = true;
	}

	void OnTriggerExit2D(Collider2D other) {
		triggered = false;
	}
}
