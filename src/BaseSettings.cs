/*
 * Per-level unit data asset that holds identity, upgrade cost in cards, battle and menu prefabs, a
 * power value, and display text with integer parameter arrays.
 */
using UnityEngine;


public class BaseSettings : ScriptableObject
{
    [Header("General")]
    public UnitType unitType;
    public UnitQuality quality;
	public UnitClass unitClass;
	public string unitKey;
	public BaseSettings prev, next;
    public int level;
    public int cardsNeeded;
	public Price cardPrice;	
	public GameObject picturePref;
	public GameObject prefab, menuPrefab;   
    public float power;

    [Header("DispParam")]
    [Space(5.0f)]   
    public string unitName;
    [TextArea]
    public string unitDescription;
    public int[] mainParams, addParamsData;
}
