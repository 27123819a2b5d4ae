using UnityEngine;

public class DeformSelection : MonoBehaviour {
	private Vector3[] baseVertices; // keep track of the base heights for every vertex
	private bool createdMarkers = false;
	
	public void LateUpdate() {
	 	MeshFilter meshFilter = GetComponent<MeshFilter>();
		// Reading .mesh gives this object its own mesh copy, so deforming it leaves the shared
		// asset untouched.
		Mesh mesh = meshFilter.mesh;
		// Captured once, so every frame deforms from the original shape and offsets never build
		// up.
		if(baseVertices == null) // do this once
			baseVertices = mesh.vertices;
		Vector3[] vertices = new Vector3[baseVertices.Length];		

		if(renderer.enabled) {
			float baseY = transform.position.y; // set the base height for determining distances
			for(int i=0;i<vertices.Length;i++) { // for every vertex
				Vector3 vert = baseVertices[i]; // get the base vertex position
				Vector3 tilePos = transform.position;
				// Uses only position and scale, so any rotation of the object is ignored when
				// sampling.
				Vector3 worldPos = new Vector3(vert.x * transform.localScale.x + tilePos.x, 0, vert.z*transform.localScale.z+tilePos.z);	
				// Terrain height relative to the object, in local units, plus a 0.045 lift. For
				// example terrain 10, object y 8, scale y 2 gives (10-8)/2+0.045 = 1.045.
				vert.y = (Terrain.activeTerrain.SampleHeight(worldPos) - baseY) / transform.localScale.y + 0.045f;

				vertices[i] = vert;
			}
			mesh.vertices = vertices; // assign the newly adjusted vertices to the mesh
		}		
	}
}
