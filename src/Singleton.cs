using UnityEngine;

/// <summary>
/// Instance is the object whose Awake ran; before that, a loaded object of type T if there is one.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (!_instance) _instance = FindObjectOfType<T>();
            return _instance;
        }
    }

    public virtual void Awake()
    {
        _instance = this as T;
    }
}
