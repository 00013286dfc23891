/*
 * Drives the main menu: it wires the menu buttons to handlers, can fill a level drop-down from
 * addressable zone assets, and hands off to BootstrapManager after a screen fade to start a new
 * game or resume a save. Start does the wiring and, when BootstrapManager enables the drop-down,
 * launches the loading coroutine. That coroutine fills levelKeys and the drop-down options in the
 * same order, so the selected option index is also the index into levelKeys used when a new game
 * starts. A shared flag, set once a fade begins, makes later Start or Continue clicks do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using TMPro;

public class LevelSelectionInterface : MonoBehaviour
{
    /// <summary>
    /// Filled in step with the drop-down options, so the level at index i is the one behind option
    /// i.
    /// </summary>
    public List<Level_ScriptableObject> levelKeys = new List<Level_ScriptableObject>();
    /// <summary>
    /// Zones in the order their loads completed; they are sorted only when the options are built.
    /// </summary>
    private List<Zone_ScriptableObject> _zones = new List<Zone_ScriptableObject>();

    public Toggle onBoardingToggle;
    public Button startButton;
    public Button continueButton;
    public Button settingsButton;
    public Button creditsButton;
    public Button quitButton;
    public TMP_Dropdown sceneSelectionDropdown;
    public GameObject settingsPanel;
    public GameObject creditsPanel;

    /// <summary>
    /// Set at the start of either fade coroutine and never cleared here, so only the first accepted
    /// Start or Continue click takes effect.
    /// </summary>
    private bool _wasStartButtonPressed;
    public float fadeOutDuration = 1f; // Adjust this to match your fade duration

    private void Start()
    {
        onBoardingToggle.isOn = Singleton<BootstrapManager>.Instance.useOnBoarding;
        onBoardingToggle.onValueChanged.AddListener((value) => Singleton<BootstrapManager>.Instance.useOnBoarding = value);
        settingsButton.onClick.AddListener(SettingsButton_OnClick);
        startButton.onClick.AddListener(StartButton_OnClick);
        continueButton.onClick.AddListener(ContinueButton_OnClick);
        creditsButton.onClick.AddListener(CreditsButton_OnClick);
        quitButton.onClick.AddListener(QuitButton_OnClick);
        // The quit button is hidden on mobile platforms.
        quitButton.gameObject.SetActive(!Application.isMobilePlatform);
        // The onboarding toggle stays hidden in both branches below, though its value and listener
        // are still set above.
        onBoardingToggle.gameObject.SetActive(false);


        if (Singleton<BootstrapManager>.Instance.useLevelDropDownMenu)
        {
            sceneSelectionDropdown.gameObject.SetActive(true);
            onBoardingToggle.gameObject.SetActive(false);
            StartCoroutine(InitializeLevelSelectionDropDown());
        }
        else
        {
            sceneSelectionDropdown.gameObject.SetActive(false);
        }
        // Continue only appears when SaveManager reports an existing save.
        continueButton.gameObject.SetActive(Singleton<SaveManager>.Instance.HasSave());

    }

    private void QuitButton_OnClick()
    {
        Application.Quit();
    }

    private IEnumerator InitializeLevelSelectionDropDown()
    {
        List<AsyncOperationHandle<Zone_ScriptableObject>> zone_handles = new List<AsyncOperationHandle<Zone_ScriptableObject>>();

        // Each location tagged "Zone" gets its own load handle, and each loaded zone is appended
        // to _zones as it completes. The lookup itself is waited for first, so the zone handles
        // are all listed before their wait begins.
        AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations_handle =
            Addressables.LoadResourceLocationsAsync("Zone");
        // The callback gets zone_handles by ref, so the load handles it creates land in the list
        // this coroutine later waits on.
        locations_handle.Completed +=
             delegate (AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> handle)
                 { LocationsHandle_OnCompleted(handle, ref zone_handles); };

        // Both waits are needed: zone handles exist only after the location lookup finishes, and
        // _zones is complete only after every zone handle finishes.
        yield return new WaitUntil(() => locations_handle.IsDone);
        yield return AddressablesHelper.WaitForHandles(zone_handles);

        // Sorting makes the option order follow zoneIndex whatever the load order; OrderBy is
        // stable, so zones sharing an index keep their completion order.
        foreach (Zone_ScriptableObject zone in _zones.OrderBy(zone => zone.zoneIndex))
        {
            foreach (Level_ScriptableObject level in zone.levels)
            {
                string level_name = level.name;

                // For example, a level named A in an onboarding zone with zoneIndex 0 is listed as
                // "0 - [Tuto] A".
                if (zone.IsOnBoarding())
                {
                    level_name = "[Tuto] " + level_name;
                }

                sceneSelectionDropdown.options.Add(new TMP_Dropdown.OptionData($"{zone.zoneIndex} - {level_name}"));
                levelKeys.Add(level);
            }
        }

        sceneSelectionDropdown.RefreshShownValue();
        // Selects the first option, which is the first level of the lowest-indexed zone.
        sceneSelectionDropdown.value = 0;
    }

    /// <summary>
    /// Runs when the location lookup completes; it starts one asset load per location and appends
    /// each loaded zone to _zones as that load completes.
    /// </summary>
    private void LocationsHandle_OnCompleted(
        AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> handle,
        ref List<AsyncOperationHandle<Zone_ScriptableObject>> zone_handles)
    {
        foreach (UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation location in handle.Result)
        {
            AsyncOperationHandle<Zone_ScriptableObject> zone_handle = Addressables.LoadAssetAsync<Zone_ScriptableObject>(location);
            zone_handles.Add(zone_handle);
            zone_handle.Completed += delegate(AsyncOperationHandle<Zone_ScriptableObject> _) { _zones.Add(zone_handle.Result); };
        }
    }

    private void StartButton_OnClick()
    {
        if (_wasStartButtonPressed)
            return;

        // Starting a new game deletes any existing save first.
        Singleton<SaveManager>.Instance.DeleteSave();

        StartCoroutine(FadeThenLoadLevel());
    }

    private void ContinueButton_OnClick()
    {
        if (_wasStartButtonPressed)
            return;

        StartCoroutine(FadeThenContinueGame());
    }

    private void SettingsButton_OnClick()
    {
        settingsPanel.SetActive(true);
    }

    private void CreditsButton_OnClick()
    {
        creditsPanel.SetActive(true);
    }

    private IEnumerator FadeThenLoadLevel()
    {
        onBoardingToggle.interactable = false;
        _wasStartButtonPressed = true;
        Singleton<TransitionManager>.Instance.FadeToLoadingScreen(fadeOutDuration);
        // Waits for the full fade length so the fade finishes before loading begins.
        yield return new WaitForSeconds(fadeOutDuration);
        // When the drop-down is in use the chosen level is passed; otherwise null is passed.
        Singleton<BootstrapManager>.Instance.LoadLevel(Singleton<BootstrapManager>.Instance.useLevelDropDownMenu
            ? levelKeys[sceneSelectionDropdown.value]
            : null);
    }

    private IEnumerator FadeThenContinueGame()
    {
        onBoardingToggle.interactable = false;
        _wasStartButtonPressed = true;
        Singleton<TransitionManager>.Instance.FadeToLoadingScreen(fadeOutDuration);
        yield return new WaitForSeconds(fadeOutDuration);
        Singleton<BootstrapManager>.Instance.ContinueGame();
    }
}
