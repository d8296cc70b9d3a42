using UnityEngine;

public class SeedObject : Entity
{
	[SerializeField]		// set values in unity editor
	float expiryTime = 3f;
	
	public int playerNumber;

	Transform target;
	public GameObject shootObject;
	float attackDistance = 20f;

	// Use this for initialization
	void Start () {

		// Die's CancelInvoke also stops the Target loop.
		Invoke ("Die", expiryTime);
		// Scans once a second, starting one second after spawn.
		Invoke ("Target", 1.0f);
	}
	
	// Update is called once per frame
	void Update () {

		if (target) {
			Vector3 targetDir = target.position - transform.position;
			Vector3 newDir = Vector3.RotateTowards (transform.forward, targetDir, (1f * Time.deltaTime) * 5, 0.0F);
			transform.rotation = Quaternion.LookRotation (newDir);
		}
	}

	protected void Attack ()
	{
		transform.LookAt (target);
		GameObject temp  = (GameObject)Instantiate (shootObject, transform.position + new Vector3(0f,1f,0f), transform.localRotation);
		temp.GetComponent<BombShard> ().playerNumber = playerNumber;
		// Cleared so the seed stops turning until the next scan finds a target.
		target = null;
	}

	void Target()
	{
		// for each enemy, if close enough and active, set target and break
		foreach (GameObject go in GameObject.FindGameObjectsWithTag ("Enemy")) 
		{
			float distance = (go.transform.position - transform.position).magnitude;
			// Takes the first matching enemy in search order, not the nearest.
			if (distance <= attackDistance && go.GetComponent<Enemy>().Active) {
				anim.SetTrigger("Attack");
				target = go.transform;
				// The shard fires 0.45 seconds after the attack animation starts.
				Invoke ("Attack", 0.45f);
				break;
			}
		}
		Invoke ("Target", 1.0f);
	}
}
