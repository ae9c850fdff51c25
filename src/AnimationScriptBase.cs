using UnityEngine;
using UnityEngine.UI;

public abstract class AnimationScriptBase : MonoBehaviour {

	public bool isAnimating = false;
	public bool on = false;
	public Image image;
	public Sprite onDefault;
	public Sprite offDefault;
	public float interval = 0.25f;
	public bool changeTextColor = false;
	public Text textComponent;
	public Color onTextRGB;
	public Color offTextRGB;

	public virtual void Start () {
		if(image == null)
		{
			image = GetComponent<Image>();
		}
	}

	public abstract void startAnimation();
	public abstract void stopAnimation();
	public abstract void setOnState();
	public abstract void setOffState();
}
