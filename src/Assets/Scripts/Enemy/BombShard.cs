using UnityEngine;

public class BombShard : Entity
{
	[SerializeField]		// set values in unity editor
	float expiryTime = 3f;
	
	public int playerNumber;
	// Use this for initialization
	void Start () {
		Invoke ("Die", expiryTime);

		// Direction is fixed at spawn, so turning the shard afterwards does not steer it.
		direction = transform.forward;
	}
	
	// Update is called once per frame
	void Update () {
		// Speed grows by 2*deltaTime of itself each frame, roughly sevenfold per second.
		speed = speed + speed * Time.deltaTime * 2.0f;
		
		base.Update ();
	}

	void OnTriggerEnter (Collider other)
	{
		if(other.gameObject.tag == "Enemy")
		{
			// hit enemy
			Die ();
		}
	}
}
