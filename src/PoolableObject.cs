/*
 * Base class for pooled components. Storing deactivates the GameObject, marks it as pooled and
 * raises ObjectStored; waking does the reverse and raises ObjectAwakened. GenerateObject clones
 * this object's GameObject so a pool can grow.
 */
using UnityEngine;

public abstract class PoolableObject : MonoBehaviour
{
    public event StoredHandler ObjectStored;
    public delegate void StoredHandler(PoolableObject poolable_object);

    public event AwakenedHandler ObjectAwakened;
    public delegate void AwakenedHandler(PoolableObject poolable_object);

    public bool isPooled { get; protected set; } = false; 

    public virtual void ResetForStorage()
    {
        gameObject.SetActive(false);
        isPooled = true;

        ObjectStored?.Invoke(this);
    }

    /// <summary>
    /// This lets subclasses raise ObjectStored, because C# only allows an event to be invoked from
    /// inside the class that declares it.
    /// </summary>
    protected virtual void InvokeObjectStored()
    {
        ObjectStored?.Invoke(this);
    }

    public virtual void WakeFromStorage()
    {
        gameObject.SetActive(true);
        isPooled = false;

        ObjectAwakened?.Invoke(this);
    }

    public virtual PoolableObject GenerateObject()
    {
        // Returns the clone's component looked up by the base type, whatever subclass it is.
        return Instantiate(gameObject).GetComponent<PoolableObject>();
    }
}
