/*
 * Keeps a per-unit count of each attribute and raises AttributeUpdated with the new count whenever
 * it changes. Adding caps the count at the attribute's instanceLimit. Removing deletes the entry
 * once the count reaches zero, and on Evening the unit clears every attribute marked to reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitAttributes : MonoBehaviour
{
    public Transform attributeFeedbackParent;
    private Dictionary<UnitAttribute_ScriptableObject, int> attributes = new();
    public delegate void AttributeIntHandler(UnitAttribute_ScriptableObject attribute_scriptable, int count);
    public event AttributeIntHandler AttributeUpdated; 
    private Unit _unit;

    public bool HasAttribute(UnitAttribute_ScriptableObject unit_attribute_so, out int count)
    {
        return attributes.TryGetValue(unit_attribute_so, out count);
    }

    public void AddAttribute(UnitAttribute_ScriptableObject unit_attribute_so)
    {
        if (HasAttribute(unit_attribute_so, out var count))
        {
            // At the limit nothing changes and no event fires: with an instanceLimit of 2 and a
            // count of 2, a third add is ignored.
            if (count >= unit_attribute_so.instanceLimit)
                return;
            attributes[unit_attribute_so] = count + 1;
        }
        else
            attributes.Add(unit_attribute_so, 1);
        
        AttributeUpdated?.Invoke(unit_attribute_so, attributes[unit_attribute_so]);
    }

    public void RemoveAttribute(UnitAttribute_ScriptableObject unit_attribute_so, int amount = 1) {
        if (!HasAttribute(unit_attribute_so, out var count))
            return;

        // Removing more than is held is allowed; the entry is deleted and listeners receive 0.
        attributes[unit_attribute_so] = count - amount;

        if (attributes[unit_attribute_so] <= 0)
            attributes.Remove(unit_attribute_so);
        
        AttributeUpdated?.Invoke(unit_attribute_so, attributes.GetValueOrDefault(unit_attribute_so));
    }

    public void RemoveAttributesAtEndOfDay()
    {
        // ToList copies the matches first because RemoveAttribute edits the dictionary during the
        // loop; each match is removed by its full count.
        foreach (var attribute in attributes.Where(attribute => attribute.Key.doesResetAtEndOfDay).ToList())
            RemoveAttribute(attribute.Key, attribute.Value);
    }

    private void Awake()
    {
        _unit = GetComponent<Unit>();
    }
}
