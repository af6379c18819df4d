/*
 * Contract for objects that a team can capture and later leave.
 */
using UnityEngine;

public interface ICapturable
{
    bool CanBeCaptured();
    void Capture(Team team);
    CapturableType GetCapturableType();
    GameObject GetGameObject();
    void Leave();
}
