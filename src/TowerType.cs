//names are the towers' unit keys
public enum TowerType
{
    Druid
}
