/*
 * Base class for permanent unit traits. LinkToUnit stores the unit and then calls ApplySpecialty
 * once, with no matching undo step.
 */
using UnityEngine;

public abstract class UnitSpecialty : MonoBehaviour
{
    protected Unit _unit;

    protected abstract void ApplySpecialty(Unit unit);
    
    public void LinkToUnit(Unit unit)
    {
        // _unit is set first because subclasses read it inside ApplySpecialty.
        this._unit = unit;
        ApplySpecialty(_unit);
    }
}
