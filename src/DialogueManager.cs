/*
 * Builds dialogues from localization terms and plays them line by line, and picks the evening
 * dialogue from flags gathered during the day. At start, MakeDialogueDictionary groups every term
 * of the dialogue category into DialogueData entries, and Start subscribes to game, crew and level
 * events. The morning and evening phase handlers record baselines and then set flags in
 * termsToReturn. StartEveningDialogue reads the first set flag, clears the day's flags and starts
 * that dialogue. Each started dialogue goes on a cooldown counted in day changes. Each line goes
 * out through DialogueDataUpdated until a null update and the end callback close the dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;
using System.Linq;
using UnityEngine;
using static CustomDelegates;

public class DialogueManager : Singleton<DialogueManager>
{
   public delegate void DialogueDataHandler(DialogueLineData dialogue_line_data);

   public event DialogueDataHandler DialogueDataUpdated;
   public event VoidHandler DialogueStarted;

   public DialogueSettings_ScriptableObject dialogueSettings;

   public AudioAssetPlayer nextDialogueAudioAssetPlayer;

   /// <summary>
   /// Base key (term text before the first underscore) to every dialogue variant sharing it;
   /// GetRandomDialogueData picks among these.
   /// </summary>
   private readonly Dictionary<string, List<DialogueData>> dialogues = new Dictionary<string, List<DialogueData>>();
   /// <summary>
   /// Full "base_index" key to one dialogue, used when an exact dialogue is wanted. Every stored
   /// key contains an underscore.
   /// </summary>
   private readonly Dictionary<string, DialogueData> specific_dialogues = new Dictionary<string, DialogueData>();
   /// <summary>
   /// Dialogues on cooldown mapped to the day changes left. Any dialogue present here is excluded
   /// from random picks.
   /// </summary>
   private Dictionary<DialogueData, int> dialogue_cooldowns = new Dictionary<DialogueData, int>();
   /// <summary>
   /// Evening dialogue term to whether it was triggered today. Fixed terms are registered in
   /// InitializeValuesForCallback; new-crewmate terms are added on the fly by SetTermAvailable.
   /// </summary>
   private Dictionary<string, bool> termsToReturn = new Dictionary<string, bool>();

   private System.Action _dialogueEndCallback;
   private bool _isDisabled;

   public DialogueData currentDialogueData;
   public int currentDialogueIndex;

   private int _ecologicScore;
   private int _foodCount;

   private readonly HashSet<InteractableBase> _interactablesCreatedToday = new HashSet<InteractableBase>();

   /// <summary>
   /// Terms sharing their first two underscore-separated segments become the lines of one dialogue,
   /// kept in term-list order. Example: "Cat/Intro_1_a", "Cat/Intro_1_b" and "Cat/Intro_2_a" give
   /// dialogues["Cat/Intro"] with "Cat/Intro_1" (two lines) and "Cat/Intro_2" (one line). Terms
   /// without an underscore are skipped.
   /// </summary>
   private void MakeDialogueDictionary()
   {
      dialogues.Clear();
      specific_dialogues.Clear();

      foreach (string term in LocalizationManager.GetTermsList(dialogueSettings.dialogueCategory))
      {
         string[] split_term = term.Split('_');
         if (split_term.Length < 2)
         {
            continue;
         }

         string base_key = split_term[0];
         string index = split_term[1];

         if (!dialogues.ContainsKey(base_key))
         {
            dialogues.Add(base_key, new List<DialogueData>());
         }

         string key = base_key + "_" + index;

         DialogueData current_dialogue_data = dialogues[base_key].FirstOrDefault(data => data.key == key);
         if (current_dialogue_data == null)
         {
            current_dialogue_data = new DialogueData
            {
               key = key
            };

            dialogues[base_key].Add(current_dialogue_data);
         }

         // The speaker translation is prefixed so it matches unitNameLocalizationPath in
         // GetAvailableSpeakers.
         string speaker = "Crew/CrewMember_" + LocalizationManager.GetTranslation(
                                 term,
                                 true,
                                 0,
                                 true,
                                 false,
                                 null,
                                 dialogueSettings.characterSpeakingLanguage
                              );

         string expression = LocalizationManager.GetTranslation(
            term,
            true,
            0,
            true,
            false,
            null,
            dialogueSettings.characterExpressionLanguage
         );

         DialogueLineData dialogue_line_data = new DialogueLineData
         {
            term = term,
            speakerTerm = speaker,
            expression = expression
         };

         current_dialogue_data.speakers.Add(speaker);
         current_dialogue_data.lines.Add(dialogue_line_data);

         // Later lines of the same key find the same DialogueData, so TryAdd keeps the first
         // mapping, which is the same object.
         specific_dialogues.TryAdd(key, current_dialogue_data);
      }
   }

   /// <summary>
   /// The first availableUnitCount unit assets count as available speakers.
   /// </summary>
   private static HashSet<string> GetAvailableSpeakers()
   {
      int available_crew_count = Singleton<CrewManager>.Instance.availableUnitCount;

      return Singleton<CrewManager>.Instance.unitsSO.Take(available_crew_count)
         .Select(unit_so => unit_so.unitNameLocalizationPath)
         .ToHashSet();
   }

   /// <summary>
   /// The key becomes "category/key" and is matched by substring with Contains. So it picks the
   /// first base key the dictionary enumerates that contains it, not necessarily an exact match.
   /// Random.Range with ints excludes the upper bound, so any index of the filtered list can come
   /// out.
   /// </summary>
   private DialogueData GetRandomDialogueData(string key, bool ignore_speakers, bool ignore_cooldowns)
   {
      key = dialogueSettings.dialogueCategory + "/" + key;

      List<DialogueData> dialogue_datas = dialogues.FirstOrDefault(kvp => kvp.Key.Contains(key)).Value;
      if (dialogue_datas == null)
      {
         Debug.LogError("No dialogues with key '" + key + "'");
         return null;
      }

      HashSet<string> available_speakers = GetAvailableSpeakers();
      // A dialogue passes if any one of its speakers is available. A dialogue with no speakers (no
      // lines) always passes.
      List<DialogueData> enabled_dialogues = ignore_speakers
         ? dialogue_datas
         : dialogue_datas.Where(dialogue_data => dialogue_data.speakers.Count == 0
                                                 || dialogue_data.speakers.Any(speaker =>
                                                    available_speakers.Contains(speaker))).ToList();

      if (enabled_dialogues.Count == 0)
      {
         Debug.LogError("No dialogues with correct speakers with key '" + key + "'");
         return null;
      }

      List<DialogueData> cooldown_ok_dialogues = ignore_cooldowns
         ? enabled_dialogues
         : enabled_dialogues.Where(dialogue_data => !dialogue_cooldowns.ContainsKey(dialogue_data)).ToList();

      if (cooldown_ok_dialogues.Count == 0)
      {
         Debug.LogError("No dialogues off cooldown with key '" + key + "'");
         return null;
      }

      return cooldown_ok_dialogues[UnityEngine.Random.Range(0, cooldown_ok_dialogues.Count)];
   }

   /// <summary>
   /// DialogueStarted fires before selection, even when selection fails. On failure the default
   /// dialogue is played and not put on cooldown. The specific_dialogues indexer throws
   /// KeyNotFoundException if defaultDialogueTerm is not a stored key.
   /// </summary>
   private void StartDialogue(
      string key,
      System.Action callback = null,
      bool ignore_speakers = false,
      bool ignore_cooldowns = false
   )
   {
      DialogueStarted?.Invoke();

      currentDialogueData = GetRandomDialogueData(key, ignore_speakers, ignore_cooldowns);
      if (currentDialogueData != null)
      {
         StartDialogueCooldown(currentDialogueData, dialogueSettings.dialogueCooldown);
      }
      else
      {
         Debug.LogError("Failed to find '" + key + "'");
         currentDialogueData = specific_dialogues[dialogueSettings.defaultDialogueTerm];
      }

      // The index starts at -1 so the NextDialogue call below moves it to 0 and shows the first
      // line.
      currentDialogueIndex = -1;
      _dialogueEndCallback = callback;

      NextDialogue();
   }

   /// <summary>
   /// Exact lookup by "category/key", with no speaker or cooldown filter and no cooldown started.
   /// An unknown key throws KeyNotFoundException.
   /// </summary>
   private void StartSpecificDialogue(string key, System.Action callback = null)
   {
      DialogueStarted?.Invoke();

      key = dialogueSettings.dialogueCategory + "/" + key;

      currentDialogueData = specific_dialogues[key];

      currentDialogueIndex = -1;
      _dialogueEndCallback = callback;

      NextDialogue();
   }

   /// <summary>
   /// Each call advances one line. Stepping past the last line, or having no dialogue, ends it. The
   /// advance sound plays only from the second line on, because the first line is shown by the
   /// start call.
   /// </summary>
   public void NextDialogue()
   {
      currentDialogueIndex++;
      if (currentDialogueData == null || currentDialogueIndex >= currentDialogueData.lines.Count)
      {
         EndDialogue();
         return;
      }

      if (currentDialogueIndex > 0)
      {
         nextDialogueAudioAssetPlayer.PlayAudioClip();
      }

      DialogueDataUpdated?.Invoke(currentDialogueData.lines[currentDialogueIndex]);
   }

   /// <summary>
   /// A null DialogueDataUpdated tells listeners the dialogue is over. State is reset before the
   /// callback runs.
   /// </summary>
   private void EndDialogue()
   {
      currentDialogueData = null;
      currentDialogueIndex = -1;

      DialogueDataUpdated?.Invoke(null);

      _dialogueEndCallback?.Invoke();
      _dialogueEndCallback = null;
   }

   /// <summary>
   /// Adds the dialogue or overwrites its remaining count, so restarting a cooling dialogue resets
   /// its cooldown rather than stacking it.
   /// </summary>
   private void StartDialogueCooldown(DialogueData dialogue_data, int cooldown)
   {
      if (dialogue_cooldowns.TryAdd(dialogue_data, cooldown))
      {
         return;
      }

      dialogue_cooldowns[dialogue_data] = cooldown;
   }

   /// <summary>
   /// Keys are copied with ToList because removing from a dictionary while enumerating it throws. A
   /// cooldown of 3 blocks the dialogue for three day changes. A cooldown of 0 or 1 is cleared at
   /// the next one.
   /// </summary>
   private void DecreaseDialogueCooldowns()
   {
      foreach (DialogueData dialogue_data in dialogue_cooldowns.Keys.ToList())
      {
         dialogue_cooldowns[dialogue_data]--;
         if (dialogue_cooldowns[dialogue_data] > 0)
         {
            continue;
         }

         dialogue_cooldowns.Remove(dialogue_data);
      }
   }

   public bool StartDialogueForCurrentZone(int zone_index, System.Action callback)
   {
      return StartDialogueFromList(zone_index, dialogueSettings.dialoguesTermsForMorning, callback);
   }

   /// <summary>
   /// The zone index is shifted down by one to index the next-zone list, so zone 1 reads entry 0.
   /// </summary>
   public bool StartDialogueForNextZone(int zone_index, System.Action callback)
   {
      zone_index -= 1;
      return StartDialogueFromList(zone_index, dialogueSettings.dialoguesTermsForNextZone, callback);
   }

   /// <summary>
   /// An index out of range or an empty term runs the callback at once and returns false, so
   /// callers continue without a dialogue.
   /// </summary>
   private bool StartDialogueFromList(int index, List<string> terms, System.Action callback)
   {
      if (index < 0 || index >= terms.Count)
      {
         Debug.LogWarning("Invalid index");
         callback?.Invoke();
         return false;
      }

      string term = terms[index];
      if (term.Length == 0)
      {
         callback?.Invoke();
         return false;
      }

      // A term with no underscore gets one appended. Every key MakeDialogueDictionary stores
      // contains an underscore, so it could not match otherwise.
      if (term.Split('_').Length == 1 && term[^1] != '_')
      {
         term += "_";
      }

      StartSpecificDialogue(term, callback);
      return true;
   }

   /// <summary>
   /// During onboarding the callback is deferred one frame instead of run inline. The term is read
   /// before the flags are cleared, because clearing would reset the flag that chose it.
   /// </summary>
   public void StartEveningDialogue(System.Action callback)
   {
      if (_isDisabled)
      {
         Debug.Log("Onboarding, evening dialogue skipped");
         StartCoroutine(DelayedCallback(callback));
         return;
      }

      string term = GetDialogueEveningTerm();

      ClearDialogueTermsForTheDay();
      StartDialogue(term, callback);
   }

   /// <summary>
   /// yield return null resumes on the next frame before invoking.
   /// </summary>
   private IEnumerator DelayedCallback(System.Action callback)
   {
      yield return null;
      callback.Invoke();
   }

   private void GameManager_OnDayChanged(int day)
   {
      DecreaseDialogueCooldowns();
   }

   /// <summary>
   /// Flags are registered before the dictionary is built and before any handler that sets flags is
   /// subscribed, since SetTermAvailable needs dialogueSettings values present.
   /// </summary>
   private void Start()
   {
      InitializeValuesForCallback();
      MakeDialogueDictionary();
      Singleton<GameManager>.Instance.DayChanged += GameManager_OnDayChanged;
      Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
      Singleton<CrewManager>.Instance.AvailableUnitCountUpdated += CrewManager_OnAvailableUnitCountUpdated;
      Singleton<LevelManager>.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
      Singleton<LevelManager>.Instance.InteractableInitialized += LevelManager_OnInteractableInitialized;
   }

   /// <summary>
   /// Returns the first set flag in the dictionary's enumeration order, or the default term when
   /// none is set.
   /// </summary>
   private string GetDialogueEveningTerm()
   {
      foreach (var kvp in termsToReturn.Where(kvp => kvp.Value))
      {
         return kvp.Key;
      }

      return dialogueSettings.defaultTerm;
   }

   /// <summary>
   /// Resets every flag. The cleared-all-objectives flag survives a daily clear and is dropped only
   /// when clear_all is true. The short-circuit skips its lookup in that case.
   /// </summary>
   private void ClearDialogueTermsForTheDay(bool clear_all = false)
   {
      bool has_cleared_all_objectives = !clear_all && termsToReturn[dialogueSettings.hasClearedAllObjectivesTerm];
      foreach (var term in termsToReturn.Keys.ToList())
      {
         termsToReturn[term] = false;
      }

      if (has_cleared_all_objectives)
      {
         termsToReturn[dialogueSettings.hasClearedAllObjectivesTerm] = true;
      }
   }

   /// <summary>
   /// Dictionary.Add throws ArgumentException if two of these settings hold the same term, so they
   /// must be distinct. The food baseline starts at the starting food amount.
   /// </summary>
   private void InitializeValuesForCallback()
   {
      termsToReturn.Clear();
      termsToReturn.Add(dialogueSettings.hasNewCrewmateTerm, false);
      termsToReturn.Add(dialogueSettings.hasNotEnoughFoodTerm, false);
      termsToReturn.Add(dialogueSettings.hasOneDayOfFoodLeftTerm, false);
      termsToReturn.Add(dialogueSettings.hasEnvironmentImpactIncreaseTerm, false);
      termsToReturn.Add(dialogueSettings.hasVeryHighEnvironmentImpactTerm, false);
      termsToReturn.Add(dialogueSettings.hasHighEnvironmentImpactTerm, false);
      termsToReturn.Add(dialogueSettings.hasLowEnvironmentImpactTerm, false);
      termsToReturn.Add(dialogueSettings.hasCollectedMoreThanOneDayOfFoodTerm, false);
      termsToReturn.Add(dialogueSettings.hasStoredMoreThanThreeDaysOfFoodTerm, false);
      termsToReturn.Add(dialogueSettings.hasClearedAllObjectivesTerm, false);
      termsToReturn.Add(dialogueSettings.hasBuiltBridgeTerm, false);

      _foodCount = Singleton<GameManager>.Instance.startingFoodAmountWithoutTutorial;
   }

   /// <summary>
   /// The indexer set adds missing keys, which is how new-crewmate terms enter the dictionary.
   /// </summary>
   private void SetTermAvailable(string term)
   {
      termsToReturn[term] = true;
   }

   /// <summary>
   /// Food counts are divided by available units with integer division. Example with 3 units: 13
   /// food gives 4 (more than three days stored), 10 gives 3 (no flag), 2 gives 0 (one-day-left
   /// flag). With a morning baseline of 4 and 11 food now, 7/3 = 2 &gt; 1 sets the collected flag;
   /// 5 collected gives 1 and does not.
   /// </summary>
   private void HandleFoodTerms()
   {
      if (Singleton<CrewManager>.Instance.units.Any(unit => unit.state == UnitState.Hungry))
      {
         SetTermAvailable(dialogueSettings.hasNotEnoughFoodTerm);
      }

      int current_food_amount = Singleton<GameManager>.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);
      int food_relative_count = current_food_amount / Singleton<CrewManager>.Instance.availableUnitCount;
      if (food_relative_count >= 1)
      {
         if (food_relative_count > 3)
         {
            SetTermAvailable(dialogueSettings.hasStoredMoreThanThreeDaysOfFoodTerm);
         }
      }
      else
      {
         SetTermAvailable(dialogueSettings.hasOneDayOfFoodLeftTerm);
      }

      int collected_food_amount = current_food_amount - _foodCount;
      if (collected_food_amount / Singleton<CrewManager>.Instance.availableUnitCount > 1)
      {
         SetTermAvailable(dialogueSettings.hasCollectedMoreThanOneDayOfFoodTerm);
      }
   }

   /// <summary>
   /// A lower ecological score is treated as a higher impact. A drop since the morning snapshot at
   /// or below the threshold sets the increase flag. Only one band flag is set, checked from very
   /// high down. A score above highEnvironmentImpactValue but below lowEnvironmentImpactValue sets
   /// none.
   /// </summary>
   private void HandleEcologicTerms()
   {
      int current_ecologic_score = Singleton<ScoreManager>.Instance.currentEcologicalScore;
      int difference = current_ecologic_score - _ecologicScore;
      if (difference <= dialogueSettings.environmentImpactDecreaseThreshold)
      {
         SetTermAvailable(dialogueSettings.hasEnvironmentImpactIncreaseTerm);
      }

      if (current_ecologic_score <= dialogueSettings.veryHighEnvironmentImpactValue)
      {
         SetTermAvailable(dialogueSettings.hasVeryHighEnvironmentImpactTerm); 
      }
      else if (current_ecologic_score <= dialogueSettings.highEnvironmentImpactValue)
      {
         SetTermAvailable(dialogueSettings.hasHighEnvironmentImpactTerm);
      }
      else if (current_ecologic_score >= dialogueSettings.lowEnvironmentImpactValue)
      {
         SetTermAvailable(dialogueSettings.hasLowEnvironmentImpactTerm);
      }
   }

   private void HandleCreatedInteractables()
   {
      if (_interactablesCreatedToday.Any(interactable => interactable is InteractableBuilderBridge))
      {
         SetTermAvailable(dialogueSettings.hasBuiltBridgeTerm);
      }
   }

   /// <summary>
   /// Only increases count. The unit at the new last available index is named by stripping the
   /// speaker prefix from its path. If the count rises by several at once, only that last unit gets
   /// a term.
   /// </summary>
   private void CrewManager_OnAvailableUnitCountUpdated(int current, int previous)
   {
      if (current <= previous)
      {
         return;
      }
      
      string unit_name = (Singleton<CrewManager>.Instance.unitsSO[Singleton<CrewManager>.Instance.availableUnitCount - 1].unitNameLocalizationPath.Replace(
         "Crew/CrewMember_",
         ""
      ));

      SetTermAvailable(dialogueSettings.hasNewCrewmateTerm + unit_name);
   }

   /// <summary>
   /// Both branches run one frame after the phase change. Morning snapshots food and score as
   /// baselines for the evening checks. Evening sets the day's flags, so a term chosen before that
   /// frame would not see them.
   /// </summary>
   private void GameManager_OnPhaseChanged(GamePhase game_phase)
   {
      switch (game_phase)
      {
         case GamePhase.Morning:
            StartCoroutine(DelayedCallback(() =>
            {
               _interactablesCreatedToday.Clear();
               _foodCount = Singleton<GameManager>.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);
               _ecologicScore = Singleton<ScoreManager>.Instance.currentEcologicalScore;

            }));
            break;
         case GamePhase.Evening:
            StartCoroutine(DelayedCallback(() =>
            {
               if (Singleton<GameManager>.Instance.AreAllCrewMembersBack() &&
                   Singleton<GameManager>.Instance.AreAllShipPiecesCollected())
               {
                  SetTermAvailable(dialogueSettings.hasClearedAllObjectivesTerm);
               }

               HandleFoodTerms();
               HandleEcologicTerms();
               HandleCreatedInteractables();
            }));
            break;
      }
   }

   /// <summary>
   /// Onboarding zones disable evening dialogue, and a level load clears every flag including
   /// cleared-all-objectives.
   /// </summary>
   private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable_object)
   {
      _isDisabled = level_scriptable_object.linkedZone.IsOnBoarding();
      ClearDialogueTermsForTheDay(clear_all:true);
   }
   
   /// <summary>
   /// Creations are added and removals taken back, so a bridge built and then removed the same day
   /// does not trigger the bridge term.
   /// </summary>
   private void LevelManager_OnInteractableInitialized(InteractableBase interactable, Tile tile, bool was_initialized)
   {
      if (was_initialized)
      {
         _interactablesCreatedToday.Add(interactable);
         return;
      }

      _interactablesCreatedToday.Remove(interactable);
   }
}
