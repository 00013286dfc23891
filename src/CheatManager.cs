/*
 * Drives a debug panel and keyboard shortcuts that change live game state: crew units, zone, food,
 * ecological score, time scale, day length, the day timer, manual unit moves, a debug-info
 * overlay, free-fly cameras and UI visibility. Start wires each panel button to a GameManager,
 * CrewManager or ScoreManager call and subscribes to their events to keep labels current.
 * UpdateAllTexts refreshes every label at once when a level loads or the panel opens. Each Update,
 * holding F1 fades the panel in unless its button opened it, and Ctrl, Shift or both with F1–F12
 * runs the matching inspector-set CheatParameter through Execute.
 */
using System.Globalization;
using Cinemachine;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CheatManager : Singleton<CheatManager>
{
    /// <summary>
    /// One shortcut's actions: Execute runs every name in order, but the names that take a
    /// parameter all read Parameter[0], so they share it.
    /// </summary>
    [System.Serializable]
    public class CheatParameter
    {
        
        /// <summary>
        /// Recognised names are the cases in Execute; any other name logs an error and is skipped.
        /// </summary>
        public string[] CheatName;
        public string[] Parameter;
    }
    [Header("References")]
    public Button openClosePanelButton;
    public CanvasGroup canvasGroup;
    
    [Space]
    public TMP_Text currentUnitCountText;
    public Button decreaseUnitCountButton;
    public Button increaseUnitCountButton;
    public Button resetUnitCountButton;
    
    
    [Space]
    public TMP_Text currentZoneText;
    public Button previousZoneButton;
    public Button restartZoneButton;
    public Button nextZoneButton;
    
    [Space]
    public TMP_Text currentFoodCountText;
    public Button decreaseFoodCountButton;
    public Button increaseFoodCountButton;

    [Space]
    public TMP_Text currentEcologicalImpactValueText;
    public Button decreaseEcologicalImpactButton;
    public Button increaseEcologicalImpactButton;
    
    [Space]
    public TMP_Text currentTimeScaleText;
    public Button decreaseTimeScaleButton;
    public Button increaseTimeScaleButton;
    public Button resetTimeScaleButton;
    
    [Space]
    public TMP_Text currentDayDurationText;
    public Button decreaseDayDurationButton;
    public Button increaseDayDurationButton;
    public Button resetDayDurationButton;
    
    [Space]
    public Button endDayButton;
    
    [Space]
    public Button manuallyMoveUnitsButton;
    public CheckBoxInterface manuallyMoveUnitsToggle;

    [Space]
    public Button debugInfoButton;
    public CheckBoxInterface debugInfoToggle;
    public CanvasGroup debugInfoCanvasGroup;

    /// <summary>
    /// Entry i fires on F1+i with the matching modifiers; only the first 12 entries are reachable,
    /// and null or nameless entries are ignored.
    /// </summary>
    [Header("Shortcuts")]
    public CheatParameter[] ControlFKeyArray = new CheatParameter[12];
    public CheatParameter[] ShiftFKeyArray = new CheatParameter[12];
    public CheatParameter[] ControlShiftFKeyArray = new CheatParameter[12];

    [Header("Free fly camera")]
    public FreeFlyCamera freeFlyController = null;
    /// <summary>
    /// free_cam's parameter indexes this array; an out-of-range index such as -1 turns free flight
    /// off.
    /// </summary>
    public CinemachineVirtualCamera[] freeFlyCams = null;

    /// <summary>
    /// Set only by the button toggle; while true, F1 hold-fading is skipped.
    /// </summary>
    private bool _isPanelOpened;
    /// <summary>
    /// Starts false, so the debug overlay is hidden until toggled.
    /// </summary>
    private bool _isDebugInfoOpened;

    // Start is called before the first frame update
    void Start()
    {
        Singleton<LevelManager>.Instance.LevelLoaded += LevelManager_OnLevelLoaded; 
        openClosePanelButton.onClick.AddListener(OpenCloseCheatPanel);
        // The panel starts invisible and lets clicks through.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        
        
        // The label follows CrewManager's event; the second argument is ignored.
        Singleton<CrewManager>.Instance.AvailableUnitCountUpdated += (current, _) =>
        {
            currentUnitCountText.text = $"{current}";
        };
        decreaseUnitCountButton.onClick.AddListener(() =>
        {
            // Unit count edits apply only during Morning.
            if(Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning) return;
            Singleton<CrewManager>.Instance.RemoveAvailableUnit(1);
        });
        increaseUnitCountButton.onClick.AddListener(() =>
        {
            if(Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning) return;
            Singleton<CrewManager>.Instance.AddAvailableUnit(1);
        });
        resetUnitCountButton.onClick.AddListener(() =>
        {
            if(Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning) return;
            Singleton<CrewManager>.Instance.UpdateUnitCountToZone();
        });
        
        
        // The zone label isn't set by these buttons; only UpdateAllTexts writes it, on level load
        // or panel opening.
        restartZoneButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_RestartZone();
        });
        previousZoneButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_StartPreviousZone();
        });
        nextZoneButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_StartNextZone();
        });
        
        Singleton<GameManager>.Instance.resourceInventory.ResourceInventoryUpdated += resource =>
        {
            // Only food changes update the label, which is read back from the inventory rather
            // than taken from the event.
            if (resource != ResourceType.Food) return;
            currentFoodCountText.text = $"{Singleton<GameManager>.Instance.resourceInventory.GetResourceAmount(ResourceType.Food)}";
        };
        decreaseFoodCountButton.onClick.AddListener(() =>
        {
            // Removal goes through RemoveResource while addition uses CHEAT_AddFood; neither
            // writes the label, which follows the inventory event.
            Singleton<GameManager>.Instance.RemoveResource(ResourceType.Food, 1);
        });
        increaseFoodCountButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_AddFood(1);
        });
        
        
        Singleton<ScoreManager>.Instance.EcologicalImpactChanged += current_score =>
        {
            currentEcologicalImpactValueText.text = $"{current_score}";
        };
        decreaseEcologicalImpactButton.onClick.AddListener(() =>
        {
            Singleton<ScoreManager>.Instance.AddEcologicalScore(-1);
        });
        increaseEcologicalImpactButton.onClick.AddListener(() =>
        {
            Singleton<ScoreManager>.Instance.AddEcologicalScore(1);
        });

        
        // Time scale moves in 0.5 steps within 0..3, e.g. 2.5 goes to 3 and 0.5 to 0, which pauses
        // scaled time. The label is written directly because no event reports the change.
        decreaseTimeScaleButton.onClick.AddListener(() =>
        {
            Time.timeScale = Mathf.Max(Time.timeScale - 0.5f, 0);
            currentTimeScaleText.text = $"{Time.timeScale}";
        });
        increaseTimeScaleButton.onClick.AddListener(() =>
        {
            Time.timeScale = Mathf.Min(Time.timeScale + 0.5f, 3);
            currentTimeScaleText.text = $"{Time.timeScale}";
        });
        resetTimeScaleButton.onClick.AddListener(() =>
        {
            Time.timeScale = 1;
            currentTimeScaleText.text = $"{Time.timeScale}";
        });
        
        
        // Day duration moves by 1, and the label reads back GameManager's resulting value rather
        // than assuming the step.
        decreaseDayDurationButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_AddDayDuration(-1);
            currentDayDurationText.text = $"{Singleton<GameManager>.Instance.currentDayDuration}";
        });
        increaseDayDurationButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_AddDayDuration(1);
            currentDayDurationText.text = $"{Singleton<GameManager>.Instance.currentDayDuration}";
        });
        resetDayDurationButton.onClick.AddListener(() =>
        {
            Singleton<GameManager>.Instance.CHEAT_ResetDayDuration();
            currentDayDurationText.text = $"{Singleton<GameManager>.Instance.currentDayDuration}";
        });
        
        
        endDayButton.onClick.AddListener(() =>
        {
            // Ending the timer is allowed only in the Day phase.
            if (Singleton<GameManager>.Instance.currentPhase != GamePhase.Day) return;
            Singleton<GameManager>.Instance.timer.EndTimer();
        });
        
        
        manuallyMoveUnitsButton.onClick.AddListener(() =>
        {
            // Flips GameManager's flag and mirrors the new value on the checkbox.
            Singleton<GameManager>.Instance.DEBUG_isClickOnTileToMoveEnabled =
                !Singleton<GameManager>.Instance.DEBUG_isClickOnTileToMoveEnabled;
            manuallyMoveUnitsToggle.SetSelected(Singleton<GameManager>.Instance.DEBUG_isClickOnTileToMoveEnabled);
        });
        
        
        // Hides the overlay to match the initial flag.
        debugInfoCanvasGroup.alpha = _isDebugInfoOpened ? 1 : 0;
        
        debugInfoButton.onClick.AddListener(() =>
        {
            // The flag, checkbox and overlay alpha change together, so they stay in agreement.
            _isDebugInfoOpened = !_isDebugInfoOpened;
            debugInfoToggle.SetSelected(_isDebugInfoOpened);
            debugInfoCanvasGroup.alpha = _isDebugInfoOpened ? 1 : 0;
        });
    }

    private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        UpdateAllTexts();
    }

    /// <summary>
    /// Toggles the panel, which fades over 0.25 s on unscaled time so it still animates at time
    /// scale 0. Raycast blocking switches at once, so a closing panel stops taking clicks before it
    /// fades out.
    /// </summary>
    public void OpenCloseCheatPanel()
    {
        _isPanelOpened = !_isPanelOpened;
        DOTween.To(
                () => canvasGroup.alpha,
                value => canvasGroup.alpha = value,
                _isPanelOpened ? 1 : 0,
                0.25f)
            .SetUpdate(true);
        canvasGroup.blocksRaycasts = _isPanelOpened;
        
        // Labels are refreshed only on opening.
        if (_isPanelOpened) UpdateAllTexts();
    }

    /// <summary>
    /// Brings every label and toggle in line with current state, including the zone, time scale and
    /// day duration, which no subscribed event covers.
    /// </summary>
    private void UpdateAllTexts()
    {
        currentUnitCountText.text = $"{Singleton<CrewManager>.Instance.availableUnitCount}";
        currentZoneText.text = $"{Singleton<GameManager>.Instance.currentZoneIndex}";
        currentFoodCountText.text = $"{Singleton<GameManager>.Instance.resourceInventory.GetResourceAmount(ResourceType.Food)}";
        currentEcologicalImpactValueText.text = $"{Singleton<ScoreManager>.Instance.currentEcologicalScore}";
        currentTimeScaleText.text = $"{Time.timeScale}";
        currentDayDurationText.text = $"{Singleton<GameManager>.Instance.currentDayDuration}";
        manuallyMoveUnitsToggle.SetSelected(Singleton<GameManager>.Instance.DEBUG_isClickOnTileToMoveEnabled);
        debugInfoToggle.SetSelected(_isDebugInfoOpened);
    }

    private void Execute(CheatParameter cheat)
    {
        // Each name runs in sequence, and an unknown one doesn't stop the rest.
        for(int i = 0; i < cheat.CheatName.Length; i++)
        {
            switch (cheat.CheatName[i])
            {
                case "add_unit":
                    Singleton<CrewManager>.Instance.AddAvailableUnit(1);
                    break;
        
                case "remove_unit":
                    Singleton<CrewManager>.Instance.RemoveAvailableUnit(1);
                    break;
        
                case "next_level":
                    // Calls the same restart as the panel's restart button.
                    Singleton<GameManager>.Instance.CHEAT_RestartZone();
                    break;

                case "next_zone":
                    Singleton<GameManager>.Instance.CHEAT_StartNextZone();
                    break;
                
                case "time_reset":
                    Time.timeScale = 1f;
                    break;
                
                case "time_scale":
                    // Adds the parameter and clamps to 0.01..50, e.g. "0.5" turns 1 into 1.5 and
                    // "-10" gives 0.01; this can exceed the panel's cap of 3. The invariant
                    // culture makes "0.5" parse the same under any locale.
                    Time.timeScale = Mathf.Clamp(Time.timeScale + float.Parse(cheat.Parameter[0], CultureInfo.InvariantCulture), 0.01f, 50f);
                    break;
                
                case "free_cam":

                    // The active cam is disabled first, so at most one free-fly cam is on after
                    // this case.
                    if (currentFlyCam != -1)
                    {
                        freeFlyCams[currentFlyCam].enabled = false;
                    }
                    
                    // A valid index enables flight with a locked cursor on that cam; any other
                    // index disables flight and resets currentFlyCam.
                    int index = int.Parse(cheat.Parameter[0]);
                    if (index >= 0 && index < freeFlyCams.Length)
                    {
                        freeFlyController.enabled = true;
                        freeFlyController.UpdateCursorMode(true, true);
                        freeFlyController.lockCursor = true;
                        freeFlyController.ChangeCam(freeFlyCams[index].transform);
                        freeFlyCams[index].enabled = true;
                        currentFlyCam = index;
                    }
                    else
                    {
                        freeFlyController.UpdateCursorMode(false, false);
                        freeFlyController.enabled = false;
                        currentFlyCam = -1;
                    }

                    break;
                case "toggle_worldspace_ui":
                    // Toggles the camera on CameraManager named uiCamera.
                    Singleton<CameraManager>.Instance.uiCamera.enabled = !Singleton<CameraManager>.Instance.uiCamera.enabled;
                    break;
                case "toggle_screenspace_ui":
                    // Only an alpha of exactly 0 counts as hidden; any other value is set to 0.
                    if (Singleton<InGameUIManager>.Instance.allPanelsCanvasGroup.alpha == 0)
                    {
                        Singleton<InGameUIManager>.Instance.allPanelsCanvasGroup.alpha = 1;
                    }
                    else
                    {
                        Singleton<InGameUIManager>.Instance.allPanelsCanvasGroup.alpha = 0;
                    }
                    break;
                default:
                    Debug.LogError($"Cheat not found: {cheat.CheatName[i]}");
                    break;
            }
        }
    }

    private void HandleOpeningWithShortcut()
    {
        if (_isPanelOpened) return;

        // Holding F1 fades the panel in at 8 alpha per real second, about 0.125 s fully, whatever
        // the time scale; release fades it out. Skipped while opened by button.
        if (Keyboard.current.f1Key.isPressed)
        {
            if (canvasGroup.alpha < 1)
            {
                canvasGroup.alpha += Time.unscaledDeltaTime * 8;
            }
            // Raycasts are blocked as soon as F1 is held, but on release they are turned off only
            // while alpha is still above 0.
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            if (canvasGroup.alpha > 0)
            {
                canvasGroup.alpha -= Time.unscaledDeltaTime * 8;
                canvasGroup.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// -1 means no free-fly cam is active; otherwise it is the index into freeFlyCams that Execute
    /// enabled last.
    /// </summary>
    public int currentFlyCam = -1;



    // Update is called once per frame
    void Update()
    {
        // Runs first, so Ctrl+F1 or Shift+F1 also fades the panel in while running entry 0.
        HandleOpeningWithShortcut();

        bool isControlHeld = Keyboard.current.ctrlKey.isPressed;
        bool isShiftHeld = Keyboard.current.shiftKey.isPressed;
        if (!isControlHeld && !isShiftHeld) return;

        // Ctrl+Shift takes priority over either key alone, e.g. Ctrl+Shift+F3 runs
        // ControlShiftFKeyArray[2].
        CheatParameter[] cheats = isControlHeld && isShiftHeld ? ControlShiftFKeyArray :
            isControlHeld ? ControlFKeyArray : ShiftFKeyArray;
        for (int i = 0; i < cheats.Length && i < 12; i++)
        {
            // Key.F1 + i reaches F12 at i = 11, which is why the loop stops at 12;
            // wasPressedThisFrame fires once per key press, not while the key is held.
            if (Keyboard.current[Key.F1 + i].wasPressedThisFrame && cheats[i]?.CheatName?.Length > 0)
                Execute(cheats[i]);
        }
    }
}
