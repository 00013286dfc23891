/*
 * Exercises the game's interface by typing player input lines into the host through Play and then
 * checking UI components, singletons, PlayerPrefs, the audio mixer or captured console text. Each
 * test first calls Play.Start or Play.NewGame to get a fresh host and output buffer. Within a
 * test, each step relies on the state the earlier steps left behind. The assertions read shared
 * singleton instances and a single redirected console, so the tests depend on running one at a
 * time.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The interface jobs: onboarding, pause menu, cheats, camera, log book, settings and language.
/// </summary>
public class InterfaceJobTests
{
    /// <summary>
    /// Types the password that enables the cheat button. The pause-menu test shows that typing 1234
    /// instead leaves the button disabled.
    /// </summary>
    private const string Unlock = "type PauseMenu/passwordInputField 12345";

    /// <summary>
    /// Single throws unless the path matches exactly one UI object, so an ambiguous or missing path
    /// fails the test instead of reading another label.
    /// </summary>
    private static string Shown(string path) => HostUI.Find(path).Single().GetComponent<TMP_Text>().text;

    [Fact]
    public void OnboardingAdvancesOnTheAskedActionOnly()
    {
        // Turns the tutorial on, then repeats NewGame's opening input without its Morning
        // assertion, since the tutorial may hold a different phase.
        Play.Start(new HostOptions { onboarding = true });
        Play.Do("press Menu/startButton", "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
        foreach (var (action, step) in new[]
                 {
                     ("press OnBoardingCanvas/nextInstructionButton", "1 - SelectUnit"), ("click 1 0", "2 - SelectTask"),
                     ("click 4 2", null), ("click 3 1", "3 - ConfirmTask"), ("press TaskPanel/confirmButton", "4 - StartDay"),
                 })
        {
            // Only text printed by this one action is checked, so an instruction started by an
            // earlier action cannot satisfy the assertion.
            int start = Play.output.Length;
            Play.Do(action);
            string printed = Play.output.Substring(start);
            // A null step marks an action the tutorial did not ask for, such as clicking 4 2
            // before 3 1, which must start no instruction.
            if (step == null) Assert.DoesNotContain("Starting instruction", printed);
            else Assert.Contains("Starting instruction " + step, printed);
        }
    }

    [Fact]
    public void PauseMenuResumesAndItsPasswordUnlocksTheCheats()
    {
        Play.NewGame();
        PauseMenuInterface pause = InGameUIManager.Instance.pauseMenuInterface;
        Play.Do("press HUD/pauseButton");
        Assert.True(pause.gameObject.activeSelf);
        Play.Do("press PauseMenu/resumeButton");
        Assert.False(pause.gameObject.activeSelf);
        Play.Do("press HUD/pauseButton", "type PauseMenu/passwordInputField 1234");
        Assert.False(pause.cheatButton.interactable);
        Play.Do(Unlock);
        Assert.True(pause.cheatButton.interactable);
        // The one-second wait lets the cheat panel reach full opacity after the pause menu closes.
        Play.Do("press PauseMenu/cheatButton", "wait 1");
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(1f, CheatManager.Instance.canvasGroup.alpha);
    }

    [Fact]
    public void CheatPanelButtonsShortcutsAndHeldF1Act()
    {
        Play.NewGame();
        CanvasGroup panel = CheatManager.Instance.canvasGroup;
        // Holding F1 for half a second shows the panel, and the next half second after release
        // fades it fully out.
        Play.Do("hold F1 0.5");
        Assert.True(panel.alpha > 0.5f);
        Play.Do("wait 0.5");
        Assert.True(panel.alpha <= 0);
        // The assertions check these three shortcuts' combined effects, not which key causes
        // which.
        Play.Do("key ctrl+F1", "key shift+F4", "key ctrl+shift+F1");
        Assert.Equal(4, CrewManager.Instance.availableUnitCount);
        Assert.Equal(0f, InGameUIManager.Instance.allPanelsCanvasGroup.alpha);
        Assert.Equal(0.5f, Time.timeScale);
        // A new game has 3 food, as the save test shows, so one increase press gives 4.
        Play.Do("press HUD/pauseButton", Unlock, "press PauseMenu/cheatButton", "press CheatPanel/increaseFoodCountButton");
        Assert.Equal(4, GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food));
        // Lowers the unit count set by the shortcut from 4 to 3.
        Play.Do("press CheatPanel/decreaseUnitCountButton");
        Assert.Equal(3, CrewManager.Instance.availableUnitCount);
    }

    [Fact]
    public void DragMovesAndScrollAndZoomButtonZoomTheCamera()
    {
        Play.NewGame();
        CameraManager camera = CameraManager.Instance;
        float x = camera.cameraTargetPointParent.position.x;
        Play.Do("drag 400 0");
        Assert.True(camera.cameraTargetPointParent.position.x < x - 2);
        // Two seconds let the zoom settle. From 50%, the button first zooms fully out to 0, then
        // fully in to 1.
        Play.Do("scroll 240", "wait 2");
        Assert.Equal(0.5f, camera.GetZoomPercentage(), 0.01f);
        Play.Do("press ZoomToggle/zoomButton", "wait 2");
        Assert.Equal(0f, camera.GetZoomPercentage(), 0.01f);
        Play.Do("press ZoomToggle/zoomButton", "wait 2");
        Assert.Equal(1f, camera.GetZoomPercentage(), 0.01f);
        // A selected piece is centred and zoomed on, dragging is ignored until the selection ends, then the view comes back.
        Play.Do("press ZoomToggle/zoomButton", "wait 2");
        // Records the view position after the zoom resets, so the return after the selection ends
        // can be compared against it.
        x = camera.cameraTargetPointParent.position.x;
        Play.Do("press CrewList/crewButton0/mainButton", "click 6 4", "wait 1", "drag 400 0");
        Assert.Equal((6f, 4f, 1f), (camera.cameraTargetPointParent.position.x, camera.cameraTargetPointParent.position.z, camera.GetZoomPercentage()));
        Play.Do("press TaskPanel/cancelButton", "wait 2");
        Assert.Equal(x, camera.cameraTargetPointParent.position.x, 0.01f);
    }

    [Fact]
    public void LogBookListsDiscoveriesAndShowsACrewMember()
    {
        Play.NewGame();
        LogBookInterface book = InGameUIManager.Instance.logBook;
        // Unit 0 works on tile 0 5 during a five-second day, and the encyclopedia must then show
        // exactly that discovery's entry.
        Play.Do("press CrewList/crewButton0/mainButton", "click 0 5", "press TaskPanel/confirmButton", "press HUD/startDayButton", "wait 5",
            "press HUD/logBookButton", "press LogBook/encyclopediaButton");
        Assert.Equal("Spring: Fills a crew member's flask with water.", book.encyclopediaInterface.entriesText.text);
        Play.Do("press LogBook/backButton", "press LogBook/ecologicalImpactButton");
        // Yesterday's score on day 1 is the score the game started with, as the recap shows it.
        Assert.Equal($"{HostAssets.gameSettings.ecologicalScoreAtStart}", book.ecologicalImpactInterface.GetComponent<RecapEcologicalImpactInterface>().previousDayScoreAmountText.text);
        Play.Do("press LogBook/backButton", "press LogBook/crewButton1/mainButton");
        Assert.Equal("Bo", book.crewInterface.unitInfoInterface.unitName.text);
        // The page shown for the first time keeps its background colour.
        Assert.Equal(Color.white, book.crewInterface.unitInfoInterface.backgroundImage.color);
        Play.Do("press LogBook/closeButton");
        Assert.False(book.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsSwitchQualitySetVolumeAndLanguageAndMusicFollowsThePhase()
    {
        Play.NewGame();
        // The Morning phase reached by NewGame plays the valley music.
        Assert.Contains("Audio: ValleyMusic", Play.output);
        Play.Do("press HUD/pauseButton", "press PauseMenu/settingsButton", "press PauseMenu/settingsPanel/qualityButton");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // The default of 1 means a missing key would fail, so this proves level 0 was stored.
        Assert.Equal(0, PlayerPrefs.GetInt("QualityLevel", 1));
        Assert.Equal("Normal quality", Shown("PauseMenu/settingsPanel/qualityText"));
        Play.Do("type PauseMenu/settingsPanel/masterVolume 0.5");
        Assert.True(AudioManager.Instance.mixer.GetFloat("masterVolume", out float decibels));
        // 20·log10(0.5) is about -6.02, the decibel value expected for half volume.
        Assert.Equal(-6.02f, decibels, 0.01f);
        Assert.Equal("Speed boost on contact", Shown("CrewList/crewButton0/abilityText"));
        // Option 1 switches the language, and the already shown ability label is redrawn in
        // French.
        Play.Do("choose PauseMenu/settingsPanel/languageDropdown 1");
        Assert.Equal("Accélère au contact", Shown("CrewList/crewButton0/abilityText"));
        // Slicing the output from here ensures only music started after the day begins counts.
        int start = Play.output.Length;
        Play.Do("press PauseMenu/resumeButton", "press HUD/startDayButton");
        Assert.Contains("Audio: ResolutionTheme", Play.output.Substring(start));
    }
}
