/*
 * Slides a submenu panel to its parent's local origin and back with DOTween, and shows or hides an
 * optional background behind it. fadeEffect adds a vertical squash during moves. ShowDialog runs
 * on every enable and records the panel's current world position as its home. Each hide slides the
 * panel back to that home, so the panel should sit off-screen when it is enabled.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationSubscreen : MonoBehaviour {

	private Vector3 defaultPosition;
	public Transform background;
	public bool fadeEffect;
	
	public void OnEnable() {

		ShowDialog();
		if(background != null)
		{
			background.gameObject.SetActive(true);
			background.transform.DOLocalMove(new Vector3(0f, 0f, 0f), 0, false).SetEase(Ease.Linear);
		}
	}
	
	/// <summary>
	/// With doNotChangeBg true, the background stays put and GameController is not told that the
	/// submenu closed. In either case the panel ends inactive once it has slid home.
	/// </summary>
	public void HidePaylines(bool doNotChangeBg = false)
	{
		if (background != null && !doNotChangeBg) 
		{
			background.transform.DOLocalMove(new Vector3(0f, 1920f, 0f), 0.1f, false).SetEase(Ease.InBack).OnComplete(delegate {
                background.gameObject.SetActive(false);
            });
		}

		transform.DOMove( defaultPosition, 0.1f, false).SetLoops(1).SetEase(Ease.Linear).OnComplete(delegate {
			if(!doNotChangeBg)
			{
				GameController.Game.onHideSubmenu();
			}
			gameObject.SetActive(false);
		});
	}


	public void HideDialogRightAndShow()
	{
		Vector3 position = defaultPosition;
		// The exit always goes to the right side, so a home x of -800 gives a target x of 800.
		position.x = System.Math.Abs(defaultPosition.x);
		if(fadeEffect)
		{
			transform.DOScaleY(0.02f, 0f);
		}
		transform.DOMove( position, 0.2f, false).SetLoops(1).SetEase(Ease.Linear).OnComplete (delegate {
			// Snapping home first lets ShowDialog record the same home position again before the
			// panel slides back in.
			transform.position = defaultPosition;
			
			ShowDialog(); //ustawia pozniej
		});
	}

	public void HideDialog()
	{
		if(fadeEffect)
		{
			transform.DOScaleY(0.02f, 0.15f).OnComplete (delegate {
				transform.DOMove( defaultPosition, 0.15f, false).SetLoops(1).SetEase(Ease.Linear);
			});
		}
		else
		{
			transform.DOMove( defaultPosition, 0.15f, false).SetLoops(1).SetEase(Ease.Linear);
			
		}
		
		if(background != null)
		{
			background.gameObject.SetActive(false);
		}
	}
	
	public void ShowDialog()
	{
		if(fadeEffect)
		{
			transform.DOScaleY(0.02f, 0f);
		}
		
		defaultPosition = transform.position;
		
		transform.DOLocalMove( new Vector3(0f, 0f, 0f), 0.25f, false).SetLoops(1).SetEase(Ease.Linear).SetDelay(0.03f).SetEase(Ease.OutBack).OnComplete(delegate {
			
			if(fadeEffect)
			{
				transform.DOScaleY(1f, 0.2f); 
			}
			
		}); //wyswietla okno
		
		if(background != null)
		{
			background.gameObject.SetActive(true);

			background.transform.DOLocalMove(new Vector3(0f, 0f, 0f), 0, false).SetEase(Ease.Linear);
		}
	}
}
