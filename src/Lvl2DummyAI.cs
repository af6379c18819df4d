/*
 * Spawns unit 0 on a timer: Update adds frame time while behaviour is enabled, and SpawnDecide
 * spends one interval for each spawn.
 */
using UnityEngine;

public class Lvl2DummyAI : BaseAI
{
    public float spawnTime;

    private float actSpawTime;
    public override void Init(Team myTeam, Team enemyTeam)
    {
        actSpawTime = spawnTime;
        base.Init(myTeam, enemyTeam);
    }

    protected override void SpawnDecide()
    {
        base.SpawnDecide();
        if (!behaviourEnabled)
            return;

        if(actSpawTime >= spawnTime)
        {
            SpawUnit(0);
            // Subtracting keeps the overshoot: with spawnTime 2 and 2.3 accumulated, 0.3 carries
            // into the next interval.
            actSpawTime -= spawnTime;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!behaviourEnabled)
            return;
        actSpawTime += Time.deltaTime;
    }
}
