using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loaded through the Addressables label "Zone".
/// </summary>
public class Zone_ScriptableObject : ScriptableObject_Base
{
    /// <summary>
    /// Play order.
    /// </summary>
    public int zoneIndex;
    public List<Level_ScriptableObject> levels = new List<Level_ScriptableObject>();
    /// <summary>
    /// Index of the tutorial zone; -1 on normal zones.
    /// </summary>
    public int onBoarderIndex = -1;
    public int landingScore;
    public int outsideOfShipUnitCount;
    /// <summary>
    /// Also the ship's capacity.
    /// </summary>
    public int insideOfShipUnitCount;
    public bool focusShipAtStart;
    public AudioAsset_ScriptableObject musicAsset;

    public bool IsOnBoarding() { return onBoarderIndex >= 0; }
}
