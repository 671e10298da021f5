/*
 * Holds a mesh as a flat vertex list plus triangle indices, the form used to move between Unity
 * meshes and CSG polygon lists. The GameObject constructor reads a mesh into world space.
 * ToPolygons splits the index list into triangle polygons. The polygon constructor
 * fan-triangulates polygons back into unshared vertices, and ToMesh writes the result out as a new
 * Mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Parabox.CSG
{
	/// <summary>
	/// Data structure for working with meshes.
	/// </summary>
	class CSG_Model
	{
		public List<CSG_Vertex> vertices;
		public List<int> indices;

		/// <summary>
		/// Create a new empty Model.
		/// </summary>
		public CSG_Model()
		{
			vertices = new List<CSG_Vertex>();
			indices = new List<int>();
		}

		/// <summary>
		/// Create a new Model from a GameObject.
		/// </summary>
		/// <param name="go"></param>
		public CSG_Model(GameObject go)
		{
			vertices = new List<CSG_Vertex>();

			Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
			Transform trs = go.GetComponent<Transform>();

			int vertexCount = mesh.vertexCount;

			var positions = mesh.vertices;
			var normals = mesh.normals;
			var uv = mesh.uv;
			var colors = mesh.colors;

			// Positions and normals are moved to world space with the object's transform; uv and
			// colour fall back to zero and white when the mesh lacks them or their count differs
			// from the vertex count.
			for (int i = 0; i < positions.Length; i++)
			{
				vertices.Add(new CSG_Vertex(
						trs.TransformPoint(positions[i]),
						trs.TransformDirection(normals[i]),
						uv == null || uv.Length != vertexCount ? Vector2.zero : uv[i],
						colors == null || colors.Length != vertexCount ? Color.white : colors[i]
						));
			}

			// Triangles from all sub-meshes are merged into one index list.
			indices = new List<int>(mesh.triangles);
		}

		/// <summary>
		/// Create a new Model from a list of polygons..
		/// </summary>
		/// <param name="list"></param>
		public CSG_Model(List<CSG_Polygon> list)
		{
			vertices = new List<CSG_Vertex>();
			indices = new List<int>();

			int c = 0;
			for (int i = 0; i < list.Count; i++)
			{
				List<CSG_Vertex> v = list[i].vertices;

				// Fan triangulation from v[0] with no shared vertices: a quad gives triangles
				// (0,1,2) and (0,2,3), which makes six vertices with indices 0 to 5.
				for (int n = 2; n < v.Count; n++)
				{
					vertices.Add(v[0]);
					indices.Add(c++);
					vertices.Add(v[n - 1]);
					indices.Add(c++);
					vertices.Add(v[n]);
					indices.Add(c++);
				}
			}
		}

		/// <summary>
		/// Convert into polygons.
		/// </summary>
		/// <returns></returns>
		public List<CSG_Polygon> ToPolygons()
		{
			List<CSG_Polygon> list = new List<CSG_Polygon>();

			// Expects an index count that is a multiple of three; each triangle becomes its own
			// polygon.
			for (int i = 0; i < indices.Count; i +=3)
			{
				List<CSG_Vertex> v = new List<CSG_Vertex>()
							{
								vertices[indices[i+0]],
								vertices[indices[i+1]],
								vertices[indices[i+2]],
							};

				list.Add(new CSG_Polygon(v));
			}

			return list;
		}

		/// <summary>
		/// Convert to a UnityEngine.Mesh.
		/// </summary>
		/// <returns>A new mesh.</returns>
		public Mesh ToMesh()
		{
			Mesh m = new Mesh();
			m.setIndex();

			int vertexCount = vertices.Count;

			var v =  new Vector3[vertexCount];
			var n =  new Vector3[vertexCount];
			var u =  new Vector2[vertexCount];
			var c =  new Color[vertexCount];

			for (int i = 0; i < vertexCount; i++)
			{
				v[i] = vertices[i].position;
				n[i] = vertices[i].normal;
				u[i] = vertices[i].uv;
				c[i] = vertices[i].color;
			}

			m.vertices = v;
			m.normals = n;
			m.colors = c;
			m.uv = u;

			// Triangles are set after the vertices because Unity checks the indices against the
			// current vertex count.
			m.triangles = indices.ToArray();

			return m;
		}
	}
}
