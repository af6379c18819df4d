/// <summary>
/// Declares no named values, so only casts or default give values.
/// </summary>
public enum UnitClass
{
}
