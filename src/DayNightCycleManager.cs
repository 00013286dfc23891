/*
 * Drives scene lighting from a clock, totalTime, counted in hours with 24 per day, so day n starts
 * at (n-1)*24. Each frame the clock advances, and its position within the 24 hours selects colours
 * from the preset gradients and the rotation of this transform. In play mode it advances only
 * during the Day phase; in the editor it advances one hour per real second unless paused. Morning
 * and Evening phases tween the clock to dawn or dusk with DOTween, and isFastForwarding stays true
 * while a tween runs.
 */
using DG.Tweening;
using UnityEngine;

[ExecuteAlways]
public class DayNightCycleManager : Singleton<DayNightCycleManager>
{
    [Header("References")]
    public Light sunDirectionalLight;
    public Light moonDirectionalLight;
    public LightingPreset_ScriptableObject preset;

    [Header("Settings")]
    public GameSettings_ScriptableObject settings;

    public float directionalLightYAngle = 150f;
    public bool useFog;

    public float totalTime;

    private float dawnTime => settings.dawnTime;
    private float duskTime => settings.duskTime;

    private float fastForwardDuration => settings.fastForwardDuration;

    /// <summary>
    /// A totalTime of 30 gives 6/24 = 0.25.
    /// </summary>
    public float currentTimeNormalized => (totalTime % 24) / 24;

    [Space]
    public bool isPausedInEditor;

    public bool isFastForwarding { get; private set; }

    public void SetDirectionalLightActive(bool is_active)
    {
        sunDirectionalLight.gameObject.SetActive(is_active);
        moonDirectionalLight.gameObject.SetActive(is_active);
    }

    private void FastForwardToDawn()
    {
        // The target is dawn of the current day, and an exact match skips the tween.
        float dawn_total_time = (Singleton<GameManager>.Instance.currentDay - 1) * 24 + dawnTime;
        if (totalTime == dawn_total_time) { return; }
        
        isFastForwarding = true;
        DOTween.To(() => totalTime, value => totalTime = value, 
            (Singleton<GameManager>.Instance.currentDay - 1) * 24 + dawnTime, fastForwardDuration)
           .OnComplete(() => isFastForwarding = false);
    }

    private void FastForwardToDusk()
    {
        // InverseLerp from dusk to dawn gives 1 at dawn and 0 at dusk, clamped, so the tween time
        // shrinks as dusk nears. With dawn 6, dusk 18 and a clock of 12 it uses half of
        // fastForwardDuration.
        float totalTimeNormalized = Mathf.InverseLerp((Singleton<GameManager>.Instance.currentDay - 1) * 24 + duskTime,
            (Singleton<GameManager>.Instance.currentDay - 1) * 24 + dawnTime, totalTime);

        isFastForwarding = true;
        DOTween.To(() => totalTime, value => totalTime = value,
                (Singleton<GameManager>.Instance.currentDay - 1) * 24 + duskTime, totalTimeNormalized * fastForwardDuration)
            .OnComplete(() => isFastForwarding = false);
    }

    private void UpdateLighting(float time_percent)
    {
        RenderSettings.ambientLight = preset.ambientColor.Evaluate(time_percent);

        if (useFog)
        {
            RenderSettings.fogColor = preset.fogColor.Evaluate(time_percent);
        }

        if (sunDirectionalLight)
        {
            sunDirectionalLight.color = preset.sunDirectionalLightColor.Evaluate(time_percent);
        }

        if (moonDirectionalLight)
        {
            moonDirectionalLight.color = preset.moonDirectionalLightColor.Evaluate(time_percent);
        }

        // The pitch is time_percent * 360 - 90, so 0.25 gives 0° and 0.5 gives 90°.
        transform.localRotation = Quaternion.Euler(
            new Vector3((time_percent * 360f) - 90f, directionalLightYAngle, 0));
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.Morning: FastForwardToDawn(); break;
            case GamePhase.Evening: FastForwardToDusk(); break;
        }
    }

    private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        // Loading a level puts the clock at dawn of the current day.
        totalTime = (Singleton<GameManager>.Instance.currentDay - 1) * 24 + dawnTime;
    }

    private void UpdateTimeOfDayInPlayMode()
    {
        if (Singleton<GameManager>.Instance.currentPhase != GamePhase.Day) { return; }

        // This rate spreads the dawn-to-dusk span over one day's duration: dawn 6, dusk 18 and 120
        // seconds advance 0.1 hours per second.
        totalTime += Time.deltaTime * (duskTime - dawnTime) / Singleton<GameManager>.Instance.currentDayDuration;
    }

    private void UpdateTimeOfDay()
    {
        if (!preset) { return; }

        if (Application.isPlaying)
        {
            UpdateTimeOfDayInPlayMode();
        }
        else
        {
            if (!isPausedInEditor) { totalTime += Time.deltaTime; }
        }

        UpdateLighting(currentTimeNormalized);
    }

    #region MONOBEHAVIOUR_METHODS

    private void Update() { UpdateTimeOfDay(); }

    private void Start()
    {
        // The game events are subscribed only in play mode; in the editor, Update alone drives the
        // clock.
        if (Application.isPlaying)
        {
            Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
            Singleton<LevelManager>.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
        }

        totalTime = dawnTime;
        UpdateLighting(totalTime);
    }

    #endregion
}
