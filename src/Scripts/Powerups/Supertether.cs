/*
 * Supertether powerup with two uses and three seconds' active time; Tether checks for it as the
 * held powerup.
 */
using UnityEngine;
using InControl;

public class Supertether : Powerup {
	public Supertether(Player p) { maxUses = 2; maxTime = 3f; associatedPlayer = p; }
	
	public override void Activate() {

	}

	public override void Deactivate() {
		

	}
}
