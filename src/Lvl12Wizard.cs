/*
 * Makes a wizard unit that an outside caller steers toward a Transform or locks in place facing
 * its enemy, and that jumps only through JumpWizard.
 */
using UnityEngine;

public class Lvl12Wizard : WizardAirUnitCtrl
{
   
	Transform moveTarget;

	public void SetMoveTarget(Transform targ)
	{
		moveTarget = targ;
		lockMovements = false;
	}

	public void LockMovements()
	{
		lockMovements = true;
		moveTarget = null;
		// With no target, Move falls back to the base behaviour.
		OrientTo(enemy.GetTarget().position);

	}

	public void JumpWizard()
	{
		// Jumping needs the unit grounded and landed; the flags cleared below stop another jump
		// until it lands again.
		if (grounded && isLanded)
		{
			canJump = false;
			jumpPreparation = false;
			attacks = false;

			unitAnim.Jump();
			float jumpForce = 10.799999f;

			if (netObj != null)
				JumpEvtSend(jumpForce);
			Move(targetDirection);
			rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
			prevGrounded = false;
			grounded = false;
			isLanded = false;
		}
	}

	protected override void Move(int dir)
	{
		if (moveTarget != null)
		{
			if (!jumpPreparation && !attacks)
			{
				if (dir != 0)
				{
					// With a target, only whether dir is zero matters; the direction comes from
					// the target's x position.
					var wDir = moveTarget.position.x >= transform.position.x;
					SetDirection(wDir);
					moveDirection = wDir ? 1 : -1;
				}
				else
				{
					moveDirection = dir;
				}
			}
			else
			{
				// The unit stands still while it prepares a jump or attacks.
				moveDirection = 0;
			}
		}
		else
		{
			base.Move(dir);
		}
	}

	public override void Jump(float jumpForce01)
	{
		// Cant jump actively
	}
}
