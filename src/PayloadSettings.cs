/*
 * Tunable data for a projectile's explosion, collision radius and speed, plus its sound and effect
 * pool. Apply sends the asset through TestSettingsSynch when an instance exists, unless net is
 * true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PayloadSet", menuName = "Settings/PayloadSet")]
public class PayloadSettings : ScriptableObject
{
    public string poolKey;

    public float exploadRadius;
    public float exploadDamage;
    public float exploadForce;

    public float collRad;
    public float speed;

    public LayerMask mask;

    public SoundPreset blowUpSound;
    public PoolSet fxPool;
    public string blowEffectKey;

    public void Apply(bool net = false)
    {
        if (!net && TestSettingsSynch.inst != null)
        {
            TestSettingsSynch.inst.SendP(this);
        }
    }
}
