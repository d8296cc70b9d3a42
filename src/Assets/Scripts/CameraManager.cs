/*
 * Each frame, fits the camera to all players from GameManager: the widest gap between any two sets
 * the pull-back distance, the centre of their bounding box sets the target, and the camera eases
 * toward that point. Update also feeds a bloom threshold to the Bloom component, which BloomBurst
 * drops to zero.
 */
using UnityEngine;

/// <summary>
/// Manages the automated camera positioning - tracks all players to ensure all are visible and
/// located in the center, pulling back as they spread out
/// </summary>
public class CameraManager : MonoBehaviour
{
	private float distance;
	private GameObject[] players;
	private float bloomThreshhold = 0.5f;
	
	public float interpolationSpeed = 3.0f;
	
	private void Update()
	{
		
		players = GameManager.GetPlayers();
		float maxDist = MaxDist(players);
		
		// Example: players 40 apart give 40 / 1.25 + 30 = 62, and a single player gives 30.
		distance = maxDist/1.25f + 30.0f;
		
		Vector3[] pos = new Vector3[players.Length];
		
		for (int i = 0; i < pos.Length; i++)
		{
			pos[i] = players[i].transform.position;
		}
		
		Vector3 position = CentrePoint(pos);
		
		// Offsets back along the camera's pitch. At 30° with distance 62 and spread 40, y ≈ 31 and
		// z ≈ -53.7 - 6.7 + 2 ≈ -58.4 from the centre.
		Vector3 adjustment = new Vector3(0, Mathf.Sin (transform.localEulerAngles.x * Mathf.Deg2Rad) * distance, Mathf.Cos (transform.localEulerAngles.x * Mathf.Deg2Rad) * -distance - (maxDist/6) + 2);
		
		// Each frame covers a deltaTime-scaled share of the remaining gap, so the motion slows as
		// the camera nears the target.
		transform.position = Vector3.Lerp(transform.position, position + adjustment, Time.deltaTime * (interpolationSpeed));
		
		GetComponent<Bloom>().bloomThreshhold = bloomThreshhold;
		if (bloomThreshhold < 0.5f)
			bloomThreshhold += Time.deltaTime;
	}
	
	public void BloomBurst()
	{
		bloomThreshhold = 0.0f;
	}
	
	/// <summary>
	/// Needs at least one point. It returns the middle of the axis-aligned box around the points,
	/// not their average.
	/// </summary>
	private Vector3 CentrePoint(Vector3[] points)
	{
		Vector3 minPoint = points[0];
		Vector3 maxPoint = points[0];
		
		for (int i = 1; i < points.Length; i++)
		{
			if (points[i].x < minPoint.x)
			{
				minPoint.x = points[i].x;
			}
			else if (points[i].x > maxPoint.x)
			{
				maxPoint.x = points[i].x;
			}
			
			if (points[i].y < minPoint.y)
			{
				minPoint.y = points[i].y;
			}
			else if (points[i].y > maxPoint.y)
			{
				maxPoint.y = points[i].y;
			}
			
			if (points[i].z < minPoint.z)
			{
				minPoint.z = points[i].z;
			}
			else if (points[i].z > maxPoint.z)
			{
				maxPoint.z = points[i].z;
			}
		}
		
		Vector3 centrePoint;
		
		centrePoint.x = (minPoint.x + maxPoint.x) / 2;
		centrePoint.y = (minPoint.y + maxPoint.y) / 2;
		centrePoint.z = (minPoint.z + maxPoint.z) / 2;
		
		return centrePoint;
	}
	
	/// <summary>
	/// Checks every ordered pair, including each player with itself, so one player gives zero.
	/// </summary>
	private float MaxDist(GameObject[] points)
	{
		float maxDist = 0;
		float dist;
		
		foreach (GameObject p in points)
		{
			foreach (GameObject p2 in points)
			{
				dist = (p.transform.position - p2.transform.position).magnitude;
				
				if (dist > maxDist)
				{
					maxDist = dist;
				}
			}
		}
		
		return maxDist;
	}
}
