// Stand-in for Unity's UI (part of the Unity host, not rebuilt): only the members that the game's scripts call.
namespace UnityEngine.UI {

public class Image : Component {
	public Sprite sprite;
}

public class Text : Component {
	public Color color;
}

public struct SpriteState {
	public Sprite pressedSprite, disabledSprite;
}

public class Button : Component {
	public Image image;
	public SpriteState spriteState;
	public bool interactable = true;
}

public class CanvasScaler : Component {
	public float matchWidthOrHeight;
}
}
