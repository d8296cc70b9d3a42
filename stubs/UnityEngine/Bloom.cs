// Stands in for the Standard Assets image effect Bloom, written for this project: the camera script sets its threshold.
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public float bloomThreshhold = 0.5f;
}
