using UnityEngine;
using System.Collections;
using DigitalRuby.FastLineRenderer;

public class AnimationPaylines : MonoBehaviour {

	public float interval = 0.3f;

	public void startAnimatePaylines() {
		stopAnimatePaylines();
		StartCoroutine("blinkPaylines");
	}

	public void stopAnimatePaylines() {
		StopCoroutine("blinkPaylines");
		showPaylines(true);
	}

	void OnDisable() {
		stopAnimatePaylines();
	}

	IEnumerator blinkPaylines() {
		var shown = true;
		while (true) {
			yield return new WaitForSeconds(interval);
			shown = !shown;
			showPaylines(shown);
		}
	}

	private void showPaylines(bool shown) {
		foreach (MeshRenderer r in GetComponent<FastLineRenderer>().getRenderers()) {
			r.enabled = shown;
		}
	}
}
