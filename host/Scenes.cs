// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the bootstrap and meta scenes built in code, with their inspector wiring.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cinemachine;
using I2.Loc;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static HostAssets;
using static HostUI;

/// <summary>
/// What the two scene files would hold: 0 the bootstrap scene with the main menu, 1 the meta scene
/// with the game managers, camera rig, crew units and in-game interface. Buttons are wired to the
/// public handlers they stand for, as the inspector would.
/// </summary>
public static class HostScenes
{
    /// <summary>
    /// Scene index 0 is built by Bootstrap and index 1 by Meta. The bootstrap manager's
    /// metaScenesIndexes list below names index 1, which ties it to the Meta registration.
    /// </summary>
    public static void Register()
    {
        UnityEngine.SceneManagement.SceneManager.RegisterScene(0, Bootstrap);
        UnityEngine.SceneManagement.SceneManager.RegisterScene(1, Meta);
    }

    /// <summary>
    /// Builds the bootstrap scene: the bootstrap manager, the manager objects under one parent, the
    /// audio rig, the transition screens and the main menu, which has its own settings and credits
    /// panels.
    /// </summary>
    private static void Bootstrap()
    {
        Transform managers = Go("BootstrapManagers", null).transform;
        var bootstrap = Add<BootstrapManager>("BootstrapManager", managers);
        bootstrap.metaScenesIndexes = new List<int> { 1 };
        // Both flags come straight from the command-line switches, --onboarding and --dropdown.
        // Each is false unless its switch was given.
        bootstrap.useOnBoarding = Host.options.onboarding;
        bootstrap.useLevelDropDownMenu = Host.options.dropdown;
        bootstrap.eventSystemObject = Add<EventSystem>("EventSystem", null).gameObject;
        Add<SaveManager>("SaveManager", managers);
        Add<ObjectPoolingManager>("ObjectPoolingManager", managers);
        Add<CoroutineManager>("CoroutineManager", managers);
        Add<LocalizationCustomManager>("LocalizationCustomManager", managers);
        var quality = Add<QualityManager>("QualityManager", managers);
        // The two pipeline assets are the values that the quality manager switches between. Their
        // localization paths follow.
        quality.normalQualityLevel = Make<UnityEngine.Rendering.RenderPipelineAsset>("NormalPipeline");
        quality.highQualityLevel = Make<UnityEngine.Rendering.RenderPipelineAsset>("HighPipeline");
        quality.normalQualityLevelLocalizationPath = "Settings/QualityNormal";
        quality.highQualityLevelLocalizationPath = "Settings/QualityHigh";

        // The players come first so their Start initializes them before AudioManager's Start plays them.
        GameObject audio_object = Go("AudioManager", managers);
        // The two music players are added bare, with no asset name. The ambient, jingle and
        // transition players are made through Player with a named asset each.
        AudioAssetPlayer music_one = Add<AudioAssetPlayer>("musicOneAudioPlayer", audio_object.transform), music_two = Add<AudioAssetPlayer>("musicTwoAudioPlayer", audio_object.transform),
            planet = Player("planetAmbientAudioPlayer", audio_object.transform, "PlanetAmbient"), ship = Player("shipAmbientAudioPlayer", audio_object.transform, "ShipAmbient"),
            jingle = Player("resolutionJingleAudioPlayer", audio_object.transform, "ResolutionJingle"), night = Player("nightToMorningTransitionAudioPlayer", audio_object.transform, "NightToMorning");
        var audio_manager = audio_object.AddComponent<AudioManager>();
        audio_manager.mainTheme = audio["MainTheme"];
        audio_manager.resolutionTheme = audio["ResolutionTheme"];
        audio_manager.resultTheme = audio["ResultTheme"];
        audio_manager.morningDialogTheme = audio["MorningDialogTheme"];
        audio_manager.eveningDialogTheme = audio["EveningDialogTheme"];
        // All three mixer groups below point at this one mixer, so the volume setters that the
        // settings panel calls act on groups of the same mixer.
        audio_manager.mixer = new AudioMixer { name = "Mixer" };
        audio_manager.musicMixerGroup = new AudioMixerGroup { name = "Music", audioMixer = audio_manager.mixer };
        audio_manager.gameplayMixerGroup = new AudioMixerGroup { name = "Gameplay", audioMixer = audio_manager.mixer };
        audio_manager.uiMixerGroup = new AudioMixerGroup { name = "UI", audioMixer = audio_manager.mixer };
        (audio_manager.musicOneAudioPlayer, audio_manager.musicTwoAudioPlayer) = (music_one, music_two);
        (audio_manager.planetAmbientAudioPlayer, audio_manager.shipAmbientAudioPlayer) = (planet, ship);
        (audio_manager.resolutionJingleAudioPlayer, audio_manager.nightToMorningTransitionAudioPlayer) = (jingle, night);
        // The poolable audio source prefab is shared with the level setup in HostLevels rather
        // than built here.
        audio_manager.poolableAudioSourcePrefab = HostLevels.audioSourcePrefab;

        var transition = Add<TransitionManager>("TransitionManager", managers);
        // The black screen and the loading screen are separate canvas groups on the transition
        // manager's object. The loading screen carries the localized loading label.
        transition.transitionCanvasGroup = Add<CanvasGroup>("BlackScreen", transition.transform);
        transition.loadingScreenCanvasGroup = Add<CanvasGroup>("LoadingScreen", transition.transform);
        Label("text", transition.loadingScreenCanvasGroup.transform, "UI/Loading");

        GameObject menu = Go("Menu", null);
        menu.AddComponent<Canvas>();
        // The menu canvas doubles as the bootstrap manager's scene selection object, so the menu
        // and the level selection interface live on one object.
        bootstrap.sceneSelectionObject = menu;
        var selection = menu.AddComponent<LevelSelectionInterface>();
        Label("title", menu.transform, "UI/Title");
        selection.startButton = Button("startButton", menu.transform, "UI/NewGame");
        selection.continueButton = Button("continueButton", menu.transform, "UI/Continue");
        selection.settingsButton = Button("settingsButton", menu.transform, "UI/Settings");
        selection.creditsButton = Button("creditsButton", menu.transform, "UI/Credits");
        selection.quitButton = Button("quitButton", menu.transform, "UI/Quit");
        selection.onBoardingToggle = Add<Toggle>("onBoardingToggle", menu.transform);
        Label("label", selection.onBoardingToggle.transform, "UI/Tutorial");
        selection.sceneSelectionDropdown = Add<TMP_Dropdown>("sceneSelectionDropdown", menu.transform);
        selection.sceneSelectionDropdown.captionText = Text("caption", selection.sceneSelectionDropdown.transform);
        // Settings builds a fresh panel for each parent. The pause menu in Meta gets its own copy
        // in the same way.
        selection.settingsPanel = Settings(menu.transform);
        selection.creditsPanel = Go("creditsPanel", menu.transform, default, false);
        Label("text", selection.creditsPanel.transform, "UI/CreditsText");
        // Back only deactivates the credits panel. The menu behind it stays as it was.
        Button("backButton", selection.creditsPanel.transform, "UI/Back", () => selection.creditsPanel.SetActive(false));
    }

    /// <summary>The settings panel: quality switch, the four volumes (typed 0 to 1) and the language.</summary>
    private static GameObject Settings(Transform parent)
    {
        // Every control of the panel hangs under this one object. Both back buttons close a panel
        // by deactivating it.
        GameObject panel = Go("settingsPanel", parent, default, false);
        TMP_Text quality_text = Text("qualityText", panel.transform);
        // The switch runs before the text refresh, so the text shows the new level. Reading the
        // level first would print the one just left.
        Button("qualityButton", panel.transform, "UI/Quality", () =>
        {
            Singleton<QualityManager>.Instance.SwitchQualityLevel();
            quality_text.text = Singleton<QualityManager>.Instance.GetCurrentTranslatedQualityLevel();
        });
        // Each pair gives the object name of a volume input and the AudioManager setter it feeds.
        // The manager is looked up through Singleton on every change, not captured at build time.
        foreach (var (name, set) in new (string, System.Action<float>)[]
                 {
                     ("masterVolume", v => Singleton<AudioManager>.Instance.SetMasterVolume(v)), ("musicVolume", v => Singleton<AudioManager>.Instance.SetMusicVolume(v)),
                     ("gameplayVolume", v => Singleton<AudioManager>.Instance.SetGameplayVolume(v)), ("uiVolume", v => Singleton<AudioManager>.Instance.SetUIVolume(v)),
                 })
        {
            var field = Add<TMP_InputField>(name, panel.transform);
            // The label term is the field name with its first letter raised. For example,
            // "musicVolume" becomes "UI/MusicVolume".
            Label("label", field.transform, "UI/" + char.ToUpper(name[0]) + name.Substring(1));
            // Parsing uses the invariant culture, so "0.5" reads the same on any machine. Text
            // that does not parse, such as "" or a lone "-" while typing, skips the setter and
            // leaves the volume as it was.
            field.onValueChanged.AddListener(text => { if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) set(v); });
        }
        var language = Add<TMP_Dropdown>("languageDropdown", panel.transform);
        // The caption starts as "English" to match option 0. Without it the caption would be empty
        // until the first change.
        language.captionText = Text("caption", language.transform, "English");
        language.options.Add(new TMP_Dropdown.OptionData("English"));
        language.options.Add(new TMP_Dropdown.OptionData("French"));
        // The listener passes the chosen option's text as the language name. For example, index 1
        // sets CurrentLanguage to "French".
        language.onValueChanged.AddListener(index => LocalizationManager.CurrentLanguage = language.options[index].text);
        Button("backButton", panel.transform, "UI/Back", () => panel.SetActive(false));
        return panel;
    }

    /// <summary>
    /// Builds the meta scene: camera rig, game managers, crew units, HUD, overlay panels and
    /// cheats. The in-game UI manager is wired last to the panels created before it.
    /// </summary>
    private static void Meta()
    {
        // Order matters where Unity leaves it to the scene: the managers set their start values
        // before the interface reads them, the units exist before the crew buttons are enabled, and
        // the pause menu hides itself in Start before InGameUIManager hides it.

        // Camera rig: the cameras follow the target parent, the zoom is the target's local z.
        Transform rig = Go("CameraRig", null).transform;
        // The camera target is a child of the rig. Moving the rig pans the view, while the
        // target's local z holds the zoom.
        Transform target = Go("CameraTarget", rig).transform;
        var main_camera = Add<Camera>("MainCamera", rig);
        // The main camera sits 20 units above the rig origin.
        main_camera.transform.localPosition = new Vector3(0, 20, 0);
        main_camera.gameObject.AddComponent<CinemachineBrain>();
        var ui_camera = Add<Camera>("UICamera", rig);
        var free_fly_camera = Add<CinemachineVirtualCamera>("FreeFlyCam", rig);
        // The free-fly virtual camera starts disabled. The cheat panel receives it as its only
        // free-fly camera further down.
        free_fly_camera.enabled = false;

        Transform managers = Go("GameManagers", null).transform;
        var game = Add<GameManager>("GameManager", managers);
        game.gameSettings = gameSettings;
        // Sets the day length the game manager works with; the screen printout shows a day's
        // remaining time from the game timer.
        game.dayDuration = 30f;
        var crew_manager = Add<CrewManager>("CrewManager", managers);
        crew_manager.unitsSO = crew;
        var cinematic = Add<CinematicManager>("CinematicManager", managers);
        var dialogue_manager = Add<DialogueManager>("DialogueManager", managers);
        dialogue_manager.dialogueSettings = dialogueSettings;
        // The dialogue player is created under the dialogue manager's own object.
        dialogue_manager.nextDialogueAudioAssetPlayer = Player("nextDialogueAudioAssetPlayer", dialogue_manager.transform, "NextDialogue");
        var board = Add<BoardControllerManager>("BoardControllerManager", managers);
        board.ghostResourcePrefab = HostLevels.ghostResourcePrefab;
        var effects = Add<BoardControllerManagerEffects>("BoardControllerManagerEffects", managers);
        effects.unitSelectedAudio = Player("unitSelectedAudio", effects.transform, "UnitSelected");
        effects.interactableSelectedAudio = Player("interactableSelectedAudio", effects.transform, "InteractableSelected");
        // The water attribute asset given here is the same one the screen printout uses when
        // counting water on each unit.
        Add<GameActionManager>("GameActionManager", managers).waterAttribute = water;
        Add<InteractableManager>("InteractableManager", managers);
        Add<ScoreManager>("ScoreManager", managers).gameSettings = gameSettings;
        var day_night = Add<DayNightCycleManager>("DayNightCycleManager", managers);
        (day_night.preset, day_night.settings) = (lighting, gameSettings);
        day_night.sunDirectionalLight = Add<Light>("Sun", day_night.transform);
        day_night.moonDirectionalLight = Add<Light>("Moon", day_night.transform);
        Add<OnBoardingManager>("OnBoardingManager", managers).nextInstructionAudioAssetPlayer = Player("nextInstructionAudioAssetPlayer", managers, "NextInstruction");
        Add<LevelManager>("LevelManager", managers).zones = zones;
        GameObject input = Go("InputManager", managers);
        // PlayerInput goes onto the object before InputManager, so it already exists when
        // InputManager is added beside it.
        input.AddComponent<PlayerInput>();
        input.AddComponent<InputManager>();
        Add<AstarPath>("AstarPath", managers);
        Add<EventSystem>("EventSystem", managers);
        var camera_manager = Add<CameraManager>("CameraManager", managers);
        (camera_manager.mainCamera, camera_manager.uiCamera) = (main_camera, ui_camera);
        (camera_manager.cameraTargetPoint, camera_manager.cameraTargetPointParent) = (target, rig);
        // The zoom range runs from a local z of -4 to -12, a span of 8. At 2 per scroll that is
        // four scroll amounts from one end to the other.
        camera_manager.movementSensitivity = new Vector2(20, 20);
        camera_manager.boundsAddedWhenZoomedIn = new Vector2(2, 2);
        camera_manager.zAmountPerScroll = 2;
        camera_manager.zoomLevels = new Vector2(-4, -12);
        camera_manager.moveMultiplierPerZoomIncrement = 1;
        var listener = Add<AudioListenerHandler>("AudioListener", managers);
        (listener.targetToFollow, listener.minHeightFromZoom, listener.maxHeightFromZoom) = (rig, 5, 15);

        Transform units = Go("Units", null).transform;
        // One unit is built per crew entry, numbered 0 to crew.Count - 1. These are the same
        // indices the crew buttons below carry as unitIndex.
        for (int i = 0; i < crew.Count; i++) Unit(units, i);

        Transform hud_root = Go("HUD", null).transform;
        hud_root.gameObject.AddComponent<Canvas>();
        // This canvas group covers the whole HUD and is handed to InGameUIManager. The screen
        // printout treats anything under a group with alpha at or below 0.01 as not shown.
        CanvasGroup all_panels = hud_root.gameObject.AddComponent<CanvasGroup>();

        var crew_buttons = new List<UnitButtonInterface>();
        Transform crew_list = Go("CrewList", hud_root).transform;
        // The crew list gets one button per crew entry, with index i matching unit i.
        for (int i = 0; i < crew.Count; i++) crew_buttons.Add(UnitButton("crewButton" + i, crew_list, UnitButtonLocation.CrewList, i));
        var ship = Add<ShipInterface>("Ship", hud_root);
        // The two ship slots carry index -1. UnitButton uses that index to show the empty panel
        // instead of a portrait.
        ship.shipSlots = new List<UnitButtonInterface> { UnitButton("shipSlot0", ship.transform, UnitButtonLocation.Ship, -1), UnitButton("shipSlot1", ship.transform, UnitButtonLocation.Ship, -1) };
        var swap = Add<Toggle>("swapModeToggle", hud_root);
        Label("label", swap.transform, "UI/SwapMode");
        // The toggle's state is pushed to every crew-list button and both ship slots on each
        // change. The log book's crew buttons are not in this list, so they never enter swap mode.
        swap.onValueChanged.AddListener(on => crew_buttons.Concat(ship.shipSlots).ToList().ForEach(button => button.SetSwapModeActive(on)));

        var food = Add<ResourceInterface>("FoodCounter", hud_root);
        food.countText = Text("countText", food.transform);
        food.animator = food.gameObject.AddComponent<Animator>();
        // The counter tracks the berry resource asset and gets its own Animator.
        food.resourceSO = berry;

        // The start-day button calls GameManager.StartDayPhase. After build, its visibility is
        // driven by the StateChanged handlers at the end of Meta.
        Button start_day = Button("startDayButton", hud_root, "UI/StartDay", game.StartDayPhase, false);
        Transform task_panel = Go("TaskPanel", hud_root).transform;
        // The two confirm buttons differ only in the index they pass to
        // AddCurrentInteractableToUnit, 0 or 1. Cancel and back call the board's cancel and keep
        // handlers.
        Button("confirmButton", task_panel, "UI/Confirm", () => board.AddCurrentInteractableToUnit(0));
        Button("confirmSecondButton", task_panel, "UI/ConfirmSecond", () => board.AddCurrentInteractableToUnit(1));
        Button("cancelButton", task_panel, "UI/Cancel", board.CancelCurrentInteractable);
        Button("backButton", task_panel, "UI/Back", board.KeepCurrentInteractable);
        // PauseMenuButton is added to the button's own object, and its click handler is then wired
        // to that same Button.
        var pause_button = Button("pauseButton", hud_root, "UI/Pause").gameObject.AddComponent<PauseMenuButton>();
        pause_button.GetComponent<Button>().onClick.AddListener(pause_button.OnPauseButtonClicked);
        // The log book button is created here but wired only once the log book exists, in the log
        // book section below.
        Button logbook_button = Button("logBookButton", hud_root, "UI/LogBook");
        var zoom = Add<ZoomToggleInterface>("ZoomToggle", hud_root);
        // The zoom button is both stored on the toggle component and wired to that component's
        // ToggleCameraZoom.
        zoom.zoomButton = Button("zoomButton", zoom.transform, "UI/Zoom", zoom.ToggleCameraZoom);

        Transform overlay = Go("Overlay", null).transform;
        overlay.gameObject.AddComponent<Canvas>();
        Button("skipButton", overlay, "UI/Skip", cinematic.SkipSequence);
        var dialogue = Add<DialogueInterface>("DialogueBox", overlay);
        dialogue.panel = Go("panel", dialogue.transform);
        (dialogue.speakerText, dialogue.lineText) = (Text("speakerText", dialogue.panel.transform), Text("lineText", dialogue.panel.transform));
        dialogue.nextButton = Button("nextButton", dialogue.panel.transform, "UI/Next");

        RecapInterface recap = Recap(overlay);
        // The onboarding recap shares the recap's two buttons instead of having its own.
        var onboarding_recap = recap.gameObject.AddComponent<OnBoardingRecapInterface>();
        (onboarding_recap.nextDayButton, onboarding_recap.nextLevelButton) = (recap.nextDayButton, recap.nextLevelButton);
        List<OnBoardingManager.Instruction> instructions = HostLevels.onBoardingInterface.instructions;
        // Find returns the first instruction of each type, so the onboarding list must hold a
        // ForceNextDay and a ForceNextZone instruction for these lines to run. Each is given one
        // recap button as its selectable to enable.
        instructions.Find(s => s.type == OnBoardingManager.BaseInstruction.ForceNextDay).selectableToEnable = new List<Selectable> { recap.nextDayButton };
        instructions.Find(s => s.type == OnBoardingManager.BaseInstruction.ForceNextZone).selectableToEnable = new List<Selectable> { recap.nextLevelButton };

        var entries = Add<NewEntriesInterface>("NewEntries", overlay);
        entries.newCrewEntryInterfacePrefab = HostLevels.crewEntryPrefab;
        entries.newInteractableEntryInterfacePrefab = HostLevels.interactableEntryPrefab;
        entries.audioAssetPlayer = Player("audioAssetPlayer", entries.transform, "NewEntry");
        Fill(entries);

        // The ecological page comes before the log book, so its Start seeds the last day's score before the log book hides it.
        GameObject log_book_object = Go("LogBook", overlay);
        // EcologicalImpact is the same builder the recap uses, here under a different object name
        // inside the log book.
        GameObject ecological_page = EcologicalImpact(log_book_object.transform, "ecologicalImpactInterface").gameObject;
        var log_book = log_book_object.AddComponent<LogBookInterface>();
        log_book.ecologicalImpactInterface = ecological_page;
        // This is where the HUD's log book button from above is connected to OpenInterface.
        logbook_button.onClick.AddListener(log_book.OpenInterface);
        log_book.backButton = Button("backButton", log_book.transform, "UI/Back", log_book.Button_OnGoBackClicked);
        Button("encyclopediaButton", log_book.transform, "UI/Encyclopedia", log_book.Button_OnEncyclopediaOpened);
        Button("ecologicalImpactButton", log_book.transform, "UI/EcologicalImpact", log_book.Button_OnEcologicalImpactClicked);
        Button("closeButton", log_book.transform, "UI/Close", log_book.CloseInterface);
        // The log book gets its own crew buttons with the LogBook location and the same indices as
        // the units. They are not returned or stored.
        for (int i = 0; i < crew.Count; i++) UnitButton("crewButton" + i, log_book.transform, UnitButtonLocation.LogBook, i);
        Fill(log_book);
        Label("title", log_book.encyclopediaInterface.transform, "UI/Encyclopedia");

        var pause = Add<PauseMenuInterface>("PauseMenu", overlay);
        Button("resumeButton", pause.transform, "UI/Resume", pause.OnResumeButtonClicked);
        pause.restartButton = Button("restartButton", pause.transform, "UI/Restart", pause.OnRestartButtonClicked);
        pause.settingsButton = Button("settingsButton", pause.transform, "UI/Settings");
        pause.cheatButton = Button("cheatButton", pause.transform, "UI/Cheats", pause.OnCheatButtonClicked);
        // The cheat button starts non-interactable. Password input changes are reported to the
        // pause menu without the typed text.
        pause.cheatButton.interactable = false;
        pause.passwordInputField = Add<TMP_InputField>("passwordInputField", pause.transform);
        pause.passwordInputField.onValueChanged.AddListener(_ => pause.OnPasswordInputFieldChanged());
        Button("quitButton", pause.transform, "UI/QuitToMenu", pause.OnQuitButtonClicked);
        // The pause menu gets its own settings panel instance, separate from the main menu's.
        pause.settingsPanel = Settings(pause.transform);

        var popup = Fill(Add<ConfirmationPopUpInterface>("ConfirmationPopUp", overlay, false));
        Label("text", popup.transform, "UI/CancelAllTasks");
        Label("label", popup.confirmButton.transform, "UI/Yes");
        Label("label", popup.cancelButton.transform, "UI/No");
        var ending = Fill(Add<EndingInterface>("Ending", overlay, false));
        Label("text", ending.transform, "UI/TheEnd");
        Label("label", ending.menuButton.transform, "UI/Menu");

        var cheats = Add<CheatManager>("CheatPanel", overlay);
        cheats.canvasGroup = cheats.gameObject.AddComponent<CanvasGroup>();
        Fill(cheats);
        cheats.freeFlyController.enabled = false;
        cheats.freeFlyCams = new[] { free_fly_camera };
        // Each array is a Shortcuts table of twelve slots with the listed cheats in order. For
        // example, the Control+Shift table fills only slot 0 with time_scale "-0.5".
        cheats.ControlFKeyArray = Shortcuts(("add_unit", null), ("remove_unit", null), ("next_zone", null), ("time_scale", "1"), ("time_reset", null), ("next_level", null));
        cheats.ShiftFKeyArray = Shortcuts(("free_cam", "0"), ("free_cam", "-1"), ("toggle_worldspace_ui", null), ("toggle_screenspace_ui", null));
        cheats.ControlShiftFKeyArray = Shortcuts(("time_scale", "-0.5"));

        var ui = Add<InGameUIManager>("InGameUIManager", managers);
        (ui.logBook, ui.allPanelsCanvasGroup, ui.pauseMenuInterface, ui.endingInterface, ui.confirmationPopUpInterface) = (log_book, all_panels, pause, ending, popup);

        // The task buttons are shown while a task is chosen or waits for its follow-up, the start-day button while the morning is planned.
        task_panel.gameObject.SetActive(false);
        // For example, InteractableSelected shows the task panel and hides start-day, while
        // UnitSelected does the reverse. States in neither list hide both.
        ui.StateChanged += state => task_panel.gameObject.SetActive(state is InGameUIState.InteractableSelected or InGameUIState.WaitingForFollowUpTask);
        ui.StateChanged += state => start_day.gameObject.SetActive(state is InGameUIState.WaitingForCrewMemberSelection or InGameUIState.UnitSelected);
    }

    /// <summary>
    /// Builds one unit button. Index -1 marks an empty slot, and any other index points at a crew
    /// unit.
    /// </summary>
    private static UnitButtonInterface UnitButton(string name, Transform parent, UnitButtonLocation location, int index)
    {
        var button = Add<UnitButtonInterface>(name, parent);
        (button.buttonLocation, button.unitIndex) = (location, index);
        Fill(button);
        // The cancel-tasks button and the in-ship panel start hidden.
        Label("label", button.cancelTasksButton.transform, "UI/CancelTasks");
        button.cancelTasksButton.gameObject.SetActive(false);
        button.inShipPanel.SetActive(false);
        // Exactly one of the two panels is shown. A ship slot (-1) shows the empty panel, and
        // crewButton2 (2) shows the portrait.
        button.emptyPanel.SetActive(index == -1);
        button.portraitPanel.SetActive(index != -1);
        return button;
    }

    /// <summary>
    /// Always returns 12 entries. Entries past the given cheats are default CheatParameter values,
    /// and cheats beyond twelve are dropped. Each used entry wraps its name and parameter in
    /// one-element arrays, and a null parameter stays null inside its array.
    /// </summary>
    private static CheatManager.CheatParameter[] Shortcuts(params (string name, string parameter)[] cheats) => Enumerable.Range(0, 12)
        .Select(i => i < cheats.Length ? new CheatManager.CheatParameter { CheatName = new[] { cheats[i].name }, Parameter = new[] { cheats[i].parameter } } : new CheatManager.CheatParameter())
        .ToArray();

    /// <summary>A crew unit: board collider, path follower, movements, attributes, carried item, hunger icon and task counter.</summary>
    private static void Unit(Transform parent, int index)
    {
        GameObject go = Go("Unit" + index, parent);
        // The unit's root object goes on the unit layer, while the child hitbox below is tagged
        // "Unit".
        go.layer = Constants.unitLayer;
        var box = go.AddComponent<BoxCollider>();
        (box.size, box.center) = (new Vector3(0.5f, 1.6f, 0.5f), new Vector3(0, 0.8f, 0));
        // The hitbox sits two levels down, under a "Body" child, with the same size as the root
        // box.
        GameObject hitbox = Go("Hitbox", Go("Body", go.transform).transform);
        hitbox.tag = "Unit";
        hitbox.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.6f, 0.5f);
        go.AddComponent<AIPath>();
        go.AddComponent<UnitMovements>().baseSpeed = 2f;
        go.AddComponent<UnitAttributes>().attributeFeedbackParent = Go("attributeFeedbackParent", go.transform).transform;
        var unit = go.AddComponent<Unit>();
        // The carried item hangs at 1.8, just above the top of the 1.6-high collider.
        unit.carriedItemParent = Go("carriedItemParent", go.transform, new Vector3(0, 1.8f, 0)).transform;
        unit.droppedResourcePrefab = HostLevels.droppedResourcePrefab;
        Add<Canvas>("WorldCanvas", go.transform).gameObject.AddComponent<WorldSpaceScaler>();
        // The world canvas is found again by the name given when it was added on the line above.
        // Both the task counter and the hunger icon go under it.
        Fill(Add<UnitTaskCount>("UnitTaskCount", go.transform.Find("WorldCanvas")));
        Add<UnitHungryInterface>("HungryIcon", go.transform.Find("WorldCanvas"));
    }

    /// <summary>
    /// Builds the end-of-day recap with its buttons, sounds, top bar and four sections: ecological
    /// impact, food, efficiency and objectives.
    /// </summary>
    private static RecapInterface Recap(Transform parent)
    {
        var recap = Add<RecapInterface>("Recap", parent);
        recap.nextDayButton = Button("nextDayButton", recap.transform, "UI/NextDay", recap.OnNextDayButtonPressed);
        // The next-level button has no fixed label term. Its text is exposed as nextLevelText,
        // next to the three recap paths set below it.
        recap.nextLevelButton = Button("nextLevelButton", recap.transform, null, recap.OnNextLevelButtonPressed);
        recap.nextLevelText = Text("label", recap.nextLevelButton.transform);
        Button("hideButton", recap.transform, "UI/Hide", recap.ToggleHideInterface);
        (recap.nextAreaLocalizationPath, recap.restartZoneLocalizationPath, recap.leavePlanetLocalizationPath) = ("Recap/NextArea", "Recap/RestartZone", "Recap/LeavePlanet");
        (recap.hideAnimationTransition, recap.showAnimationTransition, recap.hideTransitionDuration) = (AnimationCurve.EaseInOut(0, 0, 1, 1), AnimationCurve.EaseInOut(0, 0, 1, 1), 0.3f);
        recap.openAudioPlayer = Player("openAudioPlayer", recap.transform, "RecapOpen");
        recap.hideAudioPlayer = Player("hideAudioPlayer", recap.transform, "RecapHide");
        recap.showAudioPlayer = Player("showAudioPlayer", recap.transform, "RecapShow");
        Label("title", Go("topBar", recap.transform).transform, "UI/EndOfDay");
        // The top bar is looked up by name and cast, so its object must carry a RectTransform, or
        // the cast throws.
        recap.topBar = (RectTransform)recap.transform.Find("topBar");
        Fill(recap);

        // This ecological panel carries an onboarding component with hideUntilOnboardingIndex set
        // to 1.
        EcologicalImpact(recap.transform, "EcologicalImpact").gameObject.AddComponent<OnBoardingRecapPanelInterface>().hideUntilOnboardingIndex = 1;

        var food = Add<RecapFoodInterface>("Food", recap.transform);
        food.previousDayFoodAmountText = Row(food.transform, "previousDay", "UI/FoodThisMorning");
        // Row returns the amount text, whose parent is the row object. A null term leaves the row
        // unlabelled, so the localized label is attached to that parent instead.
        food.obtainedFoodAmountText = Row(food.transform, "obtained", null);
        food.obtainedFoodLabelText = Localized("label", food.obtainedFoodAmountText.transform.parent, "Recap/FoodObtained");
        food.consumedFoodAmountText = Row(food.transform, "consumed", null);
        food.consumedFoodLabelText = Localized("label", food.consumedFoodAmountText.transform.parent, "Recap/FoodConsumed");
        food.remainingFoodAmountText = Row(food.transform, "remaining", null);
        food.remainingFoodLabelText = Localized("label", food.remainingFoodAmountText.transform.parent, "Recap/FoodRemaining");
        food.remainingDaysAvailable = Localized("remainingDays", food.transform, "Recap/DaysRemaining");

        var efficiency = Add<RecapEfficiencyInterface>("Efficiency", recap.transform);
        efficiency.crewCountText = Row(efficiency.transform, "crewCount", null);
        efficiency.crewCountLabelText = Localized("label", efficiency.crewCountText.transform.parent, "Recap/CrewCount");
        efficiency.tasksCompletedCountText = Row(efficiency.transform, "tasksCompleted", null);
        efficiency.tasksCompletedCountLabelText = Localized("label", efficiency.tasksCompletedCountText.transform.parent, "Recap/TasksCompleted");
        // The activity rate row gets a fixed label term, unlike the count rows above it, which get
        // localized labels.
        efficiency.activityRateText = Row(efficiency.transform, "activityRate", "UI/ActivityRate");
        efficiency.ratingPanel = Rating(efficiency.transform);

        var objectives = Add<RecapObjectiveInterface>("Objectives", recap.transform);
        objectives.crewMemberText = Row(objectives.transform, "crewMember", null);
        // Each checkbox is placed inside the row of the objective text it marks.
        objectives.crewMemberCheckBox = CheckBox(objectives.crewMemberText.transform.parent);
        objectives.shipPieceText = Row(objectives.transform, "shipPiece", null);
        objectives.shipPieceCheckBox = CheckBox(objectives.shipPieceText.transform.parent);
        (objectives.crewMemberFoundLocalizationPath, objectives.crewMemberMissingLocalizationPath) = ("Recap/CrewMemberFound", "Recap/CrewMemberMissing");
        (objectives.shipPieceObtainedLocalizationPath, objectives.shipPieceMissingLocalizationPath) = ("Recap/ShipPieceObtained", "Recap/ShipPieceMissing");
        return recap;
    }

    /// <summary>
    /// Builds one ecological impact panel: score rows, impact texts, the bad and good colours and a
    /// rating panel. Used by both the recap and the log book.
    /// </summary>
    private static RecapEcologicalImpactInterface EcologicalImpact(Transform parent, string name)
    {
        var impact = Add<RecapEcologicalImpactInterface>(name, parent);
        impact.gameSettings = gameSettings;
        impact.previousDayScoreAmountText = Row(impact.transform, "previousDayScore", "UI/ScoreThisMorning");
        impact.landingScoreAmountText = Row(impact.transform, "landingScore", "UI/Landing");
        (impact.treesCutDownScoreAmountText, impact.treesCutDownLabelText) = ScoreRow(impact.transform, "treesCutDown", "Recap/TreesCutDown");
        (impact.treesPlantedScoreAmountText, impact.treesPlantedLabelText) = ScoreRow(impact.transform, "treesPlanted", "Recap/TreesPlanted");
        (impact.rocksDestroyedScoreAmountText, impact.rocksDestroyedLabelText) = ScoreRow(impact.transform, "rocksDestroyed", "Recap/RocksDestroyed");
        (impact.pollutionCleanedScoreAmountText, impact.pollutionCleanedLabelText) = ScoreRow(impact.transform, "pollutionCleaned", "Recap/PollutionCleaned");
        impact.currentScoreAmountText = Row(impact.transform, "currentScore", "UI/ScoreNow");
        impact.impactTitle = Text("impactTitle", impact.transform);
        impact.impactDescription = Text("impactDescription", impact.transform);
        (impact.ecologicalImpactTitleLocalizationPath, impact.badEcologicalImpactLocalizationPath, impact.goodEcologicalImpactLocalizationPath) = ("Recap/ImpactTitle", "Recap/BadImpact", "Recap/GoodImpact");
        (impact.badEcologicalImpactColor, impact.goodEcologicalImpactColor) = (Color.red, Color.green);
        impact.ratingPanel = Rating(impact.transform);
        return impact;
    }

    /// <summary>A row object holding an amount text (the code shows or hides the row) and an optional static label.</summary>
    private static TMP_Text Row(Transform parent, string name, string term)
    {
        // The row object is named after the amount, for example "landingScoreRow" holding
        // "landingScoreAmountText".
        Transform row = Go(name + "Row", parent).transform;
        if (term != null) Label("label", row, term);
        return Text(name + "AmountText", row);
    }

    private static (TMP_Text, LocalizedTMP) ScoreRow(Transform parent, string name, string path)
    {
        TMP_Text amount = Row(parent, name, null);
        // The label is put on the row object itself, beside the amount text.
        return (amount, Localized("label", amount.transform.parent, path));
    }

    private static RatingPanelInterface Rating(Transform parent)
    {
        var rating = Fill(Add<RatingPanelInterface>("ratingPanel", parent));
        // Four ratings are made, with paths "Recap/Rating0" to "Recap/Rating3".
        rating.ratings = Enumerable.Range(0, 4).Select(i => new Rating { ratingLocalizationPath = "Recap/Rating" + i }).ToArray();
        return rating;
    }

    private static CheckBoxInterface CheckBox(Transform parent) => Fill(Add<CheckBoxInterface>("checkBox", parent));
}
