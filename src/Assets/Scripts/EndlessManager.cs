/*
 * Runs survival mode as a chain of levels. Awake fills the level and win-condition pools, adopts
 * or creates the current Level and starts the music. Update keeps the music going, runs the level
 * while play is active and unpaused, and sets TransitionState to OUT once the level is won.
 * Setting the property drives the transition: OUT fades the border in, IN destroys the level
 * container and builds the next level, and NEUTRAL recreates spawn points and unpauses. This class
 * only sets OUT; IN and NEUTRAL come through the public property.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages the specific environment and context for "survival mode".
/// Manages level generation and switching, manages array of Level Objects to randomly instantiate - as well as controlled
/// destruction of level containers, win condition selection, level transitions and music.
/// </summary>
public class EndlessManager : MonoBehaviour
{
	public GameObject[] levels;
	
	private bool introPlay;
	/// <summary>
	/// Holds the prefabs not yet used in this cycle. NewLevel removes each pick and refills the
	/// pool when it is empty, so every prefab appears once before any repeats.
	/// </summary>
	private List<GameObject> levelsStack = new List<GameObject>();
	private Level currentLevel;
	private List<WinCondition> conditionsStack = new List<WinCondition>();
	private TransitionState transitionState = TransitionState.NEUTRAL;
	
	public GameObject outerBorder;
	public GameObject grassTransition;
	public Texture2D[] borderTextures;
	public float transitionOffset = 170.0f;
	
	/// <summary>
	/// Holds the clip that PlayNextTrack starts on its next call; each call plays it and stages its
	/// own argument in its place.
	/// </summary>
	private AudioClip nextMusicTrack;
	
	private float testTime;

	private AudioClip inGameFullD, inGameLoopD;
	private AudioClip inGameFullL, inGameLoopL;

	private AudioClip bossMusic;


	public TransitionState TransitionState
	{
		get
		{
			return transitionState;
		}
		set
		{
			if (transitionState != value) // Only run logic if new state being set, do not re-run existing modes
			{
				transitionState = value;
				
				switch (transitionState) 
				{
					case TransitionState.OUT:
						grassTransition.transform.position = new Vector3(89.0f, 0.0f, 1.8f);
						outerBorder.GetComponent<LevelBorder>().SwitchTexture();
						outerBorder.GetComponent<LevelBorder>().FadeIn();
						GetComponent<AudioSource>().PlayOneShot(Resources.Load("Audio/Success") as AudioClip);
						break;
					case TransitionState.IN:
						grassTransition.transform.position = new Vector3(89.0f - transitionOffset, 0.0f, 1.8f);
						Destroy(GameObject.FindGameObjectWithTag("LevelContainer"));
						NewLevel();
						outerBorder.GetComponent<LevelBorder>().SwitchTexture();
						GetComponent<AudioSource>().PlayOneShot(Resources.Load("Audio/WhipCrack") as AudioClip);
						break;
					case TransitionState.NEUTRAL:
						GameObject.Find("GameManager").GetComponent<SpawnPointManager>().CreatePoints();
						currentLevel.paused = false;
						outerBorder.GetComponent<LevelBorder>().FadeOut();
						break;
				}
			}
		}
	}
	
	private void Awake()
	{
		RebuildConditionsStack();
		
		RebuildLevelStack();
		
		// In adventure mode a LevelContainer already in the scene is adopted with fixed data:
		// level 10, OCCUPY, target 70. The next generated level is then 11, which ends the demo.
		if (GameManager.mode == GameMode.ADVENTURE)
		{
			if (GameObject.FindWithTag("LevelContainer") != null)
			{
				Debug.Log (GameObject.FindWithTag("LevelContainer"));
				currentLevel = GameObject.FindWithTag("LevelContainer").GetComponent<Level>();
				currentLevel.InputLevelData(10, WinCondition.OCCUPY, 70);
			}
			else
			{
				NewLevel();
			}
		}
		
		currentLevel.paused = false;
		GameObject.Find("GameManager").GetComponent<SpawnPointManager>().CreatePoints();
		inGameFullD = Resources.Load("Music/In-Game D (Full)") as AudioClip;
		inGameLoopD = Resources.Load("Music/In-Game D (Loop)") as AudioClip;
		inGameFullL = Resources.Load("Music/In-Game L (Full)") as AudioClip;
		inGameLoopL = Resources.Load("Music/In-Game L (Loop)") as AudioClip;
		bossMusic = Resources.Load("Music/Boss (Loop)") as AudioClip;
		// Plays the full D track once as an intro, with the D loop staged to follow it.
		nextMusicTrack = inGameFullD;
		PlayNextTrack(inGameLoopD, true);
	}
	
	private void Update()
	{
		testTime += Time.deltaTime;
		// When an intro finishes, the staged loop starts and repeats. After the D loop starts, the
		// L intro is staged; after the L loop starts, the D loop is staged.
		if (introPlay && !GetComponent<AudioSource>().isPlaying)
		{
			if (GameManager.State == GameState.PLAY || GameManager.State == GameState.PAUSED)
			{
				if (nextMusicTrack == inGameLoopD)
				{
					PlayNextTrack(inGameFullL,false);
				}
				else if (nextMusicTrack == inGameLoopL)
				{
					PlayNextTrack(inGameLoopD,false);
				}
				testTime = 0;
			}
		}
		// Skips the level while the game is not in play, after it is won, or while it is paused
		// between transitions. The won check also stops OUT from being set twice.
		if (GameManager.State != GameState.PLAY || currentLevel.IsLevelWon() || currentLevel.paused)
		{
			return;
		}
		
		currentLevel.Run();
		
		if (currentLevel.IsLevelWon())
		{
			TransitionState = TransitionState.OUT;
		}
    }
	
	/// <summary>
	/// Creates the next level: ends the demo after level ten, otherwise instantiates a random level from the stack,
	/// picks its win condition and target score, and pauses it until the transition completes
	/// </summary>
	private void NewLevel()
	{
		int nextLevel;
		int targetScore = 10;
		
		if (currentLevel != null)
		{
			nextLevel = currentLevel.levelNumber + 1;
		}
		else
		{
			nextLevel = 1;
		}
		
		// Level 11 creates no level; it switches the game to DEMOEND and loops the boss music.
		if (nextLevel == 11)
		{
			GameManager.State = GameState.DEMOEND;
			
			if (bossMusic != null)
			{
				GetComponent<AudioSource>().clip = bossMusic;
				GetComponent<AudioSource>().loop = true;
				GetComponent<AudioSource>().Play();
			}
			
			return;
		}

		if (levelsStack.Count < 1)
		{
			RebuildLevelStack();
		}
		
		int randNum = Random.Range(0, levelsStack.Count);
		GameObject levelObject = Instantiate(levelsStack[randNum]) as GameObject;
		levelsStack.RemoveAt(randNum);
		levelObject.name = "Level" + nextLevel + ": " + levelObject.name;
		levelObject.tag = "LevelContainer";
		currentLevel = levelObject.GetComponent<Level>();
		
		if (conditionsStack.Count < 1)
		{
			RebuildConditionsStack();
		}
		
		WinCondition condition = WinCondition.ELIMINATION;
		bool found = false;
		
		// Takes the pool's head only if this level allows it. Otherwise a random allowed condition
		// is chosen and removed from the pool if it is there. POINTS is never in the pool, so it
		// comes up only through this fallback.
		foreach (WinCondition con in currentLevel.winConditionsAllowed)
		{
			if (con == conditionsStack[0])
			{
				condition = con;
				conditionsStack.Remove(condition);
				found = true;
				break;
			}
		}
		
		if (!found)
		{
			condition = currentLevel.winConditionsAllowed[Random.Range(0, currentLevel.winConditionsAllowed.Length)];
			conditionsStack.Remove(condition);
		}
		
		// Targets grow with the level number. Level 3 ELIMINATION needs 30 + 12 = 42, and LIGHT
		// clamps 45 + 3n to the range 50–75, so level 1 gets 50 rather than 48.
		switch (condition)
		{
			case WinCondition.ELIMINATION:
				targetScore = 30 + (nextLevel * 4);
				break;
			case WinCondition.POINTS:
				targetScore = 1000 + (nextLevel * 250);
				break;
			case WinCondition.SURVIVAL:
				targetScore = 30 + (nextLevel * 3);
				break;
			case WinCondition.OCCUPY:
				targetScore = 27 + Mathf.FloorToInt(nextLevel * 1.7f);
				break;
			case WinCondition.LIGHT:
				targetScore = Mathf.Clamp(45 + Mathf.FloorToInt(nextLevel * 3.0f), 50, 75);
				break;
			case WinCondition.MAINTAIN:
				targetScore = 20 + (nextLevel * 2);
				break;
		}
		
		currentLevel.InputLevelData(nextLevel, condition, targetScore);
		// The level stays paused until TransitionState returns to NEUTRAL.
		currentLevel.paused = true;
		
		if (nextLevel == 6)
		{
			nextMusicTrack = inGameFullL;
			PlayNextTrack(inGameLoopL, true);
			testTime = 0;
		}
	}

	public void EnemyDied(int score)
	{
		currentLevel.EnemyDied(score);
		// A wave is forced only when no object tagged Enemy is still active.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			if (go.GetComponent<Enemy>().Active)
			{
				return;
			}
		}
		currentLevel.ForceWaveSpawn();
	}

	public bool IsLevelWon()
	{
		return currentLevel.IsLevelWon();
	}

	public string[] GetLevelInfo()
	{
		return currentLevel.GetLevelInfo();
	}
	
	private void PlayNextTrack(AudioClip subsequentTrack, bool intro = false)
	{
		// An intro plays once, so Update can detect its end and chain the staged clip; otherwise
		// the clip loops.
		if (intro)
		{
			introPlay = true;
			GetComponent<AudioSource>().loop = false;
		}
		else
		{
			introPlay = false;
			GetComponent<AudioSource>().loop = true;
		}
		GetComponent<AudioSource>().clip = nextMusicTrack;
		GetComponent<AudioSource>().Play();
		nextMusicTrack = subsequentTrack;
	}
	
	private void RebuildLevelStack()
	{
		// Appends to the pool without clearing it, so it is called only when the pool is empty.
		foreach (GameObject go in levels)
		{
			levelsStack.Add(go);
		}
	}
	
	private void RebuildConditionsStack()
	{
		conditionsStack.AddRange(new WinCondition[] {WinCondition.ELIMINATION, WinCondition.OCCUPY, WinCondition.SURVIVAL, WinCondition.LIGHT, WinCondition.MAINTAIN});
	}
}
