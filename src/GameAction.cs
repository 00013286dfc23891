/*
 * Represents a queued job for a unit, built around one or more dynamic interactables, with the
 * first one in the list serving as its identity. It listens to each interactable's Deactivated
 * event, removes that entry and raises Modified. It can chain to another action, so that dequeuing
 * the dependency makes this action ask GameActionManager to dequeue itself. Equality and hashing
 * use only the first interactable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameAction : IEquatable<GameAction> {
    public InteractableDynamic interactable {
        // Returns null once every interactable has deactivated and been removed, so callers must
        // handle an empty action.
        get {return (interactables.Count == 0) ? (null): interactables[0];}
    }
    public List<InteractableDynamic> interactables;
    public Tile tileToDropResource;
    public bool isLocked;
    public Unit performingUnit;
    public InteractableBase outputInteractable;
    public bool keepInteractableWhenDequeued;
    private GameAction _dependencyGameAction;
    public GameAction dependencyGameAction {
        get {
            return _dependencyGameAction;
        }
        // Unsubscribes from the old dependency before switching, so replacing it leaves no stale
        // handler that would dequeue this action when the previous dependency goes.
        set {
            if (_dependencyGameAction is not null) _dependencyGameAction.Dequeued -= DependencyOnDequeued;
            _dependencyGameAction = value;
            if (value is not null) _dependencyGameAction.Dequeued += DependencyOnDequeued;
        }
    }

    public event CustomDelegates.VoidHandler Dequeued;
    public event GameActionHandler Modified;
    public delegate void GameActionHandler(GameAction game_action);

    private void DependencyOnDequeued() {
        GameActionManager.Instance.DequeueGameAction(this);
    }
    /// <summary>
    /// Notifies dependent actions through Dequeued first. It then detaches from its own dependency,
    /// so a later dequeue of that dependency no longer triggers this one.
    /// </summary>
    public void SetToRemovedFromUnitGameActions() {
        Dequeued?.Invoke();
        if (dependencyGameAction is not null) dependencyGameAction.Dequeued -= DependencyOnDequeued;
    }
    
    public GameAction(InteractableDynamic interactable){
        this.interactables = new(){interactable};
        this.isLocked = false;
        interactable.Deactivated += InteractableBase_OnDeactivated;
    }
    /// <summary>
    /// Stores the caller's list reference itself, so removals made on deactivation are visible
    /// through that same list.
    /// </summary>
    public GameAction(List<InteractableDynamic> interactables){
        this.interactables = interactables;
        this.isLocked = false;
        foreach (var interactable in interactables){
            interactable.Deactivated += InteractableBase_OnDeactivated;
        }
    }
    /// <summary>
    /// A deactivated interactable that isn't dynamic removes nothing, but Modified still fires.
    /// </summary>
    private void InteractableBase_OnDeactivated(InteractableBase interactable_base) {
        if (interactable_base is InteractableDynamic interactable){
            interactables.Remove(interactable);
        }
        Modified?.Invoke(this);
    }

    public bool Equals(GameAction other) {
        return Equals(this.interactable, other?.interactable);
    }

    public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals(interactable, ((GameAction)obj).interactable);
    }

    public override int GetHashCode() {
        // An action with no interactables hashes to 0.
        return this.interactable ? this.interactable.GetHashCode() : 0;
    }
    public static bool operator == (GameAction action1, GameAction action2) {
        if(
            (object)action1 == null && 
            (object)action2 == null) {
            return true;
        }
        
        if(
            (object)action1 == null || 
            (object)action2 == null) {
            return false;
        }

        // Asks whether action1's first interactable appears anywhere in action2's list. For
        // example, action1 holding [A] and action2 holding [B, A] are equal here, while Equals
        // compares A with B and returns false. Swapping the operands also changes the result.
        return action2.interactables.Contains(action1.interactable);
        
    }
    public static bool operator != (GameAction action1, GameAction action2) {
        return !(action1 == action2);
    }

    
    public static bool operator == (GameAction action, InteractableDynamic interactable) {
        if(
            (object)action == null && 
            (object)interactable == null) {
            return true;
        }
        
        if(
            (object)action == null) {
            return false;
        }

        // Compares only the first interactable, so an action whose list has emptied compares equal
        // to a null interactable.
        return action.interactable == interactable;
    }
    public static bool operator != (GameAction action, InteractableDynamic interactable) {
        return !(action == interactable);
    }
    
    /// <summary>
    /// Delegates to the overload above so the comparison works with either operand order.
    /// </summary>
    public static bool operator == (InteractableDynamic interactable, GameAction action) {
        return action == interactable;
    }
    public static bool operator != (InteractableDynamic interactable, GameAction action) {
        return !(interactable == action);
    }
}
