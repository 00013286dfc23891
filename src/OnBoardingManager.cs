/*
 * Drives a scripted tutorial by walking a list of Instruction entries one at a time.
 * NextInstruction completes the current entry, starts the next one and routes it by type to a
 * handler. That handler adds entries to BoardControllerManager's selection lists and records what
 * the step is waiting for: a unit, an interactable, a phase, a timer or a camera move. Board,
 * action-queue and phase events compare against those recorded targets and call NextInstruction
 * again on a match, removing the entries their step added. When the list runs out, both selection
 * lists are cleared. A late load of an onboarding zone resets state and restarts at the first
 * entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NaughtyAttributes;

public class OnBoardingManager : Singleton<OnBoardingManager>
{
    /// <summary>
    /// Event signatures; the interactable and tile variants also carry the board object the
    /// instruction targets.
    /// </summary>
    public delegate void InstructionHandler(Instruction instruction);
    public delegate void InstructionInteractableHandler(Instruction instruction, InteractableBase interactable);
    public delegate void InstructionTileHandler(Instruction instruction, Tile tile);

    /// <summary>
    /// Top-level kind of an Instruction; NextInstruction switches on it to pick a handler or a wait
    /// condition.
    /// </summary>
    public enum BaseInstruction
    {
        None,
        Unit,
        Tile,
        Ship,
        MultiTile,
        ForceStart,
        ForceNextZone,
        ForceNextDay,
        WaitUntilStateEnter,
        EditControllerSelection,
        WaitForCameraMovement,
        WaitForSeconds
    }

    /// <summary>
    /// Sub-action for Unit, Tile and Ship entries; Unit steps only check for ClickTile, and the two
    /// Point kinds are what GetCompleteOnClick treats as finished by a click.
    /// </summary>
    public enum TileInstruction
    {
        None,
        ClickTile,
        PointTile,
        ClickInteractable,
        PointInteractable,
        DeselectInteractable,
        DequeueInteractable,
        ConfirmInteractable,
    }

    /// <summary>
    /// Picks the list EditControllerSelection edits and whether it adds or removes: the Legal pair
    /// targets legalSelections, the Illegal pair illegalSelections.
    /// </summary>
    public enum ControllerSelection
    {
        AddLegal,
        RemoveLegal,
        AddIllegal,
        RemoveIllegal,
    }

    /// <summary>
    /// Serializable so steps can be authored in the inspector; each handler reads only the fields
    /// its type needs.
    /// </summary>
    [System.Serializable]
    public class Instruction
    {
        const string OnBoardingCategory = "OnBoarding";
        
        [Tooltip("This is only used to describe the instruction.")]
        public string name;
        [Tooltip("I2Loc, if empty won't show model")]
        public string textTermPath = "";
        public BaseInstruction type;
        public List<GameObject> objectsToShow = new List<GameObject>();
        public List<Selectable> selectableToEnable = new List<Selectable>();
        public List<GameObject> objectsToHide = new List<GameObject>();
        public List<Selectable> selectableToDisable = new List<Selectable>();
        /// <summary>
        /// HandleUnitInstruction indexes CrewManager.Instance.units with this directly, so Unit
        /// entries need a valid index rather than the -1 default.
        /// </summary>
        public int unitIndex = -1;
        /// <summary>
        /// Grid coordinates for Tile entries; Ship entries ignore them and use the ship's current
        /// tile.
        /// </summary>
        public Vector2Int tileToForceCoordinates = new Vector2Int(-1, -1);
        /// <summary>
        /// Read by MultiTile and EditControllerSelection, and by a waiting ConfirmInteractable step
        /// to gather extra interactables.
        /// </summary>
        public List<Vector2Int> tilesToForceCoordinates = new List<Vector2Int>();
        /// <summary>
        /// Seconds for WaitForSeconds, or the camera target distance to cover for
        /// WaitForCameraMovement.
        /// </summary>
        public float floatValue = 0f;
        [Tooltip("If Instruction doesn't require a click, you don't need to set this to true")]
        public bool completeOnClick;
        public TileInstruction tileInstruction;
        /// <summary>
        /// AllowNesting lets NaughtyAttributes apply ShowIf inside this nested class, so the field
        /// is shown only for Tile and Ship entries, the only types whose handlers read it.
        /// </summary>
        [AllowNesting]
        [ShowIf(nameof(WaitForInteractionShowIf))]
        [Tooltip("Waits for the interaction instead of forcing it when enabled.")]
        public bool waitForInteraction;
        /// <summary>
        /// Phase awaited by WaitUntilStateEnter entries.
        /// </summary>
        public GamePhase gamePhase;
        public ControllerSelection controllerSelection;

        /// <summary>
        /// Condition method named by the ShowIf attribute on waitForInteraction.
        /// </summary>
        bool WaitForInteractionShowIf()
        {
            return type is BaseInstruction.Tile or BaseInstruction.Ship;
        }

        /// <summary>
        /// Read here only in warning messages that identify the failing entry.
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// Looks up the same OnBoarding term as GetText but in the language given by the dialogue
        /// settings' characterExpressionLanguage; unlike GetText it runs the lookup even when
        /// textTermPath is empty.
        /// </summary>
        public string textExpression =>
            LocalizationManager.GetTranslation(
                OnBoardingCategory + "/" + textTermPath,
                true,
                0,
                true,
                false,
                null,
                Singleton<DialogueManager>.Instance.dialogueSettings.characterExpressionLanguage
            );

        /// <summary>
        /// An empty path returns an empty string without a lookup, which NextInstruction uses to
        /// skip the step sound; otherwise a path such as Intro is looked up as OnBoarding/Intro.
        /// </summary>
        public string GetText()
        {
            if (textTermPath.Length == 0)
            {
                return "";
            }
            
            return LocalizationManager.GetTranslation(OnBoardingCategory + "/" + textTermPath);
        }

        /// <summary>
        /// The explicit flag wins, then None entries count as click-complete, the phase-driven
        /// types never do, and otherwise only the Point sub-actions do. For example, a Tile entry
        /// with ClickTile and the flag off returns false, while the same entry with PointTile
        /// returns true.
        /// </summary>
        public bool GetCompleteOnClick()
        {
            if (completeOnClick)
            {
                return true;
            }

            switch (type)
            {
                case BaseInstruction.None:
                    return true;
                case BaseInstruction.WaitUntilStateEnter:
                case BaseInstruction.ForceStart:
                case BaseInstruction.ForceNextZone:
                case BaseInstruction.ForceNextDay:
                    return false;
            }

            switch (tileInstruction)
            {
                case TileInstruction.PointTile:
                case TileInstruction.PointInteractable:
                    return true;
            }

            return false;
        }
    }
    
    /// <summary>
    /// Replacing this list does not reset _currentInstructionIndex; only a late onboarding level
    /// load does.
    /// </summary>
    public List<Instruction> currentInstructions { get; set; } = new List<Instruction>();
    /// <summary>
    /// Null when the index is outside the list, e.g. -1 before the first step or Count after the
    /// last. NextInstruction reads that as nothing to complete, or as the sequence being finished.
    /// </summary>
    private Instruction currentInstruction
    {
        get
        {
            if (_currentInstructionIndex < currentInstructions.Count &&
                _currentInstructionIndex >= 0)
            {
                return currentInstructions[_currentInstructionIndex];
            }

            return null;
        }
    }
    /// <summary>
    /// -1 means not started, so the first NextInstruction lands on 0.
    /// </summary>
    int _currentInstructionIndex = -1;
    /// <summary>
    /// Interactables whose queued action ends a ConfirmInteractable step; an added action
    /// containing any one of them finishes it.
    /// </summary>
    List<InteractableBase> _interactablesNeedingConfirmation = new List<InteractableBase>();
    /// <summary>
    /// Targets the current step points at, cleared when each step starts.
    /// </summary>
    public Tile currentPointedTile { get; private set; }
    public Unit currentPointedUnit { get; private set; }

    /// <summary>
    /// True when the pointer asks for a click, false when it only points.
    /// </summary>
    public bool isPointerClickPointer { get; private set; }
    /// <summary>
    /// Played when a step with text starts, except the first step.
    /// </summary>
    public AudioAssetPlayer nextInstructionAudioAssetPlayer;
    
    /// <summary>
    /// CompleteInstruction fires for the outgoing step before the index moves. StartInstruction
    /// fires only after the incoming step's handler ran, so handler-raised StartTileInstruction and
    /// StartInteractableInstruction come first. EndInstruction fires once the list is exhausted.
    /// </summary>
    public event InstructionHandler CompleteInstruction;
    public event InstructionHandler StartInstruction;
    public event InstructionInteractableHandler StartInteractableInstruction;
    public event InstructionTileHandler StartTileInstruction;
    public event CustomDelegates.VoidHandler EndInstruction;

    /// <summary>
    /// Single targets awaited by the select, deselect and dequeue steps; null when no such step is
    /// active.
    /// </summary>
    InteractableBase _interactableNeedingSelection = null;
    InteractableBase _interactableNeedingDeselection = null;
    InteractableBase _interactableNeedingDequeue = null;
    
    private void LevelManager_OnLateLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        // Outside an onboarding zone the whole manager is disabled, so none of its handlers act on
        // normal levels; an onboarding zone enables it again.
        if (!level_scriptable.linkedZone.IsOnBoarding())
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        
        // Drops leftovers from an earlier run before restarting.
        ResetValues();
        
        // Starting from -1 means currentInstruction is null on entry, so no CompleteInstruction
        // fires before step 0 begins.
        _currentInstructionIndex = -1;
        NextInstruction();
    }

    /// <summary>
    /// Clears pointers, awaited targets and phase flags, but leaves the board's selection lists and
    /// _waitingGamePhase untouched.
    /// </summary>
    private void ResetValues()
    {
        currentPointedTile = null;
        currentPointedUnit = null;
        isPointerClickPointer = false;
        _interactableNeedingSelection = null;
        _interactableNeedingDeselection = null;
        _interactableNeedingDequeue = null;
        _interactablesNeedingConfirmation.Clear();
        _waitingForStateEnter = false;
        _needToStartDay = false;
        _completeAtEndOfDay = false;
    }

    /// <summary>
    /// Also available from the component's context menu to step forward by hand.
    /// </summary>
    [ContextMenu("Next Instruction")]
    public void NextInstruction()
    {
        // Announced before the index moves so listeners still receive the outgoing step.
        if (currentInstruction != null)
        {
            CompleteInstruction?.Invoke(currentInstruction);
        }

        _currentInstructionIndex++;
        if (currentInstruction == null)
        {
            EndInstructions();
            return;
        }

        Instruction instruction = currentInstruction;

        // No sound for step 0 or for steps whose textTermPath is empty.
        if (_currentInstructionIndex != 0 &&
            instruction.GetText() != "")
        {
            nextInstructionAudioAssetPlayer.PlayAudioClip();
        }

        // Pointers from the previous step are cleared before this step's handler can set new ones.
        currentPointedTile = null;
        currentPointedUnit = null;
        
        bool completeInstantly = false;
        
        switch (instruction.type)
        {
            case BaseInstruction.Unit:
                HandleUnitInstruction(instruction);
                break;
            case BaseInstruction.Tile:
            case BaseInstruction.Ship:
                HandleTileInstruction(instruction);
                break;
            case BaseInstruction.ForceStart:
                // Adds a targetless Click to legalSelections. GameManager_OnPhaseChanged withdraws
                // it when Day starts, and the step then completes at the next Evening.
                _needToStartDay = true;
                BoardControllerManager.Instance.legalSelections.Add((null, BoardControllerManager.LegalSelection.Click));
                break;
            case BaseInstruction.ForceNextZone:
                // Waits for the next Morning phase.
                _waitingForStateEnter = true;
                _waitingGamePhase = GamePhase.Morning;
                break;
            case BaseInstruction.MultiTile:
                HandleMultipleTileInstruction(instruction);
                break;
            case BaseInstruction.WaitUntilStateEnter:
                _waitingForStateEnter = true;
                _waitingGamePhase = instruction.gamePhase;
                break;
            case BaseInstruction.EditControllerSelection:
                HandleEditControllerSelection(instruction);
                // Edits take effect at once, so the step finishes in this same call through the
                // recursive NextInstruction below.
                completeInstantly = true;
                break;
            case BaseInstruction.WaitForCameraMovement:
                // Both coroutines call NextInstruction themselves once their condition is met.
                StartCoroutine(WaitForCameraMovement(instruction.floatValue));
                break;
            case BaseInstruction.WaitForSeconds:
                StartCoroutine(WaitForSeconds(instruction.floatValue));
                break;
            case BaseInstruction.None:
                break;
            default:
                break;
        }

        string debugMessage = $"Starting instruction {_currentInstructionIndex}";
        // Produces e.g. "Starting instruction 3 - Move to dock" when the entry has a name.
        if (currentInstruction.name.Length > 0)
        {
            debugMessage += " - " + currentInstruction.name;
        }
        Debug.Log(debugMessage);
        
        StartInstruction?.Invoke(instruction);
        
        // Advancing only after StartInstruction lets listeners see the edit step start before it
        // completes.
        if (completeInstantly)
        {
            NextInstruction();
        }
    }

    /// <summary>
    /// Clears both selection lists wholesale, including entries left by EditControllerSelection
    /// steps, then notifies listeners.
    /// </summary>
    void EndInstructions()
    {
        Debug.Log("Ending Instructions");
        BoardControllerManager.Instance.legalSelections.Clear();
        BoardControllerManager.Instance.illegalSelections.Clear();
        EndInstruction?.Invoke();
    }

    /// <summary>
    /// Applies each tile, then the interactables on those tiles, to the chosen list as Click
    /// entries. Example: AddIllegal with (1,2) and (3,4) adds four entries to illegalSelections,
    /// the two tiles and their two interactables. RemoveIllegal with the same coordinates removes
    /// those four.
    /// </summary>
    void HandleEditControllerSelection(Instruction instruction)
    {
        // An empty coordinate list changes nothing.
        if (instruction.tilesToForceCoordinates.Count == 0)
        {
            return;
        }
        
        var editedSelectionGroup = instruction.controllerSelection switch
        {
            ControllerSelection.AddLegal or ControllerSelection.RemoveLegal => BoardControllerManager.Instance
                .legalSelections,
            _ => BoardControllerManager
                .Instance.illegalSelections
        };

        bool addToGroup = instruction.controllerSelection is ControllerSelection.AddLegal
            or ControllerSelection.AddIllegal;

        var tilesList = new List<Tile>();

        foreach (var tileCoordinates in instruction.tilesToForceCoordinates)
        {
            var tile = Singleton<LevelManager>.Instance.GetTerrainTile(tileCoordinates);

            if (addToGroup)
            {
                editedSelectionGroup.Add((tile, BoardControllerManager.LegalSelection.Click));
            }
            else
            {
                editedSelectionGroup.Remove((tile, BoardControllerManager.LegalSelection.Click));
            }
            
            tilesList.Add(tile);
        }
        
        foreach (var interactable in tilesList.Select(tile => tile.interactable))
        {
            if (addToGroup)
            {
                editedSelectionGroup.Add((interactable, BoardControllerManager.LegalSelection.Click));
            }
            else
            {
                editedSelectionGroup.Remove((interactable, BoardControllerManager.LegalSelection.Click));
            }
        }
    }

    /// <summary>
    /// Indexes the crew list directly with unitIndex. Only ClickTile makes the unit a legal click
    /// target; other sub-actions just point at it.
    /// </summary>
    private void HandleUnitInstruction(Instruction instruction)
    {
        Unit unit = CrewManager.Instance.units[instruction.unitIndex];
        if (!unit)
        {
            Debug.LogWarning($"#{instruction.index} - Couldn't find unit {instruction.unitIndex}");
            return;
        }

        currentPointedUnit = unit;
        isPointerClickPointer = instruction.tileInstruction == TileInstruction.ClickTile;
        if (!isPointerClickPointer)
        {
            return;
        }
        
        BoardControllerManager.Instance.legalSelections.Add((unit, BoardControllerManager.LegalSelection.Click));
    }

    /// <summary>
    /// Resolves the target tile, then either sets the tile pointer or hands off to
    /// HandleInteractableInstruction for the tile's interactable. StartTileInstruction fires for
    /// every resolved tile, interactable sub-actions included, but not when the tile is missing.
    /// </summary>
    private void HandleTileInstruction(Instruction instruction)
    {
        Tile tile = GetInstructionTile(ref instruction);
        if (!tile)
        {
            Debug.LogWarning($"#{instruction.index} - Couldn't find tile at {instruction.tileToForceCoordinates}");
            return;
        }

        switch (instruction.tileInstruction)
        {
            case TileInstruction.ClickTile:
                // With waitForInteraction the tile is pointed at as a click target but no legal
                // selection is added.
                if (!instruction.waitForInteraction)
                {
                    BoardControllerManager.Instance.legalSelections.Add((tile, BoardControllerManager.LegalSelection.Click));
                }
                currentPointedTile = tile;
                isPointerClickPointer = true;
                break;
            case TileInstruction.PointTile:
                currentPointedTile = tile;
                isPointerClickPointer = false;
                break;
            case TileInstruction.ClickInteractable:
            case TileInstruction.PointInteractable:
            case TileInstruction.DeselectInteractable:
            case TileInstruction.DequeueInteractable:
            case TileInstruction.ConfirmInteractable:
                if (tile.interactable)
                {
                    HandleInteractableInstruction(instruction, tile.interactable);
                }
                else
                {
                    Debug.LogWarning($"#{instruction.index} - Couldn't find interactable at {instruction.tileToForceCoordinates}");
                }
                break;
        }

        StartTileInstruction?.Invoke(instruction, tile);
    }

    /// <summary>
    /// Each sub-action records the interactable its completion handler waits for. Unless
    /// waitForInteraction is set, it also adds the matching legal selection kind: Click, Deselect,
    /// Dequeue or Confirm. PointInteractable records and adds nothing; it only raises the event.
    /// </summary>
    private void HandleInteractableInstruction(Instruction instruction, InteractableBase interactable)
    {
        switch (instruction.tileInstruction)
        {
            case TileInstruction.ClickInteractable:
                if (!instruction.waitForInteraction)
                {
                    BoardControllerManager.Instance.legalSelections.Add((interactable, BoardControllerManager.LegalSelection.Click));
                }
                _interactableNeedingSelection = interactable;
                break;
            case TileInstruction.DeselectInteractable:
                if (!instruction.waitForInteraction)
                {
                    BoardControllerManager.Instance.legalSelections.Add((interactable, BoardControllerManager.LegalSelection.Deselect));
                }
                _interactableNeedingDeselection = interactable;
                break;
            case TileInstruction.DequeueInteractable:
                if (!instruction.waitForInteraction)
                {
                    BoardControllerManager.Instance.legalSelections.Add((interactable, BoardControllerManager.LegalSelection.Dequeue));
                }
                _interactableNeedingDequeue = interactable;
                break;
            case TileInstruction.ConfirmInteractable:
                if (!instruction.waitForInteraction)
                {
                    BoardControllerManager.Instance.legalSelections.Add((interactable, BoardControllerManager.LegalSelection.Confirm));
                }
                else
                {
                    // When waiting, interactables on the extra coordinates also count, so queuing
                    // an action for any of them ends the step; missing tiles or interactables are
                    // skipped.
                    foreach (var coordinate in instruction.tilesToForceCoordinates)
                    {
                        Tile tile = Singleton<LevelManager>.Instance.GetTerrainTile(coordinate);
                        if (tile && tile.interactable)
                        {
                            _interactablesNeedingConfirmation.Add(tile.interactable);
                        }
                    }
                }
                // The main interactable is added in both branches.
                _interactablesNeedingConfirmation.Add(interactable);
                break;
        }
        
        StartInteractableInstruction?.Invoke(instruction, interactable);
    }

    /// <summary>
    /// Only announces each interactable on the listed tiles through StartInteractableInstruction;
    /// it records no awaited target and adds no legal selection.
    /// </summary>
    private void HandleMultipleTileInstruction(Instruction instruction)
    {
        if (instruction.tilesToForceCoordinates.Count == 0)
        {
            return;
        }

        var tilesList = new List<Tile>();
        foreach (var tileCoordinates in instruction.tilesToForceCoordinates)
        {
            tilesList.Add(Singleton<LevelManager>.Instance.GetTerrainTile(tileCoordinates));
        }

        foreach (var interactable in tilesList.Select(tile => tile.interactable))
        {
            StartInteractableInstruction?.Invoke(instruction, interactable);
        }
    }

    /// <summary>
    /// Ship entries use the ship's current tile and ignore their coordinates; the ref parameter is
    /// never reassigned.
    /// </summary>
    private Tile GetInstructionTile(ref Instruction instruction)
    {
        if (instruction.type == BaseInstruction.Ship)
        {
            return Singleton<GameManager>.Instance.ship.tile;
        }

        return Singleton<LevelManager>.Instance.GetTerrainTile(instruction.tileToForceCoordinates);
    }

    /// <summary>
    /// Finishes a Unit step when its pointed unit is selected; any other unit, or no pointed unit,
    /// is ignored.
    /// </summary>
    private void BoardControllerManager_OnUnitSelected(Unit unit)
    {
        if (!currentPointedUnit || unit != currentPointedUnit)
        {
            return;
        }
        BoardControllerManager.Instance.legalSelections.Remove((currentPointedUnit, BoardControllerManager.LegalSelection.Click));
        currentPointedUnit = null;
        NextInstruction();
    }

    /// <summary>
    /// Ends a ClickInteractable step only for the exact interactable recorded, withdrawing the
    /// Click entry the step may have added.
    /// </summary>
    private void BoardControllerManager_OnInteractableSelected(InteractableBase interactable)
    {
        if (_interactableNeedingSelection == null || _interactableNeedingSelection != interactable)
        {
            return;
        }
        
        BoardControllerManager.Instance.legalSelections.Remove((_interactableNeedingSelection, BoardControllerManager.LegalSelection.Click));
        _interactableNeedingSelection = null;
        NextInstruction();
    }

    /// <summary>
    /// Same pattern as selection, for DeselectInteractable steps and their Deselect entries.
    /// </summary>
    private void BoardControllerManager_OnInteractableUnselected(InteractableBase interactable)
    {
        if (_interactableNeedingDeselection == null || _interactableNeedingDeselection != interactable)
        {
            return;
        }
        
        BoardControllerManager.Instance.legalSelections.Remove((_interactableNeedingDeselection, BoardControllerManager.LegalSelection.Deselect));
        _interactableNeedingDeselection = null;
        NextInstruction();
    }
    
    /// <summary>
    /// Queue changes end two kinds of step. A ConfirmInteractable step ends when an added action's
    /// interactables include any awaited one, compared as InteractableDynamic. A
    /// DequeueInteractable step ends when a removed action holds the awaited interactable. Example:
    /// with {A, B} awaited, adding an action over B removes the Confirm entries for A and B, clears
    /// the list and advances.
    /// </summary>
    private void GameActionManager_OnQueuedActionsUpdated(Unit unit, GameAction game_action, bool is_added)
    {
        // With nothing awaited, every queue change is ignored.
        if (!_interactableNeedingDequeue && _interactablesNeedingConfirmation.Count == 0)
        {
            return;
        }
        
        if (_interactablesNeedingConfirmation.Count > 0 & is_added && game_action is not null)
        {
            foreach (InteractableBase interactable in _interactablesNeedingConfirmation)
            {
                if (!game_action.interactables.Contains(interactable as InteractableDynamic))
                {
                    continue;
                }
                
                // Every Confirm entry is withdrawn, not only the matching one.
                foreach (var interactableNeedingConfirmation in _interactablesNeedingConfirmation)
                {
                    BoardControllerManager.Instance.legalSelections.Remove((interactableNeedingConfirmation, BoardControllerManager.LegalSelection.Confirm));
                }
                _interactablesNeedingConfirmation.Clear();
                NextInstruction();
                // Returning at once matters: the list was cleared while the outer foreach
                // enumerates it, and advancing that enumerator would throw.
                return;
            }
        }

        // Only a removal (is_added false) of an action holding the awaited interactable counts.
        if (!_interactableNeedingDequeue || 
            is_added ||
            !game_action.interactables.Contains(_interactableNeedingDequeue as InteractableDynamic))
        {
            return;
        }
        
        BoardControllerManager.Instance.legalSelections.Remove((_interactableNeedingDequeue, BoardControllerManager.LegalSelection.Dequeue));
        _interactableNeedingDequeue = null;
        NextInstruction();
    }

    /// <summary>
    /// ForceStart sets _needToStartDay, Day turns it into _completeAtEndOfDay, and Evening consumes
    /// that. The wait pair holds the target phase for WaitUntilStateEnter and ForceNextZone.
    /// </summary>
    bool _needToStartDay;
    bool _completeAtEndOfDay;
    bool _waitingForStateEnter;
    GamePhase _waitingGamePhase;
    
    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        // Evaluated and cleared before the switch. A WaitUntilStateEnter step started by the
        // Evening branch's NextInstruction is therefore not satisfied by this same phase change.
        bool shouldGoToNextInstruction = _waitingForStateEnter && _waitingGamePhase == phase;
        if (shouldGoToNextInstruction)
        {
            _waitingForStateEnter = false;
        }
        
        switch (phase)
        {
            case GamePhase.Day:
                if (_needToStartDay)
                {
                    _needToStartDay = false;
                    _completeAtEndOfDay = true;
                    // Day has begun, so the targetless Click added by ForceStart is withdrawn.
                    BoardControllerManager.Instance.legalSelections.Remove((null, BoardControllerManager.LegalSelection.Click));
                }
                break;
            case GamePhase.Evening:
                if (_completeAtEndOfDay)
                {
                    _completeAtEndOfDay = false;
                    NextInstruction();
                }
                break;
        }

        if (!shouldGoToNextInstruction)
        {
            return;
        }
        
        NextInstruction();
    }

    /// <summary>
    /// Subscribed once; the late level load handler then decides per level whether the sequence
    /// runs.
    /// </summary>
    void Start()
    {
        Singleton<LevelManager>.Instance.LateLevelLoaded += LevelManager_OnLateLevelLoaded;
        Singleton<BoardControllerManager>.Instance.UnitSelected += BoardControllerManager_OnUnitSelected;
        Singleton<BoardControllerManager>.Instance.InteractableSelected += BoardControllerManager_OnInteractableSelected;
        Singleton<BoardControllerManager>.Instance.InteractableUnselected += BoardControllerManager_OnInteractableUnselected;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        Singleton<GameActionManager>.Instance.QueuedActionsUpdated += GameActionManager_OnQueuedActionsUpdated;
    }

    /// <summary>
    /// new WaitForSeconds names Unity's yield instruction type, not this method. A targetless Click
    /// is allowed for the duration and withdrawn before advancing.
    /// </summary>
    IEnumerator WaitForSeconds(float time)
    {
        BoardControllerManager.Instance.legalSelections.Add((null, BoardControllerManager.LegalSelection.Click));
        yield return new WaitForSeconds(time);
        BoardControllerManager.Instance.legalSelections.Remove((null, BoardControllerManager.LegalSelection.Click));
        NextInstruction();
    }
    
    /// <summary>
    /// Snapshots the camera's position target and waits until the target is at least delta away.
    /// Example with start (0,0,0) and delta 2: a target at (1.5,0,0) keeps waiting, while (2,0,0)
    /// ends it; a delta of 0 ends at the first check.
    /// </summary>
    IEnumerator WaitForCameraMovement(float delta)
    {
        Vector3 cam_pos = CameraManager.Instance.positionTarget;
        BoardControllerManager.Instance.legalSelections.Add((null, BoardControllerManager.LegalSelection.Click));
        yield return new WaitUntil(() => Vector3.Distance(CameraManager.Instance.positionTarget, cam_pos) >= delta);
        BoardControllerManager.Instance.legalSelections.Remove((null, BoardControllerManager.LegalSelection.Click));
        NextInstruction();
    }
}
