/*
 * Binds two render pipeline assets to quality levels 0 and 1, restores the saved level, toggles
 * between the two and returns the current level's localized name.
 */
using UnityEngine;

public class QualityManager : Singleton<QualityManager>
{
    public UnityEngine.Rendering.RenderPipelineAsset normalQualityLevel;
    public string normalQualityLevelLocalizationPath;
    public UnityEngine.Rendering.RenderPipelineAsset highQualityLevel;
    public string highQualityLevelLocalizationPath;

    public override void Awake()
    {
        base.Awake();

        // renderPipeline applies to the active quality level, so each level is selected before its
        // asset is assigned.
        QualitySettings.SetQualityLevel(0);
        QualitySettings.renderPipeline = normalQualityLevel;
        
        QualitySettings.SetQualityLevel(1);
        QualitySettings.renderPipeline = highQualityLevel;

        // A saved choice wins; otherwise mobile starts at level 0, other platforms at 1.
        if (Application.isMobilePlatform)
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityLevel", 0));
        }
        else
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityLevel", 1));
        }
    }

    public void SwitchQualityLevel()
    {
        // Toggles 0 and 1: (1 + 1) % 2 gives 0.
        QualitySettings.SetQualityLevel((QualitySettings.GetQualityLevel() + 1) % 2);
        PlayerPrefs.SetInt("QualityLevel", QualitySettings.GetQualityLevel());
    }

    public string GetCurrentTranslatedQualityLevel()
    {
        // Level 0 uses the normal path; any other level uses the high one.
        return I2.Loc.LocalizationManager.GetTranslation(
            QualitySettings.GetQualityLevel() == 0 ? normalQualityLevelLocalizationPath : highQualityLevelLocalizationPath);
    }
}
