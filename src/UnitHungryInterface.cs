/*
 * Shows this object only while the parent Unit is hungry; it starts hidden and is toggled by the
 * unit's state changes.
 */
using UnityEngine;

public class UnitHungryInterface : MonoBehaviour
{
    private void Unit_OnStateChanged(UnitState previous_state, UnitState current_state)
    {
        gameObject.SetActive(current_state == UnitState.Hungry);
    }

    private void Start()
    {
        GetComponentInParent<Unit>().StateChanged += Unit_OnStateChanged;
        gameObject.SetActive(false);
    }
}
