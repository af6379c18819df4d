/*
 * Inspector toggles: ticking sub registers LogDeath with testTarget and ticking uns unregisters
 * it. Each flag clears itself, so it acts only once.
 */
using UnityEngine;

public class SysActTest1 : MonoBehaviour
{
    public bool sub;
    public bool uns;
    public SysActTest testTarget;
    private void LogDeath()
    {

        Debug.Log("+ " + gameObject.name);
    }
    // Update is called once per frame
    void Update()
    {
        if(sub)
        {
            sub = false;
            testTarget.OnDeadEvtReg(LogDeath);
        }
        if(uns)
        {
            uns = false;
            testTarget.OnDeadEvtUnReg(LogDeath);
        }
    }
}
