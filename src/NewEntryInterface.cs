/*
 * Base for entry cards that slide in from below and slide away on click, raising Closed once they
 * are gone. A transition state decides what each click does: a click during a slide finishes it at
 * once, and a click on an opened card starts closing it. The card listens to InputManager clicks
 * from Start until it is disabled, which happens when it closes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public abstract class NewEntryInterface : MonoBehaviour
{
    [Header("Animation Settings")]
    public float openDuration = 1f;
    public AnimationCurve openAnimationCurve;
    [Space]
    public float closeDuration = 1f;
    public AnimationCurve closeAnimationCurve;
    private NewEntryTransitionState transitionState = NewEntryTransitionState.Closed;
    
    public event CustomDelegates.VoidHandler Closed;

    private IEnumerator Open()
    {
        transitionState = NewEntryTransitionState.Opening;
        transform.DOLocalMoveY(0, openDuration).SetEase(openAnimationCurve);
        yield return new WaitForSeconds(openDuration);
        transitionState = NewEntryTransitionState.Opened;
    }

    private void QuickOpen()
    {
        // Stops the pending wait in Open and jumps the tween to its end, so the card is fully open
        // at once.
        StopAllCoroutines();
        transform.DOComplete();
        transitionState = NewEntryTransitionState.Opened;
    }

    private IEnumerator Close()
    {
        transitionState = NewEntryTransitionState.Closing;
        // Moves to three times the current world height; a card at world y 200 moves to 600.
        transform.DOMoveY(transform.position.y * 3, closeDuration).SetEase(closeAnimationCurve);
        yield return new WaitForSeconds(closeDuration);
        transitionState = NewEntryTransitionState.Closed;
        Closed?.Invoke();
        gameObject.SetActive(false);
    }
    
    private void QuickClose()
    {
        StopAllCoroutines();
        transform.DOComplete();
        transitionState = NewEntryTransitionState.Closed;
        // Raised before deactivation, as in Close, so listeners learn of the close even when it is
        // skipped ahead.
        Closed?.Invoke();
        gameObject.SetActive(false);
    }

    private void InputManager_OnClicked()
    {
        switch (transitionState)
        {
            case NewEntryTransitionState.Opened:
                StartCoroutine(Close());
                break;
            case NewEntryTransitionState.Opening:
                QuickOpen();
                break;
            case NewEntryTransitionState.Closed:
                StartCoroutine(Open());
                break;
            case NewEntryTransitionState.Closing:
                QuickClose();
                break;
        }
    }

    private void Start()
    {
        Singleton<InputManager>.Instance.Clicked += InputManager_OnClicked;

        // Mirrors the y position so the card starts below and rises to local y 0 as it opens; the
        // two-argument Vector3 also sets z to 0.
        transform.position = new Vector3(transform.position.x, -transform.position.y);
        StartCoroutine(Open());
    }

    private void OnDisable()
    {
        // Unsubscribing here means a closed, deactivated card ignores later clicks.
        Singleton<InputManager>.Instance.Clicked -= InputManager_OnClicked;
    }
}
