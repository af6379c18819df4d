/*
 * Adds feedback to tower damage and customizes the tower's flag. Each hit plays a damage sound,
 * and the owning player also hears a warning note at most once per noteRepeatTime. A particle
 * burst fires at a random point inside damegeFxPlace whenever health falls past the next 20% step.
 * Init prepares the sound users and resets the step before base.Init, then recolors and retextures
 * the flag from the team's data.
 */
using UnityEngine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;

public class TowerController : BaseTower
{
	#region UnityParams
	public ParticleSystem damegeFx;
	public Bounds damegeFxPlace;
	private float nextDmgThreshold;
	public float noteRepeatTime;
	#endregion

	public SoundPreset damageSound;
	SoundUser damageSoundUser = new SoundUser();
	public SoundPreset noteSound;
	SoundUser noteSoundUser = new SoundUser();
	public AudioClip damageNoteSound;
	/// <summary>
	/// Starting far in the past lets the first note play at once.
	/// </summary>
	float lastNoteTime = -999;

	[SpineSlot]
	public string[] colorSlot;
	[SpineSlot]
	public string textureAttach;
	public SkeletonAnimation flagSkeleton;

	protected override void Damaged(float damage)
	{
		damageSoundUser.PlayRandom(damage);
		if (team == BaseGameController.inst.myTeam && Time.timeSinceLevelLoad - lastNoteTime > noteRepeatTime)
		{
			// The second argument grows as health drops, e.g. 30 of 100 health gives 0.7.
			noteSoundUser.Play(damageNoteSound, 1 - actHealth / settings.health);
			lastNoteTime = Time.timeSinceLevelLoad;
		}
		if (actHealth > 0 && (actHealth / settings.health) < nextDmgThreshold)
		{
			// Steps down from 1 by 0.2, e.g. the first burst comes below 100% and the next below
			// 80%; a single big hit passes only one step.
			nextDmgThreshold -= 0.2f;
			Vector2 randPos;
			randPos.x = UnityEngine.Random.Range(damegeFxPlace.min.x, damegeFxPlace.max.x);
			randPos.y = UnityEngine.Random.Range(damegeFxPlace.min.y, damegeFxPlace.max.y);
			damegeFx.transform.localPosition = randPos;
			damegeFx.Play(true);
		}
	}
	public override void Init()
	{
		noteSoundUser.SetPreset(noteSound);

		damageSoundUser.SetPreset(damageSound);
		damageSoundUser.SetTrans(transform);

		nextDmgThreshold = 1;

		base.Init();
		InitFlag(team.color, team.playerInfo.flagTexture);
	}

	protected virtual void InitFlag(Color color, int flagTexture)
	{
		if (colorSlot.Length > 0)
		{
			foreach (string slot in colorSlot)
			{
				flagSkeleton.skeleton.FindSlot(slot).SetColor(color);
			}
		}
		Sprite newPict = BaseGameController.inst.flagsPictures.GetPict(flagTexture);
		Material newMat = flagSkeleton.SkeletonDataAsset.atlasAssets[0].materials[0];


		var att = flagSkeleton.skeleton.FindSlot(textureAttach).attachment;
		int slotInx = flagSkeleton.skeleton.FindSlotIndex(textureAttach);

		// The flag attachment is remapped onto the team's flag sprite inside a cloned skin, stored
		// under "new" plus the slot name, then made current.
		var curSkin = flagSkeleton.skeleton.GetClonedSkin("custom skin");
		var newAtt = att.GetRemappedClone(newPict, newMat, true);
		curSkin.SetAttachment(slotInx, "new" + textureAttach, newAtt);
		flagSkeleton.skeleton.SetSkin(curSkin);
		flagSkeleton.skeleton.SetAttachment(textureAttach, "new" + textureAttach);
	}

	public override void DeInit()
	{
		base.DeInit();
	}
}
