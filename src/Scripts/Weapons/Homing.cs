/*
 * Bullet that aims at the nearer of Player1 and Player2 at start, switching to the other if the
 * nearer one is inactive, and steers toward it each frame.
 */
using UnityEngine;

public class Homing: Bullet {
	private Transform target;
	private float accuracy = 1;
	protected void Start() {
		AquireTarget();
		base.Start();
	}
	
	protected void Update() {
		// Turns at most accuracy radians per second, and direction then follows the new forward so
		// the base movement uses it.
		Vector3 newDirection = Vector3.RotateTowards(transform.forward, target.position - transform.position, Time.deltaTime*accuracy, 0);
		transform.rotation = Quaternion.LookRotation(newDirection);
		direction = transform.forward;
		base.Update();
	}

	protected void AquireTarget () {
		Transform player1 = GameObject.Find("Player1").transform;
		Transform player2 = GameObject.Find("Player2").transform;

		float dist1 = (player1.position - transform.position).magnitude;
		float dist2 = (player2.position - transform.position).magnitude;

		// On equal distances, Player2 is chosen.
		if (dist1 < dist2) {
			if (player1.gameObject.GetComponent<Player>().Active) { target = player1; }
			else { target = player2; }
		} else {
			if (player2.gameObject.GetComponent<Player>().Active) { target = player2; }
			else { target = player1; }
		}
	}
}
