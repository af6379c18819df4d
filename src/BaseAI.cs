/*
 * Runs a side's AI on scaled time. Every decisionTime seconds it calls the spawn, jump and
 * catapult hooks, which are empty here and meant for subclasses to override. An attention point
 * narrows which positions count; after attentionTime it falls back to the midpoint between the
 * towers with unlimited range. Init must run first: until then behaviourEnabled is false, so
 * Update does nothing.
 */
using UnityEngine;

public class BaseAI : MonoBehaviour
{
    [Header("Base AI")]
    public float decisionTime = 0.5f;
    public float bigJumpForce = 0.5f;
    public float smallJumpForce = 0.35f;
    [Space(5)]
    public float attentionSize = 4f; //radius around the point the AI looks at
    public float attentionTime = 3f; //how long it looks there before it looks at the whole field again

    protected Team team;
    protected Team enemy;
    protected Vector2 myTowerPos;
    protected float distBetweenTowers;
    protected bool behaviourEnabled;

    protected Vector2 actAttentionPoint;
    protected float actAttentionSize;
    float actAttentionTime;

    bool spawnerEnabled;
    float actDecisionTime;

    public virtual void Init(Team myTeam, Team enemyTeam)
    {
        TeamSetUp(myTeam, enemyTeam);
        actDecisionTime = 0;
        spawnerEnabled = true;
        behaviourEnabled = true;
    }

    protected virtual void TeamSetUp(Team myTeam, Team enemyTeam)
    {
        team = myTeam;
        enemy = enemyTeam;
        myTowerPos = team.tower.transform.position;
        distBetweenTowers = Mathf.Abs(enemy.tower.transform.position.x - myTowerPos.x);
        ResetAttention();
    }

    public void EnableBehaviour()
    {
        behaviourEnabled = true;
    }

    public void DisableBehaviour()
    {
        behaviourEnabled = false;
    }

    //jumps and catapult go on
    public void DisableSpawner()
    {
        spawnerEnabled = false;
    }

    #region Attention
    void ResetAttention()
    {
        // An infinite size makes CheckAttension true for every position, and a time of 0 stops
        // Update from counting down.
        actAttentionPoint = Vector2.Lerp(myTowerPos, enemy.tower.transform.position, 0.5f);
        actAttentionSize = float.MaxValue;
        actAttentionTime = 0;
    }

    protected void SetAttentionPoint(Vector2 point)
    {
        actAttentionPoint = point;
        actAttentionSize = attentionSize;
        actAttentionTime = attentionTime;
    }

    protected bool CheckAttension(Vector3 pos)
    {
        // Converting to Vector2 drops z, so only x and y count.
        return Vector2.Distance(actAttentionPoint, pos) <= actAttentionSize;
    }
    #endregion

    protected float GetDistanceToUnit(UnitController unit, Vector3 towerPos)
    {
        return Mathf.Abs(unit.transform.position.x - towerPos.x);
    }

    protected bool SpawUnit(int armyIndex)
    {
        // The spawn is refused for an index outside either array, an empty army slot, or too
        // little energy. The price cast assumes the army entry's settings are UnitSettings.
        if (armyIndex < 0 || armyIndex >= team.army.Length || armyIndex >= team.spawner.spawners.Length || team.army[armyIndex] == null)
            return false;
        if (team.energy < ((UnitSettings)team.army[armyIndex].settings).price)
            return false;
        return team.spawner.spawners[armyIndex].Spawn(team.army[armyIndex]);
    }

    protected void JumpUnit(UnitController unit, bool bigJump)
    {
        float force = bigJump ? bigJumpForce : smallJumpForce;
        unit.PrepareJump(force);
        unit.Jump(force);
    }

    protected virtual void SpawnDecide()
    { }

    protected virtual void JumpDecide()
    { }

    protected virtual void CatapoltDecision()
    { }

    //scaled time: nothing happens while the game is paused
    protected virtual void Update()
    {
        if (!behaviourEnabled || BaseGameController.inst.gameOver.value)
            return;

        if (actAttentionTime > 0)
        {
            actAttentionTime -= Time.deltaTime;
            if (actAttentionTime <= 0)
                ResetAttention();
        }

        // The interval is subtracted rather than reset, so leftover time carries over: with
        // decisionTime 0.5 and frames of 0.3 s, the total goes 0.3, then 0.6, decides, and keeps
        // 0.1.
        actDecisionTime += Time.deltaTime;
        if (actDecisionTime < decisionTime)
            return;
        actDecisionTime -= decisionTime;

        if (spawnerEnabled)
            SpawnDecide();
        JumpDecide();
        CatapoltDecision();
    }
}
