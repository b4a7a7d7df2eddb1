/*
 * Builds a flat grid mesh of size × size unit cells under its object and paints every cell with
 * one of two materials. Awake caches the MeshFilter, MeshRenderer and MeshCollider. Init stores
 * the size and rebuilds the mesh, which the renderer and the collider share. Each cell is its own
 * submesh, so each one has its own material slot. UpdateGrid needs a mesh from Init and fills
 * every slot with the same material.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
public class ObjectEditCell : MonoBehaviour {
	private MeshFilter		meshFilter;
	private MeshRenderer	meshRenderer;
	private MeshCollider	meshCollider;

	public Material[]	cellMaterials;

	private int		size;

	void Awake() {
		this.meshFilter		= GetComponent<MeshFilter>();
		this.meshRenderer	= GetComponent<MeshRenderer>();
		this.meshCollider	= GetComponent<MeshCollider>();
	}

	public void Init(int size) {
		this.size = size;
		this.GenerateMesh();
	}

	void GenerateMesh() {
		// A grid of size cells per side has size+1 vertex rows and columns. For size 3 that gives
		// 16 vertices and 9 cells, so 9 submeshes.
		int vertexCount = (this.size+1) * (this.size+1);
		int subMeshCount = this.size * this.size;

		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];

		for (int z=0 ; z<=this.size ; z++) {
			for (int x=0 ; x<=this.size ; x++) {
				int vertexIdx = (this.size+1) * z + x;
				vertices[vertexIdx] = new Vector3(x, 0, z);
				uvs[vertexIdx] = new Vector2(x, z);
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = "Grid";
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.subMeshCount = subMeshCount;

		// The one buffer is reused for every cell. SetTriangles copies it into the given submesh.
		int[] tris = new int[6];
		for (int z=0 ; z<this.size ; z++) {
			for (int x=0 ; x<this.size ; x++) {
				int subMeshIdx = z * this.size + x;
				// For size 2, the cell at x=1, z=0 has corner vertex 1. Its triangles are 1,4,2
				// and 2,4,5, where +size+1 moves up one row.
				int vertexIdx = (this.size+1) * z + x;
				tris[0] = vertexIdx;
				tris[1] = vertexIdx + size+1;
				tris[2] = vertexIdx + 1;
				tris[3] = vertexIdx + 1;
				tris[4] = vertexIdx + size+1;
				tris[5] = vertexIdx + size+2;
				mesh.SetTriangles(tris, subMeshIdx);
			}
		}

		this.meshFilter.sharedMesh = mesh;
		// Every slot starts empty. Cells show nothing useful until UpdateGrid assigns materials.
		Material[] materials = new Material[subMeshCount];
		for (int i=0 ; i<subMeshCount ; i++) {
			materials[i] = null;
		}

		this.meshRenderer.sharedMaterials = materials;
		this.meshCollider.sharedMesh = mesh;

		// Subtracts half the grid width, scaled by the x scale, from the current local position so
		// the grid is centred on where it was placed. The caller resets localPosition before each
		// Init so the shift does not build up.
		transform.localPosition -= VVector3.GetVec3(size / 2.0f, 0, size / 2.0f) * transform.localScale.x;
	}

	public void UpdateGrid(bool able) {
		// able picks material 0 and not able picks material 1, so cellMaterials needs at least two
		// entries.
		int materialIdx = able ? 0 : 1;

		// The array is edited and then assigned back, because the renderer takes new materials
		// only through the setter.
		Material[] materials = this.meshRenderer.sharedMaterials;
		for (int i=0 ; i<materials.Length ; i++) {
			materials[i] = this.cellMaterials[materialIdx];
		}
		this.meshRenderer.sharedMaterials = materials;
	}

	public void SetEnable(bool flag) {
		this.meshRenderer.enabled = flag;
	}
}
