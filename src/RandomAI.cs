/*
 * AI opponent built on BaseAI. It overrides the spawn, jump and catapult decisions and keeps a
 * TeamValues tracker for each side. TeamSetUp creates the trackers, which recount units per army
 * slot on every unitsUpdated event. SpawnDecide weighs those counts against unitsLimit. JumpDecide
 * tries three tiers in order: nearby jump sensors, island bridges, then blocked units. The
 * catapult scores each enemy in attention as an impact point, then leads the shot toward the best
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomAI : BaseAI
{
    /// <summary>
    /// The minimum summed score a target needs before the catapult fires.
    /// </summary>
    public float catapultScoreThreshold;
    /// <summary>
    /// Extra score, as a fraction of damage, for a hit predicted to kill.
    /// </summary>
    public float catapultKillKoef;
    public float catapultRangeKoef;
    /// <summary>
    /// A blocking collider must be taller than this for JumpUnit's second argument to be true.
    /// </summary>
    public float highObstacleSize;
    public List<Sensor> jumpSensor;
    /// <summary>
    /// Per army slot, the number of living units at which spawning for that slot stops.
    /// </summary>
    public int[] unitsLimit = new int[] { 999, 999, 999, 999, 999 };
    /// <summary>
    /// Per-slot spawn weights that accumulate between calls.
    /// </summary>
    [Space(5)] public float[] spawnDecision = new float[5];

    protected TeamValues myTeamVals;
    protected TeamValues enemyTeamVals;

    protected override void TeamSetUp(Team myTeam, Team enemyTeam)
    {
        base.TeamSetUp(myTeam, enemyTeam);
        myTeamVals = new TeamValues(team);
        enemyTeamVals = new TeamValues(enemy);
        // Resets the weights so a new team setup starts from zero.
        spawnDecision = new float[5];
    }

    /// <summary>
    /// Each call adds a random 0 to 1 to every slot below its limit and zeroes slots at the limit.
    /// It then spawns the non-null army slot with the highest positive weight, and a successful
    /// spawn halves that weight. For example, weights 1.2 and 0.4 pick slot 0, which drops to 0.6.
    /// </summary>
    protected override void SpawnDecide()
    {
        base.SpawnDecide();
        if (!behaviourEnabled)
        { return; }
        for (int i = 0; i < spawnDecision.Length; i++)
        {
            if (myTeamVals.unitCnts[i] < unitsLimit[i])
            {
                spawnDecision[i] += Random.Range(0f, 1f);
            }
            else
            {
                spawnDecision[i] = 0;
            }
        }

        int curDec = -1;
        // Starting at 0 means a slot needs a positive weight to be chosen.
        float maxDec = 0;
        for (int i = 0; i < team.army.Length; i++)
        {
            if (spawnDecision[i] > maxDec && team.army[i] != null)
            { maxDec = spawnDecision[i]; curDec = i; }
        }


        if (curDec >= 0)
        {
            if (SpawUnit(curDec))
            {
                spawnDecision[curDec] /= 2f;
            }
        }
    }

    /// <summary>
    /// Tier one looks at units overlapping the jump sensors and picks the jump-capable one closest
    /// to the attention point within actAttentionSize.
    /// </summary>
    protected override void JumpDecide()
    {
        float curDecision = 0;
        UnitController unit = null;
        if (jumpSensor.Count > 0)
        {
            List<GameObject> jumpObjs = new List<GameObject>();
            foreach (var sens in jumpSensor)
            {
                // Restricts the sensor to this team's unit layers.
                sens.SetMask(team.settings.units);
                var list = sens.GetOverlappedObjs(5);
                jumpObjs.AddRange(list);
            }

            if (jumpObjs.Count > 0)
            {
                float nearestDist = float.MaxValue;
                foreach (var dOb in jumpObjs)
                {
                    UnitController u = dOb.GetComponent<UnitController>();
                    if (u == null) { continue; }
                    if (u.settings.canJump && u.canJump)
                    {
                        float actUnitPointDist = Vector2.Distance(actAttentionPoint, u.transform.position);
                        if (actUnitPointDist <= actAttentionSize && nearestDist > actUnitPointDist)
                        {
                            nearestDist = actUnitPointDist;
                            unit = u;
                        }
                    }
                }
            }
        }
        if (unit != null)
        {
            JumpUnit(unit, true);
            return;
        }


        //Calculating bridges
        if (BaseGameController.inst.lvlObjs.islandSens.Length > 0)
        {
            // Tier two checks, for each island, the jump sensor on the side facing this team's
            // tower. An island right of the tower uses jumpLeft.
            float bestBridgeScore = 0;
            foreach (IslandSensors isl in BaseGameController.inst.lvlObjs.islandSens)
            {
                float maxTowerDistUnitScore = 0;
                UnitController towerDistUnit = null;
                UnitController rangeUnit = null;
                GameObject[] allJumps; ;
                if (isl.transform.position.x > myTowerPos.x)
                {
                    isl.jumpLeft.SetMask(team.settings.units);
                    allJumps = isl.jumpLeft.GetOverlappedObjs(5);
                }
                else
                {
                    isl.jumpRight.SetMask(team.settings.units);
                    allJumps = isl.jumpRight.GetOverlappedObjs(5);
                }

                foreach (var dOb in allJumps)
                {
                    UnitController u = dOb.GetComponent<UnitController>();
                    if (u == null) { continue; }
                    if (u.settings.canJump && u.canJump)
                    {
                        float actUnitPointDist = Vector2.Distance(actAttentionPoint, u.transform.position);
                        if (actUnitPointDist <= actAttentionSize)
                        {
                            float distance = GetDistanceToUnit(u, team.tower.transform.position);
                            // curDecision is not reset per island, so a later island needs a unit
                            // farther from the tower than any found earlier.
                            if (distance > curDecision)
                            {
                                towerDistUnit = u;
                                curDecision = distance;
                            }
                            // maxTowerDistUnitScore is per island, and the first island with an
                            // eligible ranged unit wins at once.
                            if (u.settings.range && distance > maxTowerDistUnitScore)
                            {
                                rangeUnit = u;
                                maxTowerDistUnitScore = distance;
                            }
                        }
                    }
                }
                if (rangeUnit != null)
                {
                    unit = rangeUnit;
                    break;
                }
                if (towerDistUnit != null)
                {
                    // The ground sensor counts units of both teams to weigh the fight on the
                    // island.
                    isl.onGround.SetMask(team.settings.units | enemy.settings.units);
                    var objs = isl.onGround.GetOverlappedObjs(20);
                    if (objs.Length > 0)
                    {
                        float meTankPower = 0;
                        float enmTankPower = 0;
                        foreach (var dOb in objs)
                        {
                            UnitController u = dOb.GetComponent<UnitController>();
                            if (u == null) { continue; }
                            if (u.team == team)
                            { meTankPower += u.settings.tankPower; }
                            if (u.team == enemy)
                            { enmTankPower += u.settings.tankPower; }

                        }
                        // An island with none of this team's tank power is taken immediately.
                        if (meTankPower == 0)
                        { unit = towerDistUnit; break; }
                        float bridgeScore = 0;
                        if (enmTankPower > 0 || meTankPower > 0)
                        {

                            // Relative enemy advantage from -1 to 1. Enemy 30 against own 10 gives
                            // 20/30, about 0.67. Only positive scores beat the initial 0.
                            bridgeScore = (enmTankPower - meTankPower) / Mathf.Max(enmTankPower, meTankPower);
                        }
                        if (bridgeScore > bestBridgeScore)
                        {
                            bestBridgeScore = bridgeScore;
                            unit = towerDistUnit;
                        }
                    }
                }

            }
        }
        if (unit != null)
        {
            JumpUnit(unit, true);
            return;
        }


        // Tier three picks, among units stalled by a forward obstacle and not attacking, the one
        // farthest from its own tower within attention.
        curDecision = 0;
        Collider2D rayHit = null;
        if (team.units.Count > 0)
        {
            foreach (UnitController un in team.units)
            {
                if (un.settings.canJump && un.forwardObstacle && un.canJump && un.atackedEnemy == null)
                {
                    // Only the first forward sensor hit is examined.
                    Collider2D hit = un.forwardSensor.hits[0];
                    if (hit != null)
                    {
                        IDamagable damagable = hit.GetComponent<IDamagable>();
                        // Units blocked by an enemy damageable are skipped.
                        if (damagable != null && damagable.GetTeam() != team)
                        { continue; }
                    }
                    float actUnitPointDist = Vector2.Distance(actAttentionPoint, un.transform.position);
                    if (actUnitPointDist <= actAttentionSize)
                    {
                        float distance = GetDistanceToUnit(un, team.tower.transform.position);
                        if (distance > curDecision)
                        {
                            unit = un;
                            curDecision = distance;
                            rayHit = hit;
                        }
                    }
                }
            }
        }


        if (unit != null)
        {
            bool canJump = true;
            if (rayHit != null)
            {
                // The second argument is true when no hit collider was recorded, or when the
                // obstacle is taller than highObstacleSize.
                canJump = rayHit.bounds.size.y > highObstacleSize;
            }
            JumpUnit(unit, canJump);
        }
    }

    /// <summary>
    /// Skips while the catapult is missing or cooling down. Otherwise it scores each enemy in
    /// attention as an impact point using the test payload's radius, damage and mask.
    /// </summary>
    protected override void CatapoltDecision()
    {
        if (team.tower.catapult == null || team.tower.catapult.actCooldown > 0)
        { return; }
        PayloadSettings testSet = team.tower.catapult.testPayloadSet;
        UnitController bestUnit = null;
        float bestScore = 0;
        if (enemy.units.Count > 0)
        {
            foreach (UnitController unit in enemy.units)
            {
                if (!CheckAttension(unit.transform.position)) { continue; }
                float score = 0;
                Collider2D[] dmgArea = Physics2D.OverlapCircleAll(unit.transform.position, testSet.exploadRadius, testSet.mask);
                foreach (Collider2D col in dmgArea)
                {
                    IDamagable dam = col.GetComponent<IDamagable>();
                    if (dam != null)
                    {
                        // Linear falloff from the closest point of the collider. With radius 2 and
                        // a point 0.5 away, the factor is 0.75, so 40 damage counts as 30.
                        float distDmgKoef = Mathf.Clamp01(1 - (Vector2.Distance(unit.transform.position, col.bounds.ClosestPoint(unit.transform.position)) / testSet.exploadRadius));
                        Team damTeam = dam.GetTeam();
                        // A null team also passes this test, so the inner check drops those
                        // colliders.
                        if (damTeam != team)
                        {
                            if (damTeam == null) { continue; }
                            float actDmg = distDmgKoef * testSet.exploadDamage;
                            score += actDmg;
                            UnitController uc = col.GetComponent<UnitController>();
                            if (uc != null)
                            {
                                // Counts as a kill when health is under two thirds of the
                                // predicted damage.
                                if (uc.actHealth < actDmg * 0.66f)
                                {
                                    score += actDmg * catapultKillKoef;
                                }
                                if (uc.settings.range)
                                {
                                    score += actDmg * catapultRangeKoef;
                                }
                            }
                        }
                        else
                        {
                            // Damage to this team's own colliders lowers the score.
                            score -= (distDmgKoef * testSet.exploadDamage);
                        }

                    }

                }
                if (score > bestScore)
                {
                    bestScore = score;
                    bestUnit = unit;
                }
            }
        }

        // bestUnit is only set for scores above 0, so firing also needs a positive score.
        if (bestUnit != null && bestScore >= catapultScoreThreshold)
        {

            float unitSpeed = bestUnit.velocity.x;
            float projectileSpeed = testSet.speed;
            // The projectile speed is negative when the target lies right of the tower, giving
            // relSpeed a consistent sign.
            if (team.tower.transform.position.x - bestUnit.transform.position.x < 0)
            { projectileSpeed = -projectileSpeed; }
            float relSpeed = unitSpeed / projectileSpeed;
            Vector2 catapultTarget = bestUnit.transform.position;
            // First moves the aim by 0.2 seconds of the target's motion.
            catapultTarget.x += unitSpeed * 0.2f;
            if (relSpeed > 1 || relSpeed < -1) //Abs(relSpeed) != Inf
            { return; }
            // Leads the shot by the relative speed. With the tower at 0, a target at 10 moving at
            // -2, and speed 10: relSpeed is 0.2, the aim becomes 9.6 and then 9.6 - 1.6 = 8.
            catapultTarget.x += relSpeed * (team.tower.transform.position.x - catapultTarget.x) / (1 + relSpeed);
            // A random spread of up to 1 unit either way.
            catapultTarget.x += Random.Range(-1f, 1f);
            // Drops shots that would land within explosion radius of its own tower.
            if (Mathf.Abs(catapultTarget.x - team.tower.transform.position.x) < testSet.exploadRadius)
            { return; }
            team.tower.catapult.Launch(catapultTarget, false);
            // Moves the AI's attention to the impact point.
            SetAttentionPoint(catapultTarget);
        }
    }

    /// <summary>
    /// Aggregate stats for one team. They are recomputed on each unitsUpdated event, while the
    /// distance fields change only when UpdateDistValues is called.
    /// </summary>
    public class TeamValues
    {
        private Team team;
        public int[] unitCnts = new int[5];
        public UnitController nearUnit;
        public UnitController farUnit;
        public float nearUnitDist;
        public float farUnitDist;

        public float summArmor;
        public float summTankPower;
        public float summDps;
        public float avgDps;
        public float avgDmg;
        public float summHps;
        public float summRangeDps;
        public int canJumpCnt;
        public int rangeCnt;
        public int unitCnt;
        public int landUnitsCnt;
        public int flyCnt;
        public UnitController maxDmgUnit;

        public TeamValues(Team _team)
        {
            team = _team;//Dunno if team ever gonna change, but lets have events event just in case
            team.unitsUpdated += UpdateUnits;
        }
        ~TeamValues()
        {
            if (team != null)
            {
                team.unitsUpdated -= UpdateUnits;
            }
        }
        /// <summary>
        /// Uses the stored team rather than the argument. Each call resets every total, then makes
        /// one pass.
        /// </summary>
        public void UpdateUnits(Team _team)
        {
            summTankPower = 0;
            summDps = 0;
            summArmor = 0;
            avgDmg = 0;
            avgDps = 0;
            maxDmgUnit = null;
            float maxDmg = 0;
            summHps = 0;
            summRangeDps = 0;
            rangeCnt = 0;
            canJumpCnt = 0;
            unitCnt = team.units.Count;
            landUnitsCnt = 0;
            flyCnt = 0;
            for (int i = 0; i < unitCnts.Length; i++)
            {
                unitCnts[i] = 0;
            }
            if (team.units.Count > 0)
            {
                team.units.ForEach(unit =>
                {
                    for (int i = 0; i < team.army.Length; i++)
                    {
                        // Matches by settings reference, so a unit counts toward every slot
                        // sharing its settings.
                        if (team.army[i] != null && team.army[i].settings == unit.settings)
                        { unitCnts[i]++; }
                    }
                    summTankPower += unit.settings.tankPower;
                    summArmor += unit.settings.armor;
                    avgDmg += unit.settings.avgDamage;
                    avgDps += unit.settings.damagePerSec;
                    summDps += unit.settings.damagePerSec;
                    summHps += unit.settings.healPerSec;
                    summRangeDps += unit.settings.rangeDps;
                    if (unit.settings.avgDamage > maxDmg)
                    { maxDmg = unit.settings.avgDamage; maxDmgUnit = unit; }
                    if (unit.settings.range)
                    { rangeCnt++; }
                    if (unit.settings.canJump)
                    { canJumpCnt++; }
                    if (!unit.settings.flying)
                    { landUnitsCnt++; }
                    else { flyCnt++; }
                });
                // avgDmg and avgDps are sums divided by the count. An empty team leaves them at 0
                // without dividing.
                avgDmg /= team.units.Count;
                avgDps /= team.units.Count;
            }
        }


        /// <summary>
        /// Measures horizontal distance from the team tower. With no units, nearUnitDist stays at
        /// float.MaxValue, and nearUnit and farUnit keep their earlier values.
        /// </summary>
        public void UpdateDistValues()
        {
            float dist;
            nearUnitDist = float.MaxValue;
            farUnitDist = 0;
            team.units.ForEach(unit =>
            {
                dist = Mathf.Abs(team.tower.transform.position.x - unit.transform.position.x);
                if (dist < nearUnitDist)
                { nearUnitDist = dist; nearUnit = unit; }
                if (dist > farUnitDist)
                { farUnitDist = dist; farUnit = unit; }
            });
        }
    }
}
