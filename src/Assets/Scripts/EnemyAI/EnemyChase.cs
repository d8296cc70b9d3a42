using UnityEngine;
using System.Linq;

/// <summary>
/// Adds Roar and Chase. A close player sends Roam into Roar, then Chase, then back to Roam with a
/// short cooldown.
/// </summary>
public class EnemyChase : EnemyWander 
{
	GameObject closestPlayer;

	//States
	protected State Chase;
	protected State Roar;

	//-------------------
	//class-wide variables
	[SerializeField]
	protected float chaseDistance = 14.0f;
	[SerializeField]
	protected float chaseSpeed = 11.0f;
	//-------------------
	//class-wide variables that have access to the inspector
	//Used in a 'hold' mechanic for this enemy, where speed is set to zero, but needs to return to its place. Not speedbased because of DelayTime in resetvariable
	public ResetVariable roaring = new ResetVariable();
	[SerializeField]
	private float roarTime = 1.0f;
	//Used to time the chase
	public ResetVariable chasing = new ResetVariable();
	[SerializeField]
	private float chasingTime = 3.0f;
	public ResetVariable cooldown = new ResetVariable();
	[SerializeField]
	private float cooldownTime = 0.5f;
	public float volumeScale = 1.0f;
	//-------------------
	private void Start()
	{
		// base.Start() runs first, yet Chase and Roar are still set before the state machine
		// starts, since NextState runs through Invoke.
		base.Start();
		//time the roaring, chasing and cooldown states that use variables
		roaring.DelayTime = roarTime;
		chasing.DelayTime = chasingTime;
		cooldown.DelayTime = cooldownTime;
		//States
		Chase.StateStart = new StateEvent(StartChase);
		Chase.StateUpdate = new StateEvent(UpdateChase);
		Chase.StateEnd = new StateEvent(EndChase);
		
		Roar.StateStart = new StateEvent(StartRoar);
		Roar.StateUpdate = new StateEvent(UpdateRoar);
		Roar.StateEnd = new StateEvent(EndRoar);
	}
	//-------------------
	//EnemyWander state, determines whether or not it needs to roar towards a player, depending on distance. Also checks to see if it can by the cooldown.
	protected override void UpdateRoam ()
	{
		// closestPlayer must be refreshed before ChaseTest reads it. Roar is assigned before
		// base.UpdateRoam(), so an Idle or Flee switch there replaces it in the same frame.
		if(Active)
		{
			//Gets new closest player to check specific distance
			closestPlayer = ClosestPlayer();
			
			//Use the test for distance
			if(ChaseTest() && !cooldown.Set)
			{
				//Change to roar state
				CurrentState = Roar;
			}
			//Otherwise, roam normally
			base.UpdateRoam();
		} 
	}
	//----------------------------------------------------------
	//Roar state (pause for momentum)
	protected void StartRoar()
	{
		//Change the animation to the attack
		anim.SetBool("Chase", true);
		//Set the roaring to check the time length
		roaring.Set = true;
		
		//Stop moving so that he maintains momentum from being shot
		speed = 0f;
	}
	protected void UpdateRoar()
	{
		if(Active)
		{
			//set the closest player
			closestPlayer = ClosestPlayer();
			// With no active player this returns before the roar timer is checked, so the enemy
			// stays in Roar until a player is active again.
			if(closestPlayer == null)
			{return;}
			//Rotate the chaser towards the nearest player
			if(roaring.Set)
			{
				Vector3 newDirection = Vector3.RotateTowards(transform.forward, closestPlayer.transform.position - transform.position, Time.deltaTime * 5.0f, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDirection);
			}
			//After roar is finished, set the state to chase the player
			else
			{
				CurrentState = Chase;
			}
		} 
	}
	//----------------------------------------------------------
	protected void EndRoar()
	{
		
	}
	//----------------------------------------------------------
	//Chase player. Identical to move, but with chase speed.
	protected void StartChase()
	{
		//Start chasing the player for set amount of time
		chasing.Set = true;
		//Set the chacer's speed to sprint
		speed = chaseSpeed;
		//Create sound effect
		GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/ChaserAlert"), volumeScale);
	}
	protected void UpdateChase()
	{
		if(Active)
		{
			//Player died by another enemy
			if(closestPlayer != null && closestPlayer.GetComponent<Player>().Active == false)
			{
				//Stop chasing, set pose
				chasing.Set = false;
				CurrentState = Roam;
				return;
			}
			
			//Get closest player that's active
			closestPlayer = ClosestPlayer();
			if(closestPlayer == null)
			{
				chasing.Set = false;
				CurrentState = Roam;
				return;
			}

			//Move Enemy to position of nearest player
			moveTarget.position = closestPlayer.transform.position;
			//Move enemy to different position
			MoveToTarget();
			
			//if enemy stops hating b/c chasetimer or ChaseTest, roam
			if(chasing.Set == false && ChaseTest() == false)
			{
				CurrentState =  Roam;
			}
		} 
	}
	//----------------------------------------------------------
	//End the chasing
	protected void EndChase()
	{
		//change back to roaming anim
		anim.SetBool("Chase", false);
		//Stop chasing
		speed = initialSpeed;
		//Cooldown for not freaking out when seeing players again
		cooldown.Set = true;
	}
	//----------------------------------------------------------
	//See if closestPlayer is within a certain distance.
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
}
