using UnityEngine;

public class EnemyTrail : EnemyWander
{
	[SerializeField]
	GameObject bullet;

	public ResetVariable slime = new ResetVariable();
	[SerializeField]		// set values in unity editor
	float slimeTime = 0.7f;

	// Use this for initialization
	void Start () {
		// Must be set before StartRoam arms the timer, because the delay is read when Set becomes
		// true.
		slime.DelayTime = slimeTime;


		base.Start ();
	}

	protected override void StartRoam ()
	{
		// start shooting
		slime.Set = true;

		base.StartRoam ();
	}

	protected override void UpdateRoam ()
	{
		if(Active)
		{
			MoveToTarget ();

			// instantiate bullet 
			if (!slime.Set) {
				GameObject temp = (GameObject)Instantiate(bullet, transform.position, transform.rotation);
				temp.GetComponent<Bullet> ().SetDirection (transform.forward);
				// parent to level object so it gets deleted
				if(GameObject.FindGameObjectWithTag("LevelContainer"))	// fails if in level select
				{
					temp.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
				}
				// Re-arming here drops one bullet every slimeTime seconds while roaming.
				slime.Set = true;
			}
		}
	}
}
