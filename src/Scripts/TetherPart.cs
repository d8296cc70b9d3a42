using UnityEngine;

/// <summary>
/// One straight segment from head plus headOffset to tail plus tailOffset, stretched along its
/// local z.
/// </summary>
public class TetherPart : MonoBehaviour {
	/*==========Object References==========*/
	public Transform head;													//Reference to Head Transform
	public Transform tail;													//Reference to Tail Transform
	public Tether parentTether;												//Reference to Parent Tether
	[SerializeField] private GameObject model;								//Child Object Reference
	[SerializeField] private Mesh thornModel;								//Mesh of Thors


	/*==========Tuning Variables==========*/
	public Vector3 headOffset = new Vector3();								//Vector Offset from Head
	public Vector3 tailOffset = new Vector3();								//Vector Offset from Tail

	/*==========Start==========*/
	void Start () {
	
	}

	/*==========Update==========*/
	void Update () {
		//Always update
		AlignPart();

		//Change of Colour to yellow when invincible
		if (parentTether.IsInvincible()) {
			model.GetComponent<Renderer>().material.color = new Color(1,1,0.2f); 
		}
		else {
			model.GetComponent<Renderer>().material.color = Color.white;
		}

		//Check to see if thorns should be drawn - expensive
		if (model.GetComponent<Renderer>().enabled == true) {
			RenderThorns();
		}


		//Particle
		model.GetComponent<ParticleSystem>().emissionRate = transform.localScale.z/10 * 30;
	}

	/*==========Main Functions==========*/
	//Points between boudaries
	public void AlignPart () {
		Vector3 localHead = head.position+headOffset;
		Vector3 localTail = tail.position+tailOffset;

		//Translate
		transform.position = FindMidPoint(localHead, localTail);
		//Scale
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Vector3.Distance(localHead, localTail));
		//Rotation
		transform.LookAt(localTail);
	}

	/*==========Other Functions==========*/
	//Normal Vector Math formula
	Vector3 FindMidPoint (Vector3 vector1, Vector3 vector2) {
		return new Vector3 ((vector1.x+vector2.x)/2, (vector1.y+vector2.y)/2, (vector1.z+vector2.z)/2);
	}

	//Used to bring any hovering effects down to ground level
	public void OffsetHeight (float y) {
		// Sets an absolute world height, not one relative to the part.
		model.transform.position = new Vector3 (transform.position.x, y, transform.position.z);
	}

	//Check for collision for breaker. Otherwise ignore
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Breaker" && !parentTether.IsInvincible()) {
			parentTether.Active = false;
		}
	}

	//Visuals for the tether turning on to off state
	public void Die() {
		// Collider goes off first so no further trigger fires; emits five particles per unit of
		// length.
		gameObject.GetComponent<Collider>().enabled = false;
		model.GetComponent<ParticleSystem>().startColor = new Color(0.2f,0.1f,0.26f, 0.8f);
		model.GetComponent<ParticleSystem>().gravityModifier = 0.15f;
		model.GetComponent<ParticleSystem>().startSize = 0.2f;
		model.GetComponent<ParticleSystem>().startLifetime = 1f;
		model.GetComponent<ParticleSystem>().Emit(Mathf.FloorToInt(transform.localScale.z * 5));
		model.GetComponent<Renderer>().enabled = false;
		model.GetComponent<ParticleSystem>().Stop();
		Destroy(gameObject, 1f);
	}

	//Massive feature to make the tether more dynamic, graphic response that people like
	void RenderThorns () {
		float i = 0.5f;
		while (i < transform.localScale.z/2) {
			Matrix4x4 m1 = Matrix4x4.TRS (transform.TransformPoint(new Vector3(0,model.transform.localPosition.y,i/transform.localScale.z)), Quaternion.LookRotation(transform.TransformDirection(new Vector3(i%2.5f*2-1.1f,i%1.5f*2-1.1f,0))), new Vector3(0.5f/(1+i/5)+0.5f,0.5f/(1+i/5)+0.5f,0.5f/(1+i/5)+0.5f)); 
			Graphics.DrawMesh(thornModel, m1, model.GetComponent<Renderer>().material, 0);
			Matrix4x4 m2 = Matrix4x4.TRS (transform.TransformPoint(new Vector3(0,model.transform.localPosition.y,-i/transform.localScale.z)), Quaternion.LookRotation(transform.TransformDirection(new Vector3(i%2.5f*2-1.1f,i%1.5f*2-1.1f,0))), new Vector3(0.5f/(1+i/5)+0.5f,0.5f/(1+i/5)+0.5f,0.5f/(1+i/5)+0.5f)); 
			Graphics.DrawMesh(thornModel, m2, model.GetComponent<Renderer>().material, 0);
			i += 0.5f;
		}
	}

	/// <summary>
	/// Not normalised: its length equals the part's length.
	/// </summary>
	public Vector3 GetDirection() {
		return tail.position + tailOffset - (head.position + headOffset);
	}
}
