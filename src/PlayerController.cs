using UnityEngine;

public class PlayerController : MonoBehaviour {

	public class PlayerData {
		public bool sounds = true;
		public int numberOfFreeSpins = 0;
		public int lines = 0;
	}

	public static PlayerController Player;
	public static PlayerData Data = new PlayerData();

	void Awake () {
		Player = this;
	}

	public void selectedLines(int lines) {
		Data.lines = lines;
	}
}
