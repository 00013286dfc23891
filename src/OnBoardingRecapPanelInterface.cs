/*
 * On each level load, hides every listed onboarding object, then decides whether this panel itself
 * is shown. Non-onboarding zones always show it. Onboarding zones show it only from a given
 * onboarding index onward.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class OnBoardingRecapPanelInterface : MonoBehaviour
{
    public int hideUntilOnboardingIndex = -1;
    public List<GameObject> onBoardingObjects = new List<GameObject>();


    private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        foreach(var onBoardingObject in onBoardingObjects)
            onBoardingObject.SetActive(false);

        if (!level_scriptable.linkedZone.IsOnBoarding())
        {
            gameObject.SetActive(true);

            return;
        }

        // For example, with hideUntilOnboardingIndex 2, a zone whose onBoarderIndex is 1 hides the
        // panel and one at 2 shows it.
        gameObject.SetActive(level_scriptable.linkedZone.onBoarderIndex >= hideUntilOnboardingIndex);
    }

    private void Awake()
    {
        LevelManager.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
    }
}
