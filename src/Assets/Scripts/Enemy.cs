using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base enemy with a small state machine. Each State is a trio of delegates, and subclasses add
/// their own States by filling them in their Start.
/// </summary>
public class Enemy : Entity
{
	//For retrieving the assigned move target when it is assigned to a player
	[HideInInspector]
	public Transform moveTarget;

	//Head Roation
	protected Quaternion headDirection = new Quaternion();
	[SerializeField]
	protected Transform headTransform;
	[SerializeField]
	private bool flipHeadTransform = false;
	//Max distance the enemy can see a player
	private float visionDistance = 16.0f;

	//Common Death Effect
	protected float initialSpeed;
	public Material dieMaterial;
	//Used to show the effect of the enemies death
	public GameObject cookieSphere;
	[SerializeField]
	protected GameObject deathEffect;
	protected int score = 100;
	private GameObject killObject;

	//gives access to all players for head tracking
	protected GameObject[] players;

	#region State Machine

	//The event placeholders on the states
	private StateEvent StateStart;
	/// <summary>
	/// These are copies of the running state's events, set by NextState. RunState compares them to
	/// CurrentState after each frame, so assigning a different State to CurrentState ends the old
	/// state on the next frame. Its End runs, then the new Start and first Update run in that same
	/// frame.
	/// </summary>
	private StateEvent StateUpdate;
	private StateEvent StateEnd;

	//Defines the functions the state should use
	protected delegate void StateEvent();
	//Stores the delegates
	protected struct State
	{
		public StateEvent StateStart;
		public StateEvent StateUpdate;
		public StateEvent StateEnd;
		
		/// <summary>
		/// Struct Equals compares all three delegates. Delegate equality is by target and method,
		/// so States built from the same methods on the same enemy compare equal.
		/// </summary>
		public static bool operator == (State left, State right)
		{
			return left.Equals(right);
		}
		
		public static bool operator != (State left, State right)
		{
			return !left.Equals(right);
		}
	}

	//The current state for checking which is called within the coroutine
	protected State CurrentState;

	//The possible states of enemies - Roam, Idle, Flee, and will be extended by enemy subclasses with more states
	protected State Roam;
	protected State Idle;
	protected State Flee;
	#endregion

	//Roam State, with a wait in idle, and a flee on tether contact.
	public ResetVariable roaming = new ResetVariable();
	[SerializeField]
	protected float roamingTime = 4.0f;

	public ResetVariable idling = new ResetVariable();
	[SerializeField]
	protected float idlingTime = 2.0f;

	//Flee state away from the tether line between head and tail.
	protected ResetVariable flee = new ResetVariable();
	[SerializeField]
	private float fleeTime = 1.5f;
	/// <summary>
	/// Tether end positions are captured when the flee begins, and the enemy keeps fleeing from
	/// this line even if the tether moves.
	/// </summary>
	private Vector3 fleeHeadPos = new Vector3();
	private Vector3 fleeTailPos = new Vector3();
	//Keeps the enemy from fleeing again right after a flee ends
	protected ResetVariable cannotFlee = new ResetVariable();
	/// <summary>
	/// After a flee ends, this blocks a new one for half a second, so an enemy still touching the
	/// flee zone does not restart at once.
	/// </summary>
	private float cannotFleeTime = 0.5f;

	//----------------------------------------------------------
	//Initial Assignments
	protected void Start()
	{
		//check for speed change on fleeing, can only be above baseline speed
		initialSpeed = speed;

		//Flee reset instantiate
		flee.DelayTime = fleeTime;
		// Nothing in this class sets roaming or idling back to false. Roam and Idle rely on these
		// timers clearing Set after DelayTime.
		cannotFlee.DelayTime = cannotFleeTime;
		
		//Access players in game
		players = GameObject.FindGameObjectsWithTag("Player");

		//Set animation for idling
		if(anim)
		{
			if(moveTarget == null)
			{
				anim.SetFloat("Speed", 0.0f);
			}
			else
			{
				anim.SetFloat("Speed", speed);
			}
		}

		//Parent the enemy to the level container on creation, so the whole level can be cleared in one foreach sweep
		if(GameObject.FindGameObjectWithTag("LevelContainer"))
		{
			gameObject.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
		}

		//Create randomized spawn sounds
		GetComponent<AudioSource>().pitch = 1f + Random.Range(-0.3f, 0.3f);
		GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/EnemySpawn"), 0.5f);
		idling.DelayTime = idlingTime;
		roaming.DelayTime = roamingTime;
		//States
		Roam.StateStart = new StateEvent(StartRoam);
		Roam.StateUpdate = new StateEvent(UpdateRoam);
		Roam.StateEnd = new StateEvent(EndRoam);

		Idle.StateStart = new StateEvent(StartIdle);
		Idle.StateUpdate = new StateEvent(UpdateIdle);
		Idle.StateEnd = new StateEvent(EndIdle);

		Flee.StateStart = new StateEvent(StartFlee);
		Flee.StateUpdate = new StateEvent(UpdateFlee);
		Flee.StateEnd = new StateEvent(EndFlee);

		//Where the enemy starts on creation
		CurrentState = Roam;
		// Invoke runs NextState later rather than inside Start, so subclass states assigned after
		// base.Start() are ready before the first state starts.
		Invoke("NextState", spawnTime);
	}
	protected void Update()
	{
		//Call the parent Entity's update function on every inherit call.
		base.Update();
	}
	//----------------------------------------------------------

	//https://gamedev.stackexchange.com/questions/26004/how-to-detect-2d-line-intersection
     public Vector2 LineIntersectionPoint(Vector2 pointA, Vector2 pointB, Vector2 pointC, Vector2 pointD)  
    {
         // This intersects the two infinite lines, not segments, so the point may lie beyond
         // either pair. Parallel lines give a determinant of 0, and the float divisions yield
         // infinity or NaN instead of throwing. Example: A(0,0), B(2,0), C(1,1), D(1,-1) give
         // determinant -4 and point (1,0).
         float determinant = (pointA.x - pointB.x) * (pointC.y - pointD.y) - (pointA.y - pointB.y) * (pointC.x - pointD.x);
         float intersectionX = ((pointC.x - pointD.x) * (pointA.x * pointB.y - pointA.y * pointB.x) - (pointA.x - pointB.x) * (pointC.x * pointD.y - pointC.y * pointD.x)) / determinant;
         float intersectionY = ((pointC.y - pointD.y) * (pointA.x * pointB.y - pointA.y * pointB.x) - (pointA.y - pointB.y) * (pointC.x * pointD.y - pointC.y * pointD.x)) / determinant;
         return new Vector2(intersectionX, intersectionY);
     }
	//----------------------------------------------------------

	//If the enemy has a movement target, calculate direction to it.
	protected void CalculateMovement()
	{
 		//If there is a move target
		if(moveTarget)
		{
			//move towards it
			direction = (moveTarget.position - transform.position).normalized;
 		}
	}
	//----------------------------------------------------------

	//Calculate the direction to the target and rotate the enemy towards it.
	protected void MoveToTarget()
	{
		//calculate the enemy's move direction
		CalculateMovement();
 		
		//Orient To Target If The Enemy Has One
		if(moveTarget)
		{
 			//Rotate towards the target
			Vector3 newDirection = Vector3.RotateTowards(transform.forward, moveTarget.position - transform.position, Time.deltaTime * 5.0f, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDirection);
		}
	}
	//----------------------------------------------------------

	//Die when hit by a tether part or a bomb, and clean up the attached objects
	protected virtual void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "TetherPart" || other.gameObject.tag == "Bomb")
		{
			// Recorded first so GetKillObject reports what caused this death.
			killObject = other.gameObject;
			Die();
			DeathEffect(other.gameObject);
			//Remove the children on layer 8
			foreach(Transform child in transform)
			{
				// Destroy is deferred to the end of the frame, so removing children inside this
				// loop does not disturb the iteration.
				if(child.gameObject.layer == 8)
				{
					Destroy(child.gameObject);
				}
			}
			//Remove an untagged move target that belonged to this enemy
			if(moveTarget != null && moveTarget.gameObject.tag == "Untagged")
			{
				Destroy(moveTarget.gameObject);
			}
		}
	}
	//----------------------------------------------------------

	//Start fleeing when touching the flee zone of an active tether
	protected virtual void OnTriggerStay(Collider other)
	{
		if(other.gameObject.tag == "TetherFlee" && Active)
		{
			TetherPart tetherPart = other.gameObject.GetComponentInParent<TetherPart>();
			// A contact with the flee zone of an inactive tether is ignored.
			if(!tetherPart.parentTether.GetComponent<Tether>().Active)
			{
				return;
			}
			// Positions are captured only when no flee is running and the cooldown is over, so
			// repeated stay calls do not move the line mid-flee.
			if(!flee.Set && !cannotFlee.Set)
			{
				fleeHeadPos = tetherPart.head.position;
				fleeTailPos = tetherPart.tail.position;
				flee.Set = true;
			}
		}
	}
	//----------------------------------------------------------

	//Start Effects at death and create it to the level container
	protected void DeathEffect(GameObject inputObject)
	{
		//If bullet or projectile
		if(inputObject)
		{
			// With a null object no effect, cookies or sound are made; only the dissolve below
			// runs.
			GameObject deathInstance = (GameObject)Instantiate(deathEffect, transform.position, Quaternion.Euler(0, 0, 0));

			//What the human does after dying
			switch(inputObject.tag)
			{
			case "TetherPart":
			break;
				//Set direction the human fails in the world
			case "Bomb":
				// Bomb kills face the effect along the bomb's forward, while tether kills keep the
				// identity rotation.
				deathInstance.transform.forward = inputObject.transform.forward;
				break;
			}

			//Death effect life is 5 seconds
			Destroy(deathInstance, 5.0f);

			GameObject newCookies = (GameObject)Instantiate(cookieSphere, transform.position, Quaternion.Euler(0,0,0));
			//Parent under the level container as a backup
			if(GameObject.FindGameObjectWithTag("LevelContainer"))
			{
				newCookies.transform.parent = GameObject.FindGameObjectWithTag("LevelContainer").transform;
			}
			
			//Play randomized pitch sound for playing off of each other's deaths
			GetComponent<AudioSource>().pitch = 1f + Random.Range(-0.2f, 0.3f);
			GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/EnemyDie"), 0.8f);
		}
		//-----------------------------------------------------------
		//Extra Effects: Dissolve Death
		//Regardless of death method, run the dissolve death
		Renderer[] renders = model.GetComponentsInChildren<Renderer>();
		//Change ONLY the renderers of the human, not the spawn entity
		foreach(Renderer r in renders)
		{
			// One dieMaterial per original slot, so the slot count is unchanged.
			Material[] temp = new Material[r.sharedMaterials.Length];
			for(int i = 0; i < temp.Length; i++)
			{
				temp[i] = dieMaterial;
			}
			// sharedMaterials returns a copy of the array, so the whole array must be assigned
			// back.
			r.sharedMaterials = temp;
		}
		// Dissolve reads r.materials, which gives each renderer its own instances, so one enemy's
		// dissolve does not change the shared dieMaterial seen by others.
		StartCoroutine("Dissolve", renders);
	}
	//----------------------------------------------------------
	//Make the dissolve on death happen over time
	protected IEnumerator Dissolve(Renderer[] renderersIN)
	{
		// Drops by 3 per second, going from 1 to 0 in about a third of a second, roughly 20 frames
		// at 60 fps. The last value set may be slightly below 0.
		float val = 1f;
		while(val > 0f)
		{
			//Subtract on update
			val -= Time.deltaTime * 3f;
			foreach(Renderer r in renderersIN)
			{
				foreach(Material mat in r.materials)
				{
					mat.SetFloat("_dissolve", val);
				}
			}
			yield return null;
		}
	}
	//----------------------------------------------------------
	//Return the score that the player will get on destroying the enemy
	public int GetScore()
	{
		//Score value for killing enemy
		return score;
	}
	//Return the object that killed the enemy
	public GameObject GetKillObject()
	{
		return killObject;
	}
	//----------------------------------------------------------
	protected virtual void StartRoam()
	{
		//Start roam state count control based on whwen the inspector resetvariable resets to false
		roaming.Set = true;
		//Reset the speed in case something slowed it
		speed = initialSpeed;
		//Change the speed of the animation of human moving
		anim.SetFloat("Speed", 1.0f);
	}
	protected virtual void UpdateRoam()
	{
		if(Active)
		{
		//Find Direction of travel and normalize, if there is a move target
		MoveToTarget();
		
		//ENVIRONMENT CHANGE CONTROLLER (BASED ON TEST FOR STATE)
		//If Roam later ends, begin Idle
		if(!roaming.Set)
		{
			CurrentState = Idle;
		}
		
		//if the enemy has to flee
		if(flee.Set)
		{
			// Checked after the idle test, so a flee overrides idle in the same frame.
			CurrentState = Flee;
		}
		} 
	}
	protected virtual void EndRoam()
	{
		//Reset the speed here
		speed = initialSpeed;
		//Back to default anim speed
		anim.speed = 1.0f;
	}
	//----------------------------------------------------------
	protected virtual void StartIdle()
	{
		//Start idling counter based on the timer inspector variables
		idling.Set = true;
		
		//Stop animating and moving (speed) while waiting for counter to end
		speed = 0f;
		anim.SetFloat("Speed", 0.0f);

	}
	protected virtual void UpdateIdle()
	{
		if(Active)
		{
		//If test for roam is true, run roam
		if(!idling.Set)
		{
			CurrentState = Roam;
		}
		//if the enemy has to flee
		if(flee.Set)
		{
			// Same order as in roam: flee wins over roam when both hold.
			CurrentState = Flee;
		}	 
		}
	}
	//Stop Idling: nothing to reset
	protected virtual void EndIdle()
	{
	}
	//----------------------------------------------------------
	protected virtual void StartFlee()
	{
		//Flee at double speed
		speed = initialSpeed * 2;

		anim.SetFloat("Speed", 1.0f);
		//Set the animation transition speed to seem like you're running scared
		anim.speed = 2.0f;
	}
	//Move away from the tether line, stopping at obstacles or the arena edge
	protected virtual void UpdateFlee()
	{
		//if stopped while fleeing, reset the animation speed
		if(Active == false)
		{
			anim.speed = 1.0f;
		}
		else
		{

		//If close to the arena edge, head back to the center and roam
		if(Vector3.Distance(transform.position, Vector3.zero) >= (GameManager.gameBounds.x - 3.0f))
		{
			// moveTarget must be assigned here, since this writes its position directly.
			moveTarget.position = Vector3.zero;
			MoveToTarget();
			CurrentState = Roam;
			flee.Set = false;
			cannotFlee.Set = true;
			return;
		}
		
		//Get a direction perpendicular to the tether line
		Vector3 direction = new Vector3();
			// This is the tether vector rotated 90° in the XZ plane. Example: head (0,0,0) and
			// tail (4,0,0) give (0,0,-4).
			direction.x = fleeTailPos.z - fleeHeadPos.z; 
			direction.z = -(fleeTailPos.x - fleeHeadPos.x);

		//Intersect the tether line with the perpendicular line through the enemy
		Vector2 intersectionPoint = LineIntersectionPoint(new Vector2(fleeHeadPos.x, fleeHeadPos.z), new Vector2(fleeTailPos.x, fleeTailPos.z), new Vector2(transform.position.x, transform.position.z), new Vector2(transform.position.x + direction.x, transform.position.z + direction.z));
		// Points from the nearest point on the tether line to the enemy, so it leads away from the
		// line. Example: with the line along x and the enemy at (2,0,3), this gives (0,0,3).
		Vector3 collisionDirection = transform.position - new Vector3(intersectionPoint.x, 0, intersectionPoint.y);
		Debug.DrawRay(transform.position, collisionDirection);
		//prepare sphereCast
		int layermask = 1 << LayerMask.NameToLayer("ObstacleTall");
		layermask |= 1 << LayerMask.NameToLayer("ObstacleMedium");
		layermask |= 1 << LayerMask.NameToLayer("ObstacleShort");
		layermask |= 1 << LayerMask.NameToLayer("Default");
		//collisionTester as a raycast which can have it's size changed
		RaycastHit collisionTester = new RaycastHit();
		float testerRadius = 1.5f;
		//end of prepare
		if(Physics.SphereCast(transform.position, testerRadius, collisionDirection, out collisionTester, speed - testerRadius, layermask))
		{
			CurrentState = Roam;
			flee.Set = false;
			cannotFlee.Set = true;
			return;
		}
		//set the move target one unit away from the intersection point
		moveTarget.position = transform.position + (collisionDirection.normalized);

		MoveToTarget();
		
		//ENVIRONMENT CHANGE CONTROLLER (BASED ON TEST FOR STATE)
		//Not Flee 
		if(flee.Set == false)
		{
			CurrentState = Roam;
		}
		} 
	}
	protected virtual void EndFlee()
	{
		//Reset the speed here
		speed = initialSpeed;
		//Reset the animation speed after fleeing
		anim.speed = 1.0f;
	}
	//----------------------------------------------------------
	//Used to check for a player in every frame
	protected GameObject ClosestPlayer()
	{
		//Set distance to max value
		float closestDistance = float.MaxValue;
		//Set return value to null for checking before call with GetComponent()
		GameObject closestObject = null;
		//For every player in the game
		foreach(GameObject obj in players)
		{
			//skip inactive players
			{if(obj.GetComponent<Player>().Active == false)
				{continue;}}

			//if the distance objects in the array is smaller than current, update the position of return object
			if(Vector3.Distance(obj.transform.position, transform.position) < closestDistance)
			{
				closestDistance = Vector3.Distance(obj.transform.position, transform.position);
				closestObject = obj;
			}
		}
		//Return closest player based on distance
		return closestObject;
	}
	//----------------------------------------------------------
	//Head rotation towards closest player in late update, close enough, and apply to assigned head
	protected void HeadOrient()
	{
		//No headTransform Assigned
		if(headTransform == null)
		{
			return;
		}

		//Check for closest player
		GameObject closestPlayer = ClosestPlayer();
		if(closestPlayer == null)
		{
			return;
		}
		//Test whether the player is close enough to look at
		else
		{
				Quaternion dirIN = Quaternion.LookRotation(closestPlayer.transform.position - headTransform.position);
				
				//Checks the player is reasonably in front of its line of sight, checks the distance, and checks that the enemy is active
				if(Quaternion.Angle(transform.rotation, dirIN) < 70.0f && Vector3.Distance(closestPlayer.transform.position, transform.position) < visionDistance && Active)
				{
					//Does the code to flip the lookat of the character if needed for orientation of the head in others
					if(flipHeadTransform == true)
					{
						// Turns the target rotation 180° about the Y axis.
						dirIN = dirIN * Quaternion.Euler(0, 180, 0);
					}
					// t is deltaTime * 6, so at 60 fps each frame closes 10% of the remaining
					// angle.
					headDirection = Quaternion.Slerp(headDirection, dirIN, Time.deltaTime * 6.0f);
				}
				//Otherwise, have the head return to default forward gaze
				else
				{
					// headTransform.rotation here is the pose the animation set this frame, so the
					// head eases back to it.
					headDirection = Quaternion.Slerp(headDirection, headTransform.rotation, Time.deltaTime * 6.0f);
				}
				// headDirection keeps the blended rotation between frames, and the slerps above
				// start from it rather than from the animated pose.
				headTransform.rotation = headDirection;
		}
	}
	//----------------------------------------------------------
	//LateUpdate for head orient, which can be overridden in subclasses
	protected virtual void LateUpdate()
	{
		//Orient The Head Direction To The Closest Player
		HeadOrient();
	}
	//----------------------------------------------------------
	#region Coroutines
		//Runs the start event first, then the update every frame while the state is unchanged, then the end event, and moves on in NextState
	private IEnumerator RunState()
	{
		//first state is called
		StateStart();
		//While the state and all its functions are the same, it will remain in the machine. Otherwise it moves to the next state using NextState
		while(StateStart == CurrentState.StateStart &&
		      StateUpdate == CurrentState.StateUpdate &&
		      	StateEnd == CurrentState.StateEnd)
		{
				//Run the update function
				StateUpdate();
				//Wait a frame
				yield return 0;
		}
		//End the event
		StateEnd();
		//start the state machine in the next state
		NextState();
	}
	//Assign the current state's events and run them in the RunState coroutine
	private void NextState()
	{
		//Assign the start
		StateStart = CurrentState.StateStart;
		//Assign the Update
		StateUpdate = CurrentState.StateUpdate;
		//Assign the End
		StateEnd = CurrentState.StateEnd;
		//Start running the new state
		StartCoroutine("RunState");
	}
		#endregion
	//----------------------------------------------------------
}
