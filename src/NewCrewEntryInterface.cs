using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry card for a newly saved crew member.
/// </summary>
public class NewCrewEntryInterface : NewEntryInterface
{
    [Header("References")]
    public TMP_Text nameText;
    public Image entryImage;
    public TMP_Text descriptionText;
    public TMP_Text abilityText;

    public void Initialize(Unit_ScriptableObject unit)
    {
        // Should not localize the id, only the name (so that the player doesn't have to know it)
        nameText.text = unit.GetTranslatedName() ?? "";
        descriptionText.text = unit.GetTranslatedDescription() ?? "";
        entryImage.sprite = unit.unitSpritePreview;
        abilityText.text =  unit.GetTranslatedSpecialityCompleteDescription() ?? "";
        
        // Layouts are rebuilt because the text lengths change the card size.
        UIHelper.RebuildAllChildrenLayouts(transform);
    }
}
