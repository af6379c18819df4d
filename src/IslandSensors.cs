/*
 * Holds three Sensor references: one for ground contact and one each for jumping right and left.
 */
using UnityEngine;

public class IslandSensors : MonoBehaviour
{
    public Sensor onGround;
    public Sensor jumpRight;
    public Sensor jumpLeft;
}
