using UnityEngine;

public class ItemDefinition : MonoBehaviour {

	public enum ItemType {
		WILD,
		BAR3,
		BAR2,
		BAR1,
		CHERRY,
		PINEAPPLE,
		LEMON,
		PLUM,
		MELON,
		SCATTER,
		CHEST,
		ANY_BAR_TYPE
	}

	public ItemType type;
	public int probability = 100; //0-100: the chance that a drawn item is kept
}
