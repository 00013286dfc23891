/*
 * Drives one crew portrait button whose behaviour depends on buttonLocation: crew list, ship or
 * log book. unitIndex, which is -1 for an empty slot, indexes both CrewManager.units and unitsSO,
 * and it picks which of three panels is shown and which graphic the button tints. Awake subscribes
 * to the available-unit count so the button can switch itself on or off. For a real unit, Start
 * wires clicks plus the unit, crew, language and queued-action events, then sets the initial
 * active state. Those events refresh the border, panel, texts and cancel-tasks button, and clicks
 * are routed by location.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitButtonInterface : MonoBehaviour
{
    [Header("References")]
    public UnityEngine.UI.Button mainButton;
    public UnityEngine.UI.Button cancelTasksButton;
    [Space]
    public GameObject portraitPanel;
    public UnityEngine.UI.Image portraitTargetGraphic;
    public UnityEngine.UI.Image backgroundTargetGraphic;
    public UnityEngine.UI.Image backgroundPatternTargetGraphic;
    [Space]
    public GameObject inShipPanel;
    public UnityEngine.UI.Image inShipTargetGraphic;
    [Space]
    public GameObject emptyPanel;
    public UnityEngine.UI.Image emptyTargetGraphic;
    
    [Space]
    public UnityEngine.UI.Image portraitImage;
    [Tooltip("Optional")]
    public UnityEngine.UI.Image borderImage;
    [Tooltip("Optional")]
    public CanvasGroup textCanvasGroup;
    [Tooltip("Optional")]
    public TMP_Text nameText;
    [Tooltip("Optional")]
    public TMP_Text abilityText;

    [Header("Settings")]
    public UnitButtonLocation buttonLocation;
    /// <summary>
    /// -1 marks an empty slot; any other value must be a valid index into both CrewManager.units
    /// and unitsSO.
    /// </summary>
    public int unitIndex = -1;
    public Color inShipColor = Color.gray;
    public Color hungryBorderColor;
    public Color selectedBorderColor;
    public float durationBeforeFadingTextIn = 0.5f;
    
    /// <summary>
    /// Border colour and visibility are read in Awake, only when a border image is assigned, and
    /// are restored once the unit stops being hungry.
    /// </summary>
    private Color _baseBorderColor;
    private bool _isBorderImageActiveAtStart;
    private bool _isSelected;
    private bool _isSwapModeActive;
    /// <summary>
    /// Holds the pending fade-in so that leaving swap mode can stop it before fading the text out;
    /// it is set back to null once the fade starts.
    /// </summary>
    private Coroutine WaitAndShowTextCoroutine;

    public void SetUnitIndex(int index)
    {
        unitIndex = index;

        // An empty slot only swaps panels and skips the sprite lookup, which needs a real index.
        if (index == -1)
        {
            SetPanelType(UnitButtonPanelType.Empty);
            return;
        }
        
        SetPanelType(UnitButtonPanelType.Portrait);

        portraitImage.sprite = CrewManager.Instance.unitsSO[unitIndex].unitSpritePreview;
    }

    /// <summary>
    /// Ignored while the button is inactive in the hierarchy, because StartCoroutine would fail on
    /// an inactive object and the flag would not match what the button shows.
    /// </summary>
    public void SetSwapModeActive(bool is_active)
    {
        if (!gameObject.activeInHierarchy) return;
        _isSwapModeActive = is_active;
        
        // Ship and log book buttons only record the flag; the text fade and the cancel-tasks
        // button belong to crew list buttons.
        if (buttonLocation != UnitButtonLocation.CrewList) return;
        
        if (textCanvasGroup)
        {
            if (_isSwapModeActive)
            {
                // The text appears durationBeforeFadingTextIn seconds after swap mode starts, 0.5
                // by default, and then fades in over 0.25 seconds.
                WaitAndShowTextCoroutine = StartCoroutine(WaitAndShowText());
            }
            else
            {
                if (WaitAndShowTextCoroutine != null)
                {
                    StopCoroutine(WaitAndShowTextCoroutine);
                }
                DoTweenHelpers.AlphaTo(textCanvasGroup, 0f, 0.25f);
            }
        }

        if (is_active)
        {
            // Swap mode always hides the cancel button; leaving swap mode recomputes its
            // visibility from selection and queued actions.
            cancelTasksButton.gameObject.SetActive(false);
        }
        else
        {
            UpdateCancelTasksButtonActive();
        }
    }

    public void SetSelected(bool is_selected)
    {
        _isSelected = is_selected;
        // The flag is stored even without a border, so UpdateBorderColor still skips its work
        // while the unit is selected.
        if (!borderImage) return;

        if (is_selected)
        {
            borderImage.color = selectedBorderColor;
        }
        else
        {
            SetBorderColorToUnselected();
        }
    }

    private void SetBorderColorToUnselected()
    {
        // A hungry unit keeps the hungry colour on deselect instead of going back to the base
        // colour.
        borderImage.color = CrewManager.Instance.units[unitIndex].state == UnitState.Hungry ? hungryBorderColor : _baseBorderColor;
    }

    private void CrewManager_OnAvailableUnitCountUpdated(int current, int previous)
    {
        if(buttonLocation == UnitButtonLocation.Ship) return;
        // Example: with 3 available units, buttons 0 to 2 stay active and button 3 or higher is
        // hidden; ship buttons ignore the count.
        gameObject.SetActive(unitIndex < current);
    }
    
    private void Unit_OnStateChanged(UnitState previous_state, UnitState current_state)
    {
        UpdateBorderColor();
    }
    
    private void UpdateBorderColor()
    {
        // The selected colour wins over state colours, and ship buttons never recolour their
        // border.
        if (_isSelected || !borderImage) return;
        if (buttonLocation == UnitButtonLocation.Ship) return;
        
        switch (CrewManager.Instance.units[unitIndex].state)
        {
            case UnitState.WaitingForDay:
                // Returns the border to the visibility captured in Awake; states other than
                // WaitingForDay and Hungry leave the border as it is.
                if (!_isBorderImageActiveAtStart)
                {
                    borderImage.gameObject.SetActive(false);
                }
                
                borderImage.color = _baseBorderColor;
                break;
            case UnitState.Hungry:
                borderImage.gameObject.SetActive(true);
                borderImage.color = hungryBorderColor;
                break;
        }
    }

    private void UpdatePanelType()
    {
        switch (buttonLocation)
        {
            case UnitButtonLocation.CrewList:
                // Crew list buttons show the greyed in-ship panel while the unit is aboard; ship
                // slots show a portrait unless the slot is empty.
                SetPanelType(CrewManager.Instance.units[unitIndex].isInsideShip
                    ? UnitButtonPanelType.InShip
                    : UnitButtonPanelType.Portrait);
                break;
            case UnitButtonLocation.Ship:
                SetPanelType(unitIndex == -1 ? UnitButtonPanelType.Empty : UnitButtonPanelType.Portrait);
                break;
        }
    }

    private void SetPanelType(UnitButtonPanelType panel_type)
    {
        // Exactly one panel stays active, and the button's targetGraphic follows it so that colour
        // transitions tint the visible panel.
        portraitPanel.gameObject.SetActive(panel_type == UnitButtonPanelType.Portrait);
        inShipPanel.gameObject.SetActive(panel_type == UnitButtonPanelType.InShip);
        emptyPanel.gameObject.SetActive(panel_type == UnitButtonPanelType.Empty);

        switch (panel_type)
        {
            case UnitButtonPanelType.Portrait:
                mainButton.targetGraphic = portraitTargetGraphic;
                break;
            case UnitButtonPanelType.InShip:
                mainButton.targetGraphic = inShipTargetGraphic;
                break;
            case UnitButtonPanelType.Empty:
                mainButton.targetGraphic = emptyTargetGraphic;
                break;
        }
    }
    
    private void ClickedFromCrewList()
    {
        // Clicks toggle ship membership only during the Morning phase in swap mode; otherwise they
        // select the unit on the board.
        if (_isSwapModeActive && GameManager.Instance.currentPhase == GamePhase.Morning)
        {
            CrewManager.Instance.ToggleUnitInShip(unitIndex);
        }
        else
        {
            BoardControllerManager.Instance.SelectUnit(CrewManager.Instance.units[unitIndex]);
        }
    }

    private void ClickedFromShip()
    {
        // Empty ship slots ignore clicks.
        if (unitIndex == -1) return;
        
        if (_isSwapModeActive && GameManager.Instance.currentPhase == GamePhase.Morning)
        {
            CrewManager.Instance.ToggleUnitInShip(unitIndex);
        }
        else
        {
            // Outside Morning swap mode, a ship click opens the log book's crew list on this unit.
            InGameUIManager.Instance.logBook.OpenCrewList(CrewManager.Instance.unitsSO[unitIndex]);
        }
    }

    private void ClickedFromLogBook()
    {
        InGameUIManager.Instance.logBook.OpenCrewList(CrewManager.Instance.unitsSO[unitIndex]);
    }
    
    private void MainButton_OnClicked()
    {
        switch (buttonLocation)
        {
            case UnitButtonLocation.CrewList:
                ClickedFromCrewList();
                break;
            case UnitButtonLocation.Ship:
                ClickedFromShip();
                break;
            case UnitButtonLocation.LogBook:
                ClickedFromLogBook();
                break;
        }
    }

    private void CancelTasksButton_OnClick()
    {
        // Opens a confirmation pop-up for this unit rather than cancelling anything directly.
        InGameUIManager.Instance.confirmationPopUpInterface.Display(ConfirmationPopUpInterface.PopUpType.CancelAllTasks,
            CrewManager.Instance.units[unitIndex]);
    }

    private void CrewManager_OnSelectionChanged(bool is_selected)
    {
        // Subscribed to the unit's own SelectionChanged in Start; the argument is ignored and
        // visibility is recomputed from the current state.
        if(buttonLocation != UnitButtonLocation.CrewList) return;
        UpdateCancelTasksButtonActive();
    }

    private void UpdateCancelTasksButtonActive()
    {
        // Onboarding zones hide the button here, whatever the selection or queue.
        if (LevelManager.Instance.currentLoadedLevel.linkedZone.IsOnBoarding())
        {
            cancelTasksButton.gameObject.SetActive(false);
            return;
        }
        
        int queued_actions_count = GameActionManager.Instance.GetUnitQueuedActions(CrewManager.Instance.units[unitIndex]).Count;
        
        // Shown only outside swap mode, when the unit is selected and has at least one queued action.
        cancelTasksButton.gameObject.SetActive(!_isSwapModeActive && CrewManager.Instance.units[unitIndex].isSelected && queued_actions_count > 0);
    }

    private void GameActionManager_OnQueuedActionsUpdated(Unit unit, GameAction game_action, bool is_added)
    {
        // The event fires for every unit, so updates for other units are dropped first.
        if (unit.unitIndex != unitIndex) return;
        
        if(buttonLocation != UnitButtonLocation.CrewList) return;
        UpdateCancelTasksButtonActive();
    }

    private void CrewManager_OnUnitsInShipValueChanged()
    {
        UpdatePanelType();

        if (buttonLocation != UnitButtonLocation.CrewList) return;

        // While the unit is aboard, its name and ability text turn inShipColor, grey by default,
        // and the cancel button hides. Leaving the ship sets the text back to white, but the
        // cancel button waits for the next selection or queue update.
        Color font_color = CrewManager.Instance.units[unitIndex].isInsideShip ? inShipColor : Color.white;
        nameText.color = font_color;
        abilityText.color = font_color;
        
        if (CrewManager.Instance.units[unitIndex].isInsideShip)
        {
            cancelTasksButton.gameObject.SetActive(false);
        }
    }
    
    private void LocalizationCustomManager_OnLanguageChanged()
    {
        UpdateTexts();
    }
    
    private void UpdateTexts()
    {
        nameText.text = CrewManager.Instance.unitsSO[unitIndex].GetTranslatedName();
        abilityText.text = CrewManager.Instance.unitsSO[unitIndex].GetTranslatedSpecialityShortDescription();
    }

    private void Unit_OnSelectionChanged(bool is_selected)
    {
        SetSelected(is_selected);
    }

    private void Awake()
    {
        // Subscribed in Awake so that a button hidden by Start still hears count changes and can
        // turn itself back on.
        CrewManager.Instance.AvailableUnitCountUpdated += CrewManager_OnAvailableUnitCountUpdated;

        if (!borderImage) return;
        _baseBorderColor = borderImage.color;
        _isBorderImageActiveAtStart = borderImage.gameObject.activeSelf;
    }

    private void Start()
    {
        mainButton.onClick.AddListener(MainButton_OnClicked);
        cancelTasksButton.onClick.AddListener(CancelTasksButton_OnClick);

        if (textCanvasGroup)
        {
            // The text starts invisible and only fades in during swap mode.
            textCanvasGroup.alpha = 0f;
        }

        // Empty slots skip every unit subscription, which is why OnDestroy returns early for them
        // too.
        if (unitIndex == -1) return;

        switch (buttonLocation)
        {
            case UnitButtonLocation.CrewList:
                CrewManager.Instance.UnitsInShipValueChanged += CrewManager_OnUnitsInShipValueChanged;
                CrewManager.Instance.units[unitIndex].SelectionChanged += Unit_OnSelectionChanged;
                LocalizationCustomManager.Instance.LanguageChanged += LocalizationCustomManager_OnLanguageChanged;
                
                UpdateTexts();

                backgroundTargetGraphic.color = CrewManager.Instance.unitsSO[unitIndex].color;
                backgroundPatternTargetGraphic.sprite = CrewManager.Instance.unitsSO[unitIndex].uiPattern;
                break;
            case UnitButtonLocation.Ship:
                CrewManager.Instance.UnitsInShipValueChanged += CrewManager_OnUnitsInShipValueChanged;
                
                backgroundTargetGraphic.color = CrewManager.Instance.unitsSO[unitIndex].color;
                break;
            case UnitButtonLocation.LogBook:
                backgroundTargetGraphic.color = CrewManager.Instance.unitsSO[unitIndex].color;
                break;
        }

        portraitImage.sprite = CrewManager.Instance.unitsSO[unitIndex].unitSpritePreview;
        CrewManager.Instance.units[unitIndex].StateChanged += Unit_OnStateChanged;
        // Every location subscribes, but the handler acts only for crew list buttons; their border
        // colour comes from the separate Unit_OnSelectionChanged subscription.
        CrewManager.Instance.units[unitIndex].SelectionChanged += CrewManager_OnSelectionChanged;
        GameActionManager.Instance.QueuedActionsUpdated += GameActionManager_OnQueuedActionsUpdated;
        
        // The initial active state follows the same index rule as
        // CrewManager_OnAvailableUnitCountUpdated, but here it applies to ship buttons too.
        gameObject.SetActive(unitIndex < CrewManager.Instance.availableUnitCount);
    }

    private IEnumerator WaitAndShowText()
    {
        yield return new WaitForSeconds(durationBeforeFadingTextIn);
        DoTweenHelpers.AlphaTo(textCanvasGroup, 1f, 0.25f);
        // Cleared so that SetSwapModeActive does not try to stop a coroutine that has already
        // finished.
        WaitAndShowTextCoroutine = null;
    }

    private void OnEnable()
    {
        // Refreshes the border each time the button is shown.
        UpdateBorderColor();
    }

    private void OnDestroy()
    {
        // These handlers are removed even if they were never added; removing an absent handler
        // from a C# event does nothing.
        CrewManager.Instance.AvailableUnitCountUpdated -= CrewManager_OnAvailableUnitCountUpdated;
        CrewManager.Instance.UnitsInShipValueChanged -= CrewManager_OnUnitsInShipValueChanged;
        LocalizationCustomManager.Instance.LanguageChanged -= LocalizationCustomManager_OnLanguageChanged;
        GameActionManager.Instance.QueuedActionsUpdated -= GameActionManager_OnQueuedActionsUpdated;
        if (unitIndex == -1) return;
        CrewManager.Instance.units[unitIndex].StateChanged -= Unit_OnStateChanged;
        CrewManager.Instance.units[unitIndex].SelectionChanged -= Unit_OnSelectionChanged;
        CrewManager.Instance.units[unitIndex].SelectionChanged -= CrewManager_OnSelectionChanged;
    }
}
