/*
 * Runs one level's win logic and its enemy waves. InputLevelData sets the win mode, the target and
 * a starting difficulty. Each Run call advances current by the rule for that mode, times waves,
 * and calls Win once current reaches target. POINTS and ELIMINATION progress arrives through
 * EnemyDied instead, and LIGHT progress comes from a delayed screen sample. SpawnWave raises
 * difficulty, which shortens the wave interval and grows the wave size, then DetermineWave fills
 * each wave with SpawnGroup prefabs.
 */
using UnityEngine;

public class Level : MonoBehaviour {

	public int levelNumber = 1;
	public WinCondition winCondition = WinCondition.ELIMINATION;
	public int target = 50;
	/// <summary>
	/// Progress toward target. Its unit depends on the mode: seconds, kills, points or a light
	/// percentage.
	/// </summary>
	float current;
	bool levelWon;

	//Editor settings
	public WinCondition[] winConditionsAllowed;
	public GameObject[] spawnGroupsAllowed;

	float levelTime;
	public bool paused = false;

	#region Survival Vars

		float difficulty = 1;
		int maxEnemies = 25;

		public GameObject powerup;

		float nextWaveTime = 3;
		float waveTime;
		int waveNumber;

	#endregion

	#region Maintenance Vars

		float spawnPadding = 2;

	#endregion

	GameObject occupyArea;

	public void InputLevelData(int levelNumberIN, WinCondition winConditionIN, int targetIN) {
		levelNumber = levelNumberIN;
		winCondition = winConditionIN;
		target = targetIN;
		// Level 1 gives 0.5 + 0.4 = 0.9, and SURVIVAL then scales that to 1.53.
		difficulty = 0.5f+(levelNumber/2.5f);

		switch (winCondition) {
		case WinCondition.POINTS:
			break;
		case WinCondition.ELIMINATION:
			break;
		case WinCondition.SURVIVAL:
			difficulty *= 1.7f;
			break;
		case WinCondition.LIGHT:
			break;
		case WinCondition.OCCUPY:
			difficulty *= 1;
			GenerateOccupyObject();
			break;
		case WinCondition.MAINTAIN:
			difficulty *= 0.85f;
			break;
		}

		// Resets the wave timers so the first wave comes 3 seconds into Run calls.
		waveNumber = 0;
		waveTime = 0;
		nextWaveTime = 3;
	}

	public void Run() {
		switch (winCondition) {
		case WinCondition.POINTS:
			break;
		case WinCondition.ELIMINATION:
			break;
		case WinCondition.SURVIVAL:
			// Each call adds Time.deltaTime, so SURVIVAL progress is elapsed time.
			current += Time.deltaTime;
			break;
		case WinCondition.LIGHT:
			break;
		case WinCondition.OCCUPY:
			// Time counts only while OccupyArea reports the player inside.
			if (occupyArea.GetComponent<OccupyArea>().playerIn) {
				current += Time.deltaTime;
			}
			break;
		case WinCondition.MAINTAIN:
			if (GameObject.FindGameObjectWithTag("Tether").GetComponent<Tether>().Active) {
				current += Time.deltaTime;
			}
			else {
				// MAINTAIN needs an unbroken stretch, so any frame without an active tether resets
				// the progress.
				current = 0;
			}
			break;
		}

		levelTime += Time.deltaTime;
		waveTime += Time.deltaTime;

		if (waveTime > nextWaveTime) {
			SpawnWave();
		}

		//Temp win check
		if (!levelWon && current >= target) {
			Win ();
		}
	}

	public void EnemyDied(int score) {
		if (levelWon) {
			return;
		}

		switch (winCondition) {
		case WinCondition.POINTS:
			current += score;
			break;
		case WinCondition.ELIMINATION:
			current++;
			break;
		case WinCondition.SURVIVAL:
			break;
		case WinCondition.LIGHT:
			// The light check is delayed 1 second, and Invoke finds it by its name string.
			Invoke("CheckLight", 1);
			break;
		}
	}

	void Win() {
		if (winCondition == WinCondition.OCCUPY) {
			occupyArea.GetComponent<OccupyArea>().turnOff();
		}
		levelWon = true;
	}

	/// <summary>
	///  Returns critical level data for GUI
	/// </summary>
	public string[] GetLevelInfo() {
		string[] levelInfo = new string[6];

		levelInfo[0] = winCondition.ToString();
		levelInfo[1] = target.ToString();
		levelInfo[2] = current.ToString("#0.#");
		levelInfo[3] = levelNumber.ToString();
		switch(winCondition) {
		case WinCondition.POINTS:
			levelInfo[4] = "Score lots of points!";
			break;
		case WinCondition.ELIMINATION:
			levelInfo[4] = "All slimeys must die!";
			break;
		case WinCondition.SURVIVAL:
			levelInfo[4] = "Survive at all costs!";
			break;
		case WinCondition.LIGHT:
			levelInfo[4] = "Shed some light on the area!";
			break;
		case WinCondition.OCCUPY:
			levelInfo[4] = "Stay inside the glowing area!";
			break;
		case WinCondition.MAINTAIN:
			levelInfo[4] = "Keep connected!";
			break;
		}
		// This is for the alpha fade % for the win text
		levelInfo[5] = Mathf.Clamp01(2f - levelTime).ToString();

		return levelInfo;
	}

	public bool IsLevelWon() {
		return levelWon;
	}

	public void SpawnWave() {
		// At the enemy cap no wave spawns. Taking 5 off waveTime postpones the next try by about 5
		// seconds.
		if (GameObject.FindGameObjectsWithTag("Enemy").Length >= maxEnemies) {
			waveTime -= 5;
			return;
		}
		waveNumber++;
		waveTime = 0;

		// Difficulty rises 0.15 per wave and is pinned at 10 once it reaches that value.
		if (difficulty < 10) {
			difficulty += 0.15f;
		}
		else {
			difficulty = 10;
		}

		// For example, difficulty 1.05 gives 22 - 2.625 = 19.375 seconds. Difficulty 10 gives -3,
		// which is clamped to 2.
		nextWaveTime = Mathf.Clamp(22 - (difficulty*2.5f), 2, 30);

		// For wave 1 at difficulty 1.05: floor(0.2 + 1.785) = 1 enemy. The result always stays
		// between 1 and 15.
		int numberOfEnemies = Mathf.Clamp(Mathf.FloorToInt((waveNumber/5f) + difficulty*1.7f), 1, 15);

		DetermineWave(numberOfEnemies);

		//Spawn powerup every 4 waves
		if (waveNumber % 4 == 0) {
			Vector3 pos = RandomPointArea();


			GameObject newPowerup = (GameObject)Instantiate(powerup, SpawnPointManager.GetClosestPoint(pos), new Quaternion(0, 0, 0, 0));
			if (GameObject.FindGameObjectWithTag("LevelContainer")) {
				newPowerup.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
			}
		}
	}

	/// <summary>
	/// Picks random allowed groups whose summed amount fits the remaining count, and the same group
	/// can be picked again. A group that doesn't fit is marked and is not picked again in this
	/// call. Once every group is marked, the method logs an error and stops.
	/// </summary>
	void DetermineWave(int enemyNum) {
		GameObject newSpawnGroup;
		bool[] testedSpawnGroups = new bool[spawnGroupsAllowed.Length];

		while (enemyNum > 0) {
			int randNum = Random.Range(0, spawnGroupsAllowed.Length);
				while (testedSpawnGroups[randNum] == true) {
					randNum = Random.Range(0, spawnGroupsAllowed.Length);
				}

				int testNum = 0;
				foreach (int testEnemiesNum in spawnGroupsAllowed[randNum].GetComponent<SpawnGroup>().amount) {
					testNum += testEnemiesNum;
				}

				if (testNum <= enemyNum) {
					// Instantiating is enough, because the group's own Start does the spawning.
					newSpawnGroup = (GameObject)Instantiate(spawnGroupsAllowed[randNum]);

					//For each enemy, reduce distribution of enemies
					foreach (int enemyTypeAmt in newSpawnGroup.GetComponent<SpawnGroup>().amount) {
						enemyNum -= enemyTypeAmt;
					}
				}
				else {
					testedSpawnGroups[randNum] = true;

					bool allTested = true;
					foreach (bool test in testedSpawnGroups) {
						if (!test) {
							allTested = false;
						}
					}
					if (allTested) {
						Debug.LogError("Level could not spawn any appropriate Spawn Group - Ensure that at least one Random spawn group is added");
						return;
					}
				}
		}
	}



	public void ForceWaveSpawn() {
		// Sets waveTime one second short of the threshold, so Run spawns a wave after about one
		// more second.
		waveTime = nextWaveTime-1;
	}



	/// <summary>
	/// Renders the named camera into a temporary 256x256 texture, copies its pixels, and puts the
	/// camera's own target back. It then counts pixels whose grayscale is above 0.01.
	/// </summary>
	void CheckLight() {

		float minLight = 0.11f;

		Camera renderCam = GameObject.Find("Render Texture Camera").GetComponent<Camera>();
		RenderTexture savedRender = renderCam.targetTexture;
		RenderTexture renderTex = new RenderTexture(256, 256, 0);
		renderCam.targetTexture = renderTex;
		renderCam.Render();
		
		RenderTexture.active = renderTex;
		renderCam.targetTexture = savedRender;
		Texture2D tempTexture = new Texture2D(renderTex.width, renderTex.height);
		tempTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
		tempTexture.Apply();

		Color[] pixels = tempTexture.GetPixels();
		RenderTexture.active = null;
		Destroy(renderTex);
		Destroy(tempTexture);
		float lightness = 0;
		foreach (Color pixel in pixels) {
			if (pixel.grayscale > 0.01f) {
				lightness++;
			}
		}

		// 0.11 lit counts as 100. For example, 5.5% lit pixels give current = 50.
		current = (lightness/pixels.Length)/minLight*100;
	}

	void GenerateOccupyObject() {
		occupyArea = (GameObject) Instantiate(Resources.Load("Objects/OccupyArea"));
		occupyArea.transform.parent = transform;
		// The area is retargeted every 10 seconds, starting 10 seconds after it is created.
		InvokeRepeating("MoveOccupyObject", 10, 10);
	}

	void MoveOccupyObject() {
		if (occupyArea != null) {
			occupyArea.gameObject.GetComponent<OccupyArea>().targetPosition = SpawnPointManager.GetClosestPoint(RandomPointArea());
		}
	}

	Vector3 RandomPointArea() {
		float angle = Random.value * Mathf.PI * 2;
		// The square root spreads points evenly over the disc's area, kept spawnPadding inside the
		// radius.
		float radius = Mathf.Sqrt(Random.value)*(GameManager.radius-spawnPadding);
		float pX = radius*Mathf.Cos(angle);
		float pZ = radius*Mathf.Sin(angle);
		return new Vector3(pX, 0, pZ);
	}
}
