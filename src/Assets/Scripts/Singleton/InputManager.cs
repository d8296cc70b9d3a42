/*
 * Wraps Unity input for numbered players. Axis and button names take a player-number suffix, and
 * each one has a gamepad form and a "Key" form. Gameplay actions read false unless
 * GameManager.State is PLAY. The pause and GUI reads skip that check, so menus and unpausing still
 * work.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {

	public static void InputCheck() {
	
	}

	public static float GetHorizontalAxis(int playerNumber) {
		// While the keyboard axis button is held, its value wins over the stick.
		if (Input.GetButton("HorizontalKey-" + playerNumber)) {
			return Input.GetAxis("HorizontalKey-" + playerNumber);
		}
		else {
			return Input.GetAxis("Horizontal-" + playerNumber);
		}
	}

	public static float GetVerticalAxis(int playerNumber) {
		if (Input.GetButton("VerticalKey-" + playerNumber)) {
			return Input.GetAxis("VerticalKey-" + playerNumber);
		}
		else {
			return Input.GetAxis("Vertical-" + playerNumber);
		}
	}

	//Action1 is a continuous action
	public static bool GetAction1Down(int playerNumber) {
		// Outside PLAY, every action reads false, so no input reaches gameplay.
		if (GameManager.State != GameState.PLAY) {
			return false;
		}

		if (Input.GetButtonDown("Action1-" + playerNumber)
		    || Input.GetButtonDown("Action1Key-" + playerNumber)) {
			return true;
		}
		return false;
	}
	
	public static bool GetAction1Up(int playerNumber) {
		if (GameManager.State != GameState.PLAY) {
			return false;
		}

		if (Input.GetButtonUp("Action1-" + playerNumber)
		    || Input.GetButtonUp("Action1Key-" + playerNumber)) {
			return true;
		}
		return false;
	}
	
	public static bool GetAction1(int playerNumber) {
		if (GameManager.State != GameState.PLAY) {
			return false;
		}

		if (Input.GetButton("Action1-" + playerNumber)
		    || Input.GetButton("Action1Key-" + playerNumber)) {
			return true;
		}
		return false;
	}

	//Action2 runs once per button press
	public static bool GetAction2Down(int playerNumber) {
		if (GameManager.State != GameState.PLAY) {
			return false;
		}

		if (Input.GetButtonDown("Action2-" + playerNumber)
		    || Input.GetButtonDown("Action2Key-" + playerNumber)) {
			return true;
		}
		return false;
	}

	public static bool GetAction3Down(int playerNumber) {
		if (GameManager.State != GameState.PLAY) {
			return false;
		}

		if (Input.GetButtonDown("Action3-" + playerNumber)
		    || Input.GetButtonDown("Action3Key-" + playerNumber)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// There is no State check here, so pressing Start can also resume from PAUSED.
	/// </summary>
	public static bool GetPauseDown(int playerNumber) {
		if (Input.GetButtonDown("Start-" + playerNumber)
		    || Input.GetButtonDown("StartKey-" + playerNumber)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks player 1's keys, then player 2's keys, as raw values. After that it uses stick 1 if
	/// it is past 0.1, and otherwise stick 2.
	/// </summary>
	public static float GetGUIAxis() {
		if (Input.GetButton("VerticalKey-1")) {
			return Input.GetAxisRaw("VerticalKey-1");
		}
		else if (Input.GetButton("VerticalKey-2")) {
			return Input.GetAxisRaw("VerticalKey-2");
		}
		else {
			if (Mathf.Abs(Input.GetAxis("Vertical-1")) > 0.1f) {
				return Input.GetAxis("Vertical-1");
			}
			return Input.GetAxis("Vertical-2");
		}
	}

	/// <summary>
	/// Confirms a menu choice from either player's action button or Start button.
	/// </summary>
	public static bool GetGUI1Down() {
		if (Input.GetButtonDown("Action1-1")
		    || Input.GetButtonDown("Action1Key-1")
		    || Input.GetButtonDown("Action1-2")
		    || Input.GetButtonDown("Action1Key-2")
		    || GetPauseDown(1)
		    || GetPauseDown(2)) {
			return true;
		}
		return false;
	}
}
