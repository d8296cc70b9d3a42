/*
 * Draws every screen of the game's immediate-mode GUI and drives menu navigation from controller
 * input. Update reads each player's horizontal axis during character select, and reads the GUI
 * axis to move activeButton through the list that GetElements picks from GameManager.State and the
 * static State. A GUI1 press passes the highlighted label to MenuAction. OnGUI calls one Draw
 * method per game state, each highlighting the entry at activeButton, and then covers the screen
 * with black at alpha fadeValue, which the Fade coroutine animates. MenuAction changes State,
 * starts the game, or schedules SwitchState, which updates GameManager.State one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour {
	public GUIStyle activeStyle;
	public GUIStyle bodyStyle;
	public GUIStyle titleStyle;
	public GUIStyle centeredStyle;
	public GUIStyle headerStyle;
	public GUIStyle buttonStyle;
	public GUIStyle alphaStyle;

	public Texture2D[] powerupTextures;
	public Texture2D[] powerupHUD;
	public Texture2D logo;
	public Texture2D evteria;
	public Texture2D black;
	public Texture2D transparent;
	public Texture2D arrow;
	public Texture2D endDemoImage;

	/// <summary>
	/// Index 0 is player 1 and index 1 is player 2; "1" or "2" names the model picked and "NULL"
	/// means no pick. START only proceeds when neither entry is "NULL".
	/// </summary>
	private string[] characterSelections = {"NULL","NULL"};

	/// <summary>
	/// Update sets this every frame, so the blinking arrow in DrawPlayGUI can only appear after the
	/// first Update has run.
	/// </summary>
	private bool showArrow=false;

	/// <summary>
	/// These strings are both the on-screen text and the keys matched in MenuAction, so renaming an
	/// entry needs the matching case changed there.
	/// </summary>
	private static string[] mainMenuElements = {"PLAY","QUIT"};
	private static string[] characterSelectElements = {"START"};
	private static string[] pauseMenuElements = {"RESUME","MENU","QUIT"};
	private static string[] playEndMenuElements = {"RESTART","MENU","QUIT"};
	private static string[] endDemoMenuElements = {"MENU","QUIT"};

	/// <summary>
	/// Alpha of the black overlay drawn last in OnGUI, where 1 is fully black. Starting at 1 makes
	/// Fade choose the fade-in direction.
	/// </summary>
	private float fadeValue = 1.0f;
	private bool axisActive = false;  //used to have single button presses on joystick movement

	/// <summary>
	/// Index into the list GetElements returns. It is static, so every instance shares it along
	/// with State.
	/// </summary>
	private static int activeButton = 0;
	
	private static MenuState state;

	/// <summary>
	/// Assigning MAIN, SUB1, SUB2 or DEMOEND moves the highlight back to the first entry. Any other
	/// value keeps the current index.
	/// </summary>
	public static MenuState State {
		get {return state;}
		set {
			state = value;
			switch (state) {
			case MenuState.MAIN: activeButton = 0; break;
			case MenuState.SUB1: activeButton = 0; break;
			case MenuState.SUB2: activeButton = 0; break;
			case MenuState.DEMOEND: activeButton = 0; break;
			}
		}
	}

	/// <summary>
	/// Resets the highlight and starts the fade in from black.
	/// </summary>
	private void Start () {
		activeButton = 0;
		StartCoroutine("Fade");
	}

	private void Update () {
		// For each player, left below -0.1 claims model 1 and right above 0.1 claims model 2. A
		// claim needs no current pick and the other player not holding that model. Pushing away
		// from a held pick clears it. This is polled every frame without axisActive, so holding
		// right from "1" clears to "NULL" on one frame and picks "2" on the next.
		if (GameManager.State == GameState.MENU && State == MenuState.SUB1) {
			if (InputManager.GetHorizontalAxis(1) < -0.1f) {
				if (characterSelections[0]=="NULL" && characterSelections[1]!="1") {
					characterSelections[0]="1";
					// Sets HeadOpen on the chosen model and resets any pending HeadClose so it
					// cannot fire afterwards. The other model closes unless the other player holds
					// it.
					GameObject.Find("PlayerModel1").GetComponent<Animator>().SetTrigger("HeadOpen");
					GameObject.Find("PlayerModel1").GetComponent<Animator>().ResetTrigger("HeadClose");
					if (characterSelections[1]!="2") {GameObject.Find("PlayerModel2").GetComponent<Animator>().SetTrigger("HeadClose");GameObject.Find("PlayerModel2").GetComponent<Animator>().ResetTrigger("HeadOpen");}
				}
				else if (characterSelections[0]=="2") {characterSelections[0]="NULL";}
			}
			else if (InputManager.GetHorizontalAxis(1) > 0.1f) {
				if (characterSelections[0]=="NULL" && characterSelections[1]!="2") {
					characterSelections[0]="2";
					GameObject.Find("PlayerModel2").GetComponent<Animator>().SetTrigger("HeadOpen");
					GameObject.Find("PlayerModel2").GetComponent<Animator>().ResetTrigger("HeadClose");
					if (characterSelections[1]!="1") {GameObject.Find("PlayerModel1").GetComponent<Animator>().SetTrigger("HeadClose");GameObject.Find("PlayerModel1").GetComponent<Animator>().ResetTrigger("HeadOpen");}
				}
				else if (characterSelections[0]=="1") {characterSelections[0]="NULL";}
			}
			if (InputManager.GetHorizontalAxis(2) < -0.1f) {
				if (characterSelections[1]=="NULL" && characterSelections[0]!="1") {
					characterSelections[1]="1";
					GameObject.Find("PlayerModel1").GetComponent<Animator>().SetTrigger("HeadOpen");
					GameObject.Find("PlayerModel1").GetComponent<Animator>().ResetTrigger("HeadClose");
					if (characterSelections[0]!="2") {GameObject.Find("PlayerModel2").GetComponent<Animator>().SetTrigger("HeadClose");GameObject.Find("PlayerModel2").GetComponent<Animator>().ResetTrigger("HeadOpen");}
				}
				else if (characterSelections[1]=="2") {characterSelections[1]="NULL";}
			}
			else if (InputManager.GetHorizontalAxis(2) > 0.1f) {
				if (characterSelections[1]=="NULL" && characterSelections[0]!="2") {
					characterSelections[1]="2";
					GameObject.Find("PlayerModel2").GetComponent<Animator>().SetTrigger("HeadOpen");
					GameObject.Find("PlayerModel2").GetComponent<Animator>().ResetTrigger("HeadClose");
					if (characterSelections[0]!="1") {GameObject.Find("PlayerModel1").GetComponent<Animator>().SetTrigger("HeadClose");GameObject.Find("PlayerModel1").GetComponent<Animator>().ResetTrigger("HeadOpen");}
				}
				else if (characterSelections[1]=="1") {characterSelections[1]="NULL";}
			}
		}

		// A negative GUI axis moves down (index +1) and a positive one moves up, both wrapping.
		// With three entries, index 2 goes to 0 and index 0 goes to 2. axisActive allows one step
		// per push until the stick returns within 0.1 of centre.
		if (Mathf.Abs(InputManager.GetGUIAxis()) > 0.1f && !axisActive) {//if the joystick is pushed
			if (InputManager.GetGUIAxis () < 0) {
				activeButton += 1;
				if (activeButton > GetElements ().Length - 1) {
					activeButton = 0;
				}
			} else {
				activeButton -= 1;
				if (activeButton < 0) {
					activeButton = GetElements ().Length - 1;
				}
			}
			axisActive = true;
		}else if (Mathf.Abs(InputManager.GetGUIAxis())<0.1f) {
			axisActive=false;
		}
		// Activates the highlighted entry by passing its label text to MenuAction.
		if (InputManager.GetGUI1Down ()) {
			MenuAction(GetElements()[activeButton]);
		}
		showArrow = true;
	}

	/// <summary>
	/// Returns {"NULL"} during PLAY or for menu states not listed. "NULL" matches no case in
	/// MenuAction, so a press does nothing.
	/// </summary>
	string[] GetElements () {
		string[] elements = {"NULL"};
		switch (GameManager.State) {
		case GameState.MENU: switch (State) {
			case MenuState.MAIN: elements = mainMenuElements; break;
			case MenuState.SUB1: elements = characterSelectElements; break;
			}
			break;
		case GameState.PAUSED: elements = pauseMenuElements;break;
		case GameState.PLAYEND: elements = playEndMenuElements;break;
		case GameState.DEMOEND: elements = endDemoMenuElements;break;
		}
		return elements;
	}

	/// <summary>
	/// The overlay is drawn after whichever screen was drawn, so the fade covers menus and HUD
	/// alike.
	/// </summary>
	private void OnGUI () {
		switch (GameManager.State) {
		case GameState.MENU: DrawMainMenu(); break;
		case GameState.PLAY: DrawPlayGUI(); break;
		case GameState.PLAYEND: DrawPlayEndMenu(); break;
		case GameState.PAUSED: DrawPauseMenu();break;
		case GameState.DEMOEND: DrawDemoEndMenu();break;
		}
		// GUI.color tints later draws, so the black texture is drawn with alpha fadeValue.
		GUI.color=new Color(0, 0, 0, fadeValue);
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),black);
	}
	
	private void DrawMainMenu () {
		//Draw logo
		GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 30, 1024, 256), logo);

		// Social links sit in a group pinned to the bottom edge; rects inside a group use
		// coordinates relative to the group.
		GUI.BeginGroup (new Rect(Screen.width / 2 - 280, Screen.height - 217, 620, 217));
		GUI.DrawTexture (new Rect (0, 60, 300, 107), evteria);
		GUI.Label(new Rect (330,40,170,30),"Find us on:",bodyStyle);
		if (GUI.Button(new Rect(330,80,170,30),"Twitter",buttonStyle)) {
			Application.OpenURL("https://social.example/studio");
		}
		if (GUI.Button (new Rect(330,120,170,30),"Facebook",buttonStyle)) {
			Application.OpenURL ("https://profile.example/studio");
		}
		if (GUI.Button(new Rect(330,160,170,30),"IndieDB",buttonStyle)) {
			Application.OpenURL("http://games.example/bramblelash");
		}
		GUI.EndGroup(); //evteria

		switch (State) {
		case MenuState.MAIN: //Draw Buttons;
			GUI.BeginGroup (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 100, 200, 200));
		{
			// Entries are stacked 60 px apart, and only the one at activeButton uses activeStyle.
			for (int i=0; i<mainMenuElements.Length; i++) {
				if (i==activeButton) {
				 	GUI.Label (new Rect (0,i*60,200,100), mainMenuElements[i].ToString(),activeStyle);
				} else {
					GUI.Label (new Rect (0,i*60,200,100), mainMenuElements[i].ToString(),titleStyle);
				}
			}
		}
			GUI.EndGroup ();
			break;
		case MenuState.SUB1: //Character Select
			// In this 1000 px group, x 150 is the model-1 column, 650 the model-2 column, and 400
			// the centre used while a player has no pick.
			GUI.BeginGroup (new Rect (Screen.width / 2 - 500, Screen.height / 2 - 100, 1000, 200));
			{
				if (characterSelections[0]=="1") {
					GUI.Label (new Rect (150,0,200,100),"Player 1",titleStyle);
				} else if (characterSelections[0]=="2") {
					GUI.Label (new Rect (650,0,200,100),"Player 1",titleStyle);
				} else {
					GUI.Label (new Rect (400,0,200,100),"< Player 1 >",titleStyle);
				}
				if (characterSelections[1]=="1") {
					GUI.Label (new Rect (150,0,200,100),"Player 2",titleStyle);
				} else if (characterSelections[1]=="2") {
					GUI.Label (new Rect (650,0,200,100),"Player 2",titleStyle);
				} else {
					GUI.Label (new Rect (400,60,200,100),"< Player 2 >",titleStyle);
				}

			}
			GUI.EndGroup ();
			break;
		}
		// Draws the version label at 70% opacity, then restores opaque white so later draws are
		// not dimmed.
		GUI.color = new Color (1, 1, 1, 0.7f);
		GUI.Label (new Rect (Screen.width / 2 - 100, 220, 200, 50), "0.5 PRE-ALPHA DEMO",bodyStyle);
		GUI.color = new Color (1, 1, 1, 1);
	}

	private void DrawPauseMenu () {
		// A translucent full-screen texture dims the paused game behind the menu.
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), transparent);
		//Draw Text;
		GUI.Label (new Rect (Screen.width/2,Screen.height/2-150,1,100), "PAUSED",centeredStyle);
		//Draw Buttons;
		GUI.BeginGroup (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 100, 200, 200));
		{
			// Labels use 1 px wide rects anchored at x 100, the middle of the 200 px group, and
			// step 40 px down per entry.
			for (int i=0; i<pauseMenuElements.Length; i++) {
				if (i==activeButton) {
					GUI.Label (new Rect (100,i*40,1,100), pauseMenuElements[i].ToString(),activeStyle);
				} else {					
					GUI.Label (new Rect (100,i*40,1,100), pauseMenuElements[i].ToString(),bodyStyle);
				}
			}
		}
		GUI.EndGroup ();
		GUI.Label (new Rect (Screen.width / 2 - 100, Screen.height - 50, 200, 50), "BRAMBLELASH 0.5 PRE-ALPHA",alphaStyle);
	}

	private void DrawDemoEndMenu () {
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), transparent);
		//Draw Text;
		GUI.Label (new Rect (Screen.width/2,50,1,100), "YOU WON THE DEMO!",centeredStyle);
		//Draw Endimage
		GUI.DrawTexture(new Rect(Screen.width/2-256,Screen.height/2-256,512,512),endDemoImage);
		//Draw Buttons
		GUI.BeginGroup (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 220, 200, 200));
		{
			// Uses the same layout as the pause list, placed below the 512 px end image.
			for (int i=0; i<endDemoMenuElements.Length; i++) {
				if (i==activeButton) {
					GUI.Label (new Rect (100,i*40,1,100), endDemoMenuElements[i].ToString(),activeStyle);
				} else {					
					GUI.Label (new Rect (100,i*40,1,100), endDemoMenuElements[i].ToString(),bodyStyle);
				}
			}
		}
		GUI.EndGroup ();
	}

	private void DrawPlayEndMenu () {
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), transparent);
		//Draw Text;
		if (Application.loadedLevelName == "4PlayerVS") {
			int[] winners = GameManager.GetWinners();
			for (int i=0;i<winners.Length;i++) {
				GUI.Label (new Rect (Screen.width/2-225,Screen.height/2-250+i*70,150,100), "PLAYER "+winners[i]+" IS WINNER",titleStyle);
			}
			if (winners.Length == 0) {
				GUI.Label (new Rect (Screen.width/2-170,Screen.height/2-250,150,100), "YOU ARE ALL LOSERS!",titleStyle);
			}
			//Draw score
			GUI.BeginGroup(new Rect(Screen.width-220,20,320,300));
			GUI.Label(new Rect(0,0,200,100), "Score");
			// Scores are numbered from 1, so index 0 prints as "Player 1".
			for (int i=0;i<GameManager.GetScores().Length;i++) {
				GUI.Label(new Rect(0,30+35*i,400,100),"Player "+(i+1)+": "+GameManager.GetScores()[i],headerStyle);
			}
			GUI.EndGroup();
		} else {
			GUI.Label (new Rect (Screen.width/2-125,Screen.height/2-250,150,100), "GAME OVER",titleStyle);
			GUI.Label (new Rect (Screen.width/2-75,Screen.height/2-150,150,100), "Succumbed to the slime at: ",centeredStyle);
			if (GameManager.endlessManager != null) {
				GUI.Label (new Rect (Screen.width/2-75,Screen.height/2-100,150,100), "Level "+GameManager.endlessManager.GetLevelInfo()[3],centeredStyle);
			}
		}
		//Draw Buttons;
		GUI.BeginGroup (new Rect (Screen.width / 2 - 100, Screen.height / 2 + 100, 200, 200));
		{
			// Same highlighting rule as the other menus, with entries 40 px apart.
			for (int i=0; i<playEndMenuElements.Length; i++) {
				if (i==activeButton) {
					GUI.Label (new Rect (0,i*40,200,100), playEndMenuElements[i].ToString(),activeStyle);
				} else {
					GUI.Label (new Rect (0,i*40,200,100), playEndMenuElements[i].ToString(),bodyStyle);
				}
			}
		}
		GUI.EndGroup ();
		GUI.Label (new Rect (Screen.width / 2 - 100, Screen.height - 50, 200, 50), "BRAMBLELASH 0.5 PRE-ALPHA",alphaStyle);
	}

	private void DrawPlayGUI () {

		// GetLevelInfo strings are used by index: 3 is the level, 0 the objective name, 2 and 1
		// appear as "2/1", 4 is text under the banner, and 5 is parsed as the banner's alpha.
		// float.Parse throws if that text is not a number.
		if (GameManager.endlessManager != null && GameManager.mode == GameMode.ADVENTURE) {
			string[] infos = GameManager.endlessManager.GetLevelInfo();
			GUI.BeginGroup(new Rect(20,20,500,300));
			GUI.Label(new Rect(10,0,90,30),"Level "+infos[3],bodyStyle); //Display level
			GUI.Label(new Rect(15,30,500,100),infos[0]+": "+infos[2]+"/"+infos[1],headerStyle); //Display level objective
			GUI.EndGroup (); //End objectives header

			GUI.color = new Color(1,1,1,float.Parse(infos[5]));
			GUI.Label (new Rect(Screen.width/2-250,Screen.height/2-100,500,100),infos[0],centeredStyle);
			GUI.Label (new Rect(Screen.width/2-250,Screen.height/2-40,500,40),infos[4],bodyStyle);
			GUI.color = new Color(1,1,1,1);
		}
		GUI.BeginGroup (new Rect (40, Screen.height - 256 , 500, 500));
		// powerupHeld cast to int indexes powerupTextures, so the array needs an entry for every
		// value in that order. The player is looked up by name on every call.
		GUI.DrawTexture(new Rect(50,65,128,128),powerupTextures[(int)GameObject.Find("Player1").GetComponent<Player>().powerupHeld]);
		GUI.DrawTexture(new Rect(0,0,256,256),powerupHUD[0]);
		// The use count is shown only when above zero.
		if (GameObject.Find("Player1").GetComponent<Player>().powerupUses > 0){
			GUI.Label(new Rect(200,100,50,50),GameObject.Find("Player1").GetComponent<Player>().powerupUses.ToString(),titleStyle);
		}
		GUI.EndGroup (); //End bottom left HUD

		GUI.BeginGroup (new Rect (Screen.width - 306, Screen.height - 256 , 500, 500));
		// With x 208 and width -128 the rect spans 80 to 208 with negative width, which flips the
		// icon horizontally to mirror the left HUD.
		GUI.DrawTexture(new Rect(208,65,-128,128),powerupTextures[(int)GameObject.Find("Player2").GetComponent<Player>().powerupHeld]);
		GUI.DrawTexture(new Rect(0,0,256,256),powerupHUD[1]);
		if (GameObject.Find("Player2").GetComponent<Player>().powerupUses > 0){
			GUI.Label(new Rect(30,100,50,50),GameObject.Find("Player2").GetComponent<Player>().powerupUses.ToString(),titleStyle);
		}
		GUI.EndGroup (); //End bottom right HUD

		GUI.Label (new Rect (Screen.width / 2 - 100, Screen.height - 50, 200, 50), "BRAMBLELASH 0.5 PRE-ALPHA",alphaStyle);

		// Alpha follows sin(time*3), so the arrow is invisible for half of each cycle of about 2.1
		// seconds.
		if (GameManager.endlessManager != null && GameManager.endlessManager.IsLevelWon() && showArrow) {
			Color temp = Color.white;
			temp.a = Mathf.Sin(Time.time*3);
			GUI.color = temp;
			GUI.DrawTexture(new Rect(Screen.width-120,Screen.height/2-100,100,100),arrow);
			GUI.color = Color.white;
		}
	}

	private void MenuAction (string action) {
		switch (action) {
		case "PLAY": State = MenuState.SUB1;break;
		case "START":
			// Needs both players picked. The screen then goes black, the menu resets to MAIN, and
			// both selections go to StartGame.
			if (characterSelections[0]!="NULL" && characterSelections[1]!="NULL") {
				fadeValue=1;
				State = MenuState.MAIN;
				GameManager.StartGame("ADVENTURE",characterSelections);
			} break;
		case "BACK": State = MenuState.MAIN;break;
		// The switch back to PLAY is deferred through SwitchState instead of assigned directly.
		case "RESUME": State = MenuState.MAIN;StartCoroutine("SwitchState",GameState.PLAY);break;
		case "RESTART":
			State = MenuState.MAIN;
			// Reloads the currently loaded scene by index.
			Application.LoadLevel(Application.loadedLevel);
			break;
		case "MENU":
			// Sets the overlay to fully black before switching to the menu state and scene.
			fadeValue = 1;
			State = MenuState.MAIN;
			StartCoroutine("SwitchState",GameState.MENU);
			break;
		case "QUIT": Application.Quit();break;
		}
	}

	// change state before loading main menu or else gamstate will always return to playing
	// and you'll automatically return to game
	IEnumerator SwitchState (GameState state) {
		// Waiting one frame means the frame that triggered the action finishes under the old state
		// before GameManager.State changes.
		yield return null;
		GameManager.State = state;
		// Only MENU also loads a scene; other states just change GameManager.State.
		if (state == GameState.MENU) {
			Application.LoadLevel("MainMenu");
		}
	}

	IEnumerator Fade () {
		// Above 0.5 it fades toward 0 (fade in); otherwise it fades toward 1.
		float direction = 1;
		if (fadeValue > 0.5f) direction = -1;
		// Moves 1 unit per second, so a full fade takes about one second, roughly 60 frames at 60
		// fps.
		fadeValue += Time.deltaTime * direction;
		while (fadeValue < 1 && fadeValue > 0) {
			yield return null;
			fadeValue += Time.deltaTime * direction;
		}
		// The last step can overshoot, for example 0.01 - 0.0167 = -0.0067, so the value is
		// clamped back to 0 or 1.
		fadeValue = Mathf.Clamp01(fadeValue);
	}
}
