using UnityEngine;

public class BezierSpline : MonoBehaviour {

	/// <summary>
	/// Local-space points, 3n + 1 of them for n cubic curves joined end to end.
	/// </summary>
	public Vector3[] points;

	/// <summary>
	/// t runs over the whole spline, clamped to [0,1]; each curve takes an equal share of it.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		int curveCount = (points.Length - 1) / 3;
		t = Mathf.Clamp01(t) * curveCount;
		int i = Mathf.Min((int)t, curveCount - 1);
		t -= i;
		i *= 3;
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}
}
