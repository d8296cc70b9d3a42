using UnityEngine;

/// <summary>
/// Core class for projectiles. Upon contact with a player, an obstacle, a tall obstacle or the tether,
/// projectiles stop their particle system, play their death effect and die. Projectiles also die after
/// a set amount of time.
/// </summary>
public class Bullet : Entity
{
	[SerializeField]
	protected float expiryTime = 3.0f;
	
	/// <summary>
	/// Causes the bullet to delete itself after a set amount of time passes
	/// </summary>
	protected void Start()
	{
		// Die is invoked by its method name, so renaming Die silently stops expiry. The timer
		// starts once in Start, not on each Activate.
		Invoke("Die", expiryTime);
	}
	
	protected void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// Sets the bullet's travel heading
	/// </summary>
	/// <param name="inputDirection">Input direction for the bullet's travel heading</param>
	public void SetDirection(Vector3 inputDirection)
	{
		direction = inputDirection;
	}
	
	/// <summary>
	/// Parents the projectile to the current level container when one exists, otherwise detaches it,
	/// so that the projectile can be reactivated after the level restarts and the previous container was destroyed
	/// </summary>
	protected override void Activate ()
	{
		// Both finds must match one tag, and the result is looked up twice; a failed lookup leaves
		// the bullet unparented.
		if (GameObject.FindGameObjectWithTag("LevelContainer"))
		{
			gameObject.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
		}
		else
		{
			gameObject.transform.parent = null;
		}
		
		base.Activate();
	}
	
	/// <summary>
	/// Bullet specific collision response method. Dies on contact with players, obstacles or the tether
	/// </summary>
	protected virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player" || 
			other.gameObject.tag == "Obstacle" || 
			other.gameObject.tag == "ObstacleTall" ||
			other.gameObject.layer == LayerMask.NameToLayer("Tether"))
		{
			Die ();
		}
	}
	
	protected override void Die()
	{
		if (model.GetComponent<ParticleSystem>())
		{
			// Stop(true) also stops child systems. Clear(false) wipes only the model's own
			// particles, so the DeathEffect child keeps running.
			model.GetComponent<ParticleSystem>().Stop(true);
			model.GetComponent<ParticleSystem>().Clear(false);
			
			// Any model with a particle system needs a child named DeathEffect, or this throws.
			transform.FindChild("DeathEffect").GetComponent<ParticleSystem>().Play();
		}
		
		base.Die();
	}
}
