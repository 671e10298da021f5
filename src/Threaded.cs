/*
 * Declares a parallel job that tests mesh vertices against several brush positions. For each
 * vertex inside any brush it records the vertex index, the brushes that hit it as a string of
 * digits, and per-brush coordinates and falloff strengths. All inputs and outputs travel in the
 * TValues struct that is copied into the job.
 */
using UnityEngine;
using System;
using Unity.Jobs;
using Unity.Collections;

internal class Threaded : MonoBehaviour
{
	public struct TValues {
		public  Vector3[] vertices;
		public  Vector3[] normals;
		public int[] foundVerts; 

		public Sculpter.Vect2array[] ap__;
		public Sculpter.Vect2array[] strengths;

		[ReadOnly]
		public int HitsCount;
		[ReadOnly]
		public Vector3[] brushPosition;
		[ReadOnly]
		public Quaternion[] brushRotation;
		[ReadOnly]
		public Vector3[] brushForward;
		[ReadOnly]
		public Quaternion[] reversed;
		[ReadOnly]
		public float brushRadius;

		public int[] intersects;
		public string[] hitIndexs;


		public int index;
		public Matrix4x4 m;
		public float brushRad;
	}

	public struct GetVerticesJob : Unity.Jobs.IJobParallelFor {


		public TValues values;

		/// <summary>
		/// x is the vertex being tested and values.index its output slot, set from x: batches run
		/// on copies of this struct, so a running slot would not be shared between them.
		/// </summary>
		public void Execute (int x)
		{
			try {
				values.index = x;
				Vector3 point = values.m.MultiplyPoint3x4 (values.vertices [x]);
				// The hit counter for this slot is reset before brushes are counted, because the
				// slot can hold data from an earlier run.
				values.intersects [values.index] = 0;

				string hitIndex = string.Empty;

				values.ap__ [values.index] = new Sculpter.Vect2array ();
				values.ap__ [values.index].Vect = new Vector2[values.HitsCount];

				values.strengths [values.index] = new Sculpter.Vect2array ();
				values.strengths [values.index].Vect = new Vector2[values.HitsCount];

				for (int i = 0; i < values.HitsCount; i++) {
					Vector3 p = point - values.brushPosition [i]; 

					Vector3 p2 = values.reversed [i] * p;

					// A squared distance is compared against brushRad, so brushRad must be given
					// in squared units.
					float magnitude = p2.sqrMagnitude;

					if (magnitude <= values.brushRad) {

						values.intersects [values.index]++;

						// The brush index is appended as decimal digits.
						hitIndex += i;

						values.foundVerts [values.index] = x;
						var v = new Vector2 (p2.x, p2.y) / values.brushRadius;

						// Maps brush-plane x and y from the range -radius to radius onto 0 to 1:
						// p2.x at half the radius gives 0.75.
						values.ap__ [values.index].Vect [i] = (v + Vector2.one) / 2;
						// The strength is 1 at the brush center and 0 at its edge: a squared
						// distance a quarter of brushRad gives 0.75.
						values.strengths [values.index].Vect [i].x = 1 - (magnitude / values.brushRad);

						if (values.intersects [values.index] > 1)
							continue;
					}
				}

				if (values.intersects [values.index] != 0) {
					values.hitIndexs [values.index] = hitIndex;
					// Slots of vertices that are not hit keep intersects 0; the increment stays in
					// this copy, as the next vertex sets values.index again.
					values.index++;
				}
			} catch (Exception e) {
				// An exception is only logged with its stack trace, and the vertex is then
				// dropped.
				Debug.Log ("Catch: " + e.StackTrace); 
			}
		}
	}
}
