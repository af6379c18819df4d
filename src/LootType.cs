/// <summary>
/// Kinds of loot: gold, gems or a card.
/// </summary>
public enum LootType
{
    Gold,
    Gems,
    Card
}
