using System.Collections;
using UnityEngine;

// Контроллер магии шамана
public class ShamanMagicCtrl : MonoBehaviour {
  public float speed; // Скорость полёта снаряда
  public float timeFix; // Таймер для исправления переодически возиикающих проблем
  public Vector2 effectOffset; // Смещение для эффектов (попадания)

  // Индивидуальный набор частиц для каждой фазы
  public ParticleSystem spawnParticles;
  public ParticleSystem flyParticles;
  public ParticleSystem effect;

  public SoundPreset hitSound;

  Vector2 sourcePos;
  Collider2D target;
  IDamagable targetUnit;
  float damage;
  bool launched;
  float targetDist;
  float dist;
  Coroutine fixerCoroutine;
  bool applied;
  protected SoundUser soundUser = new SoundUser();

  void OnGameEnd(bool value) {
    if (value) {
      Destroy();
    }
  }

  public void Init(Vector2 _source, IDamagable _unit, float _damage) {
    // Инициализация локигни снаряда 
    sourcePos = _source;
    damage = _damage;
    transform.position = _source;
    transform.rotation = Const.QUAT_IDENT;
    target = _unit.GetGameObject().GetComponent<Collider2D>();
    targetUnit = _unit;
    launched = false;
    applied = false;

    gameObject.SetActive(true);

    // Фиксер закрывает снаряд через значение (timeFix) с момента вывыода объекта из пула в случае "закрытой" попытки запустить
    // (если дождались предыдущей фазы, но не дождались логику зап)
    if (fixerCoroutine != null) {
      StopCoroutine(fixerCoroutine);
      fixerCoroutine = null;
    }
    fixerCoroutine = StartCoroutine(LaunchFix());

    flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    effect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    spawnParticles.Play();
  }
  
  public void Launch() {
    // Старт первой фазы
    BaseGameController.inst.gameOver.Event += OnGameEnd;
    launched = true;
    dist = 0f;
    targetDist = Vector2.Distance(sourcePos, target.bounds.center);
    spawnParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    flyParticles.Play();
    // Удаление фиксера, так как фаза была запущена
    if (fixerCoroutine != null) {
      StopCoroutine(fixerCoroutine);
      fixerCoroutine = null;
    }
  }

  IEnumerator LaunchFix() {
    // Фиксер закрывает снаряд через значение (timeFix) с момента вывыода объекта из пула в случае 
    // "закрытой" попытки запустить (если дождались предыдущей фазы, но не дождались логику зап)
    yield return new WaitForSeconds(timeFix);
    fixerCoroutine = null;
    Destroy();
  }

  void ApplyEffect() {
    // Старт второй фазы
    effect.transform.rotation = Const.QUAT_IDENT;
    effect.transform.position = (Vector2)target.transform.position + effectOffset;
    flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    effect.Play();
    applied = true;
    soundUser.SetPreset(hitSound);
    soundUser.SetTrans(transform);
    soundUser.PlayRandom();
  }

  void SetOrientation(Vector2 target, Vector2 act) {
    transform.right = target - act;
  }

  public void Destroy() {
    // Уничтожение снаряда
    BaseGameController.inst.gameOver.Event -= OnGameEnd;
    // Удаление фиксера, так как фаза уже закроет
    if (fixerCoroutine != null) {
      StopCoroutine(fixerCoroutine);
      fixerCoroutine = null;
    }
    launched = false;
    var poolable = GetComponent<IPoolable>();
    if (poolable != null) {
      poolable.ReturnToPool();
    } else {
      Destroy(gameObject);
    }
  }

  void LateUpdate() {
    if (applied) {
      effect.transform.position = (Vector2)target.transform.position + effectOffset;
    }
  }

  void Update() {
    if (launched) {
      // Фаза полёта снаряда
      if (dist < targetDist) {
        if (targetUnit != null && !targetUnit.IsActive()) {
          targetUnit = null;
        }
        dist += speed * Time.deltaTime;
        Vector2 position = Vector2.Lerp(sourcePos, target.bounds.center, dist / targetDist);
        transform.position = position;
      } else {
        launched = false;
        if (targetUnit != null) {
          targetUnit.TakeHeal(damage);
        }
        ApplyEffect();
      }
    } else {
      if (applied && !effect.isPlaying) {
        Destroy();
      }
    }
  }
}
