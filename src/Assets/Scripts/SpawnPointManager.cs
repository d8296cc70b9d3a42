using UnityEngine;
using System.Collections.Generic;

public class SpawnPointManager : MonoBehaviour
{
	public GameObject testObj;
	
	//x and z values for map bounds
	float xBound = 40;
	float zBound = 40;
    //spacing between evenly spaced points on grid
    float spacing = 1f;
    //list of points used to find spawn point in GetClosestPoint
    static List<Vector2> points = new List<Vector2>();

	// Use this for initialization
	void Start ()
	{
	}
	
	//finds spawn point closest to that of the enemy that requested
    public static Vector3 GetClosestPoint(Vector3 spawnPosition)
    {
        Vector2 enemyPosition = new Vector2(spawnPosition.x, spawnPosition.z);
		// With no points, the origin is returned.
		Vector2 point = new Vector2(0, 0);
		float closestDistance = Mathf.Infinity;
		
		foreach(Vector2 newPoint in points)
		{
			float newDistance = (enemyPosition - newPoint).magnitude;
			if(newDistance < closestDistance)
			{
				closestDistance = newDistance;
				point = newPoint;
			}
		}

        // Keeps the caller's height; only x and z snap to the grid.
        return new Vector3(point.x, spawnPosition.y, point.y);
    }

    //creates grid of spawn point locations in arena
	public void CreatePoints()
	{
        xBound = GameManager.radius;
        zBound = GameManager.radius;

		points = new List<Vector2>();
		int count = 0;
		
		//iterate through rows of grid
		for(float i = -xBound; i < xBound; i += spacing)
		{
			//iterate through collumns of current row
			for(float j = -zBound; j < zBound; j += spacing)
			{
                //don't add point to grid if outside the game bounds
                if (Mathf.Pow(i,2) + Mathf.Pow(j,2) > Mathf.Pow(GameManager.radius,2))
                {
                    continue;
                }

                // Needs the obstacles already in the scene. Points within 0.5 of one at height 0
                // are dropped.
                if (Physics.CheckSphere(new Vector3(i, 0, j), 0.5f, LayerMask.GetMask("ObstacleShort", "ObstacleMedium", "ObstacleTall")))
                {
                    continue;
                }
                points.Add(new Vector2(i, j));
                count++;
			}
		}
	}
}
