using UnityEngine;

/// <summary>
/// An interactable that holds a resource and shows it.
/// </summary>
public class InteractableResource : InteractableDynamic
{
    [Header("Resource")]
    public Transform visualsParent;
    [Tooltip("Shown instead of the resource while its preview is hidden.")]
    public GameObject hiddenPreviewVisuals;

    private GameObject _resourceVisuals;

    public bool isHidingPreview { get; private set; }

    /// <summary>
    /// Hiding the preview keeps what the resource is unknown, e.g. while a recipe is undiscovered.
    /// </summary>
    public void AssignResourceSO(Resource_ScriptableObject resource, bool is_hiding_preview)
    {
        resourceGivenSO = resource;
        interactableSO = resource.interactableSO;
        isHidingPreview = is_hiding_preview;

        if (_resourceVisuals)
            Destroy(_resourceVisuals);
        _resourceVisuals = is_hiding_preview ? null : Instantiate(resource.resourceVisualsPrefab, visualsParent);
        hiddenPreviewVisuals.SetActive(is_hiding_preview);
        visualsParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Made as a child of a tile, it becomes that tile's interactable at once.
    /// </summary>
    protected virtual void Awake()
    {
        if (transform.parent && transform.parent.TryGetComponent(out Tile parent_tile))
            InitializeFromTile(parent_tile);
    }
}
