/*
 * Catapult button: a press while ready hands the next tap to UserGameInput as a launch target, and
 * a press while aiming cancels. SetTeam must run before any launch, since Launch fires the
 * catapult of the team's tower.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatapultBut : MonoBehaviour
{
    public Image cooldownFill;
    public bool ready;
    public bool aiming;

    Team team;

    public void SetTeam(Team _team)
    {
        team = _team;
    }

    public void SetReadyState(bool state)
    {
        ready = state;
        cooldownFill.fillAmount = state ? 0f : 1f;
        // Losing readiness in the middle of aiming cancels the pending target input.
        if (!state && aiming)
            UserGameInput.inst.Cancel();
    }

    public void UpdateCooldown(float val)
    {
        cooldownFill.fillAmount = val;
    }

    // Press to aim, then tap the target; press again to cancel
    public void OnClick()
    {
        if (aiming)
            UserGameInput.inst.Cancel();
        else if (ready)
        {
            // Launch receives the tapped target; AimCanceled is the cancel callback that clears
            // aiming.
            UserGameInput.inst.SetInputFunction(Launch, AimCanceled);
            aiming = true;
        }
    }

    void Launch(Vector2 target)
    {
        // The input is cancelled before launching, so aim mode ends before the shot is fired.
        UserGameInput.inst.Cancel();
        team.tower.catapult.Launch(target);
    }

    void AimCanceled()
    {
        aiming = false;
    }
}
