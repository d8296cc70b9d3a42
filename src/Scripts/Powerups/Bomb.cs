/*
 * Bomb powerup that spawns a ring of shards around its player when activated, and tags each shard
 * with that player's number.
 */
using UnityEngine;

public class Bomb : Powerup {
	private int shardCount = 30;
	public Bomb(Player p) { maxUses = 2; maxTime = 0.1f; associatedPlayer = p; }

	public override void Activate() {
		for (int i = 0; i < shardCount; i++) {
			// Shards are evenly spaced: with 30 shards, each one is turned i*12 degrees about Y
			// and spawned 3 units above the player.
			GameObject shard = (GameObject) Object.Instantiate(associatedPlayer.bombObject, associatedPlayer.transform.position + new Vector3(0,3,0), Quaternion.Euler(0, i * (360f/shardCount), 0));
			// Parents shards under the level container only when one is found.
			if (GameObject.FindGameObjectWithTag("LevelContainer")) {
				shard.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
			}
			shard.GetComponent<BombShard>().playerNumber = associatedPlayer.playerNumber;
		}
	}

	public override void Deactivate() {
		
	}
}
