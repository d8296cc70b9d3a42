/*
 * Starts the object at unit scale and eases it toward five times that size with a per-frame lerp
 * until x reaches 4.95.
 */
using UnityEngine;
using System.Collections;

public class CookieSphere : MonoBehaviour {
	
	Vector3 targetScale = new Vector3 (5f, 5f, 5f);
	
	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3 (1f, 1f, 1f);
		StartCoroutine ("Grow");
	}
	
	IEnumerator Grow()
	{
		while(transform.localScale.x < targetScale.x - 0.05) {
			transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime);
			yield return null;
		}
	}
}
