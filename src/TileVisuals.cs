/*
 * Gives a board tile its look: a noise-picked color on the tile and grass materials, an optional
 * randomly loaded prop, and a projector toggled by controller phase. Start hides the projector,
 * matches prop visibility to the tile's interactable, subscribes to tile and board controller
 * events, starts the prop coroutine and colors the tile. The prop path loads Addressables
 * locations for a noise-chosen reference, then every asset at that location's key, and picks one
 * by summed probabilityWeight.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public class TileVisuals : MonoBehaviour
{
    [Header("References")]
    public Tile tile;
    public MeshRenderer tileRenderer;
    public MeshRenderer grassRenderer;

    [Space]
    public GameObject projector;

    public Transform propsParent;


    [Header("Color Settings")]
    public Color[] colors;

    public PerlinNoiseOctave[] colorNoiseOctaves;

    public float grassColorMultiplier = 0.95f;


    [Header("Props Settings")]
    [Range(0, 1)]
    public float propProbability = 0.4f;
    [Tooltip("Index of PropVisual.materials to use, -1 to keep original")]
    public int propMaterialIndex = -1;

    public PerlinNoiseOctave[] propNoiseOctaves;
    public AssetReference[] propsReferences;

    private void BoardControllerManager_OnControllerStateChanged(ControllerPhaseState phase)
    {
        // The projector is requested on only in the WaitingForFollowUpTask phase and off in every
        // other phase.
        ActivateVisualElements(phase == ControllerPhaseState.WaitingForFollowUpTask);
    }

    /// <summary>
    /// The requested state is forced to false when the tile cannot receive an interactable or
    /// already holds one, so the projector shows only on a free tile that accepts one.
    /// </summary>
    private void ActivateVisualElements(bool value)
    {
        if (!tile.canReceiveInteractable)
        {
            value = false;
        }

        if (value && tile.interactable)
        {
            value = false;
        }

        projector.SetActive(value);
    }

    private void Tile_OnInteractableChanged(InteractableBase interactable)
    {
        // Props hide while the tile holds an interactable and reappear when it becomes null.
        propsParent.gameObject.SetActive(!interactable);
    }

    IEnumerator TryInstantiateProp()
    {
        // don't instantiate prop
        if (Random.Range(0f, 1f) > propProbability || LevelManager.Instance.GetObstacleTile(tile.mapCoordinates))
        {
            yield break;
        }

        float noise = PerlinNoiseGeneration.GetNoiseValue(new Vector2(transform.position.x, transform.position.z), propNoiseOctaves);

        // Determine prop type based on noise value
        AsyncOperationHandle<IList<IResourceLocation>> locHandle = Addressables.LoadResourceLocationsAsync(propsReferences[Mathf.FloorToInt(noise * propsReferences.Length)].RuntimeKey);

        // Determine prop variation
        locHandle = Addressables.LoadResourceLocationsAsync(locHandle.WaitForCompletion().First().PrimaryKey);

        IList<IResourceLocation> locations = locHandle.WaitForCompletion();

        if (locations.Count == 0)
        {
            yield break;
        }

        // Load prop
        List<AsyncOperationHandle<GameObject>> handles = new List<AsyncOperationHandle<GameObject>>();
        List<GameObject> props = new List<GameObject>();


        foreach (IResourceLocation location in locations)
        {
            AsyncOperationHandle<GameObject> prop_handle = Addressables.LoadAssetAsync<GameObject>(location);

            // Prefabs are appended as each load completes, so the list follows completion order
            // rather than location order.
            prop_handle.Completed += (_) =>
            {
                props.Add(prop_handle.Result);
            };

            handles.Add(prop_handle);
        }

        yield return AddressablesHelper.WaitForHandles(handles);

        InstantiatePropFromWeightedProbability(props);
    }

    void InstantiatePropFromWeightedProbability(List<GameObject> props)
    {

        // Instantiate prop with a probability weight
        TileProp[] tileProps = new TileProp[props.Count];

        for (int i = 0; i < props.Count; i++)
        {
            tileProps[i] = props[i].GetComponent<TileProp>();
        }

        // With weights 1 and 3 the sum is 4; a roll of 2.5 passes the first prop (check 1) and
        // lands on the second (check 4).
        float probabilityWeightSum = tileProps.Sum(prop => prop.probabilityWeight);

        float weightedProb = Random.Range(0, probabilityWeightSum);

        float check = 0;

        for (int i = 0; i < tileProps.Length; i++)
        {
            check += tileProps[i].probabilityWeight;

            if (weightedProb < check)
            {
                TileProp currentProp = Instantiate(tileProps[i], propsParent);

                // Props without PropVisuals keep their prefab materials.
                if (!currentProp.TryGetComponent(out PropVisuals propVisual))
                {
                    break;
                }

                propVisual.ApplyMaterials(propMaterialIndex);
                break;
            }
        }
    }

    void HandleColors()
    {
        if (colors.Length == 0) return;

        float colorNoise = PerlinNoiseGeneration.GetNoiseValue(new Vector2(transform.position.x, transform.position.z), colorNoiseOctaves);

        // Noise 0.5 with 4 colors picks colors[2].
        Color col = colors[Mathf.FloorToInt(colorNoise * colors.Length)];

        if (tileRenderer)
        {
            tileRenderer.materials[1].SetColor("_Multiply_Color", col);
        }

        if (grassRenderer)
        {
            // Grass gets the same color scaled by grassColorMultiplier, slightly darker at the
            // default 0.95.
            grassRenderer.material.SetColor("_Grass_Color", col * grassColorMultiplier);
        }
    }

    void Start()
    {
        // The projector starts hidden until a matching phase event arrives.
        ActivateVisualElements(false);
        propsParent.gameObject.SetActive(!tile.interactable);
        tile.InteractableChanged += Tile_OnInteractableChanged;
        StartCoroutine(TryInstantiateProp());
        BoardControllerManager.Instance.ControllerStateChanged += BoardControllerManager_OnControllerStateChanged;

        HandleColors();
    }

    void OnDestroy()
    {
        BoardControllerManager.Instance.ControllerStateChanged -= BoardControllerManager_OnControllerStateChanged;
    }
}
