/*
 * Extends the wandering enemy with a ranged attack: when idle ends it picks an active player
 * within range and clear sight and enters Shoot. Shoot turns the body toward that player, fires
 * one bullet once the firing timer clears, and switches to Roam once the shooting timer clears.
 * EndShoot counts rounds against shootRepeat and selects Shoot again until the count is reached.
 * While the enemy is neither roaming nor idle, the head stops following the base look behaviour.
 */
using UnityEngine;

public class EnemyShoot : EnemyWander
{
	GameObject targetPlayer;
	[SerializeField]
	GameObject bullet;
	bool fired;
	int shootCount;
	protected State Shoot;
	[SerializeField]		// set values in unity editor
	float range = 20f;

	public ResetVariable firing = new ResetVariable();
	[SerializeField]		// set values in unity editor
	float firingTime = 1f;
	public ResetVariable shooting = new ResetVariable();
	[SerializeField]		// set values in unity editor
	float shootingTime = 1.5f;
	[SerializeField]		// set values in unity editor
	int shootRepeat = 3;

	public string spitSound = "";
	public float volumeScale = 1f;

	// Use this for initialization
	void Start () {
		firing.DelayTime = firingTime;
		shooting.DelayTime = shootingTime;

		Shoot.StateStart = new StateEvent (StartShoot);
		Shoot.StateUpdate = new StateEvent (UpdateShoot);
		Shoot.StateEnd = new StateEvent (EndShoot);

		base.Start ();

		CurrentState = Idle;
	}

	protected override void LateUpdate ()
	{
		// keep head facing forward while attacking
		if (CurrentState != Roam && CurrentState != Idle) {
			headDirection = Quaternion.Slerp (headDirection, headTransform.rotation, Time.deltaTime * 6f);
			headTransform.rotation = headDirection;
		} else {
			base.LateUpdate ();
		}
	}

	protected override void StartIdle ()
	{
		base.StartIdle ();
	}

	protected override void EndIdle ()
	{
		if (Active)
		{
			// look for an active player in range with a clear line of sight
			foreach (GameObject player in players) {
				// The loop does not break, so when several players qualify the last one in players
				// order becomes the target.
				if (player.GetComponent<Player> ().Active && Vector3.Distance (transform.position, player.transform.position) < range) {
					// Any collider on these layers between the two positions blocks the shot.
					LayerMask tempMask = (1 << LayerMask.NameToLayer("ObstacleTall")) | (1 << LayerMask.NameToLayer("ObstacleMedium")) | (1 << LayerMask.NameToLayer("Default"));
					if (!Physics.Linecast (transform.position, player.transform.position, tempMask)) {
						targetPlayer = player;
						CurrentState = Shoot;
					}
				}
			}

			base.EndIdle ();
		}
	}

	protected void StartShoot ()
	{
		firing.Set = true;
		shooting.Set = true;

		anim.speed = 1f;
		anim.SetTrigger ("Attack");

		// play sound
		GetComponent<AudioSource>().PlayOneShot ((AudioClip)Resources.Load (spitSound), volumeScale);
	}

	protected void UpdateShoot ()
	{
		if (Active)
		{
			// turn towards target
			Vector3 newDir = Vector3.RotateTowards (transform.forward, targetPlayer.transform.position - transform.position, Time.deltaTime * 5f, 0f);
			transform.rotation = Quaternion.LookRotation (newDir);

			// instantiate bullet
			if (!firing.Set && bullet != null && !fired) {
				GameObject temp = Instantiate (bullet, transform.TransformPoint (0f, 0f, 2.5f), transform.rotation) as GameObject;
				temp.GetComponent<Bullet> ().SetDirection (transform.forward);
				fired = true;
			}

			if (!shooting.Set) {
				CurrentState = Roam;
			}
		}
	}

	protected void EndShoot ()
	{
		// With shootRepeat 3, three calls raise the count from 0 to 3 and select Shoot again, and
		// the fourth call resets the count to 0.
		if (shootCount < shootRepeat) {
			shootCount++;
			CurrentState = Shoot;
		} else {
			shootCount = 0;
		}

		fired = false;
	}
}
