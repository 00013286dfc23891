using UnityEngine;

/// <summary>
/// One cell of the board. LevelManager sets mapCoordinates when it builds the grid.
/// </summary>
public class Tile : MonoBehaviour
{
    public event InteractableBase.InteractableHandler InteractableChanged;

    /// <summary>
    /// Rock or water cell, set in the prefab; LevelManager keeps these apart from the terrain
    /// tiles.
    /// </summary>
    public bool isObstacle;
    /// <summary>
    /// Whether a resource may be dropped here. The ship's neighbours turn it off.
    /// </summary>
    public bool canReceiveInteractable = true;

    public Vector2Int mapCoordinates { get; set; }
    public Vector3 interactablePosition => transform.position;

    private InteractableBase _interactable;
    /// <summary>
    /// The piece standing on the tile, or null. Setting it always raises InteractableChanged.
    /// </summary>
    public InteractableBase interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            InteractableChanged?.Invoke(_interactable);
        }
    }
}
