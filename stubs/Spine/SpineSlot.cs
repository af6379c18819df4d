// Stand-in for Spine.Unity.SpineSlot (spine-unity inspector helper, not rebuilt): marks a field that names a Spine item.
using System;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute
    {
    }
}
