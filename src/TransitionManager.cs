/*
 * Fades two UI canvas groups, a black overlay and a loading screen, by tweening their alpha. Each
 * fade turns raycast blocking on or off so input is stopped while a group covers the screen. A
 * shared flag marks a fade in progress and is cleared when any of these tweens completes. Start
 * hides both groups and waits for the bootstrap load to finish before subscribing. After that,
 * game wait events drive the black overlay and each level load fades the loading screen out.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Handles transitions and loading screen
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
    public CanvasGroup transitionCanvasGroup;
    public CanvasGroup loadingScreenCanvasGroup;

    bool _isTransitioning = false;

    void GameManager_OnStartedWaiting(float transition_duration)
    {
        FadeToBlack(transition_duration, true);
    }

    void GameManager_OnFinishedWaiting(float transition_duration)
    {
        FadeFromBlack(transition_duration, true);
    }

    public void FadeToBlack(float transition_duration, bool can_override_transition = true)
    {
        // With can_override_transition set to false, the fade is skipped while another is running.
        // Both event handlers pass true, so they always start a new tween.
        if (!can_override_transition && _isTransitioning) return;
        _isTransitioning = true;

        // Raycasts are blocked as soon as the fade starts; FadeFromBlack releases them at the
        // start instead of at the end.
        transitionCanvasGroup.blocksRaycasts = true;
        DoTweenHelpers.AlphaTo(transitionCanvasGroup, 1.0f, transition_duration).onComplete += () =>
        {
            _isTransitioning = false;
        };
    }

    public void FadeFromBlack(float transition_duration, bool can_override_transition = true)
    {
        if (!can_override_transition && _isTransitioning) return;
        _isTransitioning = true;

        transitionCanvasGroup.blocksRaycasts = false;
        DoTweenHelpers.AlphaTo(transitionCanvasGroup, 0.0f, transition_duration).onComplete += () =>
        {
            _isTransitioning = false;
        };
    }

    public void FadeToLoadingScreen(float transition_duration)
    {
        // No check is made here, so the loading screen always fades in, even during another fade.
        _isTransitioning = true;

        loadingScreenCanvasGroup.blocksRaycasts = true;
        DoTweenHelpers.AlphaTo(loadingScreenCanvasGroup, 1.0f, transition_duration).onComplete += () =>
        {
            _isTransitioning = false;
        };
    }

    public void FadeFromLoadingScreen(float transition_duration, bool can_override_transition = true)
    {
        // When a dialogue exists but its key is empty, the black overlay is snapped fully opaque
        // and blocks input. Lifting the loading screen then shows black instead of the level.
        if(DialogueManager.Instance.currentDialogueData != null && !DialogueManager.Instance.currentDialogueData.IsValid())
        {
            transitionCanvasGroup.blocksRaycasts = true;
            transitionCanvasGroup.alpha = 1;
        }

        _isTransitioning = true;

        loadingScreenCanvasGroup.blocksRaycasts = false;
        DoTweenHelpers.AlphaTo(loadingScreenCanvasGroup, 0.0f, transition_duration).onComplete += () =>
        {
            _isTransitioning = false;
        };
    }

    void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        FadeFromLoadingScreen(GameManager.Instance.gameSettings.newLevelTransition.fadeOutDuration);
    }

    /// <summary>
    /// The handlers are attached only when this event fires, so waits and level loads before then
    /// cause no fades.
    /// </summary>
    void BootstrapManager_OnLoadFinalized(Level_ScriptableObject level_scriptable, bool _)
    {
        GameManager.Instance.StartedWaiting += GameManager_OnStartedWaiting;
        GameManager.Instance.FinishedWaiting += GameManager_OnFinishedWaiting;

        LevelManager.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
    }

    void Start()
    {
        BootstrapManager.Instance.LoadFinalized += BootstrapManager_OnLoadFinalized;

        // Both groups start transparent and let clicks through, whatever their setup in the scene.
        transitionCanvasGroup.alpha = 0;
        transitionCanvasGroup.blocksRaycasts = false;
        loadingScreenCanvasGroup.alpha = 0;
        loadingScreenCanvasGroup.blocksRaycasts = false;
    }
}
