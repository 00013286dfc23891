/*
 * Controls the end-of-day recap panel. It opens when the in-game UI enters the Recapitulation
 * state, and it decides which of the next-day and next-level buttons are clickable and what the
 * next-level button says. The panel can be slid down and back with tweens, fading a raycast
 * blocker in step. Start subscribes to UI, phase and level events, then deactivates the object and
 * records its base position and blocker alpha, which later restores rely on. Execution order 10
 * runs its lifecycle methods after components with the default order.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DefaultExecutionOrder(10)]
public class RecapInterface : MonoBehaviour
{
    public UnityEngine.UI.Button nextDayButton;
    public UnityEngine.UI.Button nextLevelButton;
    public TMP_Text nextLevelText;
    public string nextAreaLocalizationPath;
    public string restartZoneLocalizationPath;
    public string leavePlanetLocalizationPath;

    [Space]
    public RectTransform topBar;
    public Image raycastBlocker;
    public AnimationCurve hideAnimationTransition;
    public AnimationCurve showAnimationTransition;
    public float hideTransitionDuration;
    public Animator dropDownAnimator;

    [Space] 
    [Tooltip("This is played when the panel opens at the end of the day.")]
    public AudioAssetPlayer openAudioPlayer;
    [Tooltip("This is played when hiding the panel.")] 
    public AudioAssetPlayer hideAudioPlayer;
    [Tooltip("This is played when showing the panel after being hidden.")] 
    public AudioAssetPlayer showAudioPlayer;

    private float _baseYPosition;
    private float _baseRaycastBlockerAlpha;
    private bool _isHidden;
    private bool _isOnBoardingZone;

    /// <summary>
    /// Flips the hidden state. Hiding tweens the panel down, clears the blocker alpha and stops it
    /// catching raycasts. Showing reverses each step back to the values captured in Start.
    /// </summary>
    public void ToggleHideInterface()
    {
        _isHidden = !_isHidden;
        if (_isHidden)
        {
            // The target Y is computed from the top bar's position and rect height relative to
            // this panel, divided by the parent canvas's Y scale.
            transform.DOMoveY(-(topBar.position.y - topBar.rect.height - transform.position.y) / this.GetComponentInParent<Canvas>().transform.localScale.y, hideTransitionDuration).SetEase(hideAnimationTransition);
            SetRaycastBlockerAlpha(0f);
            raycastBlocker.raycastTarget = false;
            dropDownAnimator.SetBool("IsUp", true);
            hideAudioPlayer.PlayAudioClip();
        }
        else
        {
            transform.DOMoveY(_baseYPosition, hideTransitionDuration).SetEase(showAnimationTransition);
            SetRaycastBlockerAlpha(_baseRaycastBlockerAlpha);
            raycastBlocker.raycastTarget = true;
            dropDownAnimator.SetBool("IsUp", false);
            showAudioPlayer.PlayAudioClip();
        }
    }

    private void SetRaycastBlockerAlpha(float alpha)
    {
        // Only the alpha channel is tweened, from its current value to the target over
        // hideTransitionDuration. RGB is re-read and kept on each step.
        DOTween.To(() => raycastBlocker.color.a, (float value) =>
        {
            raycastBlocker.color = new Color(raycastBlocker.color.r, raycastBlocker.color.g, raycastBlocker.color.b, value);
        }, alpha, hideTransitionDuration);
    }

    public void OnNextDayButtonPressed()
    {
        // The panel is closed first. The next day is started only from the evening dialogue's
        // completion callback.
        this.gameObject.SetActive(false);
        //we are about to switch to late evening, but we can manually setup the phase here without calling the event.
        GameManager.Instance.currentPhase = GamePhase.LateEvening;
        DialogueManager.Instance.StartEveningDialogue(() =>
        {
            this.gameObject.SetActive(false);
            GameManager.Instance.StartNextDay();
        });
    }

    public void OnNextLevelButtonPressed()
    {
        this.gameObject.SetActive(false);
        //we are about to switch to late evening, but we can manually setup the phase here without calling the event.
        GameManager.Instance.currentPhase = GamePhase.LateEvening;
        // Unlike the next-day path, the next level starts immediately with no evening dialogue.
        GameManager.Instance.StartNextLevel();
    }

    private void InGameUIManager_OnStateChanged(InGameUIState state)
    {
        if (state == InGameUIState.Recapitulation)
        {
            OpenPanel();
        }
    }

    #region Methods

    /// <summary>
    /// play_sound is false when the panel is rebuilt after a language change, so only a real
    /// opening plays the open sound.
    /// </summary>
    private void OpenPanel(bool play_sound = true)
    {
        this.gameObject.SetActive(true);
        // Canvases and child layouts are rebuilt right after activation, so sizes reflect the
        // current content.
        Canvas.ForceUpdateCanvases();
        UIHelper.RebuildAllChildrenLayouts(transform);

        bool has_usable_interactable = InteractableManager.Instance.IsAtLeastOneInteractableUsable();
        bool all_units_hungry = CrewManager.Instance.AreAllUnitsHungry();
        
        if (play_sound)
            openAudioPlayer.PlayAudioClip();

        // On an onboarding level only the label is set. Button interactability is left as the
        // level-load handler and onboarding instructions set it.
        if (LevelManager.Instance.isCurrentLevelOnboarding == true)
        {
            nextLevelText.text = LocalizationManager.GetTranslation(nextAreaLocalizationPath);
            return;
        }

        // Next day requires at least one usable interactable, not every unit hungry, and a
        // non-onboarding zone.
        nextDayButton.interactable = has_usable_interactable && !all_units_hungry && !_isOnBoardingZone;
        // Next level is enabled when all objectives are done, showing either leave planet or next
        // area. It is also enabled when the crew is stuck (all hungry or nothing usable), showing
        // restart zone; e.g. unfinished objectives with all units hungry give restart zone.
        // Otherwise it is disabled but labelled as the next step. The onboarding-zone flag forces
        // it off in every branch.
        if(GameManager.Instance.AreAllObjectivesCompleted())
        {
            nextLevelButton.interactable = !_isOnBoardingZone;
            nextLevelText.text = LocalizationManager.GetTranslation(GameManager.Instance.IsLastZone() ? leavePlanetLocalizationPath : nextAreaLocalizationPath);
        }
        else if(all_units_hungry || !has_usable_interactable)
        {
            nextLevelButton.interactable = !_isOnBoardingZone;
            nextLevelText.text = LocalizationManager.GetTranslation(restartZoneLocalizationPath);
        }
        else
        {
            nextLevelButton.interactable = false;
            nextLevelText.text = LocalizationManager.GetTranslation(GameManager.Instance.IsLastZone() ? leavePlanetLocalizationPath : nextAreaLocalizationPath);
        }
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase == GamePhase.Morning)
        {
            // Next day stays disabled during the day until OpenPanel recomputes it. A hidden panel
            // is slid back so it is visible at the next opening.
            nextDayButton.interactable = false;

            if(_isHidden)
                ToggleHideInterface();
        }
    }

    private void LevelManager_OnLateLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        _isOnBoardingZone = level_scriptable.linkedZone.IsOnBoarding();
        // Onboarding zones start with both buttons enabled. Other zones start with both disabled
        // until the recap opens and evaluates them.
        nextLevelButton.interactable = _isOnBoardingZone;
        nextDayButton.interactable = _isOnBoardingZone;
    }

    private void LocalizationCustomManager_OnLanguageChanged()
    {
        // Re-running OpenPanel reapplies the translated label and recomputes the buttons, without
        // the open sound.
        OpenPanel(false);
    }

    private void Start()
    {
        InGameUIManager.Instance.StateChanged += InGameUIManager_OnStateChanged;
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        LevelManager.Instance.LateLevelLoaded += LevelManager_OnLateLevelLoaded;

        // Deactivating here triggers OnDisable, so the language subscription made in OnEnable is
        // dropped until the panel opens.
        this.gameObject.SetActive(false);

        // These captured values are the targets used when the panel is shown again.
        _baseYPosition = transform.position.y;
        _baseRaycastBlockerAlpha = raycastBlocker.color.a;
    }
    private void OnEnable()
    {
        LocalizationCustomManager.Instance.LanguageChanged += LocalizationCustomManager_OnLanguageChanged;
    }
    private void OnDisable()
    {
        LocalizationCustomManager.Instance.LanguageChanged -= LocalizationCustomManager_OnLanguageChanged;
    }

    #endregion
}
