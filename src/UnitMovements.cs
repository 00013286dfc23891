using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Walks the unit with its AIPath. The speed is the base speed times every keyed multiplier.
/// </summary>
public class UnitMovements : MonoBehaviour
{
    public float baseSpeed = 1f;
    public float tileCenterReachedDistance = 0.05f;

    public AIPath aiPath { get; private set; }

    public bool hasReachedDestination => aiPath.reachedDestination;
    public bool hasReachedTileCenter =>
        Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
            new Vector2(aiPath.destination.x, aiPath.destination.z)) <= tileCenterReachedDistance;
    /// <summary>
    /// Whether the current path reaches its destination rather than stopping short of it.
    /// </summary>
    public bool willPrimaryPathComplete => aiPath.hasPath;

    private readonly Dictionary<object, float> _speedMultipliers = new();
    private Unit _unit;

    /// <summary>
    /// A key already present has its multiplier replaced.
    /// </summary>
    public void AddSpeedMultiplier(object key, float multiplier)
    {
        _speedMultipliers[key] = multiplier;
        UpdateSpeed();
    }

    public void RemoveSpeedMultiplier(object key)
    {
        _speedMultipliers.Remove(key);
        UpdateSpeed();
    }

    private void UpdateSpeed()
    {
        float speed = baseSpeed;
        foreach (float multiplier in _speedMultipliers.Values) speed *= multiplier;
        aiPath.maxSpeed = speed;
    }

    public void SetDestination(Vector3 destination)
    {
        aiPath.destination = destination;
        aiPath.SearchPath();
    }

    public IEnumerator GoToShip()
    {
        yield return GoTo(Singleton<GameManager>.Instance.ship.tile.interactablePosition);
    }

    public IEnumerator GoToSpawnPoint()
    {
        yield return GoTo(Singleton<CrewManager>.Instance.GetSpawnPoint(_unit.unitIndex).transform.position);
    }

    private IEnumerator GoTo(Vector3 destination)
    {
        SetDestination(destination);
        while (!hasReachedDestination) yield return null;
    }

    private void Awake()
    {
        aiPath = GetComponent<AIPath>();
        _unit = GetComponent<Unit>();
        UpdateSpeed();
    }

    private void OnDisable()
    {
        // A unit taken off the board (ship, level change) is placed again; it must not walk back
        // to its old destination.
        aiPath.destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
    }
}
