/*
 * Cross-fades a shared border material by running _Blend from 0 to 1 or from 1 to 0, and toggles
 * its second texture between the in and out transitions.
 */
using UnityEngine;
using System.Collections;

public class LevelBorder : MonoBehaviour {

	Material mat;
	public Texture2D transitionOut;
	public Texture2D transitionIn;

	// Use this for initialization
	void Start () {
		mat = GetComponent<Renderer>().sharedMaterial;
		mat.SetTexture("_Texture2", transitionIn);
		mat.SetFloat("_Blend", 0);
	}

	public void FadeIn ()
	{
		StartCoroutine ("Fade", "IN");
	}

	public void FadeOut ()
	{
		StartCoroutine ("Fade", "OUT");
	}

	public void SwitchTexture()
	{
		if(mat.GetTexture ("_Texture2") == transitionOut)
			mat.SetTexture("_Texture2", transitionIn);
		else
			mat.SetTexture("_Texture2", transitionOut);
	}

	IEnumerator Fade (string type) {
		if (type == "IN") {
			mat.SetFloat("_Blend", 0);
			while(mat.GetFloat("_Blend") < 1 )
			{
				// Adding deltaTime each frame makes a fade take about one second, and because the
				// material is shared, every renderer using it changes together.
				mat.SetFloat("_Blend", mat.GetFloat("_Blend") + Time.deltaTime);
				yield return null;
			}
		} else if (type == "OUT") {
			mat.SetFloat("_Blend", 1);
			while(mat.GetFloat("_Blend") > 0 )
			{
				mat.SetFloat("_Blend", mat.GetFloat("_Blend") - Time.deltaTime);
				yield return null;
			}
		}
	}
}
