/*
 * Tracks whether an active player stands in the sphere trigger and eases the area toward
 * targetPosition. playerIn is raised by OnTriggerStay and cleared in LateUpdate, so it must be
 * read within the same frame. turnOff stops the particles, shrinks x and y toward zero with z kept
 * at 1, and destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SphereCollider))]
public class OccupyArea : MonoBehaviour {

	public bool playerIn;
	public Vector3 targetPosition = new Vector3();

	bool fading;
	
	void LateUpdate () {
		playerIn = false;
	}

	void Update () {
		if (!fading) {
			transform.position = Vector3.Lerp (transform.position, targetPosition, Time.deltaTime * 2.0f);
		}
	}

	public void turnOff () {
		GetComponent<ParticleSystem>().Stop ();
		fading = true;
		StartCoroutine ("FadeOut");
	}

	IEnumerator FadeOut () {
		while(transform.localScale.x > 0.01f) {
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 2.0f);
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, 1);
			yield return null;
		}

		Destroy (gameObject);
	}

	void OnTriggerStay (Collider other)
	{
		if (other.tag == "Player" && other.GetComponent<Player>().Active) {
			playerIn = true;
		}
	}
}
