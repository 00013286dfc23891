/*
 * Fills optional text and image fields from a unit's scriptable object and marks the unit
 * unavailable when its linked crew unit is hungry. The last shown asset is remembered and
 * reapplied on every OnEnable, so reopening the panel picks up new translations and hunger
 * changes.
 */
using TMPro;
using UnityEngine;

public class UnitInfoInterface : MonoBehaviour
{
    public Unit_ScriptableObject currentUnitSO { get; set; }

    [Header("References")]
    public TMP_Text unitName;
    public TMP_Text unitProfession;
    [Tooltip("Not required")]
    public TMP_Text unitSpeciality;
    [Tooltip("Not required")]
    public TMP_Text unitSpecialityDescription;
    [Tooltip("Not required")]
    public TMP_Text unitDescription;
    [Space]
    public UnityEngine.UI.Image unitImage;
    public UnityEngine.UI.Image hungryImage;
    public UnityEngine.UI.Image backgroundImage;
    
    [Header("Settings")]
    public Color backgroundUnavailableColor;
    
    private Color _baseBackgroundColor;
    
    public void UpdateInterface(Unit_ScriptableObject unit_SO)
    {
        // A null asset leaves the panel and currentUnitSO unchanged, which also makes OnEnable do
        // nothing before the first update.
        if (!unit_SO) return;
        
        currentUnitSO = unit_SO;

        if (unitName)
        {
            unitName.text = unit_SO.GetTranslatedName();
        }

        if (unitProfession)
        {
            unitProfession.text = unit_SO.GetTranslatedProfession();
        }

        if (unitSpeciality)
        {
            unitSpeciality.text = unit_SO.GetTranslatedSpeciality();
        }

        if (unitSpecialityDescription)
        {
            unitSpecialityDescription.text = unit_SO.GetTranslatedSpecialityCompleteDescription();
        }

        if (unitDescription)
        {
            unitDescription.text = unit_SO.GetTranslatedDescription();
        }

        if (unitImage)
        {
            unitImage.sprite = unit_SO.unitSpriteFullPreview;
        }

        // Hunger comes from the live crew unit linked to the asset, not from the asset itself, and
        // it drives both the icon and the background colour.
        bool is_hungry = CrewManager.Instance.GetUnitLinkedToSO(unit_SO).state == UnitState.Hungry;
        if (hungryImage)
        {
            hungryImage.gameObject.SetActive(is_hungry);
        }

        if (backgroundImage)
        {
            backgroundImage.color = is_hungry ? backgroundUnavailableColor : _baseBackgroundColor;
        }
    }

    private void Awake()
    {
        // Read before the first OnEnable, so an update made on first showing keeps the base colour.
        if (backgroundImage)
        {
            _baseBackgroundColor = backgroundImage.color;
        }
    }

    private void OnEnable()
    {
        UpdateInterface(currentUnitSO);
    }
}
