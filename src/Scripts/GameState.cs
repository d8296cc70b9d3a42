/*
 * Enums naming the game's modes, states, menu screens, powerups, transitions and win conditions.
 */
using UnityEngine;

public enum GameMode {
	VS, ADVENTURE
}

public enum GameState {
	MENU, PLAY, PLAYEND, PAUSED, DEMOEND
}

public enum MenuState {
	MAIN, SUB1, SUB2, DEMOEND
}

/// <summary>
/// NONE is 0, and values cast to int index each player's powerup array.
/// </summary>
public enum PowerupName {
	NONE, INVINCIBILITY, SPEED, BOMB, SUPERTETHER, SEED
}

public enum TransitionState {
	IN, OUT, NEUTRAL
}

public enum WinCondition {
	POINTS, ELIMINATION, SURVIVAL, LIGHT, OCCUPY, MAINTAIN
}
