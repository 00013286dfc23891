/*
 * Holds the settings that pick dialogues, as an asset with no logic: the I2 Localization category
 * and term names, a cooldown, dialogue lists for each level, and the thresholds for ecological
 * impact.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueSettings", menuName = "Drone Explorers/Dialogue Settings")]
public class DialogueSettings_ScriptableObject : ScriptableObject
{
    /// <summary>
    /// This field has no default, so a new asset starts it at 0, unlike the other impact values
    /// below.
    /// </summary>
    public int lowEnvironmentImpactValue;
    [Header("I2loc")]
    public string dialogueCategory = "Dialogues";
    public string characterSpeakingLanguage = "CharacterSpeaking";
    public string characterExpressionLanguage = "Emotion";
    public string defaultDialogueTerm = "Dialogues/Default_0";
    [Tooltip("Dialogues that need to appear before a dialogue can play again")]
    public int dialogueCooldown = 2;

    /// <summary>
    /// Both lists are indexed by level index, so each list needs one entry per level, onboarding
    /// levels included.
    /// </summary>
    [Header("Dialogue at the start and end of level, index in list matches level index (includes onboarding levels)")]
    public List<string> dialoguesTermsForMorning = new List<string>();
    public List<string> dialoguesTermsForNextZone = new List<string>();

    [Header("Dialogues for the day settings")]
    public int environmentImpactDecreaseThreshold = -15;
    public int veryHighEnvironmentImpactValue = -30;
    public int highEnvironmentImpactValue = -20;

    [Header("Keys")]
    public string hasNewCrewmateTerm = "Saved";
    public string hasNotEnoughFoodTerm = "HungryCrew";
    public string hasOneDayOfFoodLeftTerm = "NotEnoughFoodForTomorrow";
    public string hasEnvironmentImpactIncreaseTerm = "BigImpactIncrease";
    public string hasVeryHighEnvironmentImpactTerm = "VeryHighImpact";
    public string hasHighEnvironmentImpactTerm = "HighImpact";
    public string hasLowEnvironmentImpactTerm = "NeutralImpact";
    public string hasCollectedMoreThanOneDayOfFoodTerm = "LotOfFoodCollected";
    public string hasStoredMoreThanThreeDaysOfFoodTerm = "LotOfFoodStored";
    public string hasClearedAllObjectivesTerm = "AllObjectivesComplete";
    public string hasBuiltBridgeTerm = "BridgeWasBuilt";
    public string defaultTerm = "Default";
}
