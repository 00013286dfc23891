/*
 * Drives animation, sound and destruction effects for the InteractableDynamic on the same
 * GameObject by listening to its StateChanged event from Start. Each change sets the animator
 * bools and stops any looping interaction sound. UnitInteracting then plays the start sound and
 * begins the loop. Done detaches the visuals, schedules their destruction and the smoke burst, and
 * plays the finish sound. The craft plant's processing sound comes from an animation event
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Contains all the vfx/sfx related to the interactable.
/// </summary>
public class InteractableEffects : MonoBehaviour
{
    [Header("Visuals")]
    [Header("References")]
    [Tooltip("The animator with \"Waiting\", \"Processing\" and \"Done\" booleans")]
    public Animator animator;
    [Tooltip("The particle effects played when the interactable is destroyed")]
    public GameObject smokeBurstWhenDestroyedPrefab;
    [Tooltip("The transform to unparent when the interaction is done")]
    public Transform visualsToUnparent;
    [Header("Settings")]
    [Tooltip("Duration before the transform to unparent is destroyed")]
    public float timeToDestroyVisuals;
    [Header("Audio")]
    public AudioAssetPlayer interactionStartedSoundPlayer;
    public AudioAssetPlayer interactionFinishedSoundPlayer;
    [Tooltip("This is used when the interaction needs to play a sound periodically.")]
    public AudioAssetPlayer interactingAudioPlayer;
    [ShowIf("ShouldShowDelayBetweenSoundsWhileInteracting")]
    public float delayBetweenSoundsWhileInteracting = 1;
    /// <summary>
    /// Read by ShowIf so the delay field appears in the inspector only when a looping player is
    /// assigned.
    /// </summary>
    public bool ShouldShowDelayBetweenSoundsWhileInteracting => interactingAudioPlayer;

    [Space]
    [InfoBox("Only used for the craft plant")]
    [Tooltip("e.g. The \"puff\" sound when the craft plant is processing.")]
    public AudioAssetPlayer processingSoundPlayer;

    private InteractableDynamic _linkedInteractable;
    
    /// <summary>
    /// Handle of the running sound loop, kept so the next state change can stop it.
    /// </summary>
    private Coroutine _audioWhileInteractingCoroutine;

    #region Methods

    private IEnumerator AudioWhileInteractingHandler()
    {
        // This is a fix for the Builder where the tool need to change before the sound play
        if (_linkedInteractable is InteractableBuilderBridge b &&
            !b.IsResourceValid(_linkedInteractable.lastUnitInteracting.carriedResource))
            yield break;

        interactingAudioPlayer.PlayAudioClip();

        // One WaitForSeconds is reused for every pause.
        WaitForSeconds wait = new WaitForSeconds(delayBetweenSoundsWhileInteracting);
        
        // Runs until LinkedInteractableDynamicOnStateChanged stops it on the next state change.
        while (true)
        {
            interactingAudioPlayer.PlayAudioClip();
            yield return wait;
        }
    }

    private void LinkedInteractableDynamicOnStateChanged(InteractableState state)
    {
        SetBoolAnimation(state);

        // Any state change ends the loop, so it only runs while UnitInteracting lasts.
        if (_audioWhileInteractingCoroutine != null)
        {
            StopCoroutine(_audioWhileInteractingCoroutine);
            _audioWhileInteractingCoroutine = null;
        }
        
        switch (state)
        {
            case InteractableState.UnitInteracting:
                interactionStartedSoundPlayer?.PlayAudioClip();
                
                if(interactingAudioPlayer)
                    _audioWhileInteractingCoroutine = StartCoroutine(AudioWhileInteractingHandler());
                
                break;
            case InteractableState.Done:
                if (visualsToUnparent)
                {
                    // Unparenting keeps the visuals in the scene even if the interactable is
                    // deactivated; they are destroyed after timeToDestroyVisuals.
                    visualsToUnparent.parent = null;
                    Destroy(visualsToUnparent.gameObject, timeToDestroyVisuals);
                }
                
                if (smokeBurstWhenDestroyedPrefab)
                    Singleton<CoroutineManager>.Instance.StartCoroutine(InstantiateSmokeVFX());

                interactionFinishedSoundPlayer?.PlayAudioClip();
                break;
        }
    }

    private IEnumerator InstantiateSmokeVFX()
    {
        // Waits as long as the visuals' destruction delay, so the smoke appears as they vanish.
        yield return new WaitForSeconds(timeToDestroyVisuals);

        if(_linkedInteractable.tile)
            Instantiate(smokeBurstWhenDestroyedPrefab, _linkedInteractable.tile.interactablePosition, Quaternion.identity);
    }

    private void SetBoolAnimation(InteractableState state)
    {
        if (!animator)
            return;

        // At most one bool is true; UnitInteracting sets all three false.
        animator.SetBool("Waiting", state == InteractableState.Waiting);
        animator.SetBool("Processing", state == InteractableState.Processing);
        animator.SetBool("Done", state == InteractableState.Done);
    }

    // Called from the animator
    public void Animator_OnProcessing()
    {
        processingSoundPlayer?.PlayAudioClip();
    }
    #endregion

    #region MonoBehaviour

    private void Start()
    {
        // Requires an InteractableDynamic on the same GameObject; state changes before this
        // subscription are not seen.
        _linkedInteractable = GetComponent<InteractableDynamic>();

        _linkedInteractable.StateChanged += LinkedInteractableDynamicOnStateChanged;
    }

    #endregion
}
