using I2.Loc;
using UnityEngine;

public class Resource_ScriptableObject : ScriptableObject_Base
{
    public ResourceType resourceType;
    /// <summary>
    /// Above 1 the carrier walks faster, below 1 slower.
    /// </summary>
    public float carryingSpeedMultiplier = 1f;
    public bool canBeStoredInShip;
    /// <summary>
    /// Count added to the inventory when this resource is dropped at the ship.
    /// </summary>
    public int amount = 1;
    public Interactable_ScriptableObject interactableSO;
    public LocalizationParamsManager localizationParamsManager;
    public GameObject resourceVisualsPrefab;
}
