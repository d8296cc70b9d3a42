using UnityEngine;

public class Entity : MonoBehaviour {

	public delegate void ActiveEvent(string inputTag, bool inputState);
	public static event ActiveEvent OnActiveChange;
	public delegate void DieEvent(GameObject input);
	public static event DieEvent OnDie;

	protected Vector3 direction;

	[SerializeField]		// set values in unity editor
	protected float speed = 18f;
	[SerializeField]		// set values in unity editor
	protected float spawnTime = 0.5f;
	[SerializeField]		// set values in unity editor
	protected float dieTime = 0.5f;
	[SerializeField]		// set values in unity editor
	protected GameObject model;
	protected Animator anim;
	bool active;
	public bool Active {
		get { return active; }
		set {
			// Only a real change raises OnActiveChange and toggles the colliders.
			if(active != value)
			{
				active = value;

				OnActiveChange(gameObject.tag, active);

				if(active)
				{
					foreach (Collider c in GetComponentsInChildren<Collider>()) {
						c.enabled = true;
					}
				}
				else
				{
					foreach (Collider c in GetComponentsInChildren<Collider>()) {
						c.enabled = false;
					}
				}
			}
		}
	}
	
	// Use this for initialization
	void Awake () {	
		// Colliders stay off until Activate, so nothing triggers during the spawn delay.
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			c.enabled = false;
		}

		// Without an Animator on model, anim stays null and animation triggers are skipped.
		if (model.GetComponent<Animator>() != null) {
			anim = model.GetComponent<Animator>();
		}
		
		Spawn ();
	}
	
	// Update is called once per frame
	protected void Update () {	
		if (!Active) {
			return; 
		}
		
		Move ();
	}

	protected void Move()
	{
		transform.Translate (direction * speed * Time.deltaTime, Space.World);
	}

	public GameObject GetModel ()
	{
		return model;
	}

	protected virtual void Spawn()		// when spawning
	{
		Invoke ("Activate", spawnTime);
	}
	protected virtual void Activate()	// when able to be controlled / harm others
	{
		Active = true;
	}
	protected virtual void Die()		// dying
	{
		// animations
		if (anim) {
			anim.SetTrigger("Die");
		}

		// Cleared before OnDie so listeners already see the entity as inactive.
		Active = false;

		//if there are any listeners
		if(OnDie != null)
		{
			OnDie(gameObject);
		}

		// remove gameobject
		CancelInvoke ();
		// CancelInvoke drops a pending Activate or expiry invoke; Destroy waits dieTime so the die
		// animation can play.
		Destroy(gameObject, dieTime);
	}
}
