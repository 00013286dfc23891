using UnityEngine;

/// <summary>
/// A piece that stands on a board tile.
/// </summary>
public class InteractableBase : MonoBehaviour
{
    public delegate void InteractableHandler(InteractableBase interactable);

    public event InteractableHandler Deactivated;

    public Tile tile { get; private set; }

    protected Vector2Int mapCoordinates;

    public bool IsLinkedToTile => tile && tile.interactable == this;

    public virtual void Clicked()
    {
    }

    public virtual void Initialize(Vector2Int map_coordinates)
    {
        mapCoordinates = map_coordinates;
    }

    /// <summary>
    /// Becomes the tile's interactable and stands on it.
    /// </summary>
    public void InitializeFromTile(Tile tile)
    {
        this.tile = tile;
        tile.interactable = this;
        transform.position = tile.interactablePosition;
        Initialize(tile.mapCoordinates);
        Singleton<LevelManager>.Instance.CallInteractableInitialized(this, tile, true);
    }

    /// <summary>
    /// Leaves the board: raises Deactivated, unlinks it from its tile and deactivates it.
    /// </summary>
    public virtual void Deactivate()
    {
        Deactivated?.Invoke(this);

        if (IsLinkedToTile)
            tile.interactable = null;

        Singleton<LevelManager>.Instance.CallInteractableInitialized(this, tile, false);
        gameObject.SetActive(false);
    }
}
