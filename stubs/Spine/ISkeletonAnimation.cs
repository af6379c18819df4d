// Stand-in for Spine.Unity.ISkeletonAnimation (spine-unity, not rebuilt): a component that poses a skeleton each frame.
namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
    }
}
