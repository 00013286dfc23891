using UnityEngine;

/// <summary>
/// Crew page of the log book; shows one crew member in its info panel.
/// </summary>
public class CrewInterface : MonoBehaviour
{
    public UnitInfoInterface unitInfoInterface;

    public void SetSelectedUnit(Unit_ScriptableObject unit_so)
    {
        unitInfoInterface.UpdateInterface(unit_so);
    }
}
