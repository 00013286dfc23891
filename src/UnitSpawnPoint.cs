using UnityEngine;

/// <summary>
/// CrewManager pairs spawn points with units in the order they register.
/// </summary>
public class UnitSpawnPoint : MonoBehaviour
{
    private void OnEnable()
    {
        Singleton<CrewManager>.Instance.RegisterUnitSpawnPoint(this);
    }

    private void OnDisable()
    {
        Singleton<CrewManager>.Instance.UnregisterUnitSpawnPoint(this);
    }
}
