using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class Unit_ScriptableObject : ScriptableObject_Base
{
    /// <summary>
    /// "Crew/CrewMember_<Name>": the term of the name, the dialogue speaker term, and the prefix
    /// of the other texts' terms.
    /// </summary>
    public string unitNameLocalizationPath;
    public bool isFeminine;

    [Header("Visuals")]
    public Sprite unitSpritePreview;
    public Sprite unitSpriteFullPreview;
    public Sprite uiPattern;
    public Color color;

    [Header("Gameplay")]
    public List<InteractableSpeedModifier> interactableSpeedModifiers = new List<InteractableSpeedModifier>();
    /// <summary>
    /// Ability prefabs; each unit gets its own linked copy.
    /// </summary>
    public List<UnitAbility> additionalSpecialties = new List<UnitAbility>();
    public bool canWorkOvertime;
    /// <summary>
    /// Once the timer has ended, an interaction still finishes if its progress reached this.
    /// </summary>
    [Range(0, 1)] public float interactionOvertimeThreshold;
    public int movementOvertimeThreshold;

    public string GetTranslatedName() { return LocalizationManager.GetTranslation(unitNameLocalizationPath); }
    public string GetTranslatedDescription() { return GetTranslation("_Description"); }
    public string GetTranslatedProfession() { return GetTranslation("_Profession"); }
    public string GetTranslatedSpeciality() { return GetTranslation("_Speciality"); }
    public string GetTranslatedSpecialityCompleteDescription() { return GetTranslation("_SpecialityCompleteDescription"); }
    public string GetTranslatedSpecialityShortDescription() { return GetTranslation("_SpecialityShortDescription"); }

    public string GetGenderLocalizationSuffix() { return isFeminine ? "_Feminine" : "_Masculine"; }

    private string GetTranslation(string suffix)
    {
        return LocalizationManager.GetTranslation(unitNameLocalizationPath + suffix);
    }
}
