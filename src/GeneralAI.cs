/*
 * Decides jumps, catapult shots and which unit to spawn for one AI team, building on BaseAI.
 * TeamSetUp creates a TeamValues object per side; each refreshes its unit totals whenever its team
 * raises unitsUpdated. SpawnDecide refreshes distance values, turns both sides' totals into
 * per-stat significancy coefficients, and scores every army slot as the sum of unit stat ×
 * coefficient × tuned weight. JumpDecide first looks for a jump onto an island and otherwise over
 * an obstacle. CatapoltDecision scores the splash a test payload would do around each enemy and
 * leads the shot for the target's motion.
 */
using UnityEngine;
using System;

public class GeneralAI : BaseAI
{
    [Space(5)]
    public float[] spawnDecision = new float[5];
    [SerializeField]
    private UnitDecidedParam significancyKoefs = new UnitDecidedParam();
    /// <summary>
    /// Fixed tuning weights, one per scoring dimension, multiplied into the matching term of every
    /// unit's spawn score.
    /// </summary>
    public UnitDecidedParam koefs;
    public float catapultScoreThreshold; //Порог ценности выстрела из катапульты
    public float catapultKillKoef; //Коэффициент влияния закала убийства на выстрел из катапульты
    public float catapultRangeKoef; //Коэффициент влияния стрелков на выстрел из катапульты
    /// <summary>
    /// Compared with the height of the collider the unit's forward sensor hit to pass the
    /// big-obstacle flag to JumpUnit.
    /// </summary>
    public float highObstacleSize; //Размер препятсвия считающийся высоким

    [System.Serializable]
    public class UnitDecidedParam
    {
        public float speed;
        public float tankPower;
        public float armor;
        public float avgDamage;
        public float dps;
        public float hps;
        public float range;
        public float canJump;
        public float fly;
        public float spawnerNKoef;
        public float priceKoef;
    }

    /// <summary>
    /// Keeps aggregate combat totals and nearest or farthest unit info for one team, read by
    /// SpawnDecide to compare the two sides.
    /// </summary>
    public class TeamValues
    {
        public TeamValues(Team _team)
        {
            team = _team;
            // Subscribing keeps the totals current as units come and go; until the first event
            // fires, every total stays at its default of zero.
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
        /// Recomputes everything from the stored team, not the argument. avgDmg and avgDps are
        /// summed and then divided by the count; for example, units with avgDamage 10 and 30 give
        /// avgDmg 20. maxDmgUnit is picked with a strict greater-than from 0, so it stays null when
        /// no unit has positive avgDamage, and ties keep the first unit.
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

            // An empty team leaves every total at zero and skips the division by the unit count.
            if (team.units.Count > 0)
            {
                team.units.ForEach((unit) =>
                {
                    summTankPower += unit.settings.tankPower;
                    summArmor += unit.settings.armor;
                    avgDmg += unit.settings.avgDamage;
                    avgDps += unit.settings.damagePerSec;
                    summDps += unit.settings.damagePerSec;
                    summHps += unit.settings.healPerSec;
                    summRangeDps += unit.settings.rangeDps;
                    if (unit.settings.avgDamage > maxDmg)
                    {
                        maxDmg = unit.settings.avgDamage;
                        maxDmgUnit = unit;
                    }
                    if (unit.settings.range)
                    {
                        rangeCnt++;
                    }
                    if (unit.settings.canJump)
                    {
                        canJumpCnt++;
                    }
                    if (!unit.settings.flying)
                    {
                        landUnitsCnt++;
                    }
                    else
                    {
                        flyCnt++;
                    }
                });

                avgDmg /= team.units.Count;
                avgDps /= team.units.Count;
            }
        }
        /// <summary>
        /// Measures horizontal distance only, from the team's tower to each unit. With no units,
        /// nearUnitDist stays float.MaxValue and farUnitDist 0, while nearUnit and farUnit keep
        /// whatever they held before.
        /// </summary>
        public void UpdateDistValues()
        {
            float dist;
            nearUnitDist = float.MaxValue;
            farUnitDist = 0;
            team.units.ForEach((unit) =>
            {
                dist = Mathf.Abs(team.tower.transform.position.x - unit.transform.position.x);
                if (dist < nearUnitDist)
                {
                    nearUnitDist = dist;
                    nearUnit = unit;
                }
                if (dist > farUnitDist)
                {
                    farUnitDist = dist;
                    farUnit = unit;
                }
            });
        }



        Team team;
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
        public int unitCnt; //общее колличество юнитов
        public int landUnitsCnt; //Колличество наземных(не летающих) юнитов
        public int flyCnt; //Колличетво летающих юнитов
        public UnitController maxDmgUnit;
    }

    protected TeamValues myTeamVals;
    protected TeamValues enemyTeamVals;

    /// <summary>
    /// Builds the TeamValues after the base call, from the team and enemy fields; SpawnDecide needs
    /// these objects to exist.
    /// </summary>
    protected override void TeamSetUp(Team myTeam, Team enemyTeam)
    {
        base.TeamSetUp(myTeam, enemyTeam);

        myTeamVals = new TeamValues(team);
        enemyTeamVals = new TeamValues(enemy);
    }

    /// <summary>
    /// Two phases. Island jumps are checked first and use the big-obstacle flag. Only when no
    /// island candidate is found does an ordinary obstacle jump get chosen. In both phases the unit
    /// must be inside the attention circle, and the one farthest from the tower wins.
    /// </summary>
    protected override void JumpDecide()
    {
        float jumpValue = 0;
        UnitController jumpUnit = null;
        float jumpUnitRangeDist;
        if (BaseGameController.inst.lvlObjs.islandSens.Length > 0)
        {
            float currIslMaxScore = 0;
            foreach (IslandSensors islSens in BaseGameController.inst.lvlObjs.islandSens)
            {
                jumpUnitRangeDist = 0;
                jumpValue = 0;
                UnitController jumpUnitMaxDist = null;
                UnitController jumpUnitRange = null;

                GameObject[] units;
                // The sensor on one side of the island is used, chosen by whether the island lies
                // right or left of this team's tower; it is masked to own units and returns at
                // most 5 objects.
                if (islSens.transform.position.x > myTowerPos.x)
                {
                    islSens.jumpLeft.SetMask(team.settings.units);
                    units = islSens.jumpLeft.GetOverlappedObjs(5);
                }
                else
                {
                    islSens.jumpRight.SetMask(team.settings.units);
                    units = islSens.jumpRight.GetOverlappedObjs(5);
                }

                foreach (GameObject obj in units)
                {
                    UnitController unit = obj.GetComponent<UnitController>();
                    if (unit == null) { continue; }
                    if (unit.settings.canJump && unit.canJump)
                    {
                        float dist = Vector2.Distance(actAttentionPoint, unit.transform.position);
                        if (dist <= actAttentionSize)
                        {
                            float distFromTower = GetDistanceToUnit(unit, team.tower.transform.position);
                            // jumpValue starts each island at 0, so it tracks the farthest
                            // candidate overall, while jumpUnitRangeDist tracks the farthest
                            // ranged candidate separately.
                            if (distFromTower > jumpValue)
                            {
                                jumpUnitMaxDist = unit;
                                jumpValue = distFromTower;
                            }
                            if (unit.settings.range && distFromTower > jumpUnitRangeDist)
                            {
                                jumpUnitRange = unit;
                                jumpUnitRangeDist = distFromTower;
                            }
                        }
                    }
                }

                // A ranged candidate ends the search at once and beats any tank-power comparison
                // on later islands.
                if (jumpUnitRange != null)
                {
                    jumpUnit = jumpUnitRange;
                    break;
                }
                else if (jumpUnitMaxDist != null)
                {
                    islSens.onGround.SetMask(team.settings.units | enemy.settings.units);
                    // Up to 20 objects of either team standing on the island; an empty island is
                    // skipped rather than chosen.
                    GameObject[] onIsl = islSens.onGround.GetOverlappedObjs(20);
                    if (onIsl.Length <= 0) { continue; }
                    float teamTankPower = 0;
                    float enemyTankPower = 0;
                    foreach (GameObject islObj in onIsl)
                    {
                        UnitController islUnit = islObj.GetComponent<UnitController>();
                        if (islUnit == null) continue;
                        if (islUnit.team == team)
                        {
                            teamTankPower += islUnit.settings.tankPower;
                        }
                        if (islUnit.team == enemy)
                        {
                            enemyTankPower += islUnit.settings.tankPower;
                        }
                    }
                    // No own tank power on the island means the jump is taken at once.
                    if (teamTankPower == 0)
                    {
                        jumpUnit = jumpUnitMaxDist;
                        break;
                    }
                    float islTankDiff = 0;
                    if (enemyTankPower > 0 || teamTankPower > 0)
                    {
                        // Normalised tank deficit, from -1 to 1; for example, enemy 30 against own
                        // 10 gives (30-10)/30 ≈ 0.67. Because currIslMaxScore starts at 0, an
                        // island is chosen only where the enemy outweighs this team, and the
                        // largest deficit wins.
                        islTankDiff = (enemyTankPower - teamTankPower) / Mathf.Max(enemyTankPower, teamTankPower);
                    }
                    if (islTankDiff > currIslMaxScore)
                    {
                        currIslMaxScore = islTankDiff;
                        jumpUnit = jumpUnitMaxDist;
                    }
                }
            }
        }

        if (jumpUnit != null)
        {
            JumpUnit(jumpUnit, true);
        }
        else
        {
            jumpValue = 0;
            Collider2D jumpUnitHit = null;
            if (team.units.Count > 0)
            {
                foreach (UnitController unit in team.units)
                {
                    // Units already fighting are excluded, as are units without a forward obstacle
                    // or not ready to jump.
                    if (unit.settings.canJump && unit.forwardObstacle && unit.canJump && unit.atackedEnemy == null)
                    {
                        // Only the first sensor hit is considered when deciding whether the
                        // obstacle is an enemy.
                        Collider2D hit = unit.forwardSensor.hits[0];
                        if (hit != null)
                        {
                            IDamagable idHit = hit.GetComponent<IDamagable>();
                            if (idHit != null && idHit.GetTeam() != team)
                            {
                                continue;//Не прыгать через врагов
                            }
                        }


                        float dist = Vector2.Distance(actAttentionPoint, unit.transform.position);
                        if (dist <= actAttentionSize)
                        {
                            float distFromTower = GetDistanceToUnit(unit, team.tower.transform.position);
                            if (distFromTower > jumpValue)
                            {
                                jumpUnit = unit;
                                jumpValue = distFromTower;
                                jumpUnitHit = hit;
                            }
                        }
                    }
                }
                if (jumpUnit != null)
                {
                    // Without a hit collider the obstacle is treated as big.
                    bool bigObstacle = true;

                    if (jumpUnitHit != null)
                    {
                        bigObstacle = jumpUnitHit.bounds.size.y > highObstacleSize;
                    }
                    JumpUnit(jumpUnit, bigObstacle);
                }

            }
        }
    }

    /// <summary>
    /// Scores a simulated explosion of the catapult's test payload centred on each enemy in the
    /// attention area and fires at the best one if it clears catapultScoreThreshold. Nothing
    /// happens while the catapult is missing or cooling down.
    /// </summary>
    protected override void CatapoltDecision()
    {
        if (team.tower.catapult == null || team.tower.catapult.actCooldown > 0)
        {
            return;
        }

        PayloadSettings testPaylSet = team.tower.catapult.testPayloadSet;

        UnitController bestTarget = null;
        float bestTargetScore = 0;
        if (enemy.units.Count > 0)
        {
            foreach (UnitController enemyUnit in enemy.units)
            {
                if (CheckAttension(enemyUnit.transform.position) == false) continue;
                float aoeScore = 0;
                Collider2D[] found = Physics2D.OverlapCircleAll(enemyUnit.transform.position,
                    testPaylSet.exploadRadius, testPaylSet.mask);

                foreach (Collider2D col in found)
                {
                    IDamagable id = col.GetComponent<IDamagable>();
                    if (id == null) continue;

                    // Linear falloff by distance from the centre to the collider's closest point:
                    // with radius 4, a collider 1 unit away gets dmgK 0.75, or 75 damage from a
                    // 100-damage payload.
                    float dmgK = Mathf.Clamp01(1 - Vector2.Distance(enemyUnit.transform.position,
                        col.bounds.ClosestPoint(enemyUnit.transform.position)) / testPaylSet.exploadRadius);
                    Team colTeam = id.GetTeam();

                    // Colliders on another team add damage and colliders on this team subtract it;
                    // colliders whose team is null are skipped.
                    if (colTeam != team)
                    {
                        if (colTeam == null) { continue; }
                        float dmg = dmgK * testPaylSet.exploadDamage;
                        aoeScore += dmg;
                        UnitController colUnit = col.GetComponent<UnitController>();
                        if (colUnit != null)
                        {
                            // The kill bonus applies when the unit's health is below two-thirds of
                            // the estimated damage; in the example above, health 40 is under 49.5,
                            // so 75 × catapultKillKoef is added.
                            if (colUnit.actHealth < dmg * 0.66f)
                            {
                                aoeScore += dmg * catapultKillKoef;
                            }
                            if (colUnit.settings.range)
                            {
                                aoeScore += dmg * catapultRangeKoef;
                            }
                        }
                    }
                    else
                    {
                        aoeScore -= dmgK * testPaylSet.exploadDamage;
                    }
                }

                // bestTargetScore starts at 0, so a target with a non-positive score is never
                // picked.
                if (aoeScore > bestTargetScore)
                {
                    bestTargetScore = aoeScore;
                    bestTarget = enemyUnit;
                }
            }
        }
        if (bestTarget != null && bestTargetScore >= catapultScoreThreshold)
        {
            float unitSpeed = bestTarget.velocity.x;
            float targetSpeed = testPaylSet.speed;

            // The payload speed gets a negative sign when the target lies to the right of the
            // tower, and relSpeed is the target's x velocity divided by that signed speed.
            if (team.tower.transform.position.x - bestTarget.transform.position.x < 0)
            {
                targetSpeed = -targetSpeed;
            }
            float relSpeed = unitSpeed / targetSpeed;

            Vector2 launchPos = bestTarget.transform.position;
            // A fixed lead of 0.2 times the target's x velocity is added first.
            launchPos.x += unitSpeed * 0.2f;

            if (relSpeed > 1 || relSpeed < -1)
            {
                //Цель трудно на ходу нагнать
                return;
            }
            // Shifts the aim point along the line to the tower by relSpeed/(1+relSpeed) of the
            // gap. With the tower at 0, a target at 10 moving at -2 and a payload speed of 10:
            // relSpeed is 0.2, the aim point first moves to 9.6, then shifts by 0.2 × (-9.6) / 1.2
            // = -1.6, ending at 8.0.
            launchPos.x += relSpeed * (team.tower.transform.position.x - launchPos.x) / (1 + relSpeed);
            //Если стреляешь в семечки - тоже хрен попадешь
            if (Mathf.Abs(launchPos.x - team.tower.transform.position.x) < testPaylSet.exploadRadius)
            {
                return;
            }

            team.tower.catapult.Launch(launchPos, false);
            // Moves the attention point to the impact point after launching.
            SetAttentionPoint(launchPos);
        }
    }

    protected override void SpawnDecide()
    {
        // Distances are refreshed even when behaviour is disabled, so they stay current for other
        // readers.
        myTeamVals.UpdateDistValues();
        enemyTeamVals.UpdateDistValues();

        if (behaviourEnabled == false)
        {
            return;
        }
        if (team.units.Count > 0)
        {

            if (enemyTeamVals.avgDps > 0)
            {
                // Enemy advance fraction × the enemy's damage-per-hit to damage-per-second ratio,
                // clamped to 0..1; for example, far unit 30 of 60 gives 0.5, and avgDmg 10 with
                // avgDps 5 gives 2, so the product 1 stays 1.
                significancyKoefs.speed = Mathf.Clamp01((enemyTeamVals.farUnitDist / distBetweenTowers) * (enemyTeamVals.avgDmg / enemyTeamVals.avgDps));
            }
            else
            {
                significancyKoefs.speed = 0;
            }
            if (myTeamVals.summTankPower > 0 || enemyTeamVals.summTankPower > 0)
            {
                // Relative tank-power deficit clamped to 0..1: enemy 50 against own 20 gives 0.6.
                // When neither side has tank power, the coefficient is 1.
                significancyKoefs.tankPower = (enemyTeamVals.summTankPower - myTeamVals.summTankPower)
                    / Mathf.Max(enemyTeamVals.summTankPower, myTeamVals.summTankPower);
                significancyKoefs.tankPower = Mathf.Clamp01(significancyKoefs.tankPower);
            }
            else
            {
                significancyKoefs.tankPower = 1;
            }

            if (enemyTeamVals.avgDmg > 0 && enemyTeamVals.maxDmgUnit != null)
            {
                // The enemy's average dps/damage ratio minus that of its hardest-hitting unit;
                // this is not clamped and can go negative. maxDmgUnit always has positive
                // avgDamage, so the division is defined.
                significancyKoefs.armor = enemyTeamVals.avgDps / enemyTeamVals.avgDmg;
                significancyKoefs.armor -= enemyTeamVals.maxDmgUnit.settings.damagePerSec /
                    enemyTeamVals.maxDmgUnit.settings.avgDamage;
            }
            else
            {
                significancyKoefs.armor = 0;
            }
            if (enemyTeamVals.summTankPower > 0)
            {
                // Enemy armor per unit of enemy tank power.
                significancyKoefs.avgDamage = enemyTeamVals.summArmor / enemyTeamVals.summTankPower;
            }
            else
            {
                significancyKoefs.avgDamage = 0;
            }
            if (myTeamVals.summDps > 0)
            {
                // Enemy healing compared with own dps, clamped to 0..1, then increased by the
                // clamped dps deficit below, so the coefficient can reach 2; with no own dps
                // against an enemy with dps it is exactly 2.
                significancyKoefs.dps = enemyTeamVals.summHps / myTeamVals.summDps;
                significancyKoefs.dps = Mathf.Clamp01(significancyKoefs.dps);
            }
            else
            {
                significancyKoefs.dps = 1;
            }

            if (myTeamVals.summDps > 0 || enemyTeamVals.summDps > 0)
            {
                float dDps = (enemyTeamVals.summDps - myTeamVals.summDps) /
                    Mathf.Max(enemyTeamVals.summDps, myTeamVals.summDps);
                significancyKoefs.dps += Mathf.Clamp01(dDps);
            }

            if (myTeamVals.summHps > 0 || enemyTeamVals.summHps > 0)
            {
                significancyKoefs.hps = (enemyTeamVals.summHps - myTeamVals.summHps) /
                    Mathf.Max(enemyTeamVals.summHps, myTeamVals.summHps);
                significancyKoefs.hps = Mathf.Clamp01(significancyKoefs.hps);
            }
            else
            {
                // When neither side heals, healing matters as much as tank power does not.
                significancyKoefs.hps = 1f - significancyKoefs.tankPower;
            }
            if (myTeamVals.summDps > 0 || myTeamVals.summRangeDps > 0)
            {

                significancyKoefs.range = significancyKoefs.dps;
                // Adds the share of own dps that is not ranged; for example, summDps 40 with
                // summRangeDps 10 adds 0.75.
                significancyKoefs.range += (myTeamVals.summDps - myTeamVals.summRangeDps) /
                    Mathf.Max(myTeamVals.summDps, myTeamVals.summRangeDps);
            }
            else
            {
                significancyKoefs.range = 1;
            }
            if (enemyTeamVals.flyCnt > 0)
            {
                // Fraction of enemy flyers not matched by one own ranged unit each.
                float tempRangeKoef = Mathf.Clamp01(((float)enemyTeamVals.flyCnt - (float)myTeamVals.rangeCnt) / enemyTeamVals.flyCnt);
                significancyKoefs.range += tempRangeKoef;
            }
            significancyKoefs.range = Mathf.Clamp01(significancyKoefs.range);
            if (myTeamVals.flyCnt > 0 || enemyTeamVals.rangeCnt > 0)
            {
                // Drops as own flyers and enemy ranged units add up: a total of 4 gives 0.5, and a
                // total of 2 or fewer gives 1.
                significancyKoefs.fly = Mathf.Clamp01(2f / (myTeamVals.flyCnt + enemyTeamVals.rangeCnt));
            }
            else
            {
                significancyKoefs.fly = 1;
            }

            if (myTeamVals.unitCnt > 0)
            {
                // Not clamped; 6 land units give 2.
                significancyKoefs.canJump = myTeamVals.landUnitsCnt / 3f;
            }
            else
            {
                significancyKoefs.canJump = 0;
            }

            // Average of the tank-power and heal coefficients.
            significancyKoefs.spawnerNKoef = (significancyKoefs.tankPower + significancyKoefs.hps) / 2;
        }
        else
        {
            // With no own units the coefficients are fixed, except speed and spawnerNKoef, which
            // follow how far the enemy has advanced toward this tower.
            significancyKoefs.speed = Mathf.Clamp01(enemyTeamVals.farUnitDist / distBetweenTowers);
            significancyKoefs.tankPower = 1;
            significancyKoefs.armor = 0.5f;
            significancyKoefs.avgDamage = 0;
            significancyKoefs.dps = 0.5f;
            significancyKoefs.hps = 0;
            significancyKoefs.range = 0;
            significancyKoefs.canJump = 0;
            significancyKoefs.fly = 0.1f;
            significancyKoefs.spawnerNKoef = 1 - Mathf.Clamp01(enemyTeamVals.farUnitDist / distBetweenTowers);
        }

        // Grows from 0 to 1 as the farthest enemy nears the far end of the distance between the
        // towers.
        significancyKoefs.priceKoef = Mathf.Clamp01(enemyTeamVals.farUnitDist / distBetweenTowers);

        UnitSpawner.Spawner[] spawners = team.spawner.spawners;
        // spawners is indexed by the same slot as army, so both arrays must line up.
        for (int i = 0; i < team.army.Length; i++)
        {
            UnitData unitData = team.army[i];
            if (unitData == null)
            {
                // float.MinValue keeps an empty slot from ever being chosen.
                spawnDecision[i] = float.MinValue;
                continue;
            }
            UnitSettings uSettings = (UnitSettings)unitData.settings;
            float val = 0;
            if (unitData != null)
            {
                val += uSettings.moveSpeed * significancyKoefs.speed * koefs.speed;
                val += uSettings.armor * significancyKoefs.armor * koefs.armor;
                val += uSettings.avgDamage * significancyKoefs.avgDamage * koefs.avgDamage;
                val += uSettings.tankPower * significancyKoefs.tankPower * koefs.tankPower;
                val += uSettings.damagePerSec * significancyKoefs.dps * koefs.dps;
                val += uSettings.healPerSec * significancyKoefs.hps * koefs.hps;
                val += uSettings.rangeDps * significancyKoefs.range * koefs.range;
                if (!uSettings.flying)
                {
                    // Land units get the jump term only if they can jump; flyers get a flat fly
                    // term instead.
                    val += (uSettings.canJump ? 1 : 0) * significancyKoefs.canJump * koefs.canJump;
                }
                else
                {
                    val += significancyKoefs.fly * koefs.fly;
                }
                if (spawners[i].cooldown > 0)
                {
                    // Adds the fraction actCooldown/cooldown of the slot's spawner.
                    val += (spawners[i].actCooldown / spawners[i].cooldown) * significancyKoefs.spawnerNKoef * koefs.spawnerNKoef;
                }
                // Energy divided by price, i.e. how many of this unit the current energy could pay
                // for.
                val += (team.energy / uSettings.price) * significancyKoefs.priceKoef * koefs.priceKoef;
            }
            spawnDecision[i] = val;
        }

        //Выбираем лучшего по очкам
        int choise = -1;
        // Starting from 0 means slots with non-positive scores are never picked; if all score so,
        // choise stays -1 and is passed on as is. Ties keep the lowest index.
        float maxVal = 0;
        for (int i = 0; i < team.army.Length; i++)
        {
            if (spawnDecision[i] > maxVal)
            {
                maxVal = spawnDecision[i];
                choise = i;
            }
        }
        SpawUnit(choise);
    }
}
