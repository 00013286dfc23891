/*
 * Rewards a unit for repeating the same kind of interaction. Each time the unit starts an
 * interaction with the same Interactable_ScriptableObject as the previous one, a combo grows, and
 * the unit's speed modifier for that interactable is taken from multiplierPerCombo. Switching to a
 * different interactable, or the Day phase starting, restores the modifier saved when the combo
 * began.
 */
using System;
using UnityEngine;

public class DurationOptimizerAbility : UnitAbility
{
    [Tooltip("Duration will get multiplied by the value at the index of the combo. ( 0.5 will go 2x faster )")]
    public float[] multiplierPerCombo = Array.Empty<float>();

    private int _currentCombo;
    private Interactable_ScriptableObject _lastInteractableInteracted;
    private float _previousMultiplier = 1;

    private void ResetCombo()
    {
        // The saved modifier is written back only if a combo actually raised it. The first
        // interaction of a day has no previous interactable.
        if (_currentCombo > 0 && _lastInteractableInteracted)
            _unit.currentInteractableSpeedModifiers[_lastInteractableInteracted] = _previousMultiplier;
        _currentCombo = 0;
        _lastInteractableInteracted = null;
        _previousMultiplier = 1;
    }

    private void IncreaseCombo()
    {
        // The first repeat saves the existing modifier, or 1 if there is none, so a reset can
        // restore it.
        if (_currentCombo == 0)
        {
            _previousMultiplier = 1;
            if (_unit.currentInteractableSpeedModifiers.TryGetValue(_lastInteractableInteracted,
                    out float multiplier)) _previousMultiplier = multiplier;
        }

        // The counter is raised before indexing, so index 0 is never read. With [1, 0.8, 0.5], the
        // second interaction in a row uses 0.8, the third and every later one use 0.5. An empty
        // array makes [^1] throw.
        _currentCombo++;

        float current_multiplier;
        if (_currentCombo < multiplierPerCombo.Length)
        {
            current_multiplier = multiplierPerCombo[_currentCombo];
        }
        else
        {
            current_multiplier = multiplierPerCombo[^1];
        }

        _unit.currentInteractableSpeedModifiers[_lastInteractableInteracted] = current_multiplier;
    }

    private void Unit_OnInteractionStarted(InteractableDynamic interactable)
    {
        // The very first interaction compares against null and resets, which does nothing but
        // clear state.
        if (interactable.interactableSO == _lastInteractableInteracted) IncreaseCombo();
        else ResetCombo();

        // The interactable is recorded after the comparison, so the next interaction compares
        // against this one.
        _lastInteractableInteracted = interactable.interactableSO;
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase != GamePhase.Day) return;
        ResetCombo();
    }

    protected override void EnableAbility(Unit unit)
    {
        unit.InteractionStarted += Unit_OnInteractionStarted;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }

    protected override void DisableAbility(Unit unit)
    {
        unit.InteractionStarted -= Unit_OnInteractionStarted;
        Singleton<GameManager>.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
    }
}
