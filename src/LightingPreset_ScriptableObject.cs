using UnityEngine;

/// <summary>
/// Colours by time of day, evaluated from 0 to 1.
/// </summary>
public class LightingPreset_ScriptableObject : ScriptableObject_Base
{
    public Gradient ambientColor;
    public Gradient fogColor;
    public Gradient sunDirectionalLightColor;
    public Gradient moonDirectionalLightColor;
}
