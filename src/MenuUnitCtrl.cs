/*
 * Menu-only UnitController that jumps with an impulse scaled from a 0–1 input and plays attack and
 * hit animations. It also tracks grounding to fire landing callbacks. Init binds the visual to
 * this controller, and then PostInit seeds the ground flags and starts the AIUpdate coroutine.
 * Start and OnDestroy are overridden with empty bodies.
 */
using UnityEngine;

public class MenuUnitCtrl : UnitController
{
    public void SetOrientation(bool orient)
    {
        SetDirection(orient);
    }

    public override void Jump(float jumpForce01)
    {
        if(grounded)
        {
            unitAnim.Jump();

            const float maxForce = 12;

            // With maxForce 12, an input of 0.5 gives an impulse of 6 along Const.V2_UP.
            float jumpForce = jumpForce01 * maxForce;

            rb.AddForce(Const.V2_UP * jumpForce, ForceMode2D.Impulse);

            // Clearing all three flags makes the next UpdateBehaviour that finds ground treat it
            // as a fresh landing.
            prevGrounded = false;
            grounded = false;
            isLanded = false;
        }
    }

    protected override void Atack(IDamagable unit, float damage)
    {
        // attacks stays true until the animation invokes the callback, and damage is applied at
        // that moment.
        attacks = true;

        unitAnim.Atack(() =>
        {
            attacks = false;
            unit.Damage(damage);
        });
    }

    public override void Damage(float damage)
    {
        // Only plays the hit animation; nothing here reduces health.
        unitAnim.TakeDamage();
        
    }

    protected override void FastUpdateBehaviour()
    {
        
    }

    protected override void UpdateBehaviour()
    {
        if(groundSensor != null)
        {
            // Also requires non-rising velocity, so the first jump frames, while the sensor still
            // overlaps ground, do not count as grounded.
            grounded = groundSensor.IsOverlapped() && rb.velocity.y < 0.001f;
        }
        else
        {
            grounded = true;
        }

        // On the landing edge, Grounded runs at once, while Landed and isLanded wait for the
        // landing animation's callback.
        if(grounded && !prevGrounded)
        {
            Grounded();

            unitAnim.Landed(() =>
            {
                isLanded = true;
                Landed();
            });
        }

        prevGrounded = grounded;
    }

    public void ReInit()
    {
        unitAnim.InitVisual(settings, team);
    }

    public void SetColor(Color color)
    {
        unitAnim.SetColor(color);
    }

    public override void Init()
    {
        unitAnim.controller = this;
        unitAnim.InitVisual(settings, team);

        PostInit();
    }

    public override void PostInit()
    {
        if (groundSensor != null)
        {
            // Without a sensor, grounded keeps its current value here, whereas UpdateBehaviour
            // then treats the unit as always grounded.
            grounded = groundSensor.IsOverlapped();
        }

        prevGrounded = grounded;
        isLanded = grounded;
        behaviourEnabled = true;

        StartCoroutine(AIUpdate());
    }

    public override void DeInit()
    {
        DisableUnit();
        StopAllCoroutines();

        var poolable = GetComponent<IPoolable>();

        if (poolable != null)
        {
            poolable.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected override void Start()
    {

    }

    protected override void OnDestroy()
    {
        
    }
}
