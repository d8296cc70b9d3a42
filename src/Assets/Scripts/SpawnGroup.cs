/*
 * Each group is a one-shot prefab: Level instantiates it, and its Start spawns enemies and then
 * destroys the group. amount[i] is the number of enemyTypes[i] to spawn. When random is set, each
 * enemy takes a random type instead. Every pattern picks a point, snaps it to the nearest spawn
 * point, and parents the enemy under LevelContainer if one exists.
 */
using UnityEngine;

// Controls Enemy Spawn Groups - Called from the Level script

public class SpawnGroup : MonoBehaviour {

	enum SpawnType {
		area, edge, pack, surround
	}
	[SerializeField]
	SpawnType pattern;
	public GameObject[] enemyTypes;
	/// <summary>
	/// Level sums these counts to decide whether the group fits the wave's remaining enemy count.
	/// </summary>
	public int[] amount;

	public bool random;

	float spawnPadding = 2;
	
	void Start() {
		switch (pattern) {
		case SpawnType.area:
			for (int i = 0; i < amount.Length; i++) {
				for (int j = 0; j < amount[i]; j++) {
					if (random) {
						Spawn(enemyTypes[Random.Range(0, enemyTypes.Length)], RandomPointArea());
					}
					else {
						// Without random, enemyTypes needs at least as many entries as amount.
						Spawn(enemyTypes[i], RandomPointArea());
					}
				}
			}
			break;
		case SpawnType.edge:
			for (int i = 0; i < amount.Length; i++) {
				for (int j = 0; j < amount[i]; j++) {
					if (random) {
						Spawn(enemyTypes[Random.Range(0, enemyTypes.Length)], RandomPointEdge());
					}
					else {
						Spawn(enemyTypes[i], RandomPointEdge());
					}
				}
			}
			break;
		case SpawnType.pack:
			// One centre is shared by the whole pack, and each enemy lands within 10 units of it.
			Vector3 packPosition = RandomPointArea();
			for (int i = 0; i < amount.Length; i++) {
				for (int j = 0; j < amount[i]; j++) {
					if (random) {
						Spawn(enemyTypes[Random.Range(0, enemyTypes.Length)], RandomPointPack(packPosition));
					}
					else {
						Spawn(enemyTypes[i], RandomPointPack(packPosition));
					}
				}
			}
			break;
		case SpawnType.surround:
			//Automatically select one of the players
			Vector3 target;
			if(Random.Range(0, 2) == 0)
			{
				target = GameObject.Find ("Player1").transform.position;
			}
			else
			{
				target = GameObject.Find ("Player2").transform.position;
			}

			int totalEnemies = 0;
			foreach (int val in amount) {
				totalEnemies += val;
			}
			int currentEnemy = 0;
			for (int i = 0; i < amount.Length; i++) {
				for (int j = 0; j < amount[i]; j++) {
					if (random) {
						// The fraction spaces enemies evenly around the circle. For example, 4
						// enemies get 0, 0.25, 0.5 and 0.75, which is 0, 90, 180 and 270 degrees.
						Spawn(enemyTypes[Random.Range(0, enemyTypes.Length)], RandomPointCircle(target, (float)currentEnemy/totalEnemies));
					}
					else {
						Spawn(enemyTypes[i], RandomPointCircle(target, (float)currentEnemy/totalEnemies));
					}
					currentEnemy++;
				}
			}
			break;
		}
		// The group only spawns, so it removes itself once its enemies exist.
		Destroy(gameObject);
	}

	void Spawn(GameObject enemy, Vector3 pos) {
		GameObject newEnemy = (GameObject)Instantiate(enemy, SpawnPointManager.GetClosestPoint(pos), Quaternion.identity);
		if (GameObject.FindGameObjectWithTag("LevelContainer")) {
			newEnemy.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
		}
	}

	Vector3 RandomPointArea() {
		float angle = Random.value * Mathf.PI * 2;
		// The square root spreads points evenly over the disc's area.
		float radius = Mathf.Sqrt(Random.value)*(GameManager.radius-spawnPadding);
		float pX = radius*Mathf.Cos(angle);
		float pZ = radius*Mathf.Sin(angle);
		return new Vector3(pX, 0, pZ);
	}

	Vector3 RandomPointEdge() {
		float angle = Random.value * Mathf.PI * 2;
		// Every edge spawn uses the same radius, spawnPadding inside the level edge.
		float radius = (GameManager.radius-spawnPadding);
		float pX = radius*Mathf.Cos(angle);
		float pZ = radius*Mathf.Sin(angle);
		return new Vector3(pX, 0, pZ);
	}

	Vector3 RandomPointPack(Vector3 origin) {
		float angle = Random.value * Mathf.PI * 2;
		float radius = Mathf.Sqrt(Random.value)*10;
		float pX = origin.x + radius*Mathf.Cos(angle);
		float pZ = origin.z + radius*Mathf.Sin(angle);
		return new Vector3(pX, 0, pZ);
	}

	Vector3 RandomPointCircle(Vector3 origin, float anglePercent) {
		float angle = anglePercent * Mathf.PI * 2;
		float radius = 15;
		float pX = origin.x + radius*Mathf.Cos(angle);
		float pZ = origin.z + radius*Mathf.Sin(angle);
		return new Vector3(pX, 0, pZ);
	}
}
