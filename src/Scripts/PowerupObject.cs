/*
 * A pickup whose type is drawn at random when left as NONE. Its light cookie grows in x and z from
 * 0.01 to its authored scale with y held. On Collect the cookie shrinks again, and Collect also
 * calls Die, so the object is destroyed after dieTime.
 */
using UnityEngine;
using System.Collections;

public class PowerupObject : Entity {

	public PowerupName type;
	public GameObject lightCookie;


	Vector3 lightCookieTargetScale;
	// Use this for initialization
	public void Start () {
		if (type == PowerupName.NONE) {		// NONE = RANDOM. DO NOT MANUALLY SET ONE TO BE NONE >_<
			// Random.Range with ints excludes the upper bound, so the cast value is 2, 3, 4 or 5.
			type = (PowerupName)Random.Range (2, 6);
		}

		// light cookie fading in effect
		if (lightCookie != null) {
			lightCookieTargetScale = lightCookie.transform.localScale;
			lightCookie.transform.localScale = new Vector3(0.01f, lightCookieTargetScale.y, 0.01f);
			StartCoroutine("FadeIn");
		}
	}

	IEnumerator FadeIn()
	{
		// Each fade stops the other, so only one drives the scale at a time.
		StopCoroutine ("FadeOut");
		while (lightCookie.transform.localScale.x < lightCookieTargetScale.x) {
			lightCookie.transform.localScale = Vector3.Lerp (lightCookie.transform.localScale,
			                                                 lightCookieTargetScale, Time.deltaTime * 2.8f);
			lightCookie.transform.localScale = new Vector3(lightCookie.transform.localScale.x, lightCookieTargetScale.y, lightCookie.transform.localScale.z);
			yield return null;
		}
		// Once the loop ends, the scale snaps to the exact authored value.
		lightCookie.transform.localScale = lightCookieTargetScale;
	}

	IEnumerator FadeOut()
	{
		StopCoroutine ("FadeIn");
		while (lightCookie.transform.localScale.x > 0) {
			lightCookie.transform.localScale = Vector3.Lerp (lightCookie.transform.localScale,
			                                                 Vector3.zero, Time.deltaTime * 2.8f);
			lightCookie.transform.localScale = new Vector3(lightCookie.transform.localScale.x, lightCookieTargetScale.y, lightCookie.transform.localScale.z);
			yield return null;
		}
	}

	public void Collect()
	{
		if(lightCookie != null)
		{
			StartCoroutine("FadeOut");
		}
		Die ();
	}
}
