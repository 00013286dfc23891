using UnityEngine;

/// <summary>
/// Saves and loads necessary information.
/// </summary>

public class SaveManager : Singleton<SaveManager>
{
    /// <summary>
    /// Every value is stored in PlayerPrefs under these fixed keys, so renaming a key makes earlier
    /// saves unreadable.
    /// </summary>
    public const string FoodKey = "Food";
    public const string CurrentZoneKey = "CurrentZone";
    public const string EcologicalScoreKey = "EcologicalScore";

    /// <summary>
    /// Per-asset flags are stored as "Prefix_assetName", so renaming an asset drops its saved
    /// discovery.
    /// </summary>
    public const string DiscoveredInteractableKeyPrefix = "Interactable";
    public const string DiscoveredRecipeKeyPrefix = "Recipe";

    public void Save()
    {
        PlayerPrefs.SetInt(FoodKey, GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food));

        // The zone key doubles as the save marker: HasSave, LoadZoneIndex and LoadGameplayData all
        // test for it.
        PlayerPrefs.SetInt(CurrentZoneKey, GameManager.Instance.currentZoneIndex);

        PlayerPrefs.SetInt(EcologicalScoreKey, ScoreManager.Instance.currentEcologicalScore);

        // The flags of the listed assets are cleared first, so flags left by a deleted save are
        // not restored; only discovered entries are then written as 1.
        foreach (Interactable_ScriptableObject interactableSO in GameManager.Instance.gameSettings.interactables)
        {
            PlayerPrefs.DeleteKey($"{DiscoveredInteractableKeyPrefix}_{interactableSO.name}");
        }

        foreach (CraftPlantRecipe_ScriptableObject recipeSO in GameManager.Instance.gameSettings.recipes)
        {
            PlayerPrefs.DeleteKey($"{DiscoveredRecipeKeyPrefix}_{recipeSO.name}");
        }

        foreach (Interactable_ScriptableObject discoveredInteractableSO in InteractableManager.Instance.discoveredInteractables)
        {
            Debug.Log(discoveredInteractableSO.name);
            PlayerPrefs.SetInt($"{DiscoveredInteractableKeyPrefix}_{discoveredInteractableSO.name}", 1);
        }

         foreach (CraftPlantRecipe_ScriptableObject discoveredRecipe in InteractableManager.Instance.discoveredCraftPlantRecipes)
        {
            Debug.Log(discoveredRecipe.name);
            PlayerPrefs.SetInt($"{DiscoveredRecipeKeyPrefix}_{discoveredRecipe.name}", 1);
        }

        // Flushes to disk now rather than waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public void LoadGameplayData()
    {
        // Only loads if a save exist
        if (PlayerPrefs.HasKey(CurrentZoneKey))
        {
            // Sets the food inventory
            GameManager.Instance.resourceInventory.SetResourceAmount(ResourceType.Food, PlayerPrefs.GetInt(FoodKey));

            // Sets the ecological score
            ScoreManager.Instance.SetEcologicalScore(PlayerPrefs.GetInt(EcologicalScoreKey));

            // Iterates the settings list, not saved keys, so only assets still listed in game
            // settings can be restored.
            foreach (Interactable_ScriptableObject interactableSO in GameManager.Instance.gameSettings.interactables)
            {
                // Check if interactable is saved
                if (!(PlayerPrefs.GetInt($"{DiscoveredInteractableKeyPrefix}_{interactableSO.name}", 0) == 0))
                {
                    InteractableManager.Instance.DiscoverInteractable(interactableSO);
                }
            }

            foreach (CraftPlantRecipe_ScriptableObject recipeSO in GameManager.Instance.gameSettings.recipes)
            {
                // Check if recipe is saved
                if (!(PlayerPrefs.GetInt($"{DiscoveredRecipeKeyPrefix}_{recipeSO.name}", 0) == 0))
                {
                    // Recipes are added straight to the list, skipping DiscoverInteractable, and
                    // nothing here checks for duplicates.
                    InteractableManager.Instance.discoveredCraftPlantRecipes.Add(recipeSO);
                }
            }
        }
    }

    /// <summary>
    /// Load the zone index and returns 0 if no save exists.
    /// </summary>
    public int LoadZoneIndex()
    {
        if (PlayerPrefs.HasKey(CurrentZoneKey))
        {
            return PlayerPrefs.GetInt(CurrentZoneKey);
        }
        else
        {
            return 0;
        }
    }

    public bool HasSave()
    {
        return PlayerPrefs.HasKey(CurrentZoneKey);
    }

    /// <summary>
    /// Removes only the zone key, which is enough for HasSave to report false; the other keys stay
    /// stored.
    /// </summary>
    public void DeleteSave()
    {
        PlayerPrefs.DeleteKey(CurrentZoneKey);
    }
}
