using UnityEngine;

/// <summary>
/// Colours by time of day, evaluated from 0 to 1.
/// </summary>
[CreateAssetMenu(fileName = "NewLightingPreset", menuName = "Drone Explorers/Lighting Preset")]
public class LightingPreset_ScriptableObject : ScriptableObject_Base
{
    public Gradient ambientColor;
    public Gradient fogColor;
    public Gradient sunDirectionalLightColor;
    public Gradient moonDirectionalLightColor;
}
