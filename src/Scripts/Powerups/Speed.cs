/*
 * Speed powerup: while active, its player moves at 1.75 times speed and emits cyan particles, and
 * deactivation stops the emission and resets speed to 1.
 */
using UnityEngine;

public class Speed : Powerup {
	public Speed(Player p) { maxUses = 3; maxTime = 3f; associatedPlayer = p; }
	
	public override void Activate() {
		associatedPlayer.GetComponent<ParticleSystem>().enableEmission = true;
		associatedPlayer.GetComponent<ParticleSystem>().startColor = new Color(0.3f,1,1);
		associatedPlayer.speedModifier = 1.75f;
	}
	
	public override void Deactivate() {
		associatedPlayer.GetComponent<ParticleSystem>().enableEmission = false;
		associatedPlayer.speedModifier = 1f;
	}
}
