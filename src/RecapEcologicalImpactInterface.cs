/*
 * Fills the ecological section of the recap from live ScoreManager counters each time the panel is
 * enabled or the language changes. Each scoring category's row is shown only when today's count is
 * positive, and its points are the count times the per-unit amount in gameSettings. The previous
 * score is a snapshot taken at Start and again whenever the phase becomes LateEvening. The impact
 * title and description are looked up by appending the penalty level to localization paths.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecapEcologicalImpactInterface : MonoBehaviour
{
    public GameSettings_ScriptableObject gameSettings;

    public TMP_Text previousDayScoreAmountText;
    public TMP_Text landingScoreAmountText;

    [Space]
    public TMP_Text treesCutDownScoreAmountText;
    public LocalizedTMP treesCutDownLabelText;

    [Space]
    public TMP_Text treesPlantedScoreAmountText;
    public LocalizedTMP treesPlantedLabelText;

    [Space]
    public TMP_Text rocksDestroyedScoreAmountText;
    public LocalizedTMP rocksDestroyedLabelText;

    [Space]
    public TMP_Text pollutionCleanedScoreAmountText;
    public LocalizedTMP pollutionCleanedLabelText;

    [Space]
    public TMP_Text currentScoreAmountText;

    [Space]
    public TMP_Text impactTitle;
    public TMP_Text impactDescription;
    public string ecologicalImpactTitleLocalizationPath;
    public string badEcologicalImpactLocalizationPath;
    public Color badEcologicalImpactColor;
    public string goodEcologicalImpactLocalizationPath;
    public Color goodEcologicalImpactColor;

    [Space]
    public RatingPanelInterface ratingPanel;

    /// <summary>
    /// Score snapshot from Start or the last LateEvening phase change, shown as the previous day's
    /// score.
    /// </summary>
    private int _lastDayScore;

    /// <summary>
    /// Everything is read fresh from the managers on each call; nothing is cached except
    /// _lastDayScore.
    /// </summary>
    private void UpdateInterface()
    {
        previousDayScoreAmountText.text = $"{_lastDayScore}";

        UpdateLandingText();
        UpdateTreesCutDownText();
        UpdateDestroyedRocksText();
        UpdateTreesPlantedText();
        UpdatePollutionCleanedText();

        currentScoreAmountText.text = $"{ScoreManager.Instance.currentEcologicalScore}";

        UpdateEcologicalImpactText();
        // ratingPanel may be left unassigned here, so the rating update is skipped in that case.
        ratingPanel?.UpdateInterface(ScoreManager.Instance.GetEcologicalRating());

        StartCoroutine(ForceUIUpdate());
    }

    private void UpdateLandingText()
    {
        // The landing row needs both a landing today and a non-zero landingScore on the current
        // zone; otherwise the row's parent is hidden.
        if (ScoreManager.Instance.landedToday && LevelManager.Instance.currentLoadedLevel.linkedZone.landingScore != 0)
        {
            landingScoreAmountText.transform.parent.gameObject.SetActive(true);
            landingScoreAmountText.text = $"{LevelManager.Instance.currentLoadedLevel.linkedZone.landingScore}";
        }
        else
        {
            landingScoreAmountText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void UpdateTreesCutDownText()
    {
        if (ScoreManager.Instance.treesCutDownTodayAmount > 0)
        {
            treesCutDownScoreAmountText.transform.parent.gameObject.SetActive(true);
            // Points are count times per-unit amount, e.g. 3 trees at a treeCutDownScoreAmount of
            // 5 show "15". Unlike the planted and cleaned rows, no "+" is prepended.
            treesCutDownScoreAmountText.text = $"{ScoreManager.Instance.treesCutDownTodayAmount * gameSettings.treeCutDownScoreAmount}";
            // The doubled braces leave a literal {0} placeholder for UpdateTextWithFormat,
            // followed by the count, e.g. "{0} (3)". Plural forms are used only above 1, so
            // exactly one item gets the singular form.
            treesCutDownLabelText.UpdateTextWithFormat($"{{0}} ({ScoreManager.Instance.treesCutDownTodayAmount})",
                ScoreManager.Instance.treesCutDownTodayAmount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);
        }
        else
        {
            treesCutDownScoreAmountText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void UpdateDestroyedRocksText()
    {
        if (ScoreManager.Instance.rockDestroyedTodayAmount > 0)
        {
            rocksDestroyedScoreAmountText.transform.parent.gameObject.SetActive(true);
            rocksDestroyedScoreAmountText.text = $"{ScoreManager.Instance.rockDestroyedTodayAmount * gameSettings.rockDestroyedScoreAmount}";
            rocksDestroyedLabelText.UpdateTextWithFormat($"{{0}} ({ScoreManager.Instance.rockDestroyedTodayAmount})",
                ScoreManager.Instance.rockDestroyedTodayAmount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);
        }
        else
        {
            rocksDestroyedScoreAmountText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void UpdateTreesPlantedText()
    {
        if (ScoreManager.Instance.treesPlantedTodayAmount > 0)
        {
            treesPlantedScoreAmountText.transform.parent.gameObject.SetActive(true);
            // The "+" is added in front of the product, e.g. 2 trees at 10 each show "+20".
            treesPlantedScoreAmountText.text = $"+{ScoreManager.Instance.treesPlantedTodayAmount * gameSettings.treePlantedScoreAmount}";
            treesPlantedLabelText.UpdateTextWithFormat($"{{0}} ({ScoreManager.Instance.treesPlantedTodayAmount})",
                ScoreManager.Instance.treesPlantedTodayAmount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);
        }
        else
        {
            treesPlantedScoreAmountText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void UpdatePollutionCleanedText()
    {
        if (ScoreManager.Instance.pollutionCleanedTodayAmount > 0)
        {
            pollutionCleanedScoreAmountText.transform.parent.gameObject.SetActive(true);
            // Same pattern as the planted row: the count times pollutionCleanedScoreAmount, with a
            // leading "+".
            pollutionCleanedScoreAmountText.text = $"+{ScoreManager.Instance.pollutionCleanedTodayAmount * gameSettings.pollutionCleanedScoreAmount}";
            pollutionCleanedLabelText.UpdateTextWithFormat($"{{0}} ({ScoreManager.Instance.pollutionCleanedTodayAmount})",
                ScoreManager.Instance.pollutionCleanedTodayAmount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);
        }
        else
        {
            pollutionCleanedScoreAmountText.transform.parent.gameObject.SetActive(false);
        }
    }

    private void UpdateEcologicalImpactText()
    {
        var penaltyLevel = ScoreManager.Instance.GetEcologicalPenaltyLevel();
        // The key is the title path with the penalty level appended as a number, so each level
        // needs its own localization entry, negative ones included.
        var titleKey = $"{ecologicalImpactTitleLocalizationPath}{penaltyLevel}";
        impactTitle.text = LocalizationManager.GetTranslation(titleKey);

        // Zero and positive levels share one fixed good description. Only negative levels get a
        // level-specific description key and the bad color.
        if (penaltyLevel >= 0)
        {
            impactDescription.text = LocalizationManager.GetTranslation(goodEcologicalImpactLocalizationPath);
            impactDescription.color = goodEcologicalImpactColor;
        }
        else
        {
            impactDescription.color = badEcologicalImpactColor;
            var descriptionKey = $"{badEcologicalImpactLocalizationPath}{penaltyLevel}";
            impactDescription.text = LocalizationManager.GetTranslation(descriptionKey);
        }
    }

    /// <summary>
    /// Turns the description off, waits one frame, then turns it on again so it is redrawn after
    /// its text and color change.
    /// </summary>
    private IEnumerator ForceUIUpdate()
    {
        impactDescription.gameObject.SetActive(false);
        yield return null;
        impactDescription.gameObject.SetActive(true);
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        // Snapshotting at LateEvening makes the next recap show this value as the previous day's
        // score.
        if (phase == GamePhase.LateEvening)
            _lastDayScore = ScoreManager.Instance.currentEcologicalScore;
    }

    private void LocalizationCustomManager_OnLanguageChanged()
    {
        UpdateInterface();
    }

    private void Start()
    {
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;

        // Seeds the baseline so the first recap, before any LateEvening, still has a previous
        // score.
        _lastDayScore = ScoreManager.Instance.currentEcologicalScore;
    }
    private void OnEnable()
    {
        // Refreshing on every enable makes each opening of the recap show current counters. The
        // language subscription exists only while enabled.
        UpdateInterface();

        LocalizationCustomManager.Instance.LanguageChanged += LocalizationCustomManager_OnLanguageChanged;
    }
    private void OnDisable()
    {
        LocalizationCustomManager.Instance.LanguageChanged -= LocalizationCustomManager_OnLanguageChanged;
    }
}
