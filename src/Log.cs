using UnityEngine;

public static class Log {

	public static void l(string message) {
		Debug.Log(message);
	}
}
