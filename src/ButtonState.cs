/// <summary>
/// Six button states, numbered 0 to 5 in the order they are declared.
/// </summary>
public enum ButtonState {
	BET,
	COLLECT,
	STOP,
	ERROR,
	HAS_FREE_SPINS,
	IDLE
}
