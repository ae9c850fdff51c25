//the on/off look of the paytable and pause buttons: the item's on, off and blinking, through the base
public class AnimationScriptButton : AnimationScriptItem {
}
