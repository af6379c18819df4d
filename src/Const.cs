/*
 * Static readonly copies of common vectors, the identity rotation and colours, so one shared value
 * is used instead of being built each time. COL_CLEARB and COL_CLEARW both have alpha 0 but keep
 * the RGB of black and of white, so fading towards them keeps that tint.
 */
using UnityEngine;

public static class Const
{
    public static readonly Vector2 V2_ZERO = Vector2.zero;
    public static readonly Vector2 V2_UP = Vector2.up;
    public static readonly Vector2 V2_RIGHT = Vector2.right;
    public static readonly Vector3 V3_ZERO = Vector3.zero;
    public static readonly Vector3 V3_ONE = Vector3.one;
    public static readonly Vector3 V3_FWD = Vector3.forward;
    public static readonly Quaternion QUAT_IDENT = Quaternion.identity;
    public static readonly Color COL_WHITE = Color.white;
    public static readonly Color COL_BLACK = Color.black;
    public static readonly Color COL_CLEARB = new Color(0f, 0f, 0f, 0f);
    public static readonly Color COL_CLEARW = new Color(1f, 1f, 1f, 0f);
}
