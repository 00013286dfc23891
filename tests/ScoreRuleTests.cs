using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static HostAssets;

/// <summary>
/// Rules of the ecological score (brackets, penalty level, ratings, daily impacts) and of the save keys.
/// </summary>
public class ScoreRuleTests
{
    [Fact]
    public void ScoreIsClampedAndBracketedByTheRatingSteps()
    {
        Play.NewGame();
        ScoreManager score = ScoreManager.Instance;
        // Steps {-10, 0, 10}: the rating counts the steps reached; the penalty level is the bracket relative to a
        // score of 1, a score on an inner step falling into the lower bracket.
        foreach (var (value, rating, penalty) in new[] { (-11, 0, -2), (-10, 1, -1), (0, 2, -1), (1, 2, 0), (10, 3, 1) })
        {
            score.SetEcologicalScore(value);
            Assert.Equal((value, rating, penalty), (score.currentEcologicalScore, score.GetEcologicalRating(), score.GetEcologicalPenaltyLevel()));
        }
        score.AddEcologicalScore(100);
        Assert.Equal(gameSettings.maximumEcologicalImpact, score.currentEcologicalScore);
        score.SetEcologicalScore(-100);
        Assert.Equal(gameSettings.minimumEcologicalImpact, score.currentEcologicalScore);
    }

    [Fact]
    public void DailyImpactsScoreOnceAndTheRecapRatesThem()
    {
        Play.NewGame();
        ScoreManager score = ScoreManager.Instance;
        Assert.Equal(gameSettings.ecologicalScoreAtStart + zones[1].landingScore, score.currentEcologicalScore);
        // A rock destroyed (-2) and a pollution cleaned (+1).
        Play.Do(Steps.Select(1), "click 6 4", Steps.Confirm, Steps.Select(0), "click 2 4", Steps.Confirm);
        Steps.EndDay();
        Assert.Equal((0, 1, 1), (score.currentEcologicalScore, score.rockDestroyedTodayAmount, score.pollutionCleanedTodayAmount));
        var recap = UnityEngine.Object.FindObjectOfType<RecapInterface>();
        RatingPanelInterface ecology = recap.GetComponentInChildren<RecapEcologicalImpactInterface>().ratingPanel;
        RatingPanelInterface efficiency = recap.GetComponentInChildren<RecapEfficiencyInterface>().ratingPanel;
        Assert.Equal("Good", ecology.ratingText.text);
        Assert.Equal("Heavy impact", recap.GetComponentInChildren<RecapEcologicalImpactInterface>().impactTitle.text);
        Assert.Equal("Poor", efficiency.ratingText.text);
        // A rating past the panel's entries is refused and leaves the text.
        ecology.UpdateInterface(4);
        Assert.Equal("Good", ecology.ratingText.text);
        Assert.Contains("Error: Rating entry missing.", Play.output);
        // The late evening resets the day's counts without scoring.
        Play.Do("press Recap/nextDayButton");
        Assert.Equal((0, 0, 0), (score.currentEcologicalScore, score.rockDestroyedTodayAmount, score.pollutionCleanedTodayAmount));
    }

    [Fact]
    public void ActivityRateCountsOnlyTheDaysWork()
    {
        Play.NewGame();
        Play.Do(Steps.Select(0), "click 2 4", Steps.Confirm);
        Steps.EndDay();
        Assert.True(CrewManager.Instance.GetAverageActivityRate() > 0);
        // Ada stays in the ship the next day and reports nothing.
        Steps.NextDay();
        Play.Do("toggle HUD/swapModeToggle on", Steps.Select(0), "toggle HUD/swapModeToggle off");
        Steps.EndDay();
        Assert.Equal(0f, CrewManager.Instance.GetAverageActivityRate());
    }

    [Fact]
    public void SaveKeysAreWrittenOnLevelLoadRestoredOnContinueAndDroppedByNewGame()
    {
        string path = Path.Combine(Path.GetTempPath(), $"rules-prefs-{Guid.NewGuid()}.txt");
        var options = new HostOptions { prefs = path };
        try
        {
            Play.Start(options);
            Assert.False(HostUI.Find("Menu/continueButton").Single().activeSelf);
            Play.NewGame(options);
            // The score is saved before the landing adds to it, as a continued game lands again.
            Assert.Equal((3, 1, gameSettings.ecologicalScoreAtStart), (PlayerPrefs.GetInt("Food"), PlayerPrefs.GetInt("CurrentZone"), PlayerPrefs.GetInt("EcologicalScore")));
            GameManager.Instance.CHEAT_AddFood(4);
            ScoreManager.Instance.SetEcologicalScore(-5);
            InteractableManager.Instance.DiscoverInteractable(kinds["Rock"]);
            InteractableManager.Instance.discoveredCraftPlantRecipes.Add(gameSettings.recipes[0]);
            // The next zone's load saves (the cheat takes that zone's landing score back first).
            Play.Do("key ctrl+F3", "wait 5");
            Assert.Equal((7, 2, -5 - zones[2].landingScore, 1, 1, false), (PlayerPrefs.GetInt("Food"), PlayerPrefs.GetInt("CurrentZone"), PlayerPrefs.GetInt("EcologicalScore"),
                PlayerPrefs.GetInt("Interactable_Rock"), PlayerPrefs.GetInt("Recipe_WoodToPlank"), PlayerPrefs.HasKey("Interactable_Bush")));

            // A continued zone that fails restarts with the saved food plus the bonus.
            Play.Start(options);
            Play.Do("press Menu/continueButton", "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
            GameManager.Instance.RemoveResource(ResourceType.Food, 7);
            Steps.EndDay();
            Play.Do("press Recap/nextLevelButton", "wait 3");
            Assert.Equal(7 + GameManager.Instance.bonusFoodAmountWhenRestartingLevel, Steps.Food);

            // A new game deletes only the zone key, before its own load saves again, and keeps nothing of the old save.
            Play.Start(options);
            Play.Do("press Menu/startButton");
            Assert.Equal((false, true), (PlayerPrefs.HasKey("CurrentZone"), PlayerPrefs.HasKey("Food")));
            Play.Do("wait 3");
            Assert.Equal((1, 3, 1, false, false), (PlayerPrefs.GetInt("CurrentZone"), Steps.Food, ScoreManager.Instance.currentEcologicalScore,
                PlayerPrefs.HasKey("Interactable_Rock"), PlayerPrefs.HasKey("Recipe_WoodToPlank")));

            // A new game in the tutorial saves nothing, but quitting writes the dropped zone key.
            Play.Start(new HostOptions { prefs = path, onboarding = true });
            Play.Do("press Menu/startButton", "quit");
            Play.Start(options);
            Assert.False(HostUI.Find("Menu/continueButton").Single().activeSelf);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
