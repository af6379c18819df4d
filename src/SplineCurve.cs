/*
 * Evaluates a cubic Bezier curve by distance along it. SetControlPoints stores the four points and
 * a table of arc lengths at 32 evenly spaced parameter steps. CalculatePointByPos searches that
 * table to turn a distance into a point on the curve. GetPosition is a separate quadratic Bezier
 * that uses none of the stored state.
 */
using UnityEngine;

public class SplineCurve
{
    const int segments = 32;

    Vector2[] points = new Vector2[4];
    //arc length from the start to each sample point
    float[] lengths = new float[segments + 1];

    //cubic bezier: start, two handles, end
    public void SetControlPoints(Vector2[] controlPoints)
    {
        for (int i = 0; i < 4; i++)
        {
            points[i] = controlPoints[i];
        }

        Vector2 prev = points[0];
        for (int i = 1; i <= segments; i++)
        {
            Vector2 point = GetBezierPoint((float)i / segments);
            lengths[i] = lengths[i - 1] + Vector2.Distance(prev, point);
            prev = point;
        }
    }

    public float GetLength()
    {
        return lengths[segments];
    }

    public Vector2 CalculatePointByPos(float distance)
    {
        if (distance <= 0)
            return points[0];
        if (distance >= lengths[segments])
            return points[3];

        int i = 1;
        while (lengths[i] < distance)
            i++;

        float segment = lengths[i] - lengths[i - 1];
        // Interpolates linearly within the sample. Lengths 10 and 14 at steps 3 and 4 put distance
        // 12 at k 0.5, which gives parameter 3.5/32. A zero-length sample uses its start.
        float k = segment > 0 ? (distance - lengths[i - 1]) / segment : 0;
        return GetBezierPoint((i - 1 + k) / segments);
    }

    Vector2 GetBezierPoint(float t)
    {
        float u = 1 - t;
        return points[0] * (u * u * u) + points[1] * (3 * u * u * t) + points[2] * (3 * u * t * t) + points[3] * (t * t * t);
    }

    //quadratic bezier
    public Vector2 GetPosition(Vector2 start, Vector2 control, Vector2 end, float t)
    {
        float u = 1 - t;
        return start * (u * u) + control * (2 * u * t) + end * (t * t);
    }
}
