/*
 * Drives a lancer unit that picks one action per tick: capturing or repairing a neutral watch
 * tower, a lance throw at a target under a parabola, or a close thrust that can pierce up to two
 * targets along a ray. Local attacks start a cooldown coroutine and, when a network object exists,
 * send a MessagePack event. SpecEvent decodes incoming events and replays the same attack with net
 * set, which skips the cooldown and the resend. Damage lands from animation callbacks, and targets
 * that die before then are cleared through their death events. The shaman animation component
 * forwards Spine events to the callbacks its controller gives it.
 */
using mileVex;
using MessagePack;
using System;
using System.Collections;
using System.Collections.Generic;
using UnitAnimation;
using UnityEngine;

public class LancerUnitCtrl : UnitController {
  [Space(5)]
  [Header("Lancer Values")]
  public float actLanceAtackDist; // Расстояние для атаки копьем
  public float actRangeDamageMin; // Мин урон дальней атаки
  public float actRangeDamageMax; // Макс урон дальней атаки
  public float actRangeAtackRate; // Скорострельность дальней атаки в секундах
  public PoolSet projectilePool;  // Объект управления пулом в сцене
  public Collider2D closeAttackCollider;  // Коллайдер предзарада копья
  public Collider2D captureCollider;  // Коллайдер захвата башни
  public Vector2 rangeParabola; // Параметры параболы дальней атаки
  /// <summary>
  /// Set by a range attack and cleared by a jump, a reload or the reloaded event; while it is true
  /// FastUpdateBehaviour keeps the unit standing.
  /// </summary>
  bool reloading; // Перезаряжается
  /// <summary>
  /// Set when the cooldown ends or a reloaded event arrives; the next tick with no range target
  /// consumes it, clears reloading and, when online, broadcasts the reload once.
  /// </summary>
  bool reloadedFixer; // Нужно для корректной работы корутины перезарядки
  /// <summary>
  /// Targets of the current lance thrust, kept from the thrust until its animation hit so that
  /// TargetLost and Cancel can clear entries.
  /// </summary>
  IDamagable[] targetUnits; // Цель атаки копьями
  [SerializeField]
  ContactFilter2D hitFilter = new ContactFilter2D(); // Фильтр для захвата башни
  ContactFilter2D lanceFilter = new ContactFilter2D(); // Фильтр для копья
  /// <summary>
  /// OverlapCollider fills at most these three slots, so any further overlaps for capture or lance
  /// are dropped.
  /// </summary>
  Collider2D[] hitsBuf = new Collider2D[3]; // Буфер (для разных задачь)
  /// <summary>
  /// Two slots cap a thrust at two pierced targets and also size the target array built in
  /// UpdateBehaviour.
  /// </summary>
  RaycastHit2D[] lanceHits = new RaycastHit2D[2]; // Буфер для копья

  protected override void FastUpdateBehaviour() {
    // Выполняется каждый кадр. Управление двиением
    base.FastUpdateBehaviour();
    if (!behaviourEnabled) {
      return;
    }
    // Cтою если препятствие вперди или в воздухе или перезаряжаюсь
    if (forwardObstacle || (!isLanded && grounded || reloading)) {
      Move(0);
    } else {
      Move(targetDirection);
    }
  }

  /// <summary>
  /// Priority each tick: capture, repair, range throw, reload handling, lance thrust; each started
  /// action returns, so at most one begins per tick.
  /// </summary>
  protected override void UpdateBehaviour() {
    // Выполняется при смене ticks
    base.UpdateBehaviour();

    // Если можно атаковать
    if (canAttack && isLanded && !jumpPreparation) {
      // Захват
      if (captureCollider.OverlapCollider(hitFilter, hitsBuf) > 0) {
        // Only the first overlap is checked for capture and repair.
        var cap = hitsBuf[0].GetComponent<ICapturable>();
        if (cap != null && TryCapture(cap)) {
          return;
        }
        // Ремонт
        var rep = hitsBuf[0].GetComponent<IDamagable>();
        if (rep != null) {
          var repTeam = rep.GetTeam();
          // Any team other than the enemy qualifies, so own and neutral repairable buildings are
          // healed by an amount taken from the close damage range, but only when the unit is not
          // locked.
          if (repTeam != enemy && rep.IsRepairable() && !lockUnit) {
            (unitAnim as LancerUnitAnim).ChangeAtackMode(true);
            Heal(rep, UnityEngine.Random.Range(actAtackDamageMin, actAtackDamageMax));
            return;
          }
        }
      }

      // Дальняя атака
      atackedEnemy = GetRangeTarget(atackedEnemy);
      if (atackedEnemy != null) {
        if (atackedEnemy != null) {
          (unitAnim as LancerUnitAnim).ChangeAtackMode(false);
          RangeAtack(atackedEnemy.GetComp<Collider2D>(), atackedEnemy, UnityEngine.Random.Range(actRangeDamageMin, actRangeDamageMax));
          return;
        }
      }

      // Предзаряд дальней атаки
      if (reloadedFixer) {
        reloadedFixer = false;
        if (netObj != null) {
          ReloadedEvtSend();
        }
        reloading = false;
        OrientTo(enemy.GetTarget().position);
      }
      atackedEnemy = null;

      // Атака копьем
      int count = closeAttackCollider.OverlapCollider(lanceFilter, hitsBuf);
      if (count > 0) {
        IDamagable[] targetUnits = new IDamagable[lanceHits.Length];
        var minDist = Mathf.Infinity;
        Collider2D target = null;
        var pos = (Vector2)bodyColl.bounds.center;
        // Picks the overlap nearest the body center; for example, centers 1.2 and 0.8 away give
        // the 0.8 one.
        for (int i = 0; i < count; i++) {
          if (hitsBuf[i] != null) {
            float dist = Vector2.Distance(pos, hitsBuf[i].bounds.center);
            if (dist < minDist) {
              minDist = dist;
              target = hitsBuf[i];
            }
          }
        }
        // Пересекающие луч цели
        int lanceCnt = Physics2D.RaycastNonAlloc(target.bounds.center, ((Vector2)target.bounds.center - pos).normalized, lanceHits, actLanceAtackDist, lanceFilter.layerMask.value);
        for (int i = 0; i < lanceCnt; i++) {
          if (lanceHits[i]) {
            targetUnits[i] = lanceHits[i].transform.GetComponent<IDamagable>();
          }
        }
        // The thrust starts only when the first ray hit carries IDamagable.
        if (targetUnits[0] != null) {
          (unitAnim as LancerUnitAnim).ChangeAtackMode(true);
          AtackLance(targetUnits, lanceHits[0].collider, UnityEngine.Random.Range(actAtackDamageMin, actAtackDamageMax));
          return;
        }
      }

      (unitAnim as LancerUnitAnim).ChangeAtackMode(false);
    }
  }

  /// <summary>
  /// Clearing reloading lets FastUpdateBehaviour move the unit again after the jump.
  /// </summary>
  public override void Jump(float jumpForce01) {
    // При прыжке перезарядка сбрасывается
    reloading = false;
    base.Jump(jumpForce01);
  }

  /// <summary>
  /// True when the target is below y = 0.5·x²·a + b, with (a, b) = rangeParabola and x, y relative
  /// to the lancer. Example: a = -0.2, b = 3, x = 5 gives -2.5 + 3 = 0.5, so a target 0.4 up is in
  /// range and one 1 up is not.
  /// </summary>
  bool IsInRange(Vector2 deltaPos) {
    // Попадание в прямоугольную дуальняя атаку
    float curveY = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
    return deltaPos.y < curveY;
  }

  /// <summary>
  /// Keeps the previous target while it is an active enemy unit in range. Otherwise it takes the
  /// nearest active in-range unit that is flying, or any such unit when lockUnit is set. If no unit
  /// qualifies, it returns the enemy tower when that tower can be damaged from a distance and is in
  /// range, or else null.
  /// </summary>
  IDamagable GetRangeTarget(IDamagable prevTarget) {
    // Прицел для лучейого дальнего удара
    List<UnitController> targets = enemy.units; // Прверяемые цели
    UnitController targetUnit = null;
    IDamagable target = null;
    if (targets.Count > 0) {
      UnitController prevTargetUnit = null;
      if (prevTarget != null) {
        prevTargetUnit = prevTarget.GetComp<UnitController>();
      }
      if (prevTargetUnit != null) {
        // Слежу за своей целью даже если она положенет в радиус
        if (prevTargetUnit.team == enemy && prevTargetUnit.IsActive()) {
          var deltaPos = (Vector2)prevTargetUnit.transform.position - (Vector2)transform.position;
          if (IsInRange(deltaPos)) {
            targetUnit = prevTargetUnit;
          } else {
            prevTargetUnit = null;
          }
        } else {
          prevTargetUnit = null;
        }
      }
      // При неопредленной цели
      if (targetUnit == null) {
        var actDist = float.MaxValue; // Максимальня дистаннция
        foreach (var unit in targets) {
          if (unit.IsActive()) {
            var deltaPos = (Vector2)unit.transform.position - (Vector2)transform.position;
            if (IsInRange(deltaPos)) {
              var dist = deltaPos.magnitude;
              if (dist < actDist) {
                if (unit.settings.flying || lockUnit) { // Только летающие может
                  // Приоритет летающим единицам
                  if (unit.settings.flying) {
                    // Dividing by ten lets a flyer 20 away beat a unit 3 away (2 < 3) when both
                    // qualify.
                    dist /= 10;
                  }
                  actDist = dist;
                  targetUnit = unit;
                }
              }
            }
          }
        }
      }
    }

    // Проверка башни
    if (targetUnit == null) {
      if (enemy.tower.canBeDamagedDistantly) {
        var deltaPos = (Vector2)enemy.tower.transform.position - (Vector2)transform.position;
        if (IsInRange(deltaPos)) {
          target = enemy.tower;
        }
      }
    } else {
      target = targetUnit;
    }

    return target;
  }

  /// <summary>
  /// At cooldown end this marks a pending reload for the next tick and turns toward the enemy
  /// target before the base handling.
  /// </summary>
  protected override void AtackReloaded() {
    reloadedFixer = true;
    OrientTo(enemy.GetTarget().position);
    base.AtackReloaded();
  }

  /// <summary>
  /// Called by a dying target's death event; it clears the matching slot so the pending hit skips
  /// that target.
  /// </summary>
  void TargetLost(IDamagable targ) {
    // При смерт цели
    for (int i = 0; i < targetUnits.Length; i++) {
      if (targ == targetUnits[i]) {
        targetUnits[i] = null;
        break;
      }
    }
  }

  /// <summary>
  /// With net false the attack is local: it runs only while behaviour is enabled and, when online,
  /// only for my own team, then starts the cooldown and broadcasts. Replayed events pass true and
  /// only animate and deal damage.
  /// </summary>
  void AtackLance(IDamagable[] units, Collider2D target, float damage, bool net = false) {
    // Атака копьем
    if (!net) {
      if (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)) {
        // Атаку делает клиент - лоакльно игнорим
        return;
      }
      // Запускаю откат
      canAttack = false;
      StartCoroutine(AtackRateUpdate(actAtackRate));
      if (netObj != null) {
        AtackLanceEvtSend(units, damage);
      }
    }

    // Вычисления атаки
    targetUnits = units;
    // A death handler is registered for each target so that one dying before the hit frame becomes
    // null; the hit callback unregisters the handlers before dealing damage.
    for (int i = 0; i < targetUnits.Length; i++) {
      if (targetUnits[i] != null) {
        targetUnits[i].OnDeadEvtReg(TargetLost);
      }
    }
    attacks = true;

    // Запуск анимации
    (unitAnim as LancerUnitAnim).AtackLance(target, () => {
      // Нанесения урона
      attacks = false;
      for (int i = 0; i < targetUnits.Length; i++) {
        if (targetUnits[i] != null) {
          targetUnits[i].OnDeadEvtUnReg(TargetLost);
          targetUnits[i].Damage(damage);
          targetUnits[i] = null;
        }
      }
    });
  }

  /// <summary>
  /// Null slots are sent as empty ids so positions line up on the receiver; if any target lacks a
  /// NetObject, nothing is sent.
  /// </summary>
  void AtackLanceEvtSend(IDamagable[] units, float damage) {
    // Рассылка события атаки копьем
    string[] spawnerId = new string[units.Length];
    string[] netId = new string[units.Length];
    for (int i = 0; i < units.Length; i++) {
      if (units[i] == null) {
        spawnerId[i] = string.Empty;
        netId[i] = string.Empty;
      } else {
        var obj = units[i].GetGameObject();
        var netObj = obj.GetComponent<NetObject>();
        if (netObj != null) {
          spawnerId[i] = netObj.spawnerKey;
          netId[i] = netObj.id;
        } else {
          Debug.LogError("Object " + obj.name + " not contain netObject");
          return;
        }
      }
    }
    var evt = new LanceAtackEvtClass {
      dmg = damage,
      spawnerId = spawnerId,
      netId = netId
    };
    var bin = MessagePackSerializer.Serialize(evt);
    this.netObj.SendEvent((int)UnitEvents.lanceAtack, bin);
  }

  /// <summary>
  /// Rebuilds the targets from their ids and skips empty slots; the first resolved object's
  /// collider becomes the animation target, and one unresolved id drops the whole attack.
  /// </summary>
  void AtackLanceEvt(LanceAtackEvtClass atackData) {
    // Принял событие атаки копьем
    var units = new IDamagable[atackData.netId.Length];
    Collider2D target = null;
    for (int i = 0; i < atackData.netId.Length; i++) {
      if (atackData.netId[i] == string.Empty)
        continue;
      var obj = SparksNet.rt.GetRtObject(atackData.spawnerId[i], atackData.netId[i]);
      if (obj != null) {
        if (target == null) {
          target = obj.GetComponent<Collider2D>();
        }
        units[i] = obj.GetComponent<IDamagable>();
      }
      else {
        Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId[i] + " obj: " + atackData.netId[i]);
        return;
      }
    }
    AtackLance(units, target, atackData.dmg, true);
  }

  /// <summary>
  /// Local and replayed calls both set reloading and turn toward the target's bounds center; only
  /// local calls start the cooldown and broadcast.
  /// </summary>
  protected void RangeAtack(Collider2D target, IDamagable unit, float damage, bool net = false) {
    // Дальняя атака
    if (!net) {
      if (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)) {
        // Атаку делает клиент - лоакльно игнорим
        return;
      }
    }

    // Вычисления поворота
    reloading = true;
    attacks = true;
    var targPosition = target.bounds.center;
    OrientTo(targPosition);

    // Запускаю откат
    if (!net) {
      canAttack = false;
      if (netObj != null) {
        RangeAtackEvtSend(unit, damage);
      }

      StartCoroutine(AtackRateUpdate(actRangeAtackRate));
    }

    // Запуск анимации
    (unitAnim as LancerUnitAnim).RangeAtack(target, () => {
      // Нанесения урона
      attacks = false;
      // At the throw frame a pooled projectile is launched from the lance bone with the lancer's
      // level, and then an unlocked unit turns back toward the enemy target.
      var lance = projectilePool.inst.GetObject("Lance").GetComp<LanceCtrl>();
      lance.Launch((unitAnim as LancerUnitAnim).GetLancePosition(), unit, damage, settings.level);
      if (!lockUnit) {
        OrientTo(enemy.GetTarget().position);
      }
    });
  }

  /// <summary>
  /// Sends the damage and the target's ids; if the target has no NetObject, only an error is
  /// logged.
  /// </summary>
  void RangeAtackEvtSend(IDamagable unit, float damage) {
    // Рассылка события дальней атаки
    var obj = unit.GetGameObject();
    var netObj = obj.GetComponent<NetObject>();
    if (netObj != null) {
      var evt = new RangeAtackEvtClass {
        dmg = damage,
        spawnerId = netObj.spawnerKey,
        netId = netObj.id
      };
      var bin = MessagePackSerializer.Serialize(evt);
      this.netObj.SendEvent((int)UnitEvents.rangeAtack, bin);
    } else {
      Debug.LogError("Object " + obj.name + " not contain netObject");
    }
  }

  /// <summary>
  /// An unresolved target is logged as probably dead, and the attack is skipped.
  /// </summary>
  void RangeAtackEvt(RangeAtackEvtClass atackData) {
    // Принял событие дальней атаки
    var target = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
    if (target != null) {
      var unit = target.GetComponent<IDamagable>();
      RangeAtack(target.GetComponent<Collider2D>(), unit, atackData.dmg, true);
    } else {
      Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId + " probably its already death");
    }
  }

  void ReloadedEvtSend() {
    // Рассылка события перезарядки
    var bin = new byte[1];
    // The receiver reads only the event index and ignores this byte.
    netObj.SendEvent((int)UnitEvents.reloaded, bin);
  }

  /// <summary>
  /// Mirrors the local reload on a remote copy: it clears reloading, sets the pending flag and
  /// turns toward the enemy target.
  /// </summary>
  void ReloadedEvt() {
    // Принял событие перезарядки
    reloadedFixer = true;
    reloading = false;
    OrientTo(enemy.GetTarget().position);
  }

  /// <summary>
  /// Unregisters the death handlers and clears the slots, so a cancelled thrust leaves no
  /// subscriptions behind.
  /// </summary>
  public override void Cancel() {
    // При отмене атаки
    base.Cancel();
    // Отписываемся от целей атаки копьем
    if (targetUnits != null) {
      for (int i = 0; i < targetUnits.Length; i++) {
        if (targetUnits[i] != null) {
          targetUnits[i].OnDeadEvtUnReg(TargetLost);
          targetUnits[i] = null;
        }
      }
    }
  }

  IEnumerator IgnoreCollisionFix() {
    yield return new WaitForEndOfFrame();
  }

  /// <summary>
  /// Settings must be LancerUnitSettings, or each cast yields null.
  /// </summary>
  protected override void SettingsChanged() {
    // При изменении настроек
    base.SettingsChanged();
    actRangeDamageMin = (settings as LancerUnitSettings).rangeDamageMin;
    actRangeDamageMax = (settings as LancerUnitSettings).rangeDamageMax;
    actRangeAtackRate = (settings as LancerUnitSettings).rangeAtackRate;
    actLanceAtackDist = (settings as LancerUnitSettings).atackDist;
  }

  /// <summary>
  /// Filters are set before base.PostInit: capture uses only the NeutralWatchTower layer, while the
  /// lance uses the enemy's units, tower, other and watch tower layers. Settings values are copied
  /// after the base call.
  /// </summary>
  public override void PostInit() {
    // Вызывается после добавления компонента сущности на префаб

    // При инициализации
    reloadedFixer = true;
    reloading = false;
    atackedEnemy = null;
    gameObject.SetActive(true);
    StartCoroutine(IgnoreCollisionFix());

    // Фильтры нужны для колллизий
    hitFilter.useLayerMask = true;
    hitFilter.layerMask = LayerMask.GetMask(new string[] { "NeutralWatchTower" });
    lanceFilter.useLayerMask = true;
    lanceFilter.layerMask = enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
    (unitAnim as LancerUnitAnim).ChangeAtackMode(false);  // Чтобы анимации скофинись к нужному виду (ближний/дальний)

    base.PostInit();

    // После добавления настроек
    actRangeDamageMin = (settings as LancerUnitSettings).rangeDamageMin;
    actRangeDamageMax = (settings as LancerUnitSettings).rangeDamageMax;
    actRangeAtackRate = (settings as LancerUnitSettings).rangeAtackRate;
    actLanceAtackDist = (settings as LancerUnitSettings).atackDist;
  }

  // Данные для дальней атаки
  [MessagePackObject()]
  public class RangeAtackEvtClass {
    /// <summary>
    /// These keys fix the field order in the MessagePack payload, so sender and receiver must share
    /// them.
    /// </summary>
    [Key("0")]
    public float dmg;
    [Key("1")]
    public string spawnerId;
    [Key("2")]
    public string netId;
  }

  /// <summary>
  /// Decodes lancer events by index and replays them locally; any other index goes to the base
  /// class.
  /// </summary>
  protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer) {
    // Вызывается при получении не базового события
    switch (evtIndex) {
      case (int)UnitEvents.rangeAtack: // Дальняя атака
        var rangeAtackData = MessagePackSerializer.Deserialize<RangeAtackEvtClass>(evtData);
        RangeAtackEvt(rangeAtackData);
        break;
      case (int)UnitEvents.reloaded: // Перезарядка завершена
        ReloadedEvt();
        break;
      case (int)UnitEvents.lanceAtack: // Атака копьем
        var lanceAtackData = MessagePackSerializer.Deserialize<LanceAtackEvtClass>(evtData);
        AtackLanceEvt(lanceAtackData);
        break;
      default:
        base.SpecEvent(evtIndex, evtData, senderPeer);
        break;
    }
  }

  // Данные для атаки копьем
  [MessagePackObject()]
  public class LanceAtackEvtClass {
    [Key("0")]
    public float dmg;
    [Key("1")]
    public string[] spawnerId;
    [Key("2")]
    public string[] netId;
  }
}

namespace UnitAnimation {
  using Spine;
  using Spine.Unity;

  /// <summary>
  /// HealAtack stores the hit and magic callbacks and sets the HealAtack animator bool. The Cast
  /// event then runs the magic callback once and plays the cast sound, while Hit and LaunchMagic
  /// run the stored hit callback.
  /// </summary>
  public class ShamanUnitAnim : UnitAnim {
    #region Vars
    [Space(10)]
    [Header("Shaman Unit Anim")]
    public SoundPreset healCastSound;
    [SpineBone]
    public string magicBoneName;

    protected int healAtackHash;

    Bone magicBone;

    Action magicCallback;
    /// <summary>
    /// Makes Cast run once per HealAtack; InitVisual sets it to true so no cast fires before the
    /// first attack.
    /// </summary>
    bool castEventFix = false;
    #endregion

    #region methods
    #region public

    /// <summary>
    /// Получить позицию магического снаряда в мировых координатах
    /// </summary>
    /// <returns>Позиция магии</returns>
    public Vector2 GetMagicPosition() {
      return magicBone.GetWorldPosition(transform);
    }

    /// <summary>
    /// Проигрывает анимацию магической атаки (лечение)
    /// </summary>
    /// <param name="target">Цель атаки</param>
    /// <param name="callback">Метод, который дожлен будет вызвн при сообственно атаке (урон)</param>
    /// <param name="_magicCallback">Метод, который должен будет вызван при запуске магии (Откроет канал связи с таргом и запуск частиц)</param>
    public void HealAtack(Transform target, Action callback, Action _magicCallback) {
      applyAtackCallback = callback;
      magicCallback = _magicCallback;
      castEventFix = false;
      animator.SetBool(healAtackHash, true);
    }
    #endregion

    #region events

    /// <summary>
    /// The callback is cleared after it runs, so a repeated call does nothing.
    /// </summary>
    void MagicCallback() {
      if (magicCallback != null) {
        magicCallback();
        magicCallback = null;
      }
    }

    // Вызывается из анимации (атака)
    public void Hit() {
      AtackCallback();
    }

    // Вызывается из анимации (проигрывает звук)
    public void HitSound() {
      if (!hitSoundFix) {
        atackSoundUser.SetPreset(atackSound);
        atackSoundUser.PlayRandom();
        hitSoundFix = true;
      }
    }

    // Вызывается из анимации (Триггер запуска магии)
    public void Cast() {
      if (!castEventFix) {
        MagicCallback();
        atackSoundUser.SetPreset(healCastSound);
        atackSoundUser.PlayRandom();
        castEventFix = true;
      }
    }

    // Вызывается из анимации (атака)
    public void LaunchMagic() {
      AtackCallback();
    }

    // Вызывается из анимации (приземлился)
    public void Landing() {
      LandedCallback();
    }

    // Вызывается из анимации (проигрывает звук шагов)
    public void StepSound() {
      // Step sounds play only while grounded.
      if (controller.grounded) {
        stepSoundUser.PlayRandom();
      }
    }

    // Вызывается из анимации (убить)
    public void Death() {
      StartDecay();
    }

    /// <summary>
    /// Проигрывет анимацию умиирания
    /// </summary>
    /// <param name="callback">Метод, который будет вызван при окончании проигрывания</param>
    public override void Die(Action callback) {
      base.Die(callback);
      animator.SetBool(dieHash, true);
    }

    protected override void Start() {
      base.Start();
    }

    public override void InitVisual(UnitSettings set, Team team) {
      castEventFix = true;
      base.InitVisual(set, team);
      // The bone is looked up after base.InitVisual so that GetMagicPosition can read its world
      // position.
      magicBone = skeleton.skeleton.FindBone(magicBoneName);
    }

    protected override void SetHashes() {
      // The hash is computed only while hashesInitalized is false, and the base call follows.
      if (!hashesInitalized) {
        healAtackHash = Animator.StringToHash("HealAtack");
      }
      base.SetHashes();
    }
    #endregion
    #endregion
  }
}
