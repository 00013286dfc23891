/*
 * When this unit's trigger touches another unit during the Day phase, both units get a speed
 * multiplier, keyed by this ability, for speedBoostDuration seconds. Each boosted unit's end time
 * is stored, so repeated contacts extend that unit's boost rather than being cut short by an
 * earlier routine. When a routine finishes, it removes only the expired boosts, and this unit
 * keeps its own boost while any other unit is still boosted. When the Day phase starts, every
 * routine stops and every boost is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MemberSpeedBoostAbility : UnitAbility
{
    public float speedBoostValue = 2.0f;
    public float speedBoostDuration = 1.0f;
    public string unitTag = "Unit";
    public float timeMargin = 0.001f;
    
    /// <summary>
    /// Maps each boosted unit's movement to the Time.time at which its boost is due to end.
    /// </summary>
    private readonly Dictionary<UnitMovements, float> _otherAffectMovements = new();

    protected override void EnableAbility(Unit unit)
    {
        _otherAffectMovements.Clear();
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }

    protected override void DisableAbility(Unit unit)
    {
        Singleton<GameManager>.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase != GamePhase.Day) return;
        
        // Pending routines are stopped first, so none of them runs a removal after the full clear.
        StopAllCoroutines();
        RemoveSpeedBoosts(true);
    }
    
    private void RemoveSpeedBoosts(bool force_all)
    {
        List<UnitMovements> to_remove = new();
        float current_time_seconds = Time.time;
        
        if (force_all)
        {
            foreach (UnitMovements movement in _otherAffectMovements.Keys)
            {
                movement.RemoveSpeedMultiplier(this);
            }
            
            _otherAffectMovements.Clear();
            _unit.unitMovements.RemoveSpeedMultiplier(this);
            return;
        }
        
        foreach (UnitMovements other_unit_movement in _otherAffectMovements.Keys)
        {
            float wanted_end_time = _otherAffectMovements[other_unit_movement];
            // Boosts whose end time has come (within timeMargin seconds) are removed, so a boost
            // renewed later outlives the earlier routine.
            float current_delta = wanted_end_time - current_time_seconds;

            // Boost at t=10 lasting 1 s ends at 11. A new contact at 10.5 moves the end to 11.5,
            // so the first routine at 11 sees a delta of 0.5 and keeps the boost, and the second
            // at 11.5 removes it.
            if (current_delta <= timeMargin)
            {
                to_remove.Add(other_unit_movement);
            }
        }
        
        // Removal happens after the scan because a Dictionary cannot be modified while its keys
        // are being enumerated.
        foreach (UnitMovements movement in to_remove)
        {
            _otherAffectMovements.Remove(movement);
            movement.RemoveSpeedMultiplier(this);
        }

        if (_otherAffectMovements.Count == 0)
        {
            _unit.unitMovements.RemoveSpeedMultiplier(this);
        }
    }

    private IEnumerator SpeedBoostRoutine(Unit other_unit)
    {
        _unit.unitMovements.AddSpeedMultiplier(this, speedBoostValue);
        other_unit.unitMovements.AddSpeedMultiplier(this, speedBoostValue);

        _otherAffectMovements[other_unit.unitMovements] = Time.time + speedBoostDuration;

        yield return new WaitForSeconds(speedBoostDuration);

        RemoveSpeedBoosts(false);
    }
    
    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(unitTag)) return;

        // The Unit is looked up on the collider's grandparent, so unit colliders are expected two
        // levels below the Unit component.
        var other_unit = other.transform.parent?.parent?.GetComponent<Unit>();
        if (other_unit == null) return;

        // A unit touching its own trigger, and any contact outside the Day phase, starts no boost.
        if (other_unit == _unit ||
            Singleton<GameManager>.Instance.currentPhase != GamePhase.Day) return;

        StartCoroutine(SpeedBoostRoutine(other_unit));
    }
}
