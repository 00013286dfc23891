/*
 * Fills an entry card for an interactable with localization terms for its name and description and
 * with its preview sprite.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class NewInteractableEntryInterface : NewEntryInterface
{
    [Header("References")]
    public Localize nameTextLocalize;
    public Image entryImage;
    public Localize descriptionTextLocalize;
    
    public void Initialize(Interactable_ScriptableObject interactable)
    {
        // An interactable's parameters manager is marked global and registered with
        // LocalizationManager only while the two terms are set, then removed before returning so
        // it does not stay registered.
        if (interactable.localizationParamsManager)
        {
            interactable.localizationParamsManager._IsGlobalManager = true;
            LocalizationManager.ParamManagers.Add(interactable.localizationParamsManager);
        }
        
        // Should not localize the id, only the name (so that the player doesn't have to know it)
        nameTextLocalize.Term = interactable.GetKnownName();
        entryImage.sprite = interactable.spritePreview;
        descriptionTextLocalize.Term = interactable.GetKnownDescription();
        
        if (interactable.localizationParamsManager)
        {
            interactable.localizationParamsManager._IsGlobalManager = false;
            LocalizationManager.ParamManagers.Remove(interactable.localizationParamsManager);
        }
    }
}
