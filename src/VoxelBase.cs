/*
 * While the primary button is held and the input position has moved since the last frame, casts a
 * ray from mainCam against Mask. It then spawns copies of cube on integer offsets around the
 * position of the collider it hit. cubesPoses records every occupied position, so each spot gets
 * at most one cube. The static working flag is true only for frames in which that ray hit
 * something.
 */
using UnityEngine;
using System.Collections.Generic;

public class VoxelBase : MonoBehaviour
{
	Mesh planeMesh;
	Mesh voxelMesh;

	List<Vector3> VoxelsVerts = new List<Vector3>();
	List<Vector3> VoxelsVertsNorms = new List<Vector3>();
	List<int> VoxelsVertsTris = new List<int>();
	List<aplane> planes = new List<aplane>();

	public Camera mainCam;
	public LayerMask Mask;
	public GameObject cube;
	HashSet<Vector3> cubesPoses = new HashSet<Vector3>();
	public static bool working = false;
	public ZSpheres ZSpheres;

	void Start()
	{
		planeMesh = PlaneMesh.Create(1, 1, 1, 1);
		voxelMesh = new Mesh();
		voxelMesh.Clear();
		meshExtension.setIndex(voxelMesh);
	}

	/// <summary>
	/// Linear search that returns the first plane whose position matches p under Unity's Vector3
	/// ==, which tolerates tiny differences. It returns null when nothing matches.
	/// </summary>
	aplane findPlane(Vector3 p)
	{
		for (int i = 0; i < planes.Count; i++)
		{
			if (planes[i].position == p) return planes[i];
		}

		return null;
	}

	void LateUpdate()
	{
		Ray ray = mainCam.ScreenPointToRay(Inputs.positon);

		working = false;

		RaycastHit hit;
		if (Inputs.positon != Inputs.oldPositon && Input.GetMouseButton(0))
			if (Physics.Raycast(ray, out hit, 1000, Mask))
			{
				working = true;
				int s = 2;
				Vector3 cp = hit.collider.gameObject.transform.position;
				for (int x = -s; x <= s; x++)
				{
					for (int y = -s; y <= s; y++)
					{
						for (int z = -s; z <= s; z++)
						{
							Vector3 offset = new Vector3(x, y, z);
							Vector3 p = cp + offset;

							// Together with the Add check below, any point farther than s from the
							// centre never spawns: an unoccupied one is skipped here, and an
							// occupied one fails Add. For example, offset (2,1,0) lies at √5 ≈
							// 2.24 and is skipped, while (2,0,0) lies at exactly 2 and is kept.
							if (Vector3.Distance(p, cp) > s)
							{
								if (!cubesPoses.Contains(p))
									continue;
							}

							// HashSet.Add returns false when the exact position is already
							// recorded, which prevents duplicate cubes at one point.
							if (!cubesPoses.Add(p))
								continue;

							GameObject c = Instantiate(cube);
							c.transform.SetParent(transform, false);
							c.transform.position = p;

							// Toggling the clone off and on runs its OnDisable and OnEnable
							// handlers again after it has been positioned.
							c.SetActive(false);
							c.SetActive(true);
						}
					}
				}
			}
	}

	class aplane
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector3[] vertices;

		public aplane(Vector3 p, Vector3 n, Vector3[] v)
		{
			this.position = p;
			this.normal = n;
			this.vertices = v;
		}
	}
}
