/// <summary>
/// Has no named members; its default value is zero.
/// </summary>
public enum UnitQuality
{
}
