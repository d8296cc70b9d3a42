/*
 * Holds game-wide static state: level bounds, the mode, the player list, the scores and the
 * winners. Setting State changes Time.timeScale and pauses or unpauses every player. Start has to
 * fill players before it sets State to PLAY. Entity and Player events feed the scoring, the
 * game-over check and the endless-level shift. LateUpdate keeps players inside the play area and
 * ends a VS match when someone reaches 500 points.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	public static Vector2 gameBounds = new Vector2(40, 40);
	public static float radius = 40;
	public static GameMode mode = GameMode.ADVENTURE;

	static GameObject[] players;
	static int[] scores;
	static int[] winners;

	/// <summary>
	/// The Player object names, in order. Index i becomes player number i + 1, and StartGame
	/// replaces this list before a scene loads.
	/// </summary>
	static string[] characterSelections = {
		"1", "2"
	};

	static GameState state;
	/// <summary>
	/// PLAYEND runs time at 0.2 speed instead of stopping it. PAUSED and DEMOEND stop it
	/// completely.
	/// </summary>
	public static GameState State {
		get { return state; }
		set {
			state = value;
			switch (state) {
			case GameState.MENU:
				Time.timeScale = 1;
				break;
			case GameState.PLAY:
				foreach (GameObject player in players) {
					player.GetComponent<Player>().paused = false;
				}
				Time.timeScale = 1;
				break;
			case GameState.PLAYEND:
				foreach (GameObject player in players) {
					player.GetComponent<Player>().paused = true;
				}
				Time.timeScale = 0.2f;
				break;
			case GameState.PAUSED:
				foreach (GameObject player in players) {
					player.GetComponent<Player>().paused = true;
				}

				Time.timeScale = 0;
				break;
			case GameState.DEMOEND:
				foreach (GameObject player in players) {
					player.GetComponent<Player>().paused = true;
				}

				Time.timeScale = 0;
				break;
			}
		}
	}

	GameObject mainCamera;

	public static EndlessManager endlessManager;
	
	void OnEnable() {
		Entity.OnDie += OnEntityDie;
		Entity.OnActiveChange += OnEntityActiveChange;
		Player.OnProximityEvent += OnProximity;
	}
	
	void OnDisable() {
		Entity.OnDie -= OnEntityDie;
		Entity.OnActiveChange -= OnEntityActiveChange;
		Player.OnProximityEvent -= OnProximity;
		// mode is static and lives on past this object, so it goes back to ADVENTURE here.
		mode = GameMode.ADVENTURE;
	}

	void Start() {

		Application.targetFrameRate = 60;

		players = GameObject.FindGameObjectsWithTag("Player");
		for (int i = 0; i < characterSelections.Length; i++) {
			GameObject.Find("Player" + characterSelections[i]).GetComponent<Player>().playerNumber = i+1;
		}

		mainCamera = GameObject.Find("MainCamera");

		scores = new int[players.Length];
		winners = new int[0];

		// players is assigned above, and the PLAY branch of the setter loops over it.
		State = GameState.PLAY;

		InputManager.InputCheck();

		if (GetComponent<EndlessManager>() && GetComponent<EndlessManager>().enabled) {
			endlessManager = GetComponent<EndlessManager>();
		}
		else {
			endlessManager = null;
		}
		// Only these two scene names set mode. Any other scene keeps the current value.
		switch (Application.loadedLevelName) {
		case "ADVENTURE":
			mode = GameMode.ADVENTURE;
			break;
		case "4PlayerVS":
			mode = GameMode.VS;
			break;
		}
	}

	void Update() {
		if (InputManager.GetPauseDown(1) || InputManager.GetPauseDown(2)) {
			if (State == GameState.PLAY) {
				State = GameState.PAUSED;
			}
			else if (State == GameState.PAUSED) {
				State = GameState.PLAY;
			}
		}
	}

	void LateUpdate() {
		BoundsTest();
		// Every player at 500 or more is recorded as a 1-based winner, so ties produce several
		// winners.
		if (mode == GameMode.VS && State == GameState.PLAY) {
			int count = 0;
			for (int i = 0; i < scores.Length; i++) {
				if (scores[i] >= 500) {
					count++;
				}
			}
			if (count > 0) {
				winners = new int[count];
				count = 0;
				for (int i = 0; i < scores.Length; i++) {
					if (scores[i] >= 500) {
						winners[count] = i+1;
						count++;
					}
				}
				EndGame();
			}
		}
	}

	void OnEntityActiveChange(string inputTag, bool inputState) {
		if (inputTag == "Player") {
			// If a player has become inactive
			if (!inputState) {
				// The message goes to this object's components, and nothing fails if none of them
				// handle it.
				gameObject.SendMessage("ReduceDifficulty", "player", SendMessageOptions.DontRequireReceiver);
				foreach (GameObject player in players) {
					if (player.GetComponent<Player>().Active) {
						return;
					}
				}
				// If no players are active
				EndGame();
			}
		}
	}

	// Run when an object dies to update the currency
	void OnEntityDie(GameObject input) {
		if (input.tag == "Enemy") {
			GameObject killObject = input.GetComponent<Enemy>().GetKillObject();
			if (killObject != null) {
				// Kill credit goes to player 1 unless the killer is tagged Bomb, in which case the
				// shard's player number is used.
				int[] killPlayers = new int[] {1};
				if (killObject.tag == "Bomb") {
					killPlayers = new int[] {killObject.GetComponent<BombShard>().playerNumber};
				}

				foreach (int i in killPlayers) {
					scores[i-1] += input.GetComponent<Enemy>().GetScore();
				}

				if (endlessManager) {
					endlessManager.EnemyDied(input.GetComponent<Enemy>().GetScore());
				}
			}
			else if (endlessManager) {
				// Deaths without a kill object still reach the endless manager, with a score of 0.
				endlessManager.EnemyDied(0);
			}
		}
	}

	void OnProximity(GameObject obj1, GameObject obj2) {
		if (obj1.tag == "Player" && obj2.name == "LevelSwitchTrigger") {
			GamePositionChange();
		}
	}

	/// <summary>
	/// Moves the players, every live particle and the camera left by transitionOffset, so the shift
	/// is hard to see. It then marks the transition IN, and that mark also blocks a second shift.
	/// </summary>
	void GamePositionChange() {
		if (endlessManager == null || endlessManager.TransitionState == TransitionState.IN) {
			return;
		}

		float offset = endlessManager.transitionOffset;

		foreach (GameObject player in players) {
			player.transform.position = new Vector3(player.transform.position.x - offset, 0, player.transform.position.z);
		}
		
		ParticleSystem[] particles = GameObject.FindObjectsOfType<ParticleSystem>();
		foreach (ParticleSystem part in particles) {
			// The buffer is sized to maxParticles, and every slot is written back.
			ParticleSystem.Particle[] points = new ParticleSystem.Particle[part.maxParticles];
			part.GetParticles(points);
			for (int i = 0; i < points.Length; i++) {
				points[i].position = new Vector3(points[i].position.x - offset, points[i].position.y, points[i].position.z);
			}
			part.SetParticles(points, points.Length);
		}
		
		mainCamera.transform.position = new Vector3(mainCamera.transform.position.x - offset, mainCamera.transform.position.y, mainCamera.transform.position.z);
		
		endlessManager.TransitionState = TransitionState.IN;
	}

	void BoundsTest() {
		int furthestPlayer = -1;
		float furthestValue = 0;
		int withinNoTransition = 0;
		for (int i = 0; i < players.Length; i++) {
			// A player heading through the transition corridor past 37.5 on x skips the circle
			// limit and is held to a z range of -12 to 12. Every other player is pulled back to a
			// distance of radius - 1, which is 39 when the radius is 40.
			if (mode == GameMode.ADVENTURE && endlessManager != null
				&& (endlessManager.TransitionState == TransitionState.OUT && players[i].transform.position.x > 37.5f
				|| endlessManager.TransitionState == TransitionState.IN && players[i].transform.position.x < -37.5f)) {
				if (Mathf.Abs(players[i].transform.position.x) > furthestValue) {
					furthestValue = Mathf.Abs(players[i].transform.position.x);
					furthestPlayer = i;
				}

				if (players[i].transform.position.z > 12) {
					players[i].transform.position = new Vector3(players[i].transform.position.x, 0, 12);
				}
				else if (players[i].transform.position.z < -12) {
					players[i].transform.position = new Vector3(players[i].transform.position.x, 0, -12);
				}
			}
			else if (players[i].transform.position.magnitude > radius-1) {
				players[i].transform.position = new Vector3(players[i].transform.position.x, 0, players[i].transform.position.z).normalized * (radius-1);
			}

			if (mode == GameMode.ADVENTURE && endlessManager != null && endlessManager.TransitionState == TransitionState.IN) {
				if (Mathf.Abs(players[i].transform.position.x) < 37.5f) {
					withinNoTransition++;
				}
			}
			//Hack to prevent players from clipping through the level switcher
			players[i].transform.position = new Vector3(Mathf.Clamp(players[i].transform.position.x, -99, 171), 0, players[i].transform.position.z);
		}

		if (furthestPlayer >= 0) {
			for (int i = 0; i < players.Length; i++) {
				float distance = Mathf.Abs(players[furthestPlayer].transform.position.x) - Mathf.Abs(players[i].transform.position.x);
				if (distance > 25f) {
					// This only applies once the gap between players exceeds 25. For example, a
					// gap of 27.5 gives 0.5, and a gap of 30 or more gives 1. The lead player and
					// the trailing player get opposite signs.
					float FurthestSnapValue = Mathf.Clamp01((distance/25f - 1)*5);
					if (endlessManager.TransitionState == TransitionState.OUT) {
					players[furthestPlayer].GetComponent<Player>().moveXRestriction = FurthestSnapValue;
					players[i].GetComponent<Player>().moveXRestriction = -FurthestSnapValue;
					}
					else if (endlessManager.TransitionState == TransitionState.IN) {
						players[furthestPlayer].GetComponent<Player>().moveXRestriction = -FurthestSnapValue;
						players[i].GetComponent<Player>().moveXRestriction = FurthestSnapValue;
					}
				}
			}
		}

		//Little hack for endless transitioning
		if (withinNoTransition == players.Length && endlessManager.TransitionState == TransitionState.IN) {
			endlessManager.TransitionState = TransitionState.NEUTRAL;
		}
	}

	/// <summary>
	/// The character list has to be stored before the load, because the new scene's Start reads it.
	/// </summary>
	public static void StartGame(string level, string[] characters) {
		characterSelections = characters;
		Application.LoadLevel(level);
	}

	void EndGame() {
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/GameOver"));

		State = GameState.PLAYEND;
	}

	void Quit() {
		Application.Quit();
	}

	public static GameObject[] GetPlayers() {
		return players;
	}

	public static int[] GetWinners() {
		return winners;
	}

	public static int[] GetScores() {
		return scores;
	}
}
