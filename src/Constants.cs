/// <summary>
/// Physics layer numbers with one-bit masks (e.g. tileLayer 8 gives 1 &lt;&lt; 8 = 256), and
/// pathfinding tag indices.
/// </summary>
public static class Constants
{
    public const int unitLayer = 6;
    public const int interactableLayer = 7;
    public const int tileLayer = 8;

    public const int unitLayerMask = 1 << unitLayer;
    public const int interactableLayerMask = 1 << interactableLayer;
    public const int tileLayerMask = 1 << tileLayer;

    public const int walkablePathfindingTagIndex = 0;
    public const int obstaclePathfindingTagIndex = 1;
    public const int obstacleQueuedForRemovalPathfindingTagIndex = 2;
}
