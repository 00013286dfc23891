/*
 * Shows the onboarding instructions driven by OnBoardingManager: speaker text, a pointer over a
 * tile or unit, a next button, and objects or controls to show, hide, enable or disable.
 * Initialize must run first: it numbers the instruction list, copies it to the manager and
 * subscribes to the manager's start, complete and end events and to GameManager phase changes. The
 * manager then raises StartInstruction to display a step and CompleteInstruction or EndInstruction
 * to hide everything, while the next button asks it to advance. Update keeps the pointer over its
 * target each frame, and RemoveCallbacks undoes the subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnBoardingInterface : MonoBehaviour
{
    [Header("References")]
    public GameObject speakerObject;
    public TMP_Text speakerText;
    public Button nextInstructionButton;
    public RectTransform pointerTransform;
    public Image pointerImage;
    public Transform objectToShowParent;

    [Header("Settings")]
    public Sprite pointerSprite;
    public Vector2 pointerSize;
    public Sprite clickerSprite;
    public Vector2 clickerSize;
    public List<OnBoardingManager.Instruction> instructions = new List<OnBoardingManager.Instruction>();
    public Vector3 unitPointerOffset;
    public Vector3 tilePointerOffset;

    /// <summary>
    /// The first object shown by a ForceStart instruction, hidden when the Day phase begins.
    /// </summary>
    private GameObject _objectToHideOnDayStart;

    private void DisplayInstruction(OnBoardingManager.Instruction instruction)
    {
        HideInstructions();
        
        string text = instruction.GetText();
        speakerText.text = text;
        // The speaker bubble only appears when the instruction has text.
        speakerObject.SetActive(text.Length > 0);

        foreach (Transform child in objectToShowParent)
        {
            child.gameObject.SetActive(false);
        }
        
        if (instruction.objectsToShow.Count > 0)
        {
            foreach (GameObject object_to_show in instruction.objectsToShow)
            {
                object_to_show.SetActive(true);
            }

            // Only the first listed object is remembered for hiding at the start of the day.
            if (instruction.type == OnBoardingManager.BaseInstruction.ForceStart)
            {
                _objectToHideOnDayStart = instruction.objectsToShow[0];
            }
        }

        foreach (GameObject object_to_hide in instruction.objectsToHide)
        {
            object_to_hide.SetActive(false);
        }
        
        foreach (Selectable selectable in instruction.selectableToEnable)
        {
            selectable.interactable = true;
        }

        foreach (Selectable selectable in instruction.selectableToDisable)
        {
            selectable.interactable = false;
        }

        // Any pointed tile or unit shows the pointer; the manager's click flag chooses the clicker
        // or the plain pointer sprite and size.
        bool has_tile_or_unit = Singleton<OnBoardingManager>.Instance.currentPointedTile ||
                                Singleton<OnBoardingManager>.Instance.currentPointedUnit;
        pointerImage.sprite = Singleton<OnBoardingManager>.Instance.isPointerClickPointer
            ? clickerSprite
            : pointerSprite;
        pointerImage.rectTransform.sizeDelta = Singleton<OnBoardingManager>.Instance.isPointerClickPointer
            ? clickerSize
            : pointerSize;
        pointerTransform.gameObject.SetActive(has_tile_or_unit);
        // The next button is shown only for instructions that complete on click.
        nextInstructionButton.gameObject.SetActive(instruction.GetCompleteOnClick());
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase == GamePhase.Day && _objectToHideOnDayStart)
        {
            _objectToHideOnDayStart.SetActive(false);
        }
    }

    private void HideInstructions()
    {
        pointerTransform.gameObject.SetActive(false);
        speakerObject.SetActive(false);
        nextInstructionButton.gameObject.SetActive(false);
        
        foreach (Transform child in objectToShowParent)
        {
            child.gameObject.SetActive(false);
        }
    }

    private void PointAtTransform()
    {
        Tile tile = Singleton<OnBoardingManager>.Instance.currentPointedTile;
        Unit unit = Singleton<OnBoardingManager>.Instance.currentPointedUnit;
        
        // A tile takes precedence over a unit when both are set; the offset world point is
        // projected through the main camera to screen space. With neither set, the pointer keeps
        // its last position.
        if (tile)
        {
            Vector3 world_position = tile.interactablePosition + tilePointerOffset;
            pointerTransform.position = Singleton<CameraManager>.Instance.mainCamera.WorldToScreenPoint(world_position);
        }
        else if (unit)
        {
            Vector3 world_position = unit.transform.position + unitPointerOffset;
            pointerTransform.position = Singleton<CameraManager>.Instance.mainCamera.WorldToScreenPoint(world_position);
        }
    }

    public void Initialize()
    {
        HideInstructions();

        // Each instruction's index is set to its list position before the manager receives the
        // list.
        for (int i = 0; i < instructions.Count; i++)
        {
            instructions[i].index = i;
        }

        // ToList gives the manager its own list holding the same instruction objects.
        Singleton<OnBoardingManager>.Instance.currentInstructions = instructions.ToList();
        AddCallbacks();
    }

    private void AddCallbacks()
    {
        // Null references are removed before any instruction can be shown.
        RemoveMissingObjectReferences();

        Singleton<OnBoardingManager>.Instance.StartInstruction += OnBoardingManager_OnStartInstruction;
        Singleton<OnBoardingManager>.Instance.CompleteInstruction += OnBoardingManager_OnCompleteInstruction;
        Singleton<OnBoardingManager>.Instance.EndInstruction += HideInstructions;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        nextInstructionButton.onClick.AddListener(NextInstruction);
    }

    private void RemoveMissingObjectReferences()
    {
        for (int i = 0; i < instructions.Count; i++)
        {
            OnBoardingManager.Instruction instruction = instructions[i];
            // Unity's null comparison also catches destroyed objects; two such entries in
            // instruction 3 log "Instruction #3 had 2 invalid objects to show".
            int removal_count = instruction.objectsToShow.RemoveAll(obj => obj == null);

            if (removal_count > 0)
            {   
                Debug.LogWarning($"Instruction #{i} had {removal_count} invalid objects to show");
            }

            removal_count = instruction.objectsToHide.RemoveAll(obj => obj == null);

            if (removal_count > 0)
            {   
                Debug.LogWarning($"Instruction #{i} had {removal_count} invalid objects to hide");
            }
        }
    }

    /// <summary>
    /// Mirrors AddCallbacks so the singletons stop calling into this interface.
    /// </summary>
    public void RemoveCallbacks()
    {
        Singleton<OnBoardingManager>.Instance.StartInstruction -= OnBoardingManager_OnStartInstruction;
        Singleton<OnBoardingManager>.Instance.CompleteInstruction -= OnBoardingManager_OnCompleteInstruction;
        Singleton<OnBoardingManager>.Instance.EndInstruction -= HideInstructions;
        Singleton<GameManager>.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
        nextInstructionButton.onClick.RemoveListener(NextInstruction);
    }

    private void OnBoardingManager_OnStartInstruction(OnBoardingManager.Instruction instruction)
    {
        DisplayInstruction(instruction);
    }

    private void OnBoardingManager_OnCompleteInstruction(OnBoardingManager.Instruction instruction)
    {
        HideInstructions();
    }

    private void NextInstruction()
    {
        Singleton<OnBoardingManager>.Instance.NextInstruction();
    }

    private void Update()
    {
        PointAtTransform();
    }
}
