/*
 * Holds a team's settings as an asset: an energy value and layer masks, with GetAll merging four
 * of them.
 */
using UnityEngine;

[CreateAssetMenu(fileName= "TeamSet", menuName = "Settings/TeamSet")]
public class TeamSettings : ScriptableObject
{
	public float energy;

	public LayerMask units;
	public LayerMask tower;
	public LayerMask watchTower;
	public LayerMask other;

	public LayerMask obstacles;

    public LayerMask GetAll()
    {
        // The obstacles mask is not part of this union.
        return units | tower | watchTower | other;
    }
}
