/*
 * Blinks a UI item by switching its text colour and sprite, fields that come from the base class,
 * between an on and an off look on a timer. startAnimation starts a single blinking coroutine, and
 * the isAnimating guard stops repeated calls from stacking. stopAnimation ends it and leaves the
 * item off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnimationScriptItem : AnimationScriptBase 
{

	// Use this for initialization
    public override void Start () 
	{
        base.Start();
	}
	
	// Update is called once per frame
	private void Update () {
	
	}

    public override void startAnimation() 
	{
        if(!isAnimating)
        {
            isAnimating = true;
            // Started by name so that StopCoroutine with the same string can stop it later.
            StartCoroutine("startBlinking");
        }
    }

    public override void stopAnimation() 
	{
        if(isAnimating)
        {
            isAnimating = false;
            StopCoroutine("startBlinking");
            // The off look is restored only if blinking stopped during the on phase.
            if (on) 
			{
				if(changeTextColor)
				{
					textComponent.color = offTextRGB;
				}
				if(image != null)
				{
					image.sprite = offDefault;
				}
				on = false;
			}
        }
    }

    IEnumerator startBlinking() 
	{
        while (true) 
		{
            if (on)
			{
				setOffState();
			}
            else 
			{
				setOnState();
			}
            yield return new WaitForSeconds(interval);
        }
    }

    public override void setOnState() 
	{
		if(changeTextColor)
		{
			textComponent.color = onTextRGB;
		}

		if(image != null)
		{
			image.sprite = onDefault;
		}

        on = true;
    }

    public override void setOffState() 
	{
		if(changeTextColor)
		{
			textComponent.color = offTextRGB;
		}

		if(image != null)
		{
			image.sprite = offDefault;
		}

        on = false;
    }

}
