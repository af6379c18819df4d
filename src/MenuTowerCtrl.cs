/*
 * Sets up a menu tower by putting its catapult visual into the unprepared state, tinting the flag
 * slots with the team color and swapping the flag image. On first use, SetFlag clones the skin and
 * makes it active. After that it stores one remapped attachment per flag index in that skin, so
 * switching back to a flag already shown reuses its stored attachment. DeInit returns the object
 * to its pool when it has an IPoolable component and destroys it otherwise.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;

public class MenuTowerCtrl : MonoBehaviour
{
    [HideInInspector]
    public TowerSettings settings;
    public Collider2D bodyColl;
    public CatapultVisual catapultVisual;

    public PicturesSO flagsPictures;
    public SkeletonAnimation flagSkeleton;
    [SpineSlot] public string[] colorSlot;
    [SpineSlot] public string textureAttach;

    public Team team;

    private Skin customSkin;
    private int slotKey;

    /// <summary>
    /// The first SetFlag call is skipped only if it passes -2.
    /// </summary>
    private int prevFlagTexture = -2;

    public void Init()
    {
        catapultVisual.Init();
        catapultVisual.Unprepare();
        SetColor(team.color);
        SetFlag(team.flagTexture);
    }

    public void SetColor(Color color)
    {
        if (colorSlot.Length > 0)
        {
            foreach (var slotName in colorSlot)
            {
                Slot slot = flagSkeleton.skeleton.FindSlot(slotName);
                slot.SetColor(color);
            }
        }
    }

    public void SetFlag(int flagTexture)
    {
        if(prevFlagTexture == flagTexture)
        {
            return;
        }

        prevFlagTexture = flagTexture;

        Sprite flag = flagsPictures.GetPict(flagTexture);

        // The clone becomes the active skin, so attachments added to it later can be selected by
        // name; slotKey is cached alongside it.
        if (customSkin == null)
        {

            customSkin = flagSkeleton.skeleton.GetClonedSkin("custom skin");
            slotKey = flagSkeleton.skeleton.FindSlotIndex(textureAttach);
            flagSkeleton.skeleton.SetSkin(customSkin);
        }

        // The name is unique per flag index, so index 3 yields "new" + textureAttach + "3".
        string newAttach = "new" + textureAttach + flagTexture.ToString();
        Attachment att = flagSkeleton.skeleton.GetAttachment(slotKey, newAttach);

        if (att == null)
        {
            var material = flagSkeleton.SkeletonDataAsset.atlasAssets[0].materials[0];


            // Clones whatever attachment the slot currently shows and remaps it to the flag sprite
            // with the first material of the first atlas asset.
            att = flagSkeleton.skeleton.FindSlot(textureAttach).attachment;
            var nonAtlasAttachment = att.GetRemappedClone(flag, material, true, true);
            customSkin.SetAttachment(slotKey, newAttach, nonAtlasAttachment);
        }

        flagSkeleton.skeleton.SetAttachment(textureAttach, newAttach);
    }

    public void DeInit()
    {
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

    public void SetOrientation(bool direction)
    {
        // Only x is changed, so false mirrors the tower with an x scale of -1.
        Vector3 orient = Const.V3_ONE;

        orient.x = direction ? 1 : -1;
        transform.localScale = orient;
    }
}
