using UnityEngine;

public class Level_ScriptableObject : ScriptableObject_Base
{
    public Zone_ScriptableObject linkedZone;
    /// <summary>
    /// Holds the level's tiles, interactables, ship, spawn points and cinematic shots.
    /// </summary>
    public GameObject levelPrefab;
}
