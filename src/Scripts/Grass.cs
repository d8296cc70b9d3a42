using UnityEngine;

public class Grass : MonoBehaviour {

	bool pressed;
	Vector3 shrinkSize;
	Vector3 growSize;

	// Use this for initialization
	void Start () {
		growSize = transform.localScale;
		// Pressed grass shrinks to half its starting size.
		shrinkSize = growSize / 2;
	}
	
	// Update is called once per frame
	void Update () {
		if (pressed) {
			// Shrinks at 10*deltaTime but regrows at 0.2*deltaTime, so regrowth is about 50 times
			// slower.
			transform.localScale = Vector3.Lerp(transform.localScale, shrinkSize, Time.deltaTime * 10.0f);
		}
		else {
			// grow at slower rate
			transform.localScale = Vector3.Lerp (transform.localScale, growSize, Time.deltaTime * 0.2f);
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag == "Player") {
			pressed = true;
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.tag == "Player") {
			pressed = false;
		}
	}
}
