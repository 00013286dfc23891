using I2.Loc;
using UnityEngine;

/// <summary>
/// The asset name is the key it is saved under.
/// </summary>
public class Interactable_ScriptableObject : ScriptableObject_Base
{
    /// <summary>
    /// For example "Interactables/Tree" gives the terms "Interactables/Tree_Name" and
    /// "Interactables/Tree_Description".
    /// </summary>
    public string localizationPath;
    public LocalizationParamsManager localizationParamsManager;
    public Sprite spritePreview;

    public string GetKnownName() { return localizationPath + "_Name"; }
    public string GetKnownDescription() { return localizationPath + "_Description"; }
}
