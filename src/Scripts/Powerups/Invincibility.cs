/*
 * Powerup that makes its player invincible for up to 3.5 seconds and clears it on deactivation.
 */
using UnityEngine;

public class Invincibility: Powerup {
	public Invincibility(Player p) { maxUses = 1; maxTime = 3.5f; associatedPlayer = p; }

	public override void Activate() {
		associatedPlayer.Invincible = true;
	}
	
	public override void Deactivate() {
		associatedPlayer.Invincible = false;
	}
}
