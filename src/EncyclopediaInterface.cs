using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists the discovered interactables, one line each with name and description, when opened.
/// </summary>
public class EncyclopediaInterface : MonoBehaviour
{
    public TMP_Text entriesText;

    private void OnEnable()
    {
        List<string> entries = new List<string>();
        foreach (Interactable_ScriptableObject interactable in Singleton<InteractableManager>.Instance.discoveredInteractables)
        {
            // As in NewInteractableEntryInterface, the item's params are global only while its texts are read.
            if (interactable.localizationParamsManager)
            {
                interactable.localizationParamsManager._IsGlobalManager = true;
                LocalizationManager.ParamManagers.Add(interactable.localizationParamsManager);
            }

            entries.Add($"{LocalizationManager.GetTranslation(interactable.GetKnownName(), applyParameters: true)}: " +
                        LocalizationManager.GetTranslation(interactable.GetKnownDescription(), applyParameters: true));

            if (interactable.localizationParamsManager)
            {
                interactable.localizationParamsManager._IsGlobalManager = false;
                LocalizationManager.ParamManagers.Remove(interactable.localizationParamsManager);
            }
        }

        entriesText.text = string.Join("\n", entries);
    }
}
