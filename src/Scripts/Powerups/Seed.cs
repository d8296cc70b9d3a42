/*
 * Seed powerup that spawns one seed one unit above its player, parents it under the level
 * container when one exists, and tags it with the player's number.
 */
using UnityEngine;

public class Seed : Powerup {

	public Seed(Player p) { maxUses = 1; maxTime = 0.1f; associatedPlayer = p; }
	
	public override void Activate() {
		GameObject seed = (GameObject) Object.Instantiate(associatedPlayer.seedObject, associatedPlayer.transform.position + new Vector3(0, 1, 0), Quaternion.identity);
		if (GameObject.FindGameObjectWithTag("LevelContainer")) {
			seed.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
		}
		seed.GetComponent<SeedObject>().playerNumber = associatedPlayer.playerNumber;

	}
	
	public override void Deactivate() {
		
	}
}
