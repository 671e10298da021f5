/*
 * Builds a flat, upward-facing grid mesh on the XZ plane, centred on the origin, from resX by resZ
 * vertices with two triangles in each grid cell.
 */
using UnityEngine;

public class PlaneMesh
{
	public static Mesh Create(float length, float width, int resX, int resZ)
	{
		Mesh mesh = new Mesh();
		mesh.Clear();

		Vector3[] vertices = new Vector3[resX * resZ];
		for (int z = 0; z < resZ; z++)
		{
			float zPos = ((float)z / (resZ - 1) - 0.5f) * length;
			for (int x = 0; x < resX; x++)
			{
				float xPos = ((float)x / (resX - 1) - 0.5f) * width;
				vertices[x + z * resX] = new Vector3(xPos, 0f, zPos);
			}
		}

		Vector3[] normals = new Vector3[vertices.Length];
		for (int n = 0; n < normals.Length; n++)
		{
			normals[n] = Vector3.up;
		}

		int faces = (resX - 1) * (resZ - 1);
		int[] triangles = new int[faces * 6];
		int t = 0;
		for (int face = 0; face < faces; face++)
		{
			// i is the cell's lower-left vertex: the face index splits into column face % (resX -
			// 1) and row face / (resX - 1). For example, with resX = 3, face 3 gives column 1, row
			// 1, so i = 1 + 1 * 3 = 4.
			int i = face % (resX - 1) + face / (resX - 1) * resX;

			// The two triangles split the cell along the diagonal from i + 1 to i + resX, and both
			// use the same winding.
			triangles[t++] = i + resX;
			triangles[t++] = i + 1;
			triangles[t++] = i;

			triangles[t++] = i + resX;
			triangles[t++] = i + resX + 1;
			triangles[t++] = i + 1;
		}

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;

		return mesh;
	}
}
