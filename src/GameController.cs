using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

	public static GameController Game;
	public static Vector2 canvasSize;
	public static bool canPause = true;
	public static bool TUTORIAL_ON = false;
	public static int tutorialState = 0;
	public static System.Random random = new System.Random();
	public static float pauseTime = 0.0f;
	public static float wholePauseTime = 0.0f;
	public static float startSpinTime = 0.0f;
	public static GameState currentState = GameState.IDLE;
	public static GameState previousState = GameState.IDLE;
	public static bool[] holdStates = new bool[3];

	public GameObject paytableButton;
	public GameObject pauseButton;
	public GameObject paytablePaylinesWindow;
	public GameBarsController gameBarsController;
	public AnimationWin animationWin;

	public int CURRENT_WIN_MULTIPLIER = 0; //one coin a line
	public int CURRENT_WIN_MAX_SINGLE_MUL = 0;

	//sits on the canvas
	void Awake () {
		Game = this;
		Rect canvasRect = GetComponent<RectTransform>().rect;
		canvasSize = new Vector2(canvasRect.width, canvasRect.height);
	}

	public static void changeGameState(GameState state) {
		previousState = currentState;
		currentState = state;

		if (state == GameState.SPINNING_FINISHED) {
			Game.onSpinFinished();
		}
	}

	//evaluates the stopped reels once
	private void onSpinFinished() {
		CURRENT_WIN_MULTIPLIER = 0;
		CURRENT_WIN_MAX_SINGLE_MUL = 0;
		if (PlayerController.Data.numberOfFreeSpins > 0) {
			PlayerController.Data.numberOfFreeSpins--;
		}

		gameBarsController.checkAllPatterns();
		gameBarsController.checkForScatter();
		gameBarsController.checkForChests();

		if (CURRENT_WIN_MULTIPLIER > 0) {
			animationWin.gameObject.SetActive(true);
			if (CURRENT_WIN_MAX_SINGLE_MUL == 1000) {
				animationWin.winType = AnimationWin.WinType.JACKPOT;
			} else if (CURRENT_WIN_MAX_SINGLE_MUL >= 50) {
				animationWin.winType = AnimationWin.WinType.GREAT;
			} else {
				animationWin.winType = AnimationWin.WinType.NORMAL;
			}

			paytableButton.GetComponent<AnimationScriptButton>().setOnState();
			paytableButton.GetComponent<Button>().interactable = false;
			pauseButton.GetComponent<AnimationScriptButton>().setOnState();
			pauseButton.GetComponent<Button>().interactable = false;
			canPause = false;

			animationWin.showWinGraphics(); //gives the buttons back at its end
		} else {
			canPause = true;
		}
	}

	public void doubleWin() {
		CURRENT_WIN_MULTIPLIER *= 2;
	}

	public void removeWinCoins() {
		CURRENT_WIN_MULTIPLIER = 0;
	}

	public void setNumberOfFreeSpins(int numberOfFreeSpins) {
		PlayerController.Data.numberOfFreeSpins = numberOfFreeSpins;
	}

	//paytable and pause buttons
	public void onShowSubmenu(GameObject submenu) {
		if (!canPause) {
			return;
		}
		pauseTime = Time.time;
		changeGameState(submenu == paytablePaylinesWindow ? GameState.PAYTABLE : GameState.MENU);
		submenu.SetActive(true);
	}

	public void onHideSubmenu() {
		wholePauseTime += Time.time - pauseTime;
		currentState = previousState;
	}
}
