/*
 * Plays a timed win celebration. The panel pops in with an elastic scale, and two gun images slide
 * in from beyond the canvas edges, fire particle bursts one after the other and slide out. The
 * panel then shrinks and disables itself. The static isAnimationWin flag stays true for the whole
 * run. The final callback re-enables the paytable and pause buttons and sets
 * GameController.canPause.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class AnimationWin : MonoBehaviour {
	
	public enum WinType
	{
		NORMAL = 0,
		GREAT,
		JACKPOT
	}
	
	public ParticleSystem winParticles;
	public RectTransform leftGun;
	public RectTransform rightGun;
	
	public AudioSource winSound;
	public AudioSource greatWinSound;
	public AudioSource jackpotSound;
	
	private ParticleSystem leftParticles;
	private ParticleSystem rightParticles;
	
	public WinType winType;
	public static bool isAnimationWin = false;
	
	void Awake () {
	
	}

	// Use this for initialization
	void Start () {
		
		leftParticles = leftGun.GetChild(0).GetComponent<ParticleSystem>();
		rightParticles = rightGun.GetChild(0).GetComponent<ParticleSystem>();
		
		transform.localScale = new Vector3(0, 0, 0);
		// Parks each gun 225 units past its canvas edge, so a canvas 1080 wide gives x = -765 and
		// 765.
		leftGun.localPosition = new Vector3(-GameController.canvasSize.x/2 - 225, 26, 0);
		rightGun.localPosition = new Vector3(GameController.canvasSize.x/2 + 225, 26, 0);
	}
	
	public void showWinGraphics()
	{
		// The object must be active here, because Unity does not start coroutines on inactive
		// objects. The sequence deactivates the object when it ends.
		StartCoroutine(showAndHide());
	}
	
	IEnumerator showAndHide()
	{
		isAnimationWin = true;
		
		Log.l("");
		leftGun.gameObject.SetActive(true);
		rightGun.gameObject.SetActive(true);
		
		transform.DOScale(1, 0.7f).SetEase(Ease.OutElastic);
        winParticles.Play();
		
		yield return new WaitForSeconds(0.1f);
		
		// A NORMAL win plays no extra sound here, only the shared win sound later.
		if(PlayerController.Data.sounds)
		{
			if(winType == WinType.GREAT)
			{
				greatWinSound.Play();
			}
			else if(winType == WinType.JACKPOT)
			{
				jackpotSound.Play();
			}
		}
		
		leftGun.DOLocalMoveX(-165, 0.25f);
		rightGun.DOLocalMoveX(165, 0.25f).SetDelay(0.15f);
		
		yield return new WaitForSeconds(0.5f);
		
		if(PlayerController.Data.sounds)
		{
				winSound.Play();
		}
		
		leftParticles.Play();
		leftGun.DOPunchAnchorPos(new Vector2(50, -50), 0.15f, 10, 1f);
		
		yield return new WaitForSeconds(0.25f);
		rightParticles.Play();
		rightGun.DOPunchAnchorPos(new Vector2(-50, -50), 0.15f, 10, 1f);
		
		// Timeline from the start: sounds and slide-in at 0.1 s, left shot at 0.6 s, right shot at
		// 0.85 s, slide-out at 1.7 s, and shrink from 1.9 s to 2.4 s.
		yield return new WaitForSeconds(0.85f);
		leftGun.DOLocalMoveX(-GameController.canvasSize.x/2 - 225, 0.5f);
		rightGun.DOLocalMoveX(GameController.canvasSize.x/2 + 225, 0.5f);
		yield return new WaitForSeconds(0.2f);
		transform.DOScale(0, 0.5f).SetEase(Ease.InElastic).OnComplete(delegate {
			leftGun.localPosition = new Vector3(-GameController.canvasSize.x/2 - 225, 26, 0);
			rightGun.localPosition = new Vector3(GameController.canvasSize.x/2 + 225, 26, 0);
			gameObject.SetActive(false);
			isAnimationWin = false;
			
			GameController.Game.paytableButton.GetComponent<AnimationScriptButton>().setOffState();
			GameController.Game.paytableButton.GetComponent<Button>().interactable = true;

			GameController.Game.pauseButton.GetComponent<AnimationScriptButton>().setOffState();
			GameController.Game.pauseButton.GetComponent<Button>().interactable = true;
			GameController.canPause = true;
		});
	}
}
