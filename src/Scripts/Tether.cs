using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InControl;

/// <summary>
/// Joins a head and tail player with a chain of TetherPart links. tether[0] ends at the tail player
/// and the last part at the head player.
/// </summary>
public class Tether : MonoBehaviour {
	/*==========Object References==========*/
	private Transform head;												//Reference to Head transform
	private Transform tail;												//Reference to Tail Transform
	[SerializeField] private GameObject tetherPartObject;				//Object Model of Tether Part
	private int pullHoldCount;											//How many half seconds the player has held X
	private bool invincible;											//Is players invincible
	private Player headScript;											//Reference to Head Script
	private Player tailScript;											//Reference to Tail Script
	private LayerMask rayMask;											//Layer Mask of valid wall for tether to split
	/*==========Tuning Variables==========*/
	private float maxLength = 55;										//Maximum length of tether
	private List<GameObject> tether = new List<GameObject>();			//List of Tether parts
	private ResetVariable pull = new ResetVariable();					//Rechargable Variable
	[SerializeField] private float pullCooldown = 0.5f;					//How many seconds between pulls
	private int pullHoldMax = 2;										//How many half seconds needed to hold X
	private float pullSpeed = 80;										//How fast does player get pulled
	private float pullTime = 0.25f;										//How long till you reach next pullHoldCount
	private float invincibleActiveTime = 3;								//How long you are invincible
	private bool active = true;											//Tether active state

	/*==========Easy Acesss==========*/
	public bool Active {
		get {
			return active;
		}

		set {
			if (active != value) {
				active = value;
				//Changed Tether from Off to ON
				if (active) {
					headScript.Tethered = true;
					tailScript.Tethered = true;
					// The list is empty here, since turning off clears it.
					InitialiseTether();
					invincible = false;

					//Flash and SFX
					GameObject.Find ("MainCamera").SendMessage ("BloomBurst");
					GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/Reconnect"));
				}
				//Changed Tether from On to OFF
				else {
					headScript.Tethered = false;
					tailScript.Tethered = false;
					//Delete every part of the tether
					foreach (GameObject part in tether) {
						// Die keeps each object a second for its particles; the list drops them at
						// once.
						part.GetComponent<TetherPart>().Die();
					}
					tether.Clear();

					//SFX
					GetComponent<AudioSource>().PlayOneShot((AudioClip)Resources.Load("Audio/Disconnect"));
				}
			}
		}
	}

	/*==========Main Functions==========*/
	//Use this for initialization
	void Start () {
		// Only ObstacleTall splits the rope; short obstacles are ignored here.
		rayMask = (1 << LayerMask.NameToLayer("ObstacleTall"));

		pull.DelayTime = pullCooldown;
		CalculatePlayerPair(1,2);
		InitialiseTether();
	}

	//Update is called once per frame (Both frames per second and updates per second not consitent)
	void Update () {

		// Over 500 links the tether is switched off, capping runaway splitting.
		if (tether.Count > 500) { Active = false; }

		//Split tether wherever there is a tall wall intersection. For each link.
		for (int i = tether.Count-1; i >= 0; i--) {
			SplitTest(i);
			RejoinTest(i);
		}

		//Offset all objects for tether to hover above the ground
		foreach (GameObject ts in tether) {
			ts.GetComponent<TetherPart>().OffsetHeight(3.2f);
		}

		//Allow anyone to reconnect by Supertethering on the disconnect
		if (InputManager.GetAction3Down(headScript.playerNumber) && headScript.powerupHeld == PowerupName.SUPERTETHER && headScript.Active && !invincible) {
			Active = true;
			invincible = true;
			tailScript.Respawn();
			CancelInvoke("InvincibleDeactivate");
			Invoke("InvincibleDeactivate",invincibleActiveTime);
		}
		else if (InputManager.GetAction3Down(tailScript.playerNumber) && tailScript.powerupHeld == PowerupName.SUPERTETHER && tailScript.Active && !invincible) {
			Active = true;
			invincible = true;
			headScript.Respawn();
			CancelInvoke("InvincibleDeactivate");
			Invoke("InvincibleDeactivate",invincibleActiveTime);
		}

		//If tether active, allow powerup activation
		if (Active) {
			//Does head have a stored powerup that is not already active
			if (InputManager.GetAction3Down(headScript.playerNumber) && headScript.powerupHeld != PowerupName.NONE && headScript.powerupArray[(int)headScript.powerupHeld].Active == false ) {
				tailScript.powerupArray[(int)headScript.powerupHeld].Active = true;
			}
			//Does tail have a stored powerup that is not already active
			else if (InputManager.GetAction3Down(tailScript.playerNumber) && tailScript.powerupHeld != PowerupName.NONE && tailScript.powerupArray[(int)tailScript.powerupHeld].Active == false ) {
				headScript.powerupArray[(int)tailScript.powerupHeld].Active = true;
			}
		}

		TetherRestriction ();
	}

	//Run after all update functions have been run. Allows for overide of move and pulling
	void LateUpdate () {
		if (!Active) { return; }
		// pull.Set must be false to start a pull. Head is checked first, so simultaneous presses
		// pull the tail. The coroutine is started by name, so renaming MovePlayer breaks it.
		if (pull.Set == false) {
			//Run a coroutine which pulls the player closer to the rope
			if (InputManager.GetAction1Down(headScript.playerNumber)) {
				StartCoroutine("MovePlayer", tail);
				tail.gameObject.layer = LayerMask.NameToLayer("PlayerPhase");
				pull.Set = true;
			}
			else if (InputManager.GetAction1Down(tailScript.playerNumber)) {
				StartCoroutine("MovePlayer", head);
				head.gameObject.layer = LayerMask.NameToLayer("PlayerPhase");
				pull.Set = true;
			}
		}
	}

	/*==========Coroutine==========*/
	private IEnumerator MovePlayer (Transform player) {
		float time = 0;												//How many seconds elapsed from pull start
		bool finalPart = false;
		Vector3 storedPull = new Vector3(0,0,0);
		Vector3 moveVector = new Vector3(0,0,0);					//Direction of pull
		int playerNumber = head.gameObject.GetComponent<Player>().playerNumber;
		if (head == player) {
			playerNumber = tail.gameObject.GetComponent<Player>().playerNumber;
		}

		//Pull your team mate so for so long, unless is stucked on something or the rope
		while (pullHoldCount < pullHoldMax || Physics.CheckSphere(player.position, player.gameObject.GetComponent<CharacterController>().radius, LayerMask.GetMask("ObstacleShort"))) {
			//Only increase pull length if youre holding the key
			//Checks to see if seconds have gone by to increase pull count
			if (time >= pullTime) {
				if (InputManager.GetAction1(playerNumber)) {
					pullHoldCount++;
					time = 0;
				} else {
					pullHoldCount = pullHoldMax; 
				}
			}
			// If the tether went off mid-pull, keep the last direction until clear of short
			// obstacles.
			if (tether.Count == 0) {
				//If below im stuck, keep pulling until you get above
				while (Physics.CheckSphere(player.position, player.gameObject.GetComponent<CharacterController>().radius, LayerMask.GetMask("ObstacleShort"))) {
					player.GetComponent<CharacterController>().Move(moveVector.normalized * Time.deltaTime * pullSpeed);
					yield return null;
				}
				player.gameObject.layer = LayerMask.NameToLayer("Player");
				break;
			}

			//Get direction of trajectory for tethered object
			if (finalPart) {
				moveVector = storedPull;
			}

			else if (tether[0].GetComponent<TetherPart>().tail == player) { 
				// GetDirection points head to tail, so the tail player moves against the first
				// link and the head player along the last.
				moveVector = -tether[0].GetComponent<TetherPart>().GetDirection();
			}

			else if (tether[tether.Count-1].GetComponent<TetherPart>().head == player) {
				moveVector = tether[tether.Count-1].GetComponent<TetherPart>().GetDirection();
			}

			if (tether.Count == 1 && !finalPart) {
				storedPull = moveVector;
				finalPart = true;
			}


			
			player.GetComponent<CharacterController>().Move(moveVector.normalized * Time.deltaTime * pullSpeed);
			
			time += Time.deltaTime;
			yield return null;
		}
		pullHoldCount = 0;
		player.gameObject.layer = LayerMask.NameToLayer("Player");
	}

	/*==========Other Functions==========*/
	//Do a raycast to see if this particular TetherPart object intersects with the wall
	private void SplitTest(int i) {
		RaycastHit hit = new RaycastHit();
		TetherPart targetScript = tether[i].GetComponent<TetherPart>();
		if (Physics.Linecast(targetScript.head.position + targetScript.headOffset , targetScript.tail.position + targetScript.tailOffset , out hit, rayMask)) {
			//Generate an additional tether link
			GameObject split = Instantiate(tether[i], hit.point, targetScript.transform.rotation) as GameObject;
			TetherPart splitScript = split.GetComponent<TetherPart>();

			//Allocate Parent
			splitScript.transform.parent = this.transform;
			splitScript.parentTether = this;

			//Calculate magnitude for offset for boundaries
			Vector3 offset = (hit.point -  hit.collider.transform.position).normalized;
			offset *= 1.55f;

			//Construct Link Information
			splitScript.head = hit.collider.transform;
			splitScript.headOffset = offset;
			targetScript.tail = hit.collider.transform;
			targetScript.tailOffset = offset;
			splitScript.AlignPart();
			tether.Insert(i,split);

			//Recursive Check no Split
			SplitTest(i);
			RejoinTest(i);
		}
	}

	//Do a check to see if this links is in a straight line. If is then remove link and do recalculations
	private void RejoinTest(int i) {
		if (i == 0) { return; }

		TetherPart m = tether[i].GetComponent<TetherPart>();
		TetherPart n = tether[i-1].GetComponent<TetherPart>();
		
		Vector3 mHead = m.head.position+m.headOffset;
		Vector3 mTail = m.tail.position+m.tailOffset;
		Vector3 nHead = n.head.position+n.headOffset;
		Vector3 nTail = n.tail.position+n.tailOffset;

		Vector3 mDirection = (mTail - m.tail.position).normalized;

		//Is this link in a straight line? Check with angles - Yes, FIX IT
		if (Vector3.Angle(mDirection,(mTail-mHead)) + Vector3.Angle(mDirection,(nHead-nTail)) >= 180) {
			n.head = m.head;
			n.headOffset = m.headOffset;
			Destroy(tether[i]);
			tether.RemoveAt(i);
		}
	}

	//If tether is longer than a certain length, pull on both ends
	private void TetherRestriction () {
		float sum = 0;
		for (int i = 0; i < tether.Count; i++) {
			TetherPart ts = tether[i].GetComponent<TetherPart>();
			sum += Vector3.Distance(ts.head.position + ts.headOffset, ts.tail.position + ts.tailOffset);
		}

		if (sum > maxLength) {
			Vector3 vector1 = -tether[0].GetComponent<TetherPart>().GetDirection();
			Vector3 vector2 = tether[tether.Count-1].GetComponent<TetherPart>().GetDirection();
			tailScript.gameObject.GetComponent<CharacterController>().Move(vector1.normalized * Time.deltaTime * sum/maxLength * 15);
			headScript.gameObject.GetComponent<CharacterController>().Move(vector2.normalized * Time.deltaTime * sum/maxLength * 15);
		}
	}

	//Get players that the tether will link
	void InitialiseTether () {
		//Generate first base Tether Part
		tether.Add(Instantiate(tetherPartObject, transform.position, transform.rotation) as GameObject);
		TetherPart initialScript = tether[0].GetComponent<TetherPart>();

		//Allocate first base parent
		initialScript.transform.parent = this.transform;
		initialScript.parentTether = this;
		//Construct Link Information
		initialScript.head = head;
		initialScript.tail = tail;
	}

	//Allows you to use players other than 1,2 as tether pairs
	void CalculatePlayerPair(int p1, int p2) {
		head = GameObject.Find("Player" + p1).transform;
		tail = GameObject.Find("Player" + p2).transform;
		headScript = head.GetComponent<Player>();
		tailScript  = tail.GetComponent<Player>();
	}

	//Normal Vector Math Formulae
	Vector3 FindMidPoint (Vector3 vector1, Vector3 vector2) {
		return new Vector3 ((vector1.x+vector2.x)/2, (vector1.y+vector2.y)/2, (vector1.z+vector2.z)/2);
	}

	public bool IsInvincible() {
		return invincible;
	}

	/// <summary>
	/// Called by name through Invoke; renaming it breaks the timer.
	/// </summary>
	private void InvincibleDeactivate() {
		invincible = false;
	}

	/// <summary>
	/// Unsubscribing on disable stops these static events calling a disabled or destroyed tether.
	/// </summary>
	void OnEnable() {
		Entity.OnActiveChange += OnEntityActiveChange;
		Player.OnProximityEvent += OnPlayerProximity;
	}
	
	void OnDisable() {
		Entity.OnActiveChange -= OnEntityActiveChange;
		Player.OnProximityEvent -= OnPlayerProximity;
	}
	
	private void OnEntityActiveChange(string inputTag, bool inputState) {
		if (inputTag == "Player" && !inputState) {
			if (!headScript.Active || !tailScript.Active) {
				Active = false;
			}
		}
	}

	/// <summary>
	/// Re-pairs only when off and neither player is tethered; Active is set true either way.
	/// </summary>
	private void OnPlayerProximity(GameObject p1, GameObject p2) {
		if (p1.tag != "Player" || p2.tag != "Player") { return; }
		if (!Active && !p1.GetComponent<Player>().Tethered && !p2.GetComponent<Player>().Tethered) {
			CalculatePlayerPair(p1.GetComponent<Player>().playerNumber, p2.GetComponent<Player>().playerNumber);
		}
		Active = true;
	}


}
