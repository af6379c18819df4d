/*
 * Holds a one-shot death callback: registering skips a delegate that is already present, and
 * firing it, through CallDeathEvt or the test flag, invokes every subscriber and then drops them
 * all.
 */
using System;
using UnityEngine;
public class SysActTest : MonoBehaviour
{
    public bool test;
    private Action deathEvt;
    public void OnDeadEvtReg(Action act)
    {

        if (deathEvt != null)
        {
            Delegate[] dels = deathEvt.GetInvocationList();

            for (int i = 0; i < dels.Length; ++i)
            {
                // Delegate equality compares both target and method, so the same method on the
                // same object is not added twice.
                if (dels[i] == (Delegate)act) return; //exit if delegate already exists
            }
        }
        deathEvt += act;

    }
    public void OnDeadEvtUnReg(Action act)
    {
        deathEvt -= act;

    }
    protected void CallDeathEvt()
    {
        if (deathEvt != null)
        {

            deathEvt();
            deathEvt = null;



        }
    }
    // Update is called once per frame
    void Update()
    {
        if (test)
        {
            test = false;
            if (deathEvt != null)
            {

                deathEvt();
                deathEvt = null;



            }
        }
    }
}
