using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Manages high-level aspects of the game
/// </summary>
[DefaultExecutionOrder(-100)]
public class GameManager : Singleton<GameManager>
{
	
	#region SETTINGS

	[Header("References")]
	public GameSettings_ScriptableObject gameSettings;

	[Header("Settings")]
	[Tooltip("The duration of the day (s)")]
	public float dayDuration;

	[Header("Debug")]
	public bool DEBUG_isClickOnTileToMoveEnabled;

	#endregion
	
	#region GAME STATE

	///BACKING FIELDS
	private GamePhase _currentPhaseBackingField = GamePhase.Waiting;
	
	
	/// <summary>
	/// The resources in the player's inventory.
	/// </summary>
	public ResourceInventory resourceInventory { get; } = new ();
	
	public List<Resource_ScriptableObject> shipPiecesInThisArea { get; } = new List<Resource_ScriptableObject>();
	public List<Resource_ScriptableObject> shipPiecesObtainedInThisArea { get; } = new List<Resource_ScriptableObject>();
	public List<Resource_ScriptableObject> missingCrewMembersInThisArea { get; } = new List<Resource_ScriptableObject>();
	public List<Resource_ScriptableObject> missingCrewMembersFoundInThisArea { get; } = new List<Resource_ScriptableObject>();
	
	private Timer _timer;
	private int _foodAmountAtLevelStart;
	
	public int startingFoodAmountWithoutTutorial = 3;
	[Tooltip("This is the cumulative amount of food given to the player each time they fail the level.")]
	public int bonusFoodAmountWhenRestartingLevel = 3;
	[Tooltip("This is the cumulative amount of ecological score given to the player each time they fail the level.")]
	public int bonusEcologicalScoreWhenRestartingLevel = 3;

	[Header("Game Flow Timings")]
	public float pauseDurationBeforeEatingFood = 0.5f;
	public float pauseDurationAfterEatingFood = 1f;
	
	/// <summary>
	/// Delegate that handles changes of phase
	/// </summary>
	/// <param name="phase"> The new phase to set </param>
	public delegate void GamePhaseHandler(GamePhase phase);

	/// <summary>
	/// Event that triggers when the game state is changed
	/// </summary>
	public event GamePhaseHandler PhaseChanged;

	/// <summary>
	/// Change the day on the current level
	/// </summary>
	public delegate void IntHandler(int day);

	/// <summary>
	/// Event that triggers when the day is changed
	/// </summary>
	public event IntHandler DayChanged;

	public delegate void WaitHandler(float transition_duration);
	public event WaitHandler StartedWaiting;
	public event WaitHandler FinishedWaiting;

	#endregion
	
	#region PROPERTIES
	public GamePhase currentPhase
	{
		get => _currentPhaseBackingField;
		set
		{
			// Setting the same phase again is ignored, so PhaseChanged never fires twice in a row
			// for one phase.
			if (value == _currentPhaseBackingField) return;
			_currentPhaseBackingField = value;
			PhaseChanged?.Invoke(value);
		}
	}

	private int _currentDay = 1;
	private bool _shouldEndNewEntriesPhase;
	public Timer timer
	{
		get => _timer;
		private set => _timer = value;
	}

	public int currentDay { get => _currentDay;
		private set { _currentDay = value; DayChanged?.Invoke(_currentDay); } }
	public InteractableShip ship { get; set; }

	/// <summary>
	/// The current zone, starting at 0
	/// </summary>
	public int currentZoneIndex { get; set; }
	/// <summary>
	/// The dynamic duration of a day in seconds.
	/// </summary>
	public float currentDayDuration { get; private set; }
	/// <summary>
	/// The number of the current day in the BlockoutArea
	/// </summary>
	public int currentDayInZone { get; private set; }
	#endregion
	

	#region CALLBACKS
	/// <summary>
	/// Start a coroutine that waits for the specified durations before executing the action specified 
	/// </summary>
	/// <param name="fade_in_duration"> The duration of the fade in</param>
	/// <param name="wait_duration"> The duration of the wait</param>
	/// <param name="fade_out_duration"> The duration of the fade out</param>
	/// <param name="method_to_execute_after_waiting"> The method to execute after the wait</param>
	public void StartWaiting(float fade_in_duration, float wait_duration, float fade_out_duration, Action method_to_execute_after_waiting) {
		StartCoroutine(WaitBeforeExecutingAction(fade_in_duration, wait_duration, fade_out_duration, method_to_execute_after_waiting));
	}

	/// <summary>
	/// Start a coroutine that waits for the durations specified in the default transition before executing the action specified 
	/// </summary>
	/// <param name="method_to_execute_after_waiting"> The method to execute after the wait</param>
	public void StartWaiting(Action method_to_execute_after_waiting = null) {
		StartWaiting(gameSettings.defaultTransition, method_to_execute_after_waiting);
	}

	/// <summary>
	/// Start a coroutine that waits for the specified transition before executing the action specified 
	/// </summary>
	/// <param name="transition"> The transition</param>
	/// <param name="method_to_execute_after_waiting"> The method to execute after the wait</param>
	public void StartWaiting(Transition transition, Action method_to_execute_after_waiting = null) {
		StartWaiting(transition.fadeInDuration, transition.waitDuration, transition.fadeOutDuration, method_to_execute_after_waiting);
	}
	
	/// <summary>
	/// Coroutine that waits for the specified durations before executing the action specified
	/// </summary>
	/// <param name="fade_in_duration"> The duration of the fade in</param>
	/// <param name="wait_duration"> The duration of the wait</param>
	/// <param name="fade_out_duration"> The duration of the fade out</param>
	/// <param name="method_to_execute_after_waiting"> The method to execute after the wait</param>
	private IEnumerator WaitBeforeExecutingAction(float fade_in_duration, float wait_duration, float fade_out_duration, Action method_to_execute_after_waiting) {
		StartedWaiting?.Invoke(fade_in_duration);
		// The phase goes to Waiting as soon as a transition starts, so input tied to other phases
		// stops during the fade.
		currentPhase = GamePhase.Waiting;
		// Waits only through the fade in and the hold; the fade out runs after FinishedWaiting,
		// while the action is already executing.
		yield return new WaitForSeconds(fade_in_duration + wait_duration);
		FinishedWaiting?.Invoke(fade_out_duration);
		method_to_execute_after_waiting?.Invoke();
	}

	public void EndMorningCinematic()
	{
		currentPhase = GamePhase.Morning;
	}

	public void EndDayPhase()
	{
		StartCoroutine(EndDayPhaseCoroutine());
	}

	private bool ShouldEndEndOfDayPhase()
	{
		return Singleton<CrewManager>.Instance.haveUnitsEaten;
	}

	public void EndNewEntriesPhase()
	{
		_shouldEndNewEntriesPhase = true;
	}

	public void StartDayPhase()
	{
		// The graph is rescanned before the day starts so paths take this morning's board changes
		// into account.
		AstarPath.active.Scan();
		timer = new Timer();
		// A new Timer is made each day from currentDayDuration, so cheat changes to the duration
		// apply from the next day.
		timer.StartTimer(currentDayDuration, true);
		timer.TimerEnded += Timer_OnTimerEnded;
		currentPhase = GamePhase.Day;
	}

	private void Timer_OnTimerEnded()
	{
		StopTimer();
		currentPhase = GamePhase.UnitsReturning;
		// Time scale changes when the timer runs out and goes back to 1 only when EndDayPhase
		// runs.
		Time.timeScale = gameSettings.timerElapsedTimeScale;
	}

	public void StopTimer()
	{
		timer.SetPauseTimer(true);
	}

	private IEnumerator EndDayPhaseCoroutine()
	{
		currentPhase = GamePhase.EndOfDay;
		Time.timeScale = 1f;
		
		// Polls once per frame until the crew has eaten; the phase stays EndOfDay until then.
		while (!ShouldEndEndOfDayPhase())
		{
			// Wait
			yield return null;
		}
		
		currentPhase = GamePhase.NewEntries;

		// Held in NewEntries until EndNewEntriesPhase sets the flag, which is reset below so the
		// next day waits again.
		while (!_shouldEndNewEntriesPhase)
		{
			yield return null;
		}

		_shouldEndNewEntriesPhase = false;
		
		currentPhase = GamePhase.Evening;
	}

	public void StartNextDay()
	{
		currentDay++;
		currentDayInZone++;
		currentPhase = GamePhase.Morning;

		NextDayOnSameZoneCalled?.Invoke();
	}

	public event CustomDelegates.VoidHandler NextDayOnSameZoneCalled;

	public void StartNextLevel(bool restart = false)
	{
		// A restart reloads the zone as a failed one, whatever its objectives.
		bool allObjectivesCompleted = !restart && AreAllObjectivesCompleted();

		// On the last zone, completing every objective shows the ending and returns before the day
		// or zone counters change.
		if (IsLastZone() && allObjectivesCompleted)
		{
			InGameUIManager.Instance.endingInterface.Display();
			return;
		}
		
		// Counts the day about to start in this zone; a zone change below resets it to 0.
		currentDayInZone++;
		
		if (allObjectivesCompleted)
		{
			currentZoneIndex++;
			currentDayInZone = 0;
		}
		else
		{
			// Reached only on a failed zone: food goes back to its start-of-level amount plus the
			// bonus, and the bonus stacks with each failure.
			ResetVariablesFromZoneRestart();
			CrewManager.Instance.MakeAllUnitsReady();
		}

		ClearAllObjectives();
		currentDay++;
		// Taken after any restart bonus, so a later failure stacks a new bonus on top of this
		// amount.
		_foodAmountAtLevelStart = resourceInventory.GetResourceAmount(ResourceType.Food);

		if (allObjectivesCompleted)
		{
			StartWaiting(
				() =>
				{
					DialogueManager.Instance.StartDialogueForNextZone(currentZoneIndex,
						() => { LevelManager.Instance.LoadNextLevel(currentZoneIndex); });
				});
		}
		else
		{
			LevelManager.Instance.LoadNextLevel(currentZoneIndex);
		}
	}

	private void ClearAllObjectives()
	{
		shipPiecesInThisArea.Clear();
		shipPiecesObtainedInThisArea.Clear();
		missingCrewMembersInThisArea.Clear();
		missingCrewMembersFoundInThisArea.Clear();
	}

	private void ResetVariablesFromZoneRestart()
	{
		// With 4 food at level start and a bonus of 3, a first restart sets 7 and a second sets
		// 10.
		_foodAmountAtLevelStart += bonusFoodAmountWhenRestartingLevel;
		resourceInventory.SetResourceAmount(ResourceType.Food, _foodAmountAtLevelStart);
		ScoreManager.Instance.ResetEcologicalImpactToStartOfLevel();
	}

	public bool IsLastZone()
	{
		return !LevelManager.Instance.DoesZoneExist(currentZoneIndex + 1);
	}
	
	#endregion
	
	#region RESOURCES
	
	private void AddResource(ResourceType resource, int count = 1)
	{
		if (resource is ResourceType.Food)
		{
			// Limit the food to the max
			resourceInventory.AddResource(ResourceType.Food, count, gameSettings.maxFood);
		}
		else
		{
			// Unlimited resources
			resourceInventory.AddResource(resource, count, 0);
		}
	}
	
	/// <summary>
	/// Add a specified amount of the specified resource to the player's inventory 
	/// </summary>
	/// <param name="resource"> The resource to add.</param>
	/// <param name="count"> The quantity of the resource to add.</param>
	public void AddResource(Resource_ScriptableObject resource, int count = 1) {
		AddResource(resource.resourceType, count);
		if (resource.resourceType == ResourceType.ShipPiece)
		{
			// Every ship piece is logged, duplicates included, which raises the count in
			// AreAllShipPiecesCollected.
			shipPiecesObtainedInThisArea.Add(resource);
		}
		else if (resource.resourceType == ResourceType.UnitToSave)
		{
			missingCrewMembersFoundInThisArea.Add(resource);
			// The rescued member has no task today, so it counts as done at once.
			Unit rescued_unit = Singleton<CrewManager>.Instance.AddAvailableUnit(ship.transform.position);
			if (rescued_unit) Singleton<CrewManager>.Instance.AddUnitToDoneList(rescued_unit);
		}
	}
	
	/// <summary>
	/// Remove a specified amount of the specified resource from the player's inventory 
	/// </summary>
	/// <param name="resource"> The resource to remove.</param>
	/// <param name="count"> The quantity of the resource to remove.</param>
	public void RemoveResource(ResourceType resource, int count = 1) {
		resourceInventory.RemoveResource(resource, count);
	}
	
	#endregion

	public bool AreAllObjectivesCompleted()
	{
		return AreAllShipPiecesCollected() && AreAllCrewMembersBack();
	}
	
	public bool AreAllShipPiecesCollected()
	{
		// Uses >= so a zone with no listed pieces counts as complete, and extra pickups still
		// count.
		return shipPiecesObtainedInThisArea.Count >= shipPiecesInThisArea.Count;
	}
	
	public bool AreAllCrewMembersBack()
	{
		return missingCrewMembersFoundInThisArea.Count >= missingCrewMembersInThisArea.Count;
	}
	
	#region UNITY'S

	public override void Awake()
	{
		base.Awake();
		currentDayDuration = dayDuration;
	}

	private void Start()
	{
		// Applies the base penalty to the first graph before the first scan, so the scan uses it.
		AstarPath.active.graphs[0].initialPenalty = gameSettings.basePenalty;
		AstarPath.active.Scan();
		LevelManager.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
		
		if (!BootstrapManager.Instance.useOnBoarding)
		{
			AddResource(ResourceType.Food, startingFoodAmountWithoutTutorial);
		}

		// Read after the starting food is added, so a restart rebuilds from this total.
		_foodAmountAtLevelStart = resourceInventory.GetResourceAmount(ResourceType.Food);
	}

	private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
	{
		_foodAmountAtLevelStart = resourceInventory.GetResourceAmount(ResourceType.Food);

		void TransitionBetweenMorningDialogueAndIntroCinematic()
		{
			StartWaiting(() =>
			{
				currentPhase = GamePhase.MorningCinematic;
			});
		}
		
		// If no dialogue was started because there is no dialogue for this level, start the cinematic with the transition on the spot
		if (!DialogueManager.Instance.StartDialogueForCurrentZone(currentZoneIndex, TransitionBetweenMorningDialogueAndIntroCinematic))
		{
			TransitionBetweenMorningDialogueAndIntroCinematic();
		}
	}

	private void Update() {
		timer?.UpdateTimer(Time.deltaTime);
	}
	
	#endregion
	
	#region CHEAT CODES
	
	public void CHEAT_AddDayDuration(float amount)
	{
		// The day never goes below one second.
		currentDayDuration = Mathf.Max(1, currentDayDuration + amount);
	}

	public void CHEAT_ResetDayDuration()
	{
		currentDayDuration = dayDuration;
	}

	public void CHEAT_AddFood(int amount)
	{
		AddResource(ResourceType.Food, amount);
	}

	public void CHEAT_RestartZone()
	{
		switch (currentPhase)
		{
			case GamePhase.MorningCinematic:
			case GamePhase.Morning:
				if (LevelManager.Instance.isCurrentLevelOnboarding)
				{
					Debug.Log("Can't restart onboarding levels");
					break;
				}
				GameActionManager.Instance.DequeueAllGameActions();
				CinematicManager.Instance.CHEAT_SkipSequence();
				ResetVariablesFromZoneRestart();
				CrewManager.Instance.MakeAllUnitsReady();
				ClearAllObjectives();
				LevelManager.Instance.LoadNextLevel(currentZoneIndex);
				break;
		}
	}

	public void CHEAT_StartPreviousZone()
	{
		switch (currentPhase)
		{
			case GamePhase.MorningCinematic:
			case GamePhase.Morning:
				// Zone indexes 2 and below are refused, so the cheat never loads zone 1 or lower.
				if (currentZoneIndex <= 2)
				{
					// No tutorial or intro zones.
					Debug.Log("Cannot perform this cheat.");
					break;
				}
				GameActionManager.Instance.DequeueAllGameActions();
				CinematicManager.Instance.CHEAT_SkipSequence();
				// Takes off the score of the zone being loaded before the index moves down.
				ScoreManager.Instance.AddEcologicalScore(-LevelManager.Instance.GetZone(currentZoneIndex - 1).landingScore);
				
				// Food is not reset here; the current amount becomes the new level start.
				_foodAmountAtLevelStart = resourceInventory.GetResourceAmount(ResourceType.Food);
				
				CrewManager.Instance.MakeAllUnitsReady();
				ClearAllObjectives();
				currentZoneIndex--;
				LevelManager.Instance.LoadNextLevel(currentZoneIndex);
				break;
		}
	}

	public void CHEAT_StartNextZone()
	{
		switch (currentPhase)
		{
			case GamePhase.MorningCinematic:
			case GamePhase.Morning:
				if (LevelManager.Instance.isCurrentLevelOnboarding)
				{
					Debug.Log("Can't skip onboarding levels");
					break;
				}
				if (IsLastZone())
				{
					Debug.Log("No more zones");
					break;
				}
				
				GameActionManager.Instance.DequeueAllGameActions();
				CinematicManager.Instance.CHEAT_SkipSequence();
				// Takes off the score of the next zone before the index moves up.
				ScoreManager.Instance.AddEcologicalScore(-LevelManager.Instance.GetZone(currentZoneIndex + 1).landingScore);
				
				_foodAmountAtLevelStart = resourceInventory.GetResourceAmount(ResourceType.Food);
				
				CrewManager.Instance.MakeAllUnitsReady();
				ClearAllObjectives();
				currentZoneIndex++;
				LevelManager.Instance.LoadNextLevel(currentZoneIndex);
				break;
		}
	}

	#endregion
}
