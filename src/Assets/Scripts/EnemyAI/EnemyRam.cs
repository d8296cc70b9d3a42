using UnityEngine;

/// <summary>
/// The cycle is Roam or Idle, then Prepare when a player is within targetDistance, then Ram, Stop,
/// and Idle. Entering Roam or Idle starts the cooldown so the charge does not repeat at once.
/// </summary>
public class EnemyRam : EnemyWander 
{

	//Materials
	Material materialInstance;
	//States
	protected State Prepare;
	protected State Ram;
	protected State Stop;

	//-------------------
	//class-wide variables that have access to the inspector
	[SerializeField]
	private float chargeSpeed = 30f;
	[SerializeField]
	private float targetDistance = 15f;
	//Used in a 'hold' mechanic for this enemy, where speed is set to zero, but needs to return to its place. Not speedbased because of DelayTime in resetvariable
	public ResetVariable prepare = new ResetVariable();
	[SerializeField]
	private float prepareTime = 2.0f;
	//Used to time the charging
	public ResetVariable charging = new ResetVariable();
	[SerializeField]
	private float chargingTime = 0.5f;
	//Used to stop the charger as a transition from RAM to ROAM
	public ResetVariable stopping = new ResetVariable();
	[SerializeField]
	private float stoppingTime = 0.2f;
	//Used to stop the charger from constantly chasing the player
	public ResetVariable cooldown = new ResetVariable();
	[SerializeField]
	private float cooldownTime = 1.5f;
	public float volumeScale = 1.0f;
	//-------------------
	private void Start()
	{
		//Set in efor components
		prepare.DelayTime = prepareTime;
		charging.DelayTime = chargingTime;
		stopping.DelayTime = stoppingTime;
		cooldown.DelayTime = cooldownTime;
		
		//States
		Prepare.StateStart = new StateEvent(StartPrepare);
		Prepare.StateUpdate = new StateEvent(UpdatePrepare);
		Prepare.StateEnd = new StateEvent(EndPrepare);
		
		Ram.StateStart = new StateEvent(StartRam);
		Ram.StateUpdate = new StateEvent(UpdateRam);
		Ram.StateEnd = new StateEvent(EndRam);
		
		Stop.StateStart = new StateEvent(StartStop);
		Stop.StateUpdate = new StateEvent(UpdateStop);
		Stop.StateEnd = new StateEvent(EndStop);

		//To start parent and its children corrently
		base.Start();

		//Shader Color
		materialInstance = model.GetComponentInChildren<Renderer>().material;
	}
	//----------------------------------------------------------
	//Let the head not be controlled by any state 
	protected override void LateUpdate ()
	{
		//Orient The Head Direction To The Closest Player
		if(CurrentState != Roam && CurrentState != Idle)
		{
			headDirection = Quaternion.Slerp(headDirection, headTransform.rotation, Time.deltaTime * 6.0f);   
			headTransform.rotation = headDirection;
		}
		else
		{
			base.LateUpdate();
		}
	}
	//----------------------------------------------------------
	//Let Roam start start the cooldown for activating 'Fear,' so that it doesn't get mad again instantly
	protected override void StartRoam()
	{
		// Set on every entry to Roam, so a new charge waits cooldownTime, 1.5 s by default.
		cooldown.Set = true;
		//Do parent start roam
		base.StartRoam();
	}
	//Check if the nearest player is in the state should swap
	protected override void UpdateRoam ()
	{
		if(Active)
		{
			if(GetShaderTransition() > 0.0f)
			{
				// Glow fades at 2 per second, going from 1 to 0 in half a second.
				SetShaderTransition(GetShaderTransition() - 2f * Time.deltaTime); 
			}
			else
			{
				SetShaderTransition(0.0f);
			}
			//Get a close player
			GameObject closestPlayer = ClosestPlayer();
			//Test for chasing a player closer than a distance
			if(closestPlayer && !cooldown.Set)
			{
				if((closestPlayer.transform.position - transform.position).magnitude < targetDistance)
				{
					// Set before base.UpdateRoam(), so a switch there in the same frame replaces
					// Prepare.
					CurrentState = Prepare;
				}
			}
			base.UpdateRoam();
		}  
	}
	///----------------------------------------------------------
	//Let Idle start start the cooldown for activating 'Fear,' so that it doesn't get mad again instantly
	protected override void StartIdle()
	{
		cooldown.Set = true;
		//Do parent start idle
		base.StartIdle();
	}
	//Check if the nearest player is in the state should swap
	protected override void UpdateIdle ()
	{
		if(Active)
		{
			if(GetShaderTransition() > 0.0f)
			{
				SetShaderTransition(GetShaderTransition() - 2f * Time.deltaTime); 
			}
			else
			{
				SetShaderTransition(0.0f);
			}
			//Get a close player
			GameObject closestPlayer = ClosestPlayer();
			//Test for chasing a player closer than a distance
			if(closestPlayer && !cooldown.Set)
			{
				if((closestPlayer.transform.position - transform.position).magnitude < targetDistance)
				{
					// Same order as in roam: a switch made by base.UpdateIdle() replaces Prepare.
					CurrentState = Prepare;
				}
			}
			base.UpdateIdle();
		}  
	}
	//----------------------------------------------------------
	protected override void UpdateFlee ()
	{
		if(Active)
		{
			if(GetShaderTransition() > 0.0f)
			{
				SetShaderTransition(GetShaderTransition() - 2f * Time.deltaTime); 
			}
			else
			{
				SetShaderTransition(0.0f);
			}
			base.UpdateFlee();
		} 
	}
	//----------------------------------------------------------
	//Prepare: stand up/open
	private void StartPrepare()
	{
		//Activate the standing up (pull-open) animation
		speed = 0f;
		anim.SetTrigger("Prepare");
		//Set ON the time max
		prepare.Set = true;
		//Create sound effect
		GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/RammerRoar"), volumeScale);
	}
	private void UpdatePrepare()
	{
		if(GetShaderTransition() < 1.0f)
		{
			// Rises at 1/prepareTime per second, so with 2 s it reaches 1 as the prepare timer
			// ends.
			SetShaderTransition(GetShaderTransition() + (1 / prepareTime) * Time.deltaTime); 
		}
		else
		{
			SetShaderTransition(1.0f);
		}

		//Rotate the charger towards the player
		GameObject closestPlayer = ClosestPlayer();
		if(closestPlayer)
		{
			Vector3 newDirection = Vector3.RotateTowards(transform.forward, closestPlayer.transform.position - transform.position, Time.deltaTime * 5.0f, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDirection);
		}

		//After prepare is finished
		if(!prepare.Set)
		{
			//Start charging out when the time for animation is done
			CurrentState = Ram;
		}
	}
	private void EndPrepare()
	{
		//Set the speed back to baseline after the preparation is done
		speed = initialSpeed;
	}
	//----------------------------------------------------------
	//Ram: charge player, stop if charging time is over or the enemy is no longer active
	private void StartRam()
	{
		//Start charging
		charging.Set = true;
		//Change collisions and tag to not disturb this monster's collisions with Tether Parts and other enemies
		gameObject.tag = "Breaker";
	}
	private void UpdateRam()
	{
		if(speed < chargeSpeed)
		{
			// Grows 30% per frame, so the ramp depends on frame rate. Example: from 5 it passes
			// 24.1 after six frames and is clamped to 30 on the seventh.
			speed = speed * 1.3f;
		}
		if(speed > chargeSpeed)
		{
			speed = chargeSpeed;
		}

		//Rotate the charger towards the player
		GameObject closestPlayer = ClosestPlayer();
		if(closestPlayer)
		{
			// Turns only 0.5 radians per second, so a player can sidestep the charge.
			Vector3 newDirection = Vector3.RotateTowards(transform.forward, closestPlayer.transform.position - transform.position, .5f * Time.deltaTime, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDirection);
		}

		//Homing attack, but can get away from player
		direction = transform.forward;
		Move();

		//Go to stop for light hit, intended
		if(charging.Set == false || Active == false)
		{
			CurrentState = Stop;
		}
	}
	private void EndRam()
	{
	}
	//----------------------------------------------------------
	//Stop: slide to stop
	private void StartStop()
	{
		//Play animation to stop charging
		anim.SetTrigger("EndCharge");

		//Set max time on stop. Intended for stopping when no player is hit
		stopping.Set = true;
	}
	private void UpdateStop()
	{
		//Slow down gradually
		speed = speed * .7f;

		//Rotate the charger towards the player
		GameObject closestPlayer = ClosestPlayer();
		if(closestPlayer)
		{
			Vector3 newDirection = Vector3.RotateTowards(transform.forward, closestPlayer.transform.position - transform.position, 1.5f * Time.deltaTime, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDirection);
		}
		//Let enemy move off course, slowly move via 'sliding'
		direction = transform.forward;
		Move();

		//Stopping time has ended
		if(stopping.Set == false || Active == false)
		{
			CurrentState = Idle;
		}
	}
	private void EndStop()
	{
		//Don't slide to a stop
		speed = 0.0f;
		anim.SetFloat("Speed", 0.0f);
		gameObject.tag = "Enemy";
	}
	//----------------------------------------------------------
	//Check for collision with player and call stop state
	protected virtual void OnTriggerEnter (Collider other)
	{
		//Hit by sword, not bullet
		if(other.gameObject.layer == LayerMask.NameToLayer("Tether"))
		{
			//Check for invincible player
			//Get bool for invincibility
			bool hitPlayerInvincible = other.transform.parent.GetComponent<Tether>().IsInvincible();
			
			//Check if NOT going toward the player or going to the player but player dashes at the same time
			if(CurrentState != Ram && CurrentState != Stop || hitPlayerInvincible)
			{
				base.OnTriggerEnter(other);
			}
		}
		else
		{
			//Any other hit is handled by the base enemy
			base.OnTriggerEnter(other);
		}
	}
	//----------------------------------------------------------
	//return the shader value for changing the visible glow, or zero if there is no material
	private float GetShaderTransition()
	{
		if(materialInstance)
		{
			return materialInstance.GetFloat("_Shadow_Transition");
		}
		// Returns zero without a material, so the fade branches just write 0 and do nothing.
		return 0.0f;
	}
	//----------------------------------------------------------
	//set both the glow and the enissive
	private void SetShaderTransition(float value)
	{
		if(materialInstance)
		{
			materialInstance.SetFloat("_Shadow_Transition", value);
			// Emission runs from 1 at transition 0 to 3 at transition 1.
			materialInstance.SetFloat("_Emmision_Power", 1.0f + value * 2f);
		}
	}
}
