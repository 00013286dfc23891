/*
 * Holds one camera shot of the morning cinematic. In Awake it parks its virtual camera at priority
 * -100 and registers with the CinematicManager. Play raises the priority to 100, waits
 * delayBeforePlaying, then fires an animator trigger or tweens a tracked dolly along its path.
 * Near the end it can fade to black, and it then lowers the priority again and raises Ended.
 * Interrupt stops the routine and lowers the priority without raising Ended, so callers waiting on
 * Ended get no signal.
 */
using Cinemachine;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CinematicShot : MonoBehaviour
{
    public CinemachineVirtualCamera virtualCamera;
    [Tooltip("Higher values will play first")]
    public int priority;
    public float delayBeforePlaying;
    [Tooltip("Played at the end of the shot.")]
    public Transition fadeToBlackTransition;
    [Header("Animator")]
    public Animator animator;
    public string animatorTriggerName;
    
    /// <summary>
    /// CinematicManager adds a handler here each time it plays this shot and waits for it.
    /// </summary>
    public CustomDelegates.VoidHandler Ended;

    public float shotDuration = 2;
    public bool canPlayReversed = true;
    
    public void Play(bool play_reversed)
    {
        StartCoroutine(PlayRoutine(play_reversed));
    }

    public void Interrupt()
    {
        StopAllCoroutines();
        virtualCamera.Priority = -100;
    }

    private void Awake()
    {
        virtualCamera.Priority = -100;
        Singleton<CinematicManager>.Instance.RegisterShot(this);
    }

    private void OnDestroy()
    {
        Singleton<CinematicManager>.Instance.UnregisterShot(this);
    }

    private IEnumerator PlayRoutine(bool play_reversed)
    {
        // A shot with canPlayReversed off ignores the manager's alternating reversal request.
        if (!canPlayReversed) play_reversed = false;

        virtualCamera.Priority = 100;

        CinemachineTrackedDolly tracked_dolly = virtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>();

        yield return new WaitForSeconds(delayBeforePlaying);
        
        if(animator)
        {
            animator.SetTrigger(animatorTriggerName);
        }
        else if(tracked_dolly)
        {
            // The path position is set to its start before the tween, so a reversed shot runs from
            // 1 down to 0 and a normal shot from 0 up to 1, over shotDuration.
            tracked_dolly.m_PathPosition = play_reversed ? 1 : 0;
            DOTween.To(
                () => tracked_dolly.m_PathPosition,
                value => tracked_dolly.m_PathPosition = value,
                play_reversed ? 0 : 1,
                shotDuration);
        }
        
        // With shotDuration 2, delay 0.5 and fadeInDuration 0.3, this waits 1.2 s. The fade then
        // starts 1.7 s after Play and finishes exactly at shotDuration.
        yield return new WaitForSeconds(shotDuration - delayBeforePlaying - fadeToBlackTransition.fadeInDuration);

        if (fadeToBlackTransition.fadeInDuration > 0)
        {
            Singleton<TransitionManager>.Instance.FadeToBlack(fadeToBlackTransition.fadeInDuration, false);
            yield return new WaitForSeconds(fadeToBlackTransition.fadeInDuration + fadeToBlackTransition.waitDuration);

            // When the game is in the Waiting phase, the screen stays black rather than fading
            // back.
            if (Singleton<GameManager>.Instance.currentPhase != GamePhase.Waiting)
            {
                Singleton<TransitionManager>.Instance.FadeFromBlack(fadeToBlackTransition.fadeOutDuration, false);
            }
        }

        virtualCamera.Priority = -100;
        
        // The priority is lowered before Ended, so the manager's next shot raises its own camera
        // afterwards.
        Ended?.Invoke();
    }
}
