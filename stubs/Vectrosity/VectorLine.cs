// Stand-in for Vectrosity: a line of points drawn in the scene as the object "Vector " + name, with a
// renderer carrying its material. Nothing is drawn; the points are computed.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		Material mat;
		GameObject vectorObject;

		public VectorLine(string lineName, Vector3[] linePoints, Material lineMaterial, float width, LineType lineType)
		{
			name = lineName;
			points3 = linePoints;
			mat = lineMaterial;
		}

		public Material material
		{
			get { return mat; }
			set { mat = value; if (vectorObject != null) vectorObject.GetComponent<Renderer>().sharedMaterial = value; }
		}

		/// <summary>Fills the line's points with a Catmull-Rom spline of that many segments through the given points.</summary>
		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
		{
			int n = splinePoints.Length;
			if (n < 2 || segments < 1) return;
			int count = Mathf.Min(segments + 1, points3.Length);
			int spans = loop ? n : n - 1;
			for (int i = 0; i < count; i++)
			{
				float f = (float)i / segments * spans;
				int s = Mathf.Min((int)f, spans - 1);
				float t = f - s;
				Vector3 p0 = splinePoints[Wrap(s - 1, n, loop)], p1 = splinePoints[Wrap(s, n, loop)];
				Vector3 p2 = splinePoints[Wrap(s + 1, n, loop)], p3 = splinePoints[Wrap(s + 2, n, loop)];
				float t2 = t * t, t3 = t2 * t;
				points3[i] = 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
			}
		}
		static int Wrap(int i, int n, bool loop)
		{
			if (loop) return ((i % n) + n) % n;
			return i < 0 ? 0 : (i >= n ? n - 1 : i);
		}

		/// <summary>Makes (or updates) the object "Vector " + name in the scene.</summary>
		public void Draw3D()
		{
			if (vectorObject == null)
			{
				vectorObject = new GameObject("Vector " + name);
				vectorObject.AddComponent<MeshRenderer>();
				vectorObject.AddComponent<MeshHolder>();
			}
			vectorObject.GetComponent<Renderer>().sharedMaterial = mat;
			vectorObject.GetComponent<MeshHolder>().vertices = (Vector3[])points3.Clone();
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null && line.vectorObject != null) Object.Destroy(line.vectorObject);
			line = null;
		}

		/// <summary>Keeps the drawn points on the line's object.</summary>
		public class MeshHolder : MonoBehaviour
		{
			public Vector3[] vertices;
		}
	}
}
