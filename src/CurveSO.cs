/*
 * Asset wrapping an AnimationCurve so that several components can share one curve; Evaluate
 * samples it at t.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Curve", menuName = "Settings/Curve")]
public class CurveSO : ScriptableObject
{
    public AnimationCurve curve;

    public float Evaluate(float t)
    {
        return curve.Evaluate(t);
    }
}
