/*
 * Builds one combined grass mesh when the scene starts. Start lays a grid of blade positions over
 * the bounds, stepping by density, and drops points outside the circle of GameManager.radius when
 * levelBounds is set. Each kept point gets a new Mesh that shares grassMesh's vertices and
 * triangles, one UV quad from a 2x2 atlas, a random tilt and a random offset. All blades are then
 * merged into this object's MeshFilter mesh.
 */
using UnityEngine;

public class GenerateGrass : MonoBehaviour {

	public Mesh grassMesh;
	public Material grassMaterial;
	public float xBound = 40;
	public float zBound = 40;
	public float density = 1;

	public bool levelBounds = true;

	void Start() {
		// One four-entry UV set per atlas cell, so each set fits a grass mesh with four vertices.
		// With cones = 4, coneSetSize is 0.5, and k = 0..3 walks the cells (0,0), (1,0), (0,1),
		// (1,1) in half-texture steps.
		Vector2[][] UVs = new Vector2[4][];
		int x = 0;
		int y = 0;
		int cones = 4;
		float coneSetSize = 1f / Mathf.Sqrt (cones);
		for (int k = 0; k < UVs.Length; k++) {
			UVs[k] = new Vector2[4];
			UVs[k][3] = new Vector2(x*coneSetSize, coneSetSize+y*coneSetSize);
			UVs[k][1] = new Vector2(coneSetSize+x*coneSetSize, coneSetSize+y*coneSetSize);
			UVs[k][2] = new Vector2(coneSetSize+x*coneSetSize, 0+y*coneSetSize);
			UVs[k][0] = new Vector2(x*coneSetSize, 0+y*coneSetSize);
			x++;
			if (x == Mathf.Sqrt(cones)) {
				x = 0;
				y++;
			}
		}

		Vector3[] vertices = grassMesh.vertices;
		int[] triangles = grassMesh.triangles;
		
		int count = 0;

		if (levelBounds) {
			xBound = GameManager.gameBounds.x;
			zBound = GameManager.gameBounds.y;
		}

		// Sized for every grid point. For example, bounds of 40 and density 1 give 81 * 81 = 6561
		// slots. Circle clipping leaves some of them unused.
		CombineInstance[] combine = new CombineInstance[(int)((xBound * 2 / density + 1) * (zBound * 2 / density + 1))];
		float rX = -xBound;
		while (rX < xBound) {
			for (float rZ = -zBound; rZ < zBound; rZ += density) {
				// Keeps only points inside the level circle, comparing squared distances.
				if (levelBounds && Mathf.Pow(rX, 2) + Mathf.Pow(rZ, 2) > Mathf.Pow(GameManager.radius, 2)) {
					continue;
				}
				//Rotation
				Quaternion rot = Quaternion.Euler(45 + rZ / zBound*-20, Random.Range(-15f, 15f), 0);

				//position offset
				Vector3 offset = new Vector3(Random.Range(-1f,1f), Random.Range(-0.2f, 1), Random.Range(-1f,1f));

				//Create mesh
				Mesh m = new Mesh ();
				m.vertices = vertices;
				// About one blade in five takes a random atlas cell. The rest use cell 1, the
				// lower-right quarter.
				if (Random.Range(0, 5) == 0) {
					m.uv = UVs[Random.Range(0, UVs.Length)];
				}
				else {
					m.uv = UVs[1];
				}
				m.triangles = triangles;
				m.RecalculateNormals ();
				
				// Set Mesh to mesh field
				combine[count].mesh = m;
				
				// position and rotation data setted to combine
				combine[count].transform = Matrix4x4.TRS (new Vector3(rX, 0, rZ)+offset, rot, new Vector3(3,3,3));
				
				// count++
				count++;
			}
			rX += density;
		}

		// Copies only the filled entries, because skipped points leave empty slots after count.
		CombineInstance[] newCombine = new CombineInstance[count];
		for (int i = 0; i < newCombine.Length; i++) {
			newCombine[i] = combine[i];
		}

		GetComponent<MeshFilter> ().mesh.CombineMeshes (newCombine);
	}
}
