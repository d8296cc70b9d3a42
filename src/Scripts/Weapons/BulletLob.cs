/*
 * Lobbed bullet whose model rises and then falls over its lifetime, and which scatters spawned
 * objects around where it dies.
 */
using UnityEngine;

public class BulletLob: Bullet {
	[SerializeField] GameObject spawnObject;
	private float aliveTime;
	[SerializeField] private int spawnCount = 4;
	[SerializeField] private float maxSpread = 4;
	protected void Update() {
		aliveTime += Time.deltaTime;
		// The model rises at 6 units per second for the first half of expiryTime and falls at the
		// same rate afterwards.
		if (aliveTime < expiryTime/2) {
			model.transform.position = new Vector3(model.transform.position.x, model.transform.position.y + Time.deltaTime * 6, model.transform.position.z);
		} else {
			model.transform.position = new Vector3(model.transform.position.x, model.transform.position.y - Time.deltaTime * 6, model.transform.position.z);
		}
		base.Update();
	}

	protected override void Die () {
		if (spawnObject != null) {
			Instantiate(spawnObject, transform.position, transform.rotation);
			for (int i = 0; i < spawnCount; i++) {
				// Each extra spawn lands 1 to maxSpread units away, pushed toward the travel
				// direction by adding direction to a random XZ offset.
				Instantiate(spawnObject, transform.position + (new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f)) + direction).normalized * Random.Range(1,maxSpread), transform.rotation);
			}
		}

		base.Die();
	}
}
