/*
 * Plays a one-shot totem. Init picks a Spine skin, resets the color to opaque white, mirrors the
 * totem by direction and activates it. Play starts the particles and the animation, and the
 * animation's Complete event starts a fade to transparent in Update. Once the fade ends, the
 * object returns to its pool or is destroyed.
 */
using mileVex;
using Spine.Unity;
using UnityEngine;

public class OrksTotem : MonoBehaviour {
  public SkeletonAnimation skeleton;
  public ParticleSystem particles;
  public float decaySpeed;

  [SpineAnimation]
  public string playAnimation;

  [SpineSkin]
  public string[] skins;

  bool decay;
  float decayT;

  public void Init(int skinNum, bool direction) {
    skeleton.initialSkinName = skins[skinNum];
    skeleton.Initialize(true);
    skeleton.skeleton.SetColor(Const.COL_WHITE);
    Vector3 scale = Const.V3_ONE;
    scale.x = direction ? -1 : 1;
    transform.localScale = scale;
    decay = false;
    decayT = 0f;
    gameObject.SetActive(true);
  }

  public void Play() {
    // Апускает анимацию и запускает частицы
    particles.Play();
    // The handler is added on each Play and removed in AnimComplete, so it fires once per play.
    skeleton.AnimationState.Complete += AnimComplete;
    skeleton.AnimationState.SetAnimation(0, playAnimation, false);
  }

  void AnimComplete(Spine.TrackEntry trackEntry) {
    // Окончание анимации - запуск растворения
    skeleton.AnimationState.Complete -= AnimComplete;
    decay = true;
  }

  void Update() {
    if (decay) {
      // Растворение тотема - обнуляем альфу
      decayT = Mathf.MoveTowards(decayT, 1f, Time.deltaTime * decaySpeed);
      skeleton.skeleton.SetColor(Color.Lerp(Const.COL_WHITE, Const.COL_CLEARW, decayT));
      // MoveTowards reaches exactly 1, so the fade stops here, and the next frame takes the else
      // branch and removes the totem.
      if (decayT > .99f) {
        decay = false;
      }
    } else if (decayT > .99f) {
      // Уничтожаем тотем - возвращаем в пул
      var poolable = GetComponent<PoolableObject>();
      if (poolable != null) {
        poolable.ReturnToPool();
      } else {
        Destroy(gameObject);
      }
    }
  }
}
