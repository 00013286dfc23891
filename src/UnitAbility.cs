/*
 * Base class for unit abilities that can be switched on and off. LinkToUnit stores the unit and
 * enables the ability at once if the component is active. After that, OnEnable and OnDisable call
 * EnableAbility and DisableAbility, where subclasses hook and unhook their event handlers.
 */
using UnityEngine;

public abstract class UnitAbility : MonoBehaviour
{
    protected Unit _unit;

    protected abstract void EnableAbility(Unit unit);
    protected abstract void DisableAbility(Unit unit);

    /// <summary>
    /// Uses Unity's object truth test, so it is false both before linking and after the unit is
    /// destroyed.
    /// </summary>
    private bool isLinked => _unit;
    
    public void LinkToUnit(Unit unit)
    {
        this._unit = unit;
        
        // An inactive component is enabled later, through OnEnable.
        if(isActiveAndEnabled) EnableAbility(_unit);
    }

    private void OnEnable()
    {
        if(!isLinked) return;
        EnableAbility(_unit);
    }

    private void OnDisable()
    {
        if(!isLinked) return;
        DisableAbility(_unit);
    }
}
