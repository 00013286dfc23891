using System;

/// <summary>
/// A multiplier below 1 makes the interaction shorter.
/// </summary>
[Serializable]
public class InteractableSpeedModifier
{
    public Interactable_ScriptableObject interactableScriptableObject;
    public float multiplier = 1f;
}
