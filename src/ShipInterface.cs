using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ship's slot buttons: each shows, in order, a unit inside the ship or the empty panel.
/// </summary>
public class ShipInterface : MonoBehaviour
{
    public List<UnitButtonInterface> shipSlots;

    private void CrewManager_OnUnitsInShipValueChanged()
    {
        List<Unit> units_in_ship = CrewManager.Instance.unitsInShip;
        for (int i = 0; i < shipSlots.Count; i++)
            shipSlots[i].SetUnitIndex(i < units_in_ship.Count ? units_in_ship[i].unitIndex : -1);
    }

    private void Start()
    {
        CrewManager.Instance.UnitsInShipValueChanged += CrewManager_OnUnitsInShipValueChanged;
    }
}
