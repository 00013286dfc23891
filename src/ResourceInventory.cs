/*
 * Keeps a count for each ResourceType in a dictionary and raises ResourceInventoryUpdated with the
 * changed type after every add, set or remove that goes through.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceInventory
{
    public delegate void ResourceHandler(ResourceType resource);
    
    public event ResourceHandler ResourceInventoryUpdated;

    public void AddResource(ResourceType resource, int amount, int max = 0)
    {
        // None is ignored here and in RemoveResource, but SetResourceAmount stores any type.
        if (resource == ResourceType.None) return;
      
        // TryAdd inserts the amount on the first add of a type and returns false afterwards, when
        // the amount is added to the existing count instead.
        if (_resources.TryAdd(resource, amount) is false)
        {
            _resources[resource] += amount;
        }

        // With 8 held, adding 5 with max 10 stores 10. A max of 0 or less means no cap.
        if (max > 0)
            _resources[resource] = Mathf.Min(max, _resources[resource]);
        
        ResourceInventoryUpdated?.Invoke(resource);
    }

    public void SetResourceAmount(ResourceType resource, int amount)
    {
        _resources[resource] = amount;
        ResourceInventoryUpdated?.Invoke(resource);
    }

    public void RemoveResource(ResourceType resource, int amount = 1)
    {
        // Types never added are skipped without raising the event.
        if(resource == ResourceType.None || !_resources.ContainsKey(resource)) return;
        
        // Counts are floored at 0, so removing 5 from 3 leaves 0.
        _resources[resource] = Mathf.Max(0, _resources[resource] - amount);
        ResourceInventoryUpdated?.Invoke(resource);
    }
    
    public int GetResourceAmount(ResourceType resource)
    {
        // Types never added read as 0.
        return _resources.GetValueOrDefault(resource);
    }
    
    private readonly Dictionary<ResourceType, int> _resources = new();
}
