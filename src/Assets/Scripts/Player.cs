/*
 * Moves a player with a CharacterController from InputManager axes, and in LateUpdate spends one
 * use of the held powerup on action 3 and runs every active powerup. Touching layer 8 while active
 * and not invincible kills the player. A coroutine then counts unpaused time and respawns the
 * player with invincibility. Triggers also pick up powerups and raise OnProximityEvent at the
 * level switch trigger.
 */
using UnityEngine;
using System.Collections;


public class Player : Entity {

	public delegate void ProximityEvent(GameObject object1, GameObject object2);
	public static event ProximityEvent OnProximityEvent;

	bool tethered = true;
	public bool Tethered {
		get { return tethered; }
		set {
			if(tethered == value)
				return;
			tethered = value;
			if(tethered)
			{
				PlayAnimation("HeadOpen");
			}
			else
			{
				PlayAnimation("HeadClose");
			}
		}
	}
	bool invincible;
	public bool Invincible {
		get { return invincible; }
		set {
			if(invincible == value)
				return;
			invincible = value;
			if(invincible)
			{
				GetComponent<ParticleSystem>().enableEmission = true;
				GetComponent<ParticleSystem>().startColor = new Color(1f, 1f, 0.3f);
			}
			else
			{
				GetComponent<ParticleSystem>().enableEmission = false;
			}

		}
	}
		
	public int playerNumber;
	public float speedModifier = 1.0f;
	public float moveXRestriction;
	private float respawnCount;
	private float respawnTime = 3.5f;

	// powerups
	public Powerup[] powerupArray;

	public PowerupName powerupHeld;
	public int powerupUses;

	// objects
	public GameObject seedObject;
	public GameObject bombObject;

	public bool paused = false;

	// lookat stuff
	private Quaternion lookRotation = new Quaternion ();
	private float turnRate = 0.2f;

	void Awake ()
	{	
		// There is one slot per PowerupName value, indexed by casting the enum, so each value's
		// number must lie within the count.
		powerupArray = new Powerup[System.Enum.GetValues (typeof(PowerupName)).Length];
		powerupArray[(int)PowerupName.NONE] = new Powerup(this);
		powerupArray[(int)PowerupName.INVINCIBILITY] = new Invincibility(this);
		powerupArray[(int)PowerupName.SPEED] = new Speed(this);
		powerupArray[(int)PowerupName.BOMB] = new Bomb(this);
		powerupArray[(int)PowerupName.SUPERTETHER] = new Supertether(this);
		powerupArray[(int)PowerupName.SEED] = new Seed(this);
		
		if (model.GetComponent<Animator>() != null) {
			anim = model.GetComponent<Animator>();
		}

		// disable invincibility particles
		GetComponent<ParticleSystem>().enableEmission = false;
	}

	/// <summary>
	/// Player declares its own Awake, which Unity calls instead of Entity's, so no spawn delay is
	/// scheduled and setting Active here enables the colliders at once.
	/// </summary>
	void Start () {
		Active = true;
	}
	
	// Update is called once per frame
	void Update () {	
		if (!Active || paused) {
			return;		// if dead or inactive just stop here
		}

		Move ();
	}
	
	void LateUpdate ()
	{
		if (paused) {
			return;
		}
		// The press is ignored while the held powerup is already active or the player is dead.
		if (powerupHeld != PowerupName.NONE && InputManager.GetAction3Down (playerNumber) && !powerupArray[(int)powerupHeld].Active && Active) {
			powerupArray[(int)powerupHeld].Active = true;

			// play sound
			GetComponent<AudioSource>().PlayOneShot( (AudioClip)Resources.Load ("Audio/PowerupActivate"));

			powerupUses--;
			// A powerup with maxUses 2 takes two presses, and after the second the slot returns to
			// NONE.
			if(powerupUses <= 0)
			{
				powerupHeld = PowerupName.NONE;
				powerupUses = 0;
			}
		}

		// All active powerups run here, including the respawn invincibility, not only the held
		// one.
		foreach (Powerup p in powerupArray) {
			if(p.Active)
				p.Run();
		}
	}

	void Move()
	{
		direction = new Vector3 (InputManager.GetHorizontalAxis(playerNumber), 0, InputManager.GetVerticalAxis(playerNumber));
		direction = direction.normalized * speed * speedModifier;

		// reduced movement from right side of enemy if moveX is negative, or left side of enemy if moveX is positive
		// these are set in the enemy class!
		if (direction.x > 0 && moveXRestriction > 0) {
			// With moveXRestriction 0.5, an x speed of 10 drops to 5; with -0.5, an x of -10
			// becomes -10 + 5 = -5.
			direction.x -= direction.x * moveXRestriction;
		}
		else if (direction.x < 0 && moveXRestriction < 0) {
			direction.x += direction.x * moveXRestriction;
		}

		// controller
		GetComponent<CharacterController>().Move (direction * Time.deltaTime);
		RotateToVector (direction);

		// animation
		if(anim)
		{
			// Since the vector is normalized and then scaled, its length is zero with no input and
			// near speed times speedModifier otherwise.
			if(direction.magnitude < 0.2) {	// literally jittering
				anim.SetFloat("Speed", 0);
			}
			else {
				anim.SetFloat("Speed", speed);
			}
		}

		// The restriction is cleared on each move, so it applies only if it is set again before
		// the next frame.
		moveXRestriction = 0;
	}

	void RotateToVector(Vector3 inputVector) {
		if(inputVector.magnitude > 0)
		{
			lookRotation = Quaternion.LookRotation (inputVector);
			// Each frame the rotation covers a fifth of the remaining angle, so the turn rate
			// depends on frame rate.
			transform.rotation = Quaternion.Slerp (transform.rotation, lookRotation, turnRate);
		}
	}

	/// <summary>
	/// This Die does not call Entity's, so the player is not destroyed and OnDie is not raised.
	/// </summary>
	void Die ()
	{
		Active = false;

		// animation
		if(anim)
		{
			anim.SetTrigger("Die");
		}

		StartCoroutine("RespawnTimer");

		// audio
		GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/PlayerDie"));
	}

	public void Respawn()
	{
		if(!Active)
		{
			// animation
			if(anim)
			{
				anim.SetTrigger("Respawn");
			}
			
			Active = true;
			powerupArray[(int)PowerupName.INVINCIBILITY].Active = true;

			// audio
			GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/PlayerRespawn"));
		}
	}

	IEnumerator RespawnTimer()
	{
		// Counting pauses with the game, and the loop also ends if the player is made active
		// another way, in which case Respawn does nothing.
		while (respawnCount < respawnTime && !Active) {
			if(!paused)
				respawnCount += Time.deltaTime;
			yield return null;
		}

		respawnCount = 0;
		Respawn ();
	}

	public void PlayAnimation (string animationName)
	{
		if (anim) {
			anim.SetTrigger (animationName);
		}
	}

	

	void OnTriggerEnter (Collider other)
	{
		// player dying..
		if (other.gameObject.layer == 8 && !invincible && Active) {
			Die ();
		}
		// powerup pickup..
		else if (other.gameObject.tag == "Powerup") {
			if(other.gameObject.GetComponent<PowerupObject>().Active)
			{
				powerupHeld = other.gameObject.GetComponent<PowerupObject> ().type;
				// A new pickup replaces any held powerup and resets uses to that type's maxUses.
				powerupUses = powerupArray[(int)powerupHeld].maxUses;
				other.gameObject.GetComponent<PowerupObject> ().Collect ();

				// play sound
				GetComponent<AudioSource>().PlayOneShot( (AudioClip)Resources.Load ("Audio/Powerup"));
			}
		}
		// level transition..
		else if(other.name == "LevelSwitchTrigger")
		{
			OnProximityEvent(gameObject, other.gameObject);
		}
	}

	public void TestReconnect (GameObject other)
	{
		if(!Tethered)
		{
			OnProximityEvent(gameObject, other);
		}
	}

	// dying checks
	void OnTriggerStay (Collider other)
	{
		if (other.gameObject.layer == 8 && !invincible && Active) {
			Die ();
		}
		if (other.gameObject.tag == "Powerup" && other.gameObject.GetComponent<PowerupObject>().Active) {
			powerupHeld = other.gameObject.GetComponent<PowerupObject> ().type;
			powerupUses = powerupArray[(int)powerupHeld].maxUses;
			other.gameObject.GetComponent<PowerupObject> ().Collect ();

			// play sound
			GetComponent<AudioSource>().PlayOneShot( (AudioClip)Resources.Load ("Audio/Powerup"));
		}
	}
}
