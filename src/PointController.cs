using UnityEngine;

/// <summary>
/// Smooth paths through a list of points.
/// </summary>
public class PointController
{
	/// <summary>
	/// A Catmull-Rom curve through every point of path, n points for each segment, from path[0] to
	/// the last point; the end points stand in for the missing neighbours.
	/// </summary>
	public static Vector3[] PointList (Vector3[] path, int n)
	{
		if (path.Length < 2) {
			return (Vector3[])path.Clone ();
		}
		int segments = path.Length - 1;
		Vector3[] points = new Vector3[segments * n + 1];
		for (int i = 0; i < segments; i++) {
			Vector3 p0 = path [i > 0 ? i - 1 : 0];
			Vector3 p1 = path [i];
			Vector3 p2 = path [i + 1];
			Vector3 p3 = path [i + 2 < path.Length ? i + 2 : i + 1];
			for (int k = 0; k < n; k++) {
				float t = (float)k / n;
				points [i * n + k] = 0.5f * ((2 * p1) + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);
			}
		}
		points [segments * n] = path [segments];
		return points;
	}
}
