/*
 * Shows the inventory count of one resource type and refreshes it whenever the inventory reports a
 * change to that type. For food, it makes the icon pulse when the stock is below the number of
 * available crew units.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class ResourceInterface : MonoBehaviour
{
    public TMP_Text countText;
    public Animator animator;

    [Space]
    public Resource_ScriptableObject resourceSO;

    private void UpdateInterface()
    {
        int resource_amount = GameManager.Instance.resourceInventory.GetResourceAmount(resourceSO.resourceType);
        // "D2" pads to at least two digits, e.g. 7 shows as "07" and 123 stays "123".
        countText.text = string.Format("{0:D2}", resource_amount);
        
        // Pulsing applies only to food, and only while the amount is below availableUnitCount,
        // e.g. 2 food for 3 units.
        SetPulsationActive(resourceSO.resourceType == ResourceType.Food && resource_amount < CrewManager.Instance.availableUnitCount);
    }

    private void SetPulsationActive(bool is_pulsating)
    {
        animator.SetBool("IsPulsating", is_pulsating);
    }

    private void GameManager_OnResourceInventoryUpdated(ResourceType resource_type)
    {
        if (resource_type == resourceSO.resourceType)
        {
            UpdateInterface();
        }
    }

    private void Start()
    {
        GameManager.Instance.resourceInventory.ResourceInventoryUpdated += GameManager_OnResourceInventoryUpdated;

        UpdateInterface();

        // Keeps the pulsing state when the object is disabled, so it does not reset on re-enable.
        animator.keepAnimatorStateOnDisable = true;
    }
}
