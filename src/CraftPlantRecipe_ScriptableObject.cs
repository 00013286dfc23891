/*
 * Defines a recipe asset that yields one output resource for any input found in its accepted list.
 * Two recipes are compared by their asset name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CraftPlantRecipe", menuName = "Drone Explorers/Craft Plant Recipe")]
public class CraftPlantRecipe_ScriptableObject : ScriptableObject_Base
{
    [Header("Settings")]
    [Tooltip("Will produce if the provided resource is in the list")]
    public List<Resource_ScriptableObject> resourceIn;
    public Resource_ScriptableObject resourceOut = null;

    public bool CanGetResourceOut(Resource_ScriptableObject resource_in)
    {
        // This relies on the list's own equality check, which calls the overridden Equals of the
        // resource asset. A null list throws here.
        return resourceIn.Contains(resource_in);
    }

    #region Hash
    public override int GetHashCode()
    {
        return name.GetHashCode();
    }

    public override bool Equals(object other)
    {
        if (other == null) return false;

        // Equality is decided by hash code alone, so two recipe assets with the same name count as
        // equal.
        return GetHashCode() == other.GetHashCode();
    }
    #endregion Hash
}
