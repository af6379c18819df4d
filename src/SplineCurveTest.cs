/*
 * Draws a gizmo preview of a curve from this object to a target, bent sideways through a point off
 * the midpoint; inspector edits reload the curve's control points.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SplineCurveTest : MonoBehaviour
{
	public Vector2[] points;
	SplineCurve curve = new SplineCurve();
	public Transform target;

	Vector2 prevPoint;
	Vector2 point;
	void OnValidate()
	{
		curve.SetControlPoints(points);
	}
	void OnDrawGizmosSelected()
	{
		Vector2 startPoint = transform.position; ;
		if (target == null) return;
		Vector2 endPoint = target.position;

		
		// Crossing with the forward axis gives the in-plane perpendicular to the start-to-end
		// line.
		Vector2 normal = Vector3.Cross(endPoint - startPoint, Const.V3_FWD).normalized;

		float normFrw = startPoint.x - endPoint.x;
		// The offset is (0.33·|dx|)^1.5 and switches sides with the sign of dx: dx = 3 gives
		// 0.99^1.5 ≈ 0.985.
		Vector2 midSplinePoint = Vector2.Lerp(startPoint, endPoint, 0.5f) + normal * Mathf.Pow(Mathf.Abs(normFrw) * 0.33f, 1.5f) * Mathf.Sign(normFrw);
		
		
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(startPoint, 0.01f);
		Gizmos.DrawSphere(target.position, 0.01f);
		Gizmos.DrawLine(startPoint, target.position);
		prevPoint = startPoint;
		Gizmos.color = Color.red;
		// Ten segments sampled at t = 0.1 through 1.0, chained from startPoint.
		for (int i = 1; i <= 10; i++)
		{
			point = curve.GetPosition(startPoint, midSplinePoint, target.position, i / 10f);
			Gizmos.DrawLine(prevPoint, point);
			prevPoint = point;
		}
	}
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
