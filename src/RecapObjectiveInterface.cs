/*
 * Shows the area's two objectives, returning missing crew and collecting ship pieces, each with a
 * checkbox and translated text. A row is hidden when the area has nothing of that kind. Content is
 * rebuilt on each enable and on language changes.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecapObjectiveInterface : MonoBehaviour
{
    public CheckBoxInterface crewMemberCheckBox;
    public TMP_Text crewMemberText;
    public string crewMemberFoundLocalizationPath;
    public string crewMemberMissingLocalizationPath;

    [Space]
    public CheckBoxInterface shipPieceCheckBox;
    public TMP_Text shipPieceText;
    public string shipPieceObtainedLocalizationPath;
    public string shipPieceMissingLocalizationPath;

    private void UpdateInterface()
    {
        if (GameManager.Instance.missingCrewMembersInThisArea.Count > 0)
        {
            crewMemberText.transform.parent.gameObject.SetActive(true);
            crewMemberCheckBox.SetSelected(GameManager.Instance.AreAllCrewMembersBack());

            // When all crew members are back, the unit shown is the last available one at
            // availableUnitCount - 1. Otherwise it is the one at availableUnitCount, just past the
            // available ones. For example, with 3 available this shows unitsSO[2] or unitsSO[3].
            var unit = CrewManager.Instance.unitsSO[GameManager.Instance.AreAllCrewMembersBack() ? CrewManager.Instance.availableUnitCount - 1 : CrewManager.Instance.availableUnitCount];
            // The unit's gender suffix is appended to the chosen path. The translation is then
            // formatted with the unit's translated name filling {0}.
            string localization_path = (GameManager.Instance.AreAllCrewMembersBack() ? crewMemberFoundLocalizationPath : crewMemberMissingLocalizationPath) + unit.GetGenderLocalizationSuffix();
            crewMemberText.text = string.Format(LocalizationManager.GetTranslation(localization_path), unit.GetTranslatedName());
        }
        else
        {
            crewMemberText.transform.parent.gameObject.SetActive(false);
        }

        if (GameManager.Instance.shipPiecesInThisArea.Count > 0)
        {
            shipPieceText.transform.parent.gameObject.SetActive(true);
            shipPieceCheckBox.SetSelected(GameManager.Instance.AreAllShipPiecesCollected());

            string localization_path = GameManager.Instance.AreAllShipPiecesCollected() ? shipPieceObtainedLocalizationPath : shipPieceMissingLocalizationPath;
            shipPieceText.text = LocalizationManager.GetTranslation(localization_path);
        }
        else
        {
            shipPieceText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void LocalizationCustomManager_OnLanguageChanged()
    {
        UpdateInterface();
    }

    private void OnEnable()
    {
        UpdateInterface();

        LocalizationCustomManager.Instance.LanguageChanged += LocalizationCustomManager_OnLanguageChanged;
    }
    private void OnDisable()
    {
        LocalizationCustomManager.Instance.LanguageChanged -= LocalizationCustomManager_OnLanguageChanged;
    }
}
