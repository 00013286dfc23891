/*
 * Recycles copies of prefabs: Get pops a stored copy of the prefab or generates a new one, then
 * moves and wakes it. Put only asks a copy to reset, and the copy returns to its prefab's stack
 * when it raises ObjectStored; the handler finds that prefab through the map filled at generation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps stored copies per prefab. A copy is reusable once it raised ObjectStored.
/// </summary>
public class ObjectPoolingManager : Singleton<ObjectPoolingManager>
{
    private readonly Dictionary<PoolableObject, Stack<PoolableObject>> _storedObjectsPerPrefab = new Dictionary<PoolableObject, Stack<PoolableObject>>();
    private readonly Dictionary<PoolableObject, PoolableObject> _prefabPerObject = new Dictionary<PoolableObject, PoolableObject>();

    public PoolableObject Get(PoolableObject prefab, Vector3 position)
    {
        PoolableObject poolable_object;
        if (_storedObjectsPerPrefab.TryGetValue(prefab, out Stack<PoolableObject> stored_objects) && stored_objects.Count > 0)
        {
            poolable_object = stored_objects.Pop();
        }
        else
        {
            poolable_object = prefab.GenerateObject();
            _prefabPerObject.Add(poolable_object, prefab);
            // Each copy is subscribed once, when it is generated; popped copies keep the handler,
            // and adding it again would push them twice.
            poolable_object.ObjectStored += PoolableObject_OnObjectStored;
        }

        poolable_object.transform.position = position;
        poolable_object.WakeFromStorage();
        return poolable_object;
    }

    public void Put(PoolableObject poolable_object)
    {
        if (!poolable_object) return;
        poolable_object.ResetForStorage();
    }

    private void PoolableObject_OnObjectStored(PoolableObject poolable_object)
    {
        PoolableObject prefab = _prefabPerObject[poolable_object];
        // A prefab's stack is created when its first copy is stored, so every Get before that
        // generates a new copy.
        if (!_storedObjectsPerPrefab.ContainsKey(prefab))
            _storedObjectsPerPrefab.Add(prefab, new Stack<PoolableObject>());
        _storedObjectsPerPrefab[prefab].Push(poolable_object);
    }
}
