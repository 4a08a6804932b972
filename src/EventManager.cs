/*
 * Maps string event names to one multicast delegate each, so code anywhere can subscribe,
 * unsubscribe and raise events with zero to three typed arguments through static methods on one
 * shared instance. AddListener first runs CheckingBeforeAddEvent, which creates an entry for a new
 * name and refuses a handler whose delegate type differs from the stored one, then combines the
 * handler into the entry. RemoveListener checks the entry, subtracts the handler and drops the
 * name once its delegate becomes null. TriggerEvent casts the stored delegate to the expected
 * Action type and invokes it, logging an error when the cast fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class EventManager {
    /// <summary>
    /// The static methods below all read and write this one instance's table, so every subscriber
    /// and raiser in the process shares it.
    /// </summary>
    public static readonly EventManager Instance = new EventManager();

    /// <summary>
    /// Each key holds the combined delegate of every handler added under that name, and every
    /// handler under one key shares one delegate type.
    /// </summary>
    private Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

    public EventManager() {
    }

    public static void AddListener(string type, System.Action action) {
        if (Instance.CheckingBeforeAddEvent(type, action)) {
            // The stored value is null for a new name, and null plus a delegate yields just that
            // delegate, so the first add needs no special case.
            Instance._eventTable[type] = (Action)Instance._eventTable[type] + action;
        }
    }

    /// <summary>
    /// The generic overloads repeat the same check-then-combine steps; for example, adding an
    /// Action&lt;string&gt; under a name already holding an Action&lt;bool&gt; is logged and
    /// refused.
    /// </summary>
    public static void AddListener<T>(string type, System.Action<T> action) {
        if (Instance.CheckingBeforeAddEvent(type, action)) {
            Instance._eventTable[type] = (Action<T>)Instance._eventTable[type] + action;
        }
    }

    public static void AddListener<T, U>(string type, System.Action<T, U> action) {
        if (Instance.CheckingBeforeAddEvent(type, action)) {
            Instance._eventTable[type] = (Action<T, U>)Instance._eventTable[type] + action;
        }

    }

    public static void AddListener<T, U, V>(string type, System.Action<T, U, V> action) {
        if (Instance.CheckingBeforeAddEvent(type, action)) {
            Instance._eventTable[type] = (Action<T, U, V>)Instance._eventTable[type] + action;
        }
    }

    public static void RemoveListener(string type, System.Action action) {
        if (Instance.CheckingBeforeRemoveEvent(type, action)) {
            // Delegate subtraction removes the last matching occurrence of the handler, and the
            // result is null when it was the only one.
            Instance._eventTable[type] = (Action)Instance._eventTable[type] - action;
        }
        // Runs even when the check failed, so a name whose delegate is null is dropped from the
        // table either way.
        Instance.CheckingAfterRemoveEvent(type);
    }

    public static void RemoveListener<T>(string type, System.Action<T> action) {
        if (Instance.CheckingBeforeRemoveEvent(type, action)) {
            Instance._eventTable[type] = (Action<T>)Instance._eventTable[type] - action;
        }
        Instance.CheckingAfterRemoveEvent(type);
    }

    public static void RemoveListener<T, U>(string type, System.Action<T, U> action) {
        if (Instance.CheckingBeforeRemoveEvent(type, action)) {
            Instance._eventTable[type] = (Action<T, U>)Instance._eventTable[type] - action;
        }
        Instance.CheckingAfterRemoveEvent(type);
    }

    public static void RemoveListener<T, U, V>(string type, System.Action<T, U, V> action) {
        if (Instance.CheckingBeforeRemoveEvent(type, action)) {
            Instance._eventTable[type] = (Action<T, U, V>)Instance._eventTable[type] - action;
        }
        Instance.CheckingAfterRemoveEvent(type);
    }

    /// <summary>
    /// Raising a name with no listeners does nothing, since a name is removed from the table once
    /// its last handler is removed.
    /// </summary>
    public static void TriggerEvent(string type) {
        if (Instance._eventTable.ContainsKey(type)) {
            // The as-cast yields null when the listeners use other argument types than this call,
            // e.g. TriggerEvent<int> on a name holding Action<string>; that case is logged, not
            // thrown.
            var action = Instance._eventTable[type] as Action;
            if (action != null) {
                action();
            } else {
                Logger.Error("type:" + type + " event is null");
            }
        }
    }

    public static void TriggerEvent<T>(string type, T arg1) {
        if (Instance._eventTable.ContainsKey(type)) {
            var action = Instance._eventTable[type] as Action<T>;
            if (action != null) {
                action(arg1);
            } else {
                Logger.Error("type:" + type + " event is null");
            }
        }
    }

    public static void TriggerEvent<T, U>(string type, T arg1, U arg2) {
        if (Instance._eventTable.ContainsKey(type)) {
            var action = Instance._eventTable[type] as Action<T, U>;
            if (action != null) {
                action(arg1, arg2);
            } else {
                Logger.Error("type:" + type + " event is null");
            }
        }
    }

    public static void TriggerEvent<T, U, V>(string type, T arg1, U arg2, V arg3) {
        if (Instance._eventTable.ContainsKey(type)) {
            var action = Instance._eventTable[type] as Action<T, U, V>;
            if (action != null) {
                action(arg1, arg2, arg3);
            } else {
                Logger.Error("type:" + type + " event is null");
            }
        }
    }

    private bool CheckingBeforeAddEvent(string eventType, Delegate action) {
        if (!_eventTable.ContainsKey(eventType)) {
            _eventTable.Add(eventType, null);
        }

        var handle = _eventTable[eventType];

        // Compares exact runtime delegate types, so Action<int> and Action<long> count as
        // different.
        if (handle != null && handle.GetType() != action.GetType()) {
            Logger.Error("Attempting add different type delegate,current:" + handle.GetType().Name
               + " Adding:" + action.GetType().Name);
            return false;
        } else {
            return true;
        }

    }

    private bool CheckingBeforeRemoveEvent(string eventType, Delegate action) {
        if (_eventTable.ContainsKey(eventType)) {
            var handle = _eventTable[eventType];

            if (handle == null) {
                Logger.Warning("No " + eventType + " type event added");
                return false;
            } else if (handle.GetType().Name != action.GetType().Name) {
                Logger.Warning("type not match,current: " + handle.GetType().Name
                   + " Removing:" + action.GetType().Name);
                return false;
            } else {
                return true;
            }
        } else {
            Logger.Warning("No " + eventType + " type event added");
            return false;
        }
    }

    private void CheckingAfterRemoveEvent(string eventType) {
        // Removing the emptied key lets a later AddListener for the same name start fresh with any
        // delegate type.
        if (_eventTable.ContainsKey(eventType) && _eventTable[eventType] == null) {
            _eventTable.Remove(eventType);
        }

    }
}
