// Plain stand-in of the A* Pathfinding Project's AstarPath (global namespace, as in the package) for running the game without Unity.
using Pathfinding;
using UnityEngine;

/// <summary>Holds one graph; scanning has nothing to compute, as AIPath walks straight lines.</summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public NavGraph[] graphs = { new NavGraph() };

    static AstarPath() => EngineLoop.Resetting += () => active = null;

    private void Awake() => active = this;

    private void OnDestroy()
    {
        if (active == this) active = null;
    }

    public void Scan(NavGraph[] graphsToScan = null) { }
}
