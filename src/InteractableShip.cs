/*
 * Represents the ship on the board. In Awake it registers itself as the GameManager's ship.
 * Initialize bars the neighbouring tiles from receiving interactables. When the controller waits
 * for a follow-up task and the selected interactable gives a resource that can be stored in the
 * ship, it shows its feedback object. Update then pulses a fresnel value on each of its materials,
 * easing it back toward zero once the condition no longer holds.
 */
using UnityEngine;

public class InteractableShip : InteractableBase
{
    public MeshRenderer meshRenderer;
    public GameObject canInteractFeedback;
    public float pulsationSpeed = 1;
    public float minFresnelPercentage = 0.5f;
    public float fresnelLerpDelta = 0.1f;

    private Material[] _materials;
    private float _currentFresnel = 0;
    private bool _isPulsating;

    public override void Initialize(Vector2Int map_coordinates)
    {
        base.Initialize(map_coordinates);
        
        foreach (Tile tile_neighbour in Singleton<LevelManager>.Instance.GetTileNeighbours(
                     Singleton<LevelManager>.Instance.GetTerrainTile(mapCoordinates)))
        {
            // The tiles around the ship's own terrain tile are blocked, keeping the ship's
            // surroundings free of interactables.
            tile_neighbour.canReceiveInteractable = false;
        }
    }

    private void BoardControllerManager_OnControllerStateChanged(ControllerPhaseState state)
    {
        // Because && short-circuits, the selected interactable is only read when the state is
        // WaitingForFollowUpTask.
        if (state == ControllerPhaseState.WaitingForFollowUpTask &&
            Singleton<BoardControllerManager>.Instance.currentSelectedInteractable.resourceGivenSO.canBeStoredInShip)
        {
            _isPulsating = true;
            canInteractFeedback.SetActive(true);
        }
        else
        {
            _isPulsating = false;
            canInteractFeedback.SetActive(false);
        }
    }

    private void SetMaterialsFresnelPercentage(float percentage)
    {
        foreach (Material material in _materials)
        {
            material.SetFloat("_FresnelPercentage", percentage);
        }
    }

    private void HandlePulsation()
    {
        if (_isPulsating)
        {
            // The sine is mapped to 0..1 and then into minFresnelPercentage..1. With min 0.5, the
            // target swings between 0.5 and 1 with a period of 2π/pulsationSpeed seconds. Each
            // frame the value moves fresnelLerpDelta of the way toward that target, so the easing
            // speed depends on frame rate.
            _currentFresnel = Mathf.Lerp(_currentFresnel,
                (Mathf.Sin(Time.time * pulsationSpeed) * 0.5f + 0.5f) * (1 - minFresnelPercentage) +
                minFresnelPercentage, fresnelLerpDelta);
            SetMaterialsFresnelPercentage(_currentFresnel);
        }
        else if (_currentFresnel > 0)
        {
            // The value only approaches zero by a fraction each frame, so the materials keep being
            // written while it stays above zero.
            _currentFresnel = Mathf.Lerp(_currentFresnel, 0, fresnelLerpDelta);
            SetMaterialsFresnelPercentage(_currentFresnel);
        }
    }

    private void Awake()
    {
        Singleton<GameManager>.Instance.ship = this;
    }

    private void Start()
    {
        Singleton<BoardControllerManager>.Instance.ControllerStateChanged += BoardControllerManager_OnControllerStateChanged;
        // Renderer.materials returns per-renderer instances, so the fresnel writes affect only
        // this ship.
        _materials = meshRenderer.materials;
        canInteractFeedback.SetActive(false);
    }

    private void OnDestroy()
    {
        Singleton<BoardControllerManager>.Instance.ControllerStateChanged -=
            BoardControllerManager_OnControllerStateChanged;
    }

    private void Update()
    {
        HandlePulsation();
    }
}
