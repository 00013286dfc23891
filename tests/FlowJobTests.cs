/*
 * These tests run the player's path from the main menu through dialogues, mornings, days, recaps
 * and zone changes to the ending. They drive the host with Play.Start or Play.NewGame and Play.Do
 * commands that name UI controls by panel path, then read the singleton managers' Instance
 * properties to check the result. Small helpers shorten the reads: the current GameManager, the
 * queued task count of a unit by index, and the first object of a type in the scene. Steps
 * provides the shared sequences for ending a day, starting the next one and waiting for a phase.
 */
using System;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>The player's jobs from the menu to the ending, driven through the host's input.</summary>
public class FlowJobTests
{
    /// <summary>
    /// Because this is a property, each use reads Instance again, so it follows the new manager
    /// after the host restarts.
    /// </summary>
    private static GameManager Game => GameManager.Instance;
    /// <summary>
    /// Counts the actions GameActionManager holds for the unit at that index; the tests compare it
    /// with the unit's task count text.
    /// </summary>
    private static int Tasks(int unit) => GameActionManager.Instance.GetUnitQueuedActions(Play.Unit(unit)).Count;
    /// <summary>
    /// Like Unity's FindObjectOfType, this gives null when no object of the type exists, which the
    /// last test relies on.
    /// </summary>
    private static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Starts the host and presses New game; the zone's opening dialogue is up.</summary>
    private static void Opening(HostOptions options = null)
    {
        Play.Start(options);
        // The 3 s wait lets the zone load before the tests read its opening dialogue.
        Play.Do("press Menu/startButton", "wait 3");
    }

    [Fact]
    public void NewGameWithoutOnboardingReachesMorningInTheValley()
    {
        Play.NewGame();
        Assert.Equal("Valley", LevelManager.Instance.currentLoadedLevel.name);
        Assert.Equal(3, CrewManager.Instance.availableUnitCount);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Play.Unit(i).gameObject.activeSelf);
            // Units start side by side on x = 2, 3 and 4.
            Assert.Equal(new Vector3(2 + i, 0, 0), Play.Unit(i).transform.position);
        }
        // The fourth unit exists but stays inactive until a crew member is found.
        Assert.False(Play.Unit(3).gameObject.activeSelf);
        Assert.Equal(3, Steps.Food);
    }

    [Fact]
    public void NewGameWithOnboardingLoadsTheTutorialAndItsFirstInstruction()
    {
        Opening(new HostOptions { onboarding = true });
        Assert.True(LevelManager.Instance.isCurrentLevelOnboarding);
        var onboarding = Find<OnBoardingInterface>();
        Assert.True(onboarding.speakerText.gameObject.activeInHierarchy);
        Assert.Equal(LocalizationManager.GetTranslation("OnBoarding/Welcome"), onboarding.speakerText.text);
        // The tutorial starts with 0 food, while the Valley starts with 3.
        Assert.Equal(0, Steps.Food);
    }

    [Fact]
    public void LevelChosenInTheDropdownIsLoaded()
    {
        Play.Start(new HostOptions { dropdown = true });
        Assert.Equal(new[] { "0 - [Tuto] Tutorial", "1 - Valley", "2 - Crater" }, Find<TMPro.TMP_Dropdown>().options.Select(o => o.text));
        // Choosing dropdown entry 2 loads the Crater and sets zone index 2, so entry and zone
        // index agree.
        Play.Do("choose Menu/sceneSelectionDropdown 2", "press Menu/startButton", "wait 3");
        Assert.Equal("Crater", LevelManager.Instance.currentLoadedLevel.name);
        Assert.Equal(2, Game.currentZoneIndex);
    }

    [Fact]
    public void ContinueRestoresTheSavedGame()
    {
        // A unique temporary prefs file keeps this save apart from other runs, and the finally
        // block deletes it.
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        try
        {
            Play.NewGame(new HostOptions { prefs = prefs });
            Play.Do("press CrewList/crewButton0/mainButton", "click 2 4", "press TaskPanel/confirmButton");
            Steps.EndDay();
            Steps.NextDay();
            // The recipe is added directly so the test can check that it survives the save.
            InteractableManager.Instance.discoveredCraftPlantRecipes.Add(HostAssets.gameSettings.recipes[0]);
            // ctrl+F3 moves on to zone 2, which Continue must restore.
            Play.Do("key ctrl+F3", "wait 3");
            // Values are captured before the restart so they can be compared after Continue.
            int food = Steps.Food, score = ScoreManager.Instance.currentEcologicalScore;

            // The host restarts on the same prefs file, so the menu's continue button reads the
            // save written above.
            Play.Start(new HostOptions { prefs = prefs });
            Play.Do("press Menu/continueButton", "wait 3");
            Assert.Equal(2, Game.currentZoneIndex);
            Assert.Equal(food, Steps.Food);
            Assert.Equal(score, ScoreManager.Instance.currentEcologicalScore);
            Assert.Contains("Pollution", InteractableManager.Instance.discoveredInteractables.Select(i => i.name));
            Assert.Equal(new[] { HostAssets.gameSettings.recipes[0] }, InteractableManager.Instance.discoveredCraftPlantRecipes);
        }
        finally { File.Delete(prefs); }
    }

    [Fact]
    public void OpeningDialogueShowsItsLinesThenTheMorningCinematic()
    {
        Opening();
        var box = Find<DialogueInterface>();
        Assert.Equal(("Ada", "A green valley. The ship lost a piece here."), (box.speakerText.text, box.lineText.text));
        Play.Do("press DialogueBox/panel/nextButton");
        Assert.Equal(("Bo", "Find it and bring it back to the ship."), (box.speakerText.text, box.lineText.text));
        Play.Do("press DialogueBox/panel/nextButton", "wait 1.5");
        Assert.False(box.panel.activeSelf);
        // After the second line and 1.5 s, the dialogue panel is hidden and the cinematic has
        // begun.
        Assert.Equal(GamePhase.MorningCinematic, Game.currentPhase);
    }

    [Fact]
    public void SkipEndsTheMorningCinematicEarly()
    {
        Opening();
        Play.Do("press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 1.5");
        Assert.Equal(GamePhase.MorningCinematic, Game.currentPhase);
        // A second press during the skip's transition starts no second one.
        int waits = 0;
        // Counts StartedWaiting events, so a double press that started two transitions would show
        // 2.
        Game.StartedWaiting += _ => waits++;
        Play.Do("press Overlay/skipButton", "press Overlay/skipButton", "wait 1");
        Assert.Equal((GamePhase.Morning, 1), (Game.currentPhase, waits));
        // Outside the cinematic it changes nothing.
        Play.Do("press Overlay/skipButton");
        Assert.Equal(GamePhase.Morning, Game.currentPhase);
    }

    [Fact]
    public void LevelWithoutShotsGoesFromTheCinematicToMorning()
    {
        Opening();
        // With the shot found destroyed, the cinematic still has to hand over to Morning within
        // the 2 s wait.
        UnityEngine.Object.Destroy(Find<CinematicShot>());
        Play.Do("press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 2");
        Assert.Equal(GamePhase.Morning, Game.currentPhase);
    }

    [Fact]
    public void SwapModeMovesCrewIntoAndOutOfTheShip()
    {
        Play.NewGame();
        // With swap mode on, these two presses leave only unit 2 in the ship and inactive, while
        // unit 1 stays on the board.
        Play.Do("toggle HUD/swapModeToggle on", "press CrewList/crewButton2/mainButton", "press CrewList/crewButton1/mainButton");
        Assert.Equal(new[] { Play.Unit(2) }, CrewManager.Instance.unitsInShip);
        Assert.False(Play.Unit(2).gameObject.activeSelf);
        Assert.True(Play.Unit(1).gameObject.activeSelf);
        // Pressing the first ship slot brings unit 2 back out.
        Play.Do("press Ship/shipSlot0/mainButton");
        Assert.Empty(CrewManager.Instance.unitsInShip);
        Assert.True(Play.Unit(2).gameObject.activeSelf);
    }

    [Fact]
    public void SelectedUnitQueuesConfirmedTasksAndCancelsThem()
    {
        Play.NewGame();
        // The true argument also finds the component if it sits on an inactive child.
        var count = Play.Unit(0).GetComponentInChildren<UnitTaskCount>(true).taskAmountText;
        Assert.True(count.gameObject.activeInHierarchy);
        Play.Do("press CrewList/crewButton0/mainButton", "click 2 4", "press TaskPanel/cancelButton");
        Assert.Equal(0, Tasks(0));
        Play.Do("click 2 4", "press TaskPanel/confirmButton", "click 6 4", "press TaskPanel/confirmButton");
        // Two confirmed tasks show as 2 both in the queue and in the text above the unit.
        Assert.Equal((2, "2"), (Tasks(0), count.text));
        // Clicking an already queued target and cancelling removes only that task, so the rock at
        // (6, 4) stays queued.
        Play.Do("click 2 4", "press TaskPanel/cancelButton");
        Assert.Equal((1, "1"), (Tasks(0), count.text));
        Assert.True(GameActionManager.Instance.HasUnitQueuedInteractable(Play.Unit(0), Play.Piece<InteractableDynamic>(6, 4)));
    }

    [Fact]
    public void DropAllTasksAsksFirst()
    {
        Play.NewGame();
        Play.Do("press CrewList/crewButton0/mainButton", "click 2 4", "press TaskPanel/confirmButton", "click 6 4", "press TaskPanel/confirmButton",
            "press CrewList/crewButton0/cancelTasksButton");
        var popup = InGameUIManager.Instance.confirmationPopUpInterface;
        Assert.True(popup.gameObject.activeSelf);
        Play.Do("press ConfirmationPopUp/cancelButton");
        // Cancelling the popup keeps both tasks, and only its confirm button clears them.
        Assert.Equal(2, Tasks(0));
        Play.Do("press CrewList/crewButton0/cancelTasksButton", "press ConfirmationPopUp/confirmButton");
        Assert.Equal(0, Tasks(0));
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void HarvestFeedsTheCrewAndOutsideUnitsEatFirst()
    {
        Play.NewGame();
        // Unit 2 picks the berry at (0, 4) and brings it to the ship at (1, 2).
        Play.Do("press CrewList/crewButton2/mainButton", "click 0 4", "press TaskPanel/confirmButton", "click 1 2");
        Steps.EndDay();
        // 3 food + the berry, 3 eaten.
        Assert.Equal((3, 1), (CrewManager.Instance.foodConsumedToday, Steps.Food));
        Steps.NextDay();
        // Swap mode is switched on only to put unit 0 into the ship, then switched off.
        Play.Do("toggle HUD/swapModeToggle on", "press CrewList/crewButton0/mainButton", "toggle HUD/swapModeToggle off");
        Assert.True(Play.Unit(0).isInsideShip);
        Steps.EndDay();
        // One food left: Bo outside eats before Ada in the ship (index order would feed Ada).
        Assert.Equal((1, 0), (CrewManager.Instance.foodConsumedToday, Steps.Food));
        // Only unit 1 got the last food, so it alone waits for the day and the others are hungry.
        Assert.Equal(new[] { UnitState.Hungry, UnitState.WaitingForDay, UnitState.Hungry }, Enumerable.Range(0, 3).Select(i => Play.Unit(i).state));
        // The recap counts from this morning's food.
        Assert.Equal("1", Find<RecapFoodInterface>().previousDayFoodAmountText.text);
    }

    [Fact]
    public void DaylightMovesInTheDayHoldsAfterItAndRunsToDuskInTheEvening()
    {
        Play.NewGame();
        DayNightCycleManager cycle = DayNightCycleManager.Instance;
        Color dawn = cycle.sunDirectionalLight.color;
        Play.Do("press CrewList/crewButton0/mainButton", "click 2 4", "press TaskPanel/confirmButton", "press HUD/startDayButton", "wait 3");
        // 14 hours from dawn to dusk over a 30 s day: 1.4 hours in 3 s.
        Assert.Equal(7.4f, cycle.totalTime, 0.05f);
        Assert.NotEqual(dawn, cycle.sunDirectionalLight.color);
        Steps.Until(GamePhase.EndOfDay);
        float end = cycle.totalTime;
        Play.Do("wait 1");
        // After EndOfDay the daylight clock holds still for the 1 s wait.
        Assert.Equal(end, cycle.totalTime);
        Steps.Until(GamePhase.Evening);
        Play.Do("wait 1");
        Assert.Equal(20f, cycle.totalTime);
        // In the evening the clock ends at 20 h, and the light colour is the gradient evaluated at
        // 20/24 of the day.
        Assert.Equal(HostAssets.lighting.sunDirectionalLightColor.Evaluate(20f / 24), cycle.sunDirectionalLight.color);
    }

    [Fact]
    public void NewEntryCardsLeadToTheEvening()
    {
        Play.NewGame();
        Play.Do("press CrewList/crewButton0/mainButton", "click 2 4", "press TaskPanel/confirmButton", "press HUD/startDayButton", "wait 7");
        Assert.Equal(GamePhase.NewEntries, Game.currentPhase);
        var card = Find<NewInteractableEntryInterface>();
        Assert.Equal("Interactables/Pollution_Name", card.nameTextLocalize.Term);
        Play.Do("wait 5");
        // The card does not close on its own after 5 s; the click below does.
        Assert.Equal(GamePhase.NewEntries, Game.currentPhase);
        Play.Do("click 0 0", "wait 0.6");
        Assert.Equal(GamePhase.Evening, Game.currentPhase);
    }

    [Fact]
    public void RecapNextDayStartsTheSecondMorning()
    {
        Play.NewGame();
        Steps.EndDay();
        // The start-day button is a morning control.
        Play.Do("press HUD/startDayButton");
        // Play.output records commands the host refused, here because the button is hidden outside
        // the morning.
        Assert.Contains("cannot: HUD/startDayButton is not shown", Play.output);
        Steps.NextDay();
        // currentDayInZone starts at 0, as asserted after the zone change below, so the second
        // morning reads 1 while currentDay reads 2.
        Assert.Equal((GamePhase.Morning, 2, 1), (Game.currentPhase, Game.currentDay, Game.currentDayInZone));
    }

    [Fact]
    public void ShipPieceAtTheShipOpensTheNextArea()
    {
        Play.NewGame();
        // Unit 1 carries the ship piece from (7, 0) to the ship at (1, 2), completing the Valley's
        // objective.
        Play.Do("press CrewList/crewButton1/mainButton", "click 7 0", "press TaskPanel/confirmButton", "click 1 2");
        Steps.EndDay();
        Assert.True(Game.AreAllObjectivesCompleted());
        Assert.Equal("Next area", Find<RecapInterface>().nextLevelText.text);
        Play.Do("press Recap/nextLevelButton", "wait 2", "press DialogueBox/panel/nextButton", "wait 3");
        Assert.Equal("Crater", LevelManager.Instance.currentLoadedLevel.name);
        // The hidden in-game panels let clicks through during the cinematic.
        Play.Do("press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton");
        Steps.Until(GamePhase.MorningCinematic);
        // The in-game panels stop blocking raycasts while the cinematic plays.
        Assert.False(InGameUIManager.Instance.allPanelsCanvasGroup.blocksRaycasts);
        Assert.Equal((2, 0), (Game.currentZoneIndex, Game.currentDayInZone));
    }

    [Fact]
    public void RecapRestartsTheZoneWhenEveryoneIsHungry()
    {
        Play.NewGame();
        Steps.EndDay();
        Steps.NextDay();
        // The first evening eats the 3 starting food, and nothing is gathered, so at the second
        // evening no one can be fed.
        Steps.EndDay();
        var recap = Find<RecapInterface>();
        // With everyone hungry, the recap only offers a restart.
        Assert.False(recap.nextDayButton.interactable);
        Assert.Equal("Restart the area", recap.nextLevelText.text);
        var ship = Find<InteractableShip>();
        Play.Do("press Recap/nextLevelButton", "wait 3");
        // Unity's null check shows the old ship was destroyed and a new one built, so the zone was
        // reloaded.
        Assert.True(ship == null && Find<InteractableShip>() != null);
        // The restart keeps zone 1 and sets the food to 6.
        Assert.Equal((1, 6), (Game.currentZoneIndex, Steps.Food));
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(UnitState.WaitingForDay, Play.Unit(i).state));
        Play.Do("press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
        Assert.Equal(GamePhase.Morning, Game.currentPhase);
    }

    [Fact]
    public void RescueInTheLastZoneEndsTheGame()
    {
        Play.Start(new HostOptions { dropdown = true });
        // Starting from the Crater, unit 0 brings the piece at (5, 4) to the ship, which rescues
        // the survivor.
        Play.Do("choose Menu/sceneSelectionDropdown 2", "press Menu/startButton", "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8",
            "press CrewList/crewButton0/mainButton", "click 5 4", "press TaskPanel/confirmButton", "click 1 2");
        Steps.EndDay();
        Assert.Equal(new[] { HostAssets.survivor }, Game.missingCrewMembersFoundInThisArea);
        // The rescued survivor adds a fourth available unit.
        Assert.Equal(4, CrewManager.Instance.availableUnitCount);
        Assert.Equal("Leave the planet", Find<RecapInterface>().nextLevelText.text);
        Play.Do("press Recap/nextLevelButton");
        // In the last zone the next-level button opens the ending instead of loading a zone.
        Assert.True(InGameUIManager.Instance.endingInterface.gameObject.activeSelf);
        Play.Do("press Ending/menuButton", "wait 1");
        Assert.True(Find<LevelSelectionInterface>().gameObject.activeInHierarchy);
        // Back at level selection, no GameManager remains in the scene.
        Assert.Null(Find<GameManager>());
    }
}
