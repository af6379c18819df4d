/*
 * Runs a scripted enemy team: spawns units on a timer and aims the tower's catapult. Update adds
 * elapsed time while behaviour is enabled, and SpawnDecide spends one spawnTime interval per call.
 * CatapoltDecision scores each enemy unit that passes the attention check by the blast it would
 * take, fires at the best one with a lead correction, and moves the attention point there.
 */
using UnityEngine;

public class Lvl3DummyAI : BaseAI
{
    public int armySize;
    public int archNumInArmy = 0;

    public Vector3 archSpawnPos;

    public float spawnTime;
    /// <summary>
    /// Seeded to spawnTime in Init, so the first enabled SpawnDecide spawns at once.
    /// </summary>
    float actSpawTime;

    public float catapultScoreThreshold;
    public float catapultKillKoef;
    public float catapultRangeKoef;
    bool firstSpawn;



    public override void Init(Team myTeam, Team enemyTeam)
    {
        actSpawTime = spawnTime;
        firstSpawn = true;
        base.Init(myTeam, enemyTeam);
    }

    public void SpawnArchAroundWatchTower()
    {
        var data = team.army[archNumInArmy];
        team.AddEnergy(((UnitSettings)data.settings).price);
        team.spawner.spawners[archNumInArmy].Spawn(data);
        // Assumes the spawner appended the new unit last in team.units, then moves it to
        // archSpawnPos.
        team.units[team.units.Count - 1].transform.position = archSpawnPos;
    }

    protected override void SpawnDecide()
    {
        base.SpawnDecide();

        if (!behaviourEnabled)
        {
            return;
        }

        if (actSpawTime >= spawnTime)
        {
            if (firstSpawn)
            {
                SpawUnit(0);
                firstSpawn = false;
            }
            else
            {
                SpawUnit(Random.Range(0, armySize));
            }
            // Subtracting keeps leftover time, so at most one spawn happens per call. With
            // spawnTime 2 and 5 s stored, this spawns and leaves 3, so the next call spawns again.
            actSpawTime -= spawnTime;
        }
    }

    

    protected override void CatapoltDecision()
    {
        if(team.tower.catapult == null || team.tower.catapult.actCooldown > 0)
        {
            return;
        }

        var payload = team.tower.catapult.testPayloadSet;

        UnitController targetUnit = null;
        // Starting at zero means only a target with a positive net score can be picked.
        float bestUnitScore = 0;


        if(enemy.units.Count > 0)
        {
            foreach (var u in enemy.units)
            {

                if (!CheckAttension(u.transform.position))
                {
                    continue;
                }


                float UnitScore = 0;

                var hits = Physics2D.OverlapCircleAll(u.transform.position, payload.exploadRadius, payload.mask);

                foreach (var hit in hits)
                {
                    var d = hit.GetComponent<IDamagable>();
                    if (d != null)
                    {
                        // Linear falloff from 1 at the blast centre to 0 at the radius. With
                        // radius 2 and the nearest collider point 0.5 away, this gives 0.75.
                        var distDif = Mathf.Clamp01(1 - Vector2.Distance( u.transform.position, hit.bounds.ClosestPoint(u.transform.position)) / payload.exploadRadius);


                        // This local shadows the field, so the field is reached through this.team.
                        var team = d.GetTeam();
                        if (team != this.team)
                        {
                            if (team != null)
                            {
                                var dmg = distDif * payload.exploadDamage;
                                UnitScore += dmg;
                                               
                                var unitCtrl = hit.GetComponent<UnitController>();
                                if(unitCtrl != null)
                                {
                                    // Adds a kill bonus when the unit's health is below two thirds
                                    // of the estimated damage.
                                    if(unitCtrl.actHealth < dmg * 0.66f)
                                    {
                                        UnitScore += dmg * catapultKillKoef;
                                    }

                                    if(unitCtrl.settings.range)
                                    {
                                        UnitScore += dmg * catapultRangeKoef;
                                    }
                                }


                            }
                        }
                        else
                        {
                            // Friendly damagables in the blast lower the score by the damage they
                            // would take.
                            UnitScore -=  distDif * payload.exploadDamage;
                        }
                    }

                }


                if(UnitScore > bestUnitScore)
                {
                    bestUnitScore = UnitScore;
                    targetUnit = u;
                }

            }
        }

        if (targetUnit != null && bestUnitScore >= catapultScoreThreshold)
        {

            float targetVel = targetUnit.velocity.x;
            float shotVel = payload.speed;
            // The shot speed is negated when the target lies to the right of the tower.
            if(team.tower.transform.position.x - targetUnit.transform.position.x < 0)
            {
                shotVel = -shotVel;
            }
            float time = targetVel / shotVel;
            Vector2 targetPos = targetUnit.transform.position;
            targetPos.x += targetVel * 0.2f;
            if (time > 1 || time < -1)
            {
                return;
            }
            // Worked lead: tower x 0, target x 10, velocity -2, speed 8 give shotVel -8 and time
            // 0.25. The x becomes 9.6, then 9.6 - 0.25·9.6/1.25 = 7.68.
            targetPos.x += time * (team.tower.transform.position.x - targetPos.x) / (1 + time);

            // Skips shots that would explode within one blast radius of the tower.
            if (Mathf.Abs(targetPos.x - team.tower.transform.position.x) < payload.exploadRadius )
            {
                return;
            }

            team.tower.catapult.Launch(targetPos, false);

            SetAttentionPoint(targetPos);
        }



    }

   protected override  void Update()
    {
        base.Update();
        if (behaviourEnabled)
        {
            actSpawTime += Time.deltaTime;            
        }
    }
}
