/*
 * Routes pointer events to gameplay. A caller can install an input callback together with a cancel
 * handler: a tap passes the tap's world position to the callback, and a drag cancels it. When no
 * callback is pending, a pointer press plays a tap effect and makes nearby units jump.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UserGameInput : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still refers to this instance.
    /// </summary>
    public static UserGameInput inst;
    public PoolSet tapPool;
    public PointerEvents pointerEvents;

    public float jumpRadius;

    Action<Vector2> inputFunction;
    Action canceled;

    void Awake() {
        inst = this;
    }

    private void Start() {
        pointerEvents.OnDragEvt += OnDrag;
        pointerEvents.OnPointerDownEvt += OnDown;
        pointerEvents.OnClickEvt += OnTap;
    }

    private void OnDestroy() {
        if (inst == this) inst = null;
        if (pointerEvents != null) {
            pointerEvents.OnDragEvt -= OnDrag;
            pointerEvents.OnPointerDownEvt -= OnDown;
            pointerEvents.OnClickEvt -= OnTap;
        }
    }

    /// <summary>
    /// Cancelling first makes the previous callback's cancel handler fire before it is replaced.
    /// </summary>
    public void SetInputFunction(Action<Vector2> _InputFunction, Action _canceled) {
        Cancel();
        inputFunction = _InputFunction;
        canceled = _canceled;
    }

    /// <summary>
    /// The cancel handler runs at most once before both callbacks are cleared; with nothing set
    /// this does nothing.
    /// </summary>
    public void Cancel() {
        if (canceled != null)
            canceled();
        canceled = null;
        inputFunction = null;
    }

    public void Jump(Team team, Vector2 pos, float jumpForce) {
        var mask = team.settings.units | team.settings.watchTower;
        var cols = Physics2D.OverlapCircleAll(pos, jumpRadius, mask);

        units = new List<UnitController>(cols.Length);

        // Colliders without a UnitController, such as some watch-tower hits, are skipped.
        for (int a = 0; a < cols.Length; a++) {
            var unitComp = cols[a].GetComponent<UnitController>();
            if (unitComp != null) {
                units.Add(unitComp);
                unitComp.PrepareJump(jumpForce);
            }
        }

        // Every found unit is prepared before any of them jumps.
        if (units.Count > 0)
            foreach (var unit in units)
                unit.Jump(jumpForce);
    }

    List<UnitController> units;

    void Jump(Vector2 pos, float jumpForce) {
        Jump(BaseGameController.inst.myTeam, pos, jumpForce);
    }

    public void OnDrag(PointerEventData eventData) {
        if (inputFunction != null)
            Cancel();
    }

    public void OnTap(PointerEventData eventData) {
        var tapPos = eventData.enterEventCamera.ScreenToWorldPoint(eventData.position);
        if (inputFunction != null) {
            inputFunction(tapPos);
        }
    }

    public void OnDown(PointerEventData eventData) {
        Vector2 tapPos = eventData.enterEventCamera.ScreenToWorldPoint(eventData.position);
        // A press only causes a jump, at fixed force 0.5, when no input callback is pending.
        if (inputFunction == null) {
            var jumpTap = tapPool.inst.GetObject("JumpTap").GetComp<PartFxPlayer>();
            jumpTap.transform.position = tapPos;
            jumpTap.Play();
            Jump(tapPos, 0.5f);
        }
    }
}
