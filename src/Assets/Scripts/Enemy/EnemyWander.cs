/*
 * Wanders by steering toward a hidden target transform that is repositioned every 0.25 seconds
 * after a first 3 second delay. The new target lies wanderRange ahead, up to 15 degrees off
 * forward and flattened to the ground plane. Far from the origin the target becomes the origin,
 * and an obstacle hit turns it along the hit normal, rotated up to 90 degrees either way.
 */
using UnityEngine;

public class EnemyWander : Enemy
{
	protected float directionChangeTime = 3f;
	protected float wanderRange = 4.0f;
	// Use this for initialization
	protected void Start ()
	{
		moveTarget = new GameObject ().transform;
		Invoke ("ChangeTarget", directionChangeTime);
		roamingTime += Random.Range (0.0f, 2.0f);
		base.Start ();
	}

	void ChangeTarget()
	{
		Vector3 newTarget = Quaternion.AngleAxis (Random.Range(-15.0f, 15.0f), transform.up) * transform.forward;
		newTarget.y = 0;
		moveTarget.position = transform.position + newTarget * wanderRange;

		// stay near middle of screen
		if(Vector3.Distance(transform.position, Vector3.zero) > GameManager.gameBounds.x - 6.0f)
		{
			moveTarget.position = Vector3.zero;
		}


		// reflect off walls along target direction
		LayerMask tempMask = (1 << LayerMask.NameToLayer("ObstacleTall")) | (1 << LayerMask.NameToLayer("ObstacleMedium")) | (1 << LayerMask.NameToLayer("ObstacleShort")) | (1 << LayerMask.NameToLayer("Default"));       
		RaycastHit hit = new RaycastHit();
		float desiredWidth = 1.5f;
		// With the defaults, a sphere of radius 1.5 is cast 2.5 units.
		if (Physics.SphereCast (transform.position, desiredWidth, newTarget, out hit, wanderRange - desiredWidth, tempMask)) {
			Debug.DrawLine (transform.position, transform.position + newTarget * wanderRange, Color.red);
			moveTarget.position = transform.position + Quaternion.AngleAxis(Random.Range (-90, 90), transform.up) * (hit.normal * wanderRange);
			Debug.DrawLine (transform.position, moveTarget.position, Color.blue);
		}

		Invoke ("ChangeTarget", 0.25f);
	}
}
