/*
 * Loads the meta scenes additively for a chosen level or for a continued game, then hides the
 * scene selection object and raises LoadFinalized with the level and continue flag. Both entry
 * points raise LoadStarted and disable the bootstrap event system before loading begins.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

public class BootstrapManager : Singleton<BootstrapManager>
{
    public delegate void LoadFinalizedHandler(Level_ScriptableObject level_scriptable, bool continue_game);

    public List<int> metaScenesIndexes;
    public GameObject sceneSelectionObject;
    public GameObject eventSystemObject;
    public bool useOnBoarding;
    public bool useLevelDropDownMenu;

    public event LoadFinalizedHandler LoadFinalized;
    public event CustomDelegates.VoidHandler LoadStarted;

    public void ReloadGame()
    {
        SceneManager.LoadScene(0);
    }

    public void LoadLevel(Level_ScriptableObject level)
    {
        LoadStarted?.Invoke();
        // The bootstrap event system is turned off because the meta scenes bring their
        // own, so two are never active at once.
        eventSystemObject.SetActive(false);
        StartCoroutine(LoadMetaScenesCoroutine(level, false));
    }

    private System.Collections.IEnumerator LoadMetaScenesCoroutine(Level_ScriptableObject level, bool continue_game)
    {
        // Scenes load in list order, each finishing before the next starts, so LoadFinalized fires
        // only after all are loaded.
        foreach (var sceneIndex in metaScenesIndexes)
        {
            var operation = SceneManager.LoadSceneAsync(sceneIndex, LoadSceneMode.Additive);

            while (!operation.isDone)
                yield return null;
        }
        sceneSelectionObject.SetActive(false);

        LoadFinalized?.Invoke(level, continue_game);
    }

    public void ContinueGame()
    {
        LoadStarted?.Invoke();
        eventSystemObject.SetActive(false);
        // Continuing passes no level and sets the continue flag, leaving listeners to decide what
        // to load.
        StartCoroutine(LoadMetaScenesCoroutine(null, true));
    }

    public override void Awake()
    {
        base.Awake();

        // Addressables initialization is started without waiting for it to complete.
        Addressables.InitializeAsync();
    }
}
