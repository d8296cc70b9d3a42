using UnityEngine;

/// <summary>
/// Wanders, closes in on a near player, and after a fuse switches to Explode, firing bullets and
/// dying.
/// </summary>
public class EnemyExplode : EnemyWander 
{

	//Bool Checks
	private bool fuseTrigger;
	//Prefab
	[SerializeField]
	private GameObject bullet;
	//States
	protected State Explode;

	//-------------------
	//class-wide variables
	private GameObject closestPlayer;
	protected float chaseDistance = 18.0f;
	protected float chaseSpeed = 8.0f;
	private float fuseTime = 1.5f;
	private ResetVariable explode = new ResetVariable();
	private float explodeTime = 1.5f;
	private int bulletCount = 32;
	private float bulletMaxSpread = 8.0f;
	//-------------------
	private void Start()
	{

		// States are set before base.Start(), which schedules the machine.
		Explode.StateStart = new StateEvent(StartExplode);
		Explode.StateUpdate = new StateEvent(UpdateExplode);
		Explode.StateEnd = new StateEvent(EndExplode);

		explode.DelayTime = explodeTime;
		base.Start();
	}
	
	//Don't idle
	protected override void UpdateIdle ()
	{
		// Idle lasts a single update before returning to Roam.
		CurrentState = Roam;
	}
	protected override void UpdateRoam ()
	{
		if(Active)
		{
			//Test for chasing a player closer than a distance. once a player is close enough, there is a pause to use the explode
			closestPlayer = ClosestPlayer();
			//Constant speed
			speed = initialSpeed;
			
			//If there is a player closer than defined distance, close the distance as fast as possible
			if(closestPlayer && ChaseTest())
			{
				speed = chaseSpeed;
				
				//Move to the player's position
				moveTarget.position = closestPlayer.transform.position;
				
				//Pre-explode fuse boolean so that only one delinvoke is on at a time
				if(fuseTrigger == false)
				{
					// fuseTrigger is never cleared, so ActivateExplode is scheduled at most once
					// per enemy. It fires even if the player has moved out of range.
					fuseTrigger = true;
					Invoke("ActivateExplode", fuseTime);
				}
			}
			base.UpdateRoam();
		} 
	}
	//----------------------------------------------------------
	//Updated to roam on flee but with visual effects
	protected override void UpdateFlee()
	{
		if(Active)
		{
			//Pre-explode fuse boolean so that only one delinvoke is on at a time
			if(fuseTrigger == false)
			{
				fuseTrigger = true;
				Invoke("ActivateExplode", fuseTime);
			}
			
			base.UpdateFlee();
		} 
	}
	//----------------------------------------------------------
	protected void ActivateExplode()
	{
		// Switches from whatever state is running.
		CurrentState = Explode;
	}
	//----------------------------------------------------------
	//Check if the player is close enough, for the fuseTime to be set off
	private bool ChaseTest()
	{
		if(closestPlayer)
		{
			if(Vector3.Distance(closestPlayer.transform.position, transform.position) < chaseDistance)
			{
				return true;
			}
		}
		return false;
	}
	//----------------------------------------------------------
	//Pause for effect and start everything else
	private void StartExplode()
	{
		//speed stop
		speed = 0f;
		//Not dying, just shooting
		anim.speed = 1f;
		//Start explode counter
		explode.Set = true;
		//Attack animation to appear before effect
		anim.SetTrigger("Attack");
	}
	//Create all projectiles, explode ACTUAL effect, call end explode
	private void UpdateExplode()
	{
		if(Active)
		{
		// Fires once the explode timer clears, explodeTime after StartExplode.
		if(!(explode.Set))
		{
			//Shoot straight force to player
			Instantiate(bullet, transform.position, transform.rotation);
			//Shoot multiple bullets in all forms
			for(int i = 0; i < bulletCount; i++)
			{
				//Explode in all directions and grow using the max number of bullets
				Instantiate(bullet, transform.position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * Random.Range(1, bulletMaxSpread), transform.rotation);
			}
			//Create explosion sound
			GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/SplatExplode"));
			//Create the death effect after shooting bullets
			DeathEffect(null);
			//Play the explosion effect
			transform.FindChild("ExplodeEffect").GetComponent<ParticleSystem>().Play();
			//Kill yourself to remove distraction
			Die();
		} 
		}
	}
	//----------------------------------------------------------
	private void EndExplode()
	{
		
	}
}
