/*
 * Runs a red-or-black guessing card. ShowCard draws a face and plays a squeeze-and-flip sequence.
 * When it finishes, OnAnimationShowComplete settles the result through doubleWin or
 * removeWinCoins, shows the face and schedules hideCard, which turns the card back over.
 * cardVisible blocks new guesses and the wobble until the card back is fully restored.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class Card : MonoBehaviour {
	
	private System.Random random;
	private Sprite defaultCardSprite;
	private Image cardImage;
	public AudioSource flipSound;
	public AudioSource loseSound;
	public Transform noWinSmile;
	/// <summary>
	/// Index 0 is the card back, and the drawn id is used directly as an index, so the faces occupy
	/// 1 to 27.
	/// </summary>
	[SerializeField]
	private Sprite[] cardSprite = new Sprite[28];
	
	/// <summary>
	/// Each pair is a half-open range [start, end): black is 1 to 13 and red is 14 to 26. Only the
	/// first joker value, 27, is checked.
	/// </summary>
	private int[] blackCards = new int[] { 1, 14 };
	private int[] redCards = new int[] { 14, 27 };
	private int[] jokerCard = new int[] { 27, 28 };
	private int cardID; 
	public bool cardVisible = false;
	private bool guessedBlack = false;
	
	// Use this for initialization
	void Awake () {
		noWinSmile.localScale = new Vector3(0, 0, 0);
	}

	// Use this for initialization
	void Start () {

		random = new System.Random();
		defaultCardSprite = cardSprite[0];
		cardImage = GetComponent<Image>();
		cardImage.sprite = defaultCardSprite;
	}
	
	//losowe od 1-28 czyli red, black, joker (28 czarna karta)
	private int getRandomCard()
	{
		// The upper bound is exclusive, so this returns 1 to 27.
		return random.Next(1, 28);
	}
	
	public void warpCard()
	{
		if(cardVisible)
		{
			return;
		}
		transform.DOScale(new Vector3(0.80f, 1.20f, 1), 0.20f).SetEase(Ease.Linear).OnComplete(delegate {
			// Rewinding restores the scale the transform had before the wobble.
			transform.DORewind(true);
		});
	}
	
	public void ShowCard(bool black)
	{
		if(cardVisible)
		{
			return;
		}
		
		guessedBlack = black;
		cardVisible = true;
		
		// In this tutorial step the card is drawn from the guessed colour's range, so the guess
		// always wins.
		if(GameController.TUTORIAL_ON && GameController.tutorialState == 10)
		{
			Log.l("Tutorial guess");
			if(guessedBlack)
			{
				cardID = random.Next(blackCards[0], blackCards[1]);
			}
			else
			{
				cardID = random.Next(redCards[0], redCards[1]);
			}
		}
		else
		{
			cardID = getRandomCard();
		}
		
		flipSound.Play();
		
		Sequence mySequence = DOTween.Sequence();
		mySequence.Insert(0f,
		                  transform.DOScaleX(0, 0.15f).SetLoops(1).SetEase(Ease.Linear)
		                  );
		mySequence.Join(transform.DOScaleY(1.25f, 0.2f).SetLoops(1));
		mySequence.Insert(0.15f,
		                  transform.DOScaleX(1.25f, 0.15f).SetLoops(1).SetEase(Ease.Linear)
		                  );
		// The face is swapped in only when this third squeeze ends at 0.45 s, while the card is
		// edge-on.
		mySequence.Insert(0.3f,
		          transform.DOScaleX(0, 0.15f).SetLoops(1).SetEase(Ease.Linear).OnComplete (OnAnimationShowComplete)
		          );
	}
	
	public void OnAnimationShowComplete()
	{
		//27 : joker
		//1-14 : black
		//14-27 : red
		if(cardID == jokerCard[0])
		{
			Log.l("Guessed card. JOKER!! WIN");
			GameController.Game.doubleWin();
			StartCoroutine(hideCardDelay());
		}
		else if(guessedBlack && cardID >= blackCards[0] && cardID < blackCards[1])
		{
			Log.l("Guessed black and WIN");
			GameController.Game.doubleWin();
			StartCoroutine(hideCardDelay());
		}
		else if(!guessedBlack && cardID >= redCards[0] && cardID < redCards[1])
		{
			Log.l("Guessed red and WIN");
			GameController.Game.doubleWin();
			StartCoroutine(hideCardDelay());
		}
		else
		{
			//wrong card - remove win
			noWinSmile.DOMoveY(-2f, 0.4f);
			noWinSmile.DOScale(1f, 0.4f).OnComplete(delegate {
				noWinSmile.DOShakePosition(0.5f, 18, 25, 90, false, true);
			});
			GameController.Game.removeWinCoins();
			StartCoroutine(hideCardDelayLose());
		}
		
		cardImage.sprite = cardSprite[cardID];
		transform.DOScaleX(1.25f, 0.2f).SetLoops(1).SetEase(Ease.Linear);
	}
	
	IEnumerator hideCardDelayLose()
	{
		// The lose sound plays 0.4 s in, and the card hides 1.5 s after the result, as it does
		// after a win.
		yield return new WaitForSeconds(0.4f);
		loseSound.Play();
		yield return new WaitForSeconds(1.1f);
		noWinSmile.DOScale(0f, 0.3f);
		noWinSmile.DOMoveY(-3.4791667f, 0.3f);
		hideCard();
	}
	
	IEnumerator hideCardDelay()
	{
		yield return new WaitForSeconds(1.5f);
		hideCard();
	}

	public void hideCard()
	{
		if(!cardVisible)
		{
			return;
		}
		
		transform.DOScaleX(0, 0.3f).SetLoops(1).OnComplete(onAnimationHideComplete);
	}
	
	public void onAnimationHideComplete()
	{
		cardImage.sprite = cardSprite[0];
		transform.DOScaleY(1f, 0.2f).SetLoops(1).SetEase(Ease.Linear);
		transform.DOScaleX(1f, 0.2f).SetLoops(1).SetEase(Ease.Linear).OnComplete(delegate {
			// cardVisible is cleared only when this tween finishes, so ShowCard stays blocked
			// until then.
			cardVisible = false;
		});
	}
}
