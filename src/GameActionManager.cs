/*
 * Keeps each unit's queue of game actions plus one list of all queued actions in enqueue order.
 * EnqueueGameAction creates or reuses an action and links it to an earlier action that outputs its
 * interactable or to a follow-up target. It places it in the unit queue, subscribes to its
 * Modified event and announces it. Dequeuing removes an action from the unit queue and the global
 * list, notifies listeners and deactivates its output interactable unless told to keep it. Each
 * update fires both a global event and a per-unit delegate. The evening phase empties all lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static CustomDelegates;

public class GameActionManager : Singleton<GameActionManager>
{
   public delegate void UnitGameActionBoolHandler(Unit unit, GameAction game_action, bool is_added);

   public event UnitGameActionBoolHandler QueuedActionsUpdated;

   public UnitAttribute_ScriptableObject waterAttribute;

   /// <summary>
   /// Per-unit state, created on demand by RegisterUnit or the getters that call it.
   /// </summary>
   private readonly Dictionary<Unit, UnitGameActions> _unitGameActions = new Dictionary<Unit, UnitGameActions>();
   /// <summary>
   /// Every queued action in enqueue order across units. MakeInteractableDependOnLastAction uses
   /// its last entry.
   /// </summary>
   private readonly List<GameAction> _orderedGameActions = new List<GameAction>();

   public bool IsAtLeastOneTaskQueued() => _orderedGameActions.Count > 0;

   /// <summary>
   /// True when an action on the interactable has, just before it in the unit's queue, an action
   /// whose interactable gives a resource the target accepts. Example: queue [tree, bridge] checks
   /// the tree's resource against the bridge. The first entry is skipped because it has no
   /// predecessor.
   /// </summary>
   public bool IsIncomingResourceValid(Unit unit, InteractableRequiringResource interactable)
   {
      List<GameAction> queued_actions = GetUnitQueuedActions(unit);

      for (int i = 0; i < queued_actions.Count; i++)
      {
         if (i <= 0 || queued_actions[i].interactable != interactable)
         {
            continue;
         }

         if (interactable.IsResourceValid(queued_actions[i - 1].interactable.resourceGivenSO))
         {
            return true;
         }
      }

      return false;
   }

   /// <summary>
   /// Matches a bridge the unit will not bring a resource to, or an interactable giving the water
   /// attribute. &amp;&amp; binds tighter than ||, so these are the two alternatives. Unlike
   /// GetUnitQueuedActions, this does not register the unit, and the indexer throws
   /// KeyNotFoundException for an unknown one.
   /// </summary>
   public bool WillUnitInteractWithWater(Unit unit)
   {
      foreach (GameAction game_action in _unitGameActions[unit].queuedActions)
      {
         if (game_action.interactable is InteractableBuilderBridge bridge && !bridge.WillUnitInteractWithResource(unit) ||
             game_action.interactable is InteractableGiveAttribute &&
             ((InteractableGiveAttribute)game_action.interactable).attributesToAdd.Contains(waterAttribute))
         {
            return true;
         }
      }

      return false;
   }

   /// <summary>
   /// Same test, but only over actions queued before interactable_limit. Reaching the limit returns
   /// false.
   /// </summary>
   public bool WillUnitInteractWithWaterBeforeInteractable(Unit unit, InteractableDynamic interactable_limit)
   {
      foreach (GameAction game_action in _unitGameActions[unit].queuedActions)
      {
         if (game_action.interactable == interactable_limit)
         {
            return false;
         }
         
         if (game_action.interactable is InteractableBuilderBridge bridge && !bridge.WillUnitInteractWithResource(unit) ||
             game_action.interactable is InteractableGiveAttribute &&
             ((InteractableGiveAttribute)game_action.interactable).attributesToAdd.Contains(waterAttribute))
         {
            return true;
         }
      }

      return false;
   }

   public void CallQueuedActionsUpdated(Unit unit, GameAction game_action, bool is_added)
   {
      QueuedActionsUpdated?.Invoke(unit, game_action, is_added);
      _unitGameActions[unit].CallQueuedActionsUpdated(unit, game_action, is_added);
   }

   /// <summary>
   /// Returns a ref to the per-unit delegate field so callers can subscribe or unsubscribe on it
   /// directly. This works because the field is a plain delegate, not an event.
   /// </summary>
   public ref UnitGameActionBoolHandler GetUnitQueuedActionsUpdated(Unit unit)
   {
      if (!_unitGameActions.ContainsKey(unit))
      {
         RegisterUnit(unit);  
      }
      
      return ref _unitGameActions[unit].QueuedActionsUpdated;
   }

   /// <summary>
   /// Returns the unit's live list, not a copy, so changes made through it alter the queue.
   /// </summary>
   public List<GameAction> GetUnitQueuedActions(Unit unit)
   {
      if (!_unitGameActions.ContainsKey(unit))
      {
         RegisterUnit(unit);
      }

      return _unitGameActions[unit].queuedActions;
   }

   public void RegisterUnit(Unit unit)
   {
      if (_unitGameActions.ContainsKey(unit))
      {
         return;
      }

      _unitGameActions.Add(unit, new UnitGameActions());
   }

   public void MakeInteractableDependOnLastAction(InteractableBase interactable, bool keep_when_dequeued = false)
   {
      if (_orderedGameActions.Count == 0)
      {
         return;
      }

      GameAction game_action = _orderedGameActions[^1];
      game_action.outputInteractable = interactable;
      game_action.keepInteractableWhenDequeued = keep_when_dequeued;
   } 
   
   /// <summary>
   /// Unlike the method above, the given action is not checked for membership in the global list.
   /// Only an empty list stops the link.
   /// </summary>
   public void MakeInteractableDependOnAction(InteractableBase interactable, GameAction game_action, bool keep_when_dequeued = false)
   {
      if (_orderedGameActions.Count == 0)
      {
         return;
      }

      game_action.outputInteractable = interactable;
      game_action.keepInteractableWhenDequeued = keep_when_dequeued;
   }
   
   /// <summary>
   /// A bulk interactable reuses its own action. If the unit has queued an action on the
   /// interactable waiting for a follow-up, the new action goes right after it, otherwise at the
   /// end. The global list always appends. An action outputting this interactable is preferred as
   /// the dependency. The follow-up action is used only when none exists and its given resource is
   /// valid here.
   /// </summary>
   public void EnqueueGameAction(Unit performing_unit, InteractableDynamic interactable)
   {
      List<GameAction> unit_queued_actions = GetUnitQueuedActions(performing_unit);

      GameAction game_action_to_add = interactable is InteractableDynamicBulk ib ? ib.gameAction : new GameAction(interactable);
      game_action_to_add.performingUnit = performing_unit;

      GameAction follow_up_target_action = unit_queued_actions.Count > 0 
         ? unit_queued_actions.FirstOrDefault(game_action =>
            game_action.interactable == Singleton<BoardControllerManager>.Instance.currentInteractableWaitingForFollowUp)
         : null;

      Resource_ScriptableObject resource_needed = follow_up_target_action?.interactable.GetResourceGivenSO();
      game_action_to_add.dependencyGameAction = _orderedGameActions.FirstOrDefault(game_action => game_action.outputInteractable == interactable);
      
      if (game_action_to_add.dependencyGameAction is null && 
          interactable is InteractableRequiringResource interactable_requiring_resource && follow_up_target_action is not null &&
          interactable_requiring_resource.IsResourceValid(resource_needed))
      {
         game_action_to_add.dependencyGameAction = follow_up_target_action;
      }

      if (follow_up_target_action is null)
      {
         unit_queued_actions.Add(game_action_to_add);
      }
      else
      {
         unit_queued_actions.Insert(unit_queued_actions.IndexOf(follow_up_target_action) + 1, game_action_to_add);
      }
      _orderedGameActions.Add(game_action_to_add);

      interactable.ToggleQueuedByUnit(performing_unit, resource_needed);
      
      game_action_to_add.Modified += GameAction_OnModified;
      
      CallQueuedActionsUpdated(performing_unit, game_action_to_add, true);
   }

   /// <summary>
   /// The property pattern skips null interactables. The action is dequeued only when none of its
   /// interactables is linked to a tile and it is not locked.
   /// </summary>
   private void GameAction_OnModified(GameAction game_action)
   {
      if (game_action.interactables.Count(interactable => interactable is {IsLinkedToTile: true}) > 0)
      {
         return;
      }
      
      if (game_action.isLocked)
      {
         return;
      }
      
      DequeueGameAction(game_action);
   }

   public void DequeueAllGameActions()
   {
      foreach (Unit unit in _unitGameActions.Keys)
      {
         DequeueAllGameActionsFromUnit(unit);
      }
   }
   
   /// <summary>
   /// The queue is copied first because DequeueGameAction removes from it during the loop.
   /// </summary>
   public void DequeueAllGameActionsFromUnit(Unit unit)
   {
      foreach (GameAction game_action in new List<GameAction>(_unitGameActions[unit].queuedActions))
      {
         DequeueGameAction(game_action);
      }
   }
   
   /// <summary>
   /// An action absent from the global list returns early, so no event fires and its output
   /// interactable stays active.
   /// </summary>
   public void DequeueGameAction(GameAction game_action_to_remove)
   {
      if (game_action_to_remove is null)
      {
         return;
      }
      
      if (_unitGameActions.TryGetValue(game_action_to_remove.performingUnit, out UnitGameActions unit_game_actions) &&
          unit_game_actions.queuedActions.Contains(game_action_to_remove))
      {
         DequeueGameActionFromUnitGameActions(game_action_to_remove, unit_game_actions);
      }

      // The per-unit removal and the global removal are separate, so an action may be in only one
      // list. The global list is searched for this very action, since actions on the same
      // interactable compare equal.
      int ordered_index = _orderedGameActions.FindIndex(game_action => ReferenceEquals(game_action, game_action_to_remove));
      if (ordered_index == -1)
      {
         return;
      }
      _orderedGameActions.RemoveAt(ordered_index);

      CallQueuedActionsUpdated(game_action_to_remove.performingUnit, game_action_to_remove, false);
      
      if (game_action_to_remove.outputInteractable && !game_action_to_remove.keepInteractableWhenDequeued)
      {
         game_action_to_remove.outputInteractable.Deactivate();
      }
   }

   /// <summary>
   /// A ghost resource on the drop tile is deactivated and the Modified handler detached before the
   /// interactable is told this unit no longer queues it. A missing interactable skips only that
   /// last step.
   /// </summary>
   private void DequeueGameActionFromUnitGameActions(GameAction game_action_to_remove, UnitGameActions unit_game_actions)
   {
      if (game_action_to_remove.tileToDropResource &&
          game_action_to_remove.tileToDropResource.interactable is InteractableGhostResource interactable_ghost)
      {
         interactable_ghost.Deactivate();
      }

      unit_game_actions.queuedActions.Remove(game_action_to_remove);
      game_action_to_remove.SetToRemovedFromUnitGameActions();
      game_action_to_remove.Modified -= GameAction_OnModified;
      Singleton<CrewManager>.Instance.RefreshUnitsQueuedActions();
      
      if (!game_action_to_remove.interactable)
      {
         return;
      }

      game_action_to_remove.interactable.ToggleQueuedByUnit(
         game_action_to_remove.performingUnit,
         null
      );
   }

   /// <summary>
   /// Bulk interactables resolve to their shared action. Otherwise the first of the unit's actions
   /// on that interactable is removed.
   /// </summary>
   public void DequeueInteractable(Unit unit, InteractableDynamic interactable)
   {
      if (!_unitGameActions.TryGetValue(unit, out UnitGameActions unit_game_actions))
      {
         return;
      }

      GameAction game_action = interactable is InteractableDynamicBulk interactable_bulk
         ? interactable_bulk.gameAction
         : unit_game_actions.queuedActions.FirstOrDefault(action => action.interactable == interactable);
      if (game_action is not null)
      {
         DequeueGameAction(game_action);
      }
   }
   
   /// <summary>
   /// Stale actions are collected with ToList before dequeuing, since dequeuing changes the list
   /// being filtered.
   /// </summary>
   public void RefreshQueuedActions(Unit unit)
   {
      if (!_unitGameActions.TryGetValue(unit, out UnitGameActions unit_game_actions))
      {
         return;
      }

      foreach (GameAction game_action in
               unit_game_actions.queuedActions.Where(action =>
                  action is null || !action.interactable || !action.interactable.CanStayQueued()).ToList())
      {
         DequeueGameAction(game_action);
      }
   }

   /// <summary>
   /// Contains compares a fresh GameAction against queued ones, so this relies on GameAction
   /// equality rather than reference identity.
   /// </summary>
   public bool HasUnitQueuedInteractable(Unit unit, InteractableDynamic interactable)
   {
      return _unitGameActions[unit].queuedActions.Contains(new GameAction(interactable));
   }
   
   /// <summary>
   /// The evening clears the lists directly, so no QueuedActionsUpdated fires, no Modified handler
   /// is detached and no output interactable is deactivated here.
   /// </summary>
   private void GameManager_OnPhaseChanged(GamePhase phase)
   {
      if (phase != GamePhase.Evening)
      {
         return;
      }

      _orderedGameActions.Clear();

      foreach (UnitGameActions unit_game_actions in _unitGameActions.Values)
      {
         unit_game_actions.queuedActions.Clear();
      }
   }
   
   private void Start()
   {
      Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
   }
   
   /// <summary>
   /// Per-unit queue and listener. QueuedActionsUpdated is a plain field so
   /// GetUnitQueuedActionsUpdated can return it by ref.
   /// </summary>
   private class UnitGameActions
   {
      public UnitGameActionBoolHandler QueuedActionsUpdated;
      
      public void CallQueuedActionsUpdated(Unit unit, GameAction game_action, bool is_added)
      {
         QueuedActionsUpdated?.Invoke(unit, game_action, is_added);
      }
      
      public List<GameAction> queuedActions = new List<GameAction>();
   }
}
