/*
 * Contract for anything that takes damage or healing, belongs to a team, and reports its death to
 * registered callbacks.
 */
using System;
using UnityEngine;

public interface IDamagable
{
    void Damage(float damage);
    void TrueDamage(float damage);
    void TakeHeal(float value);
    T GetComp<T>();
    GameObject GetGameObject();
    Team GetTeam();
    bool IsActive();
    bool IsRepairable();
    void OnDeadEvtReg(Action<IDamagable> act);
    void OnDeadEvtUnReg(Action<IDamagable> act);
}
