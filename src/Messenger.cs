/*
 * Routes enum-keyed events to handlers taking zero to four typed arguments. Every AddListener,
 * RemoveListener and Broadcast overload first turns the enum into its name through getEnumKey,
 * then works on eventTable, which maps that name to an ordered list of delegates. Broadcast walks
 * the list in registration order, calls each entry whose delegate type exactly matches the
 * overload's Callback type, and logs a warning for each entry that does not. Handlers may add or
 * remove listeners while a broadcast is running.
 */
using System;
using System.Collections.Generic;

/*
Supports...
Messenger.Broadcast<T>(GameEvent.HEALTH_CHANGED, health)
Messenger.AddListener<float>(GameEvent.HEALTH_CHANGED, UpdateHealth);
Messenger.Broadcast(GameEvent.HEALTH_CHANGED, 0.0f);
Messenger.AddListener(GameEvent.HEALTH_CHANGED, UpdateHealthBar);
Messenger.Broadcast(GameEvent.HEALTH_CHANGED);
 */

// No parameters
public delegate void Callback();
// One parameter
public delegate void Callback<T>(T arg1);
// Two parameters
public delegate void Callback<T, U>(T arg1, U arg2);
// Three parameters
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
//Four parameters
public delegate void Callback<T, U, X, Y>(T arg1, U arg2, X arg3, Y arg4);


/// <summary>
/// Each instance has its own tables, so a listener registered on one Messenger is reached only by
/// broadcasts on that same instance.
/// </summary>
public class Messenger
{



    //The event handler dictionary
    public Dictionary<string, List<Delegate>> eventTable = new Dictionary<string, List<Delegate>>();
    // Message enum-name lookup dictionary

    public Dictionary<System.Enum, string> dicEnumKeys = new Dictionary<System.Enum, string>();
    /// <summary>
    /// Creates the list the first time a key is used. A handler that is already present by delegate
    /// equality is not added again, so registering it twice still calls it once per broadcast.
    /// </summary>
    public void AddMessager(string strEventType, Delegate handler)
    {
        if (eventTable.TryGetValue(strEventType, out var lst))
        {
            if (!lst.Contains(handler))
                lst.Add(handler);
        }
        else
        {
            lst = new List<Delegate>();
            lst.Add(handler);
            eventTable.Add(strEventType, lst);
        }
    }

    /// <summary>
    /// Each boxed enum value's ToString is computed once and cached. Keys are names only, so
    /// members of different enum types that share a name use the same eventTable entry.
    /// </summary>
    private string getEnumKey(System.Enum eventType)
    {
        if (dicEnumKeys.ContainsKey(eventType))
            return dicEnumKeys[eventType];

        var strKey = eventType.ToString();
        dicEnumKeys.Add(eventType, strKey);
        return strKey;
    }



    // No parameters
    public void AddListener(Enum eventType, Callback handler)
    {
        var strKey = getEnumKey(eventType);
        AddMessager(strKey, handler);
    }
    // One parameter
    public void AddListener<T>(Enum eventType, Callback<T> handler)
    {
        // The Callback type is stored as given, so it must match the Broadcast type arguments
        // exactly. For example, a Callback<float> listener runs for Broadcast(evt, 0.0f), but
        // Broadcast(evt, 0) infers int and only logs the warning.
        var strKey = getEnumKey(eventType);
        AddMessager(strKey, handler);
    }
    // Two parameters
    public void AddListener<T, U>(Enum eventType, Callback<T, U> handler)
    {
        var strKey = getEnumKey(eventType);
        AddMessager(strKey, handler);
    }
    // Three parameters
    public void AddListener<T, U, V>(Enum eventType, Callback<T, U, V> handler)
    {
        var strKey = getEnumKey(eventType);
        AddMessager(strKey, handler);
    }
    // Four parameters
    public void AddListener<T, U, X, Y>(Enum eventType, Callback<T, U, X, Y> handler)
    {
        var strKey = getEnumKey(eventType);
        AddMessager(strKey, handler);
    }

    /// <summary>
    /// Removes one matching entry. For an unknown key, TryGetValue leaves lst null and nothing
    /// changes.
    /// </summary>
    public void RemoveMessage(string strEventType, Delegate handler)
    {

        if (eventTable.TryGetValue(strEventType, out var lst))
        {
            if (lst.Contains(handler))
                lst.Remove(handler);
        }

        // Dropping the emptied key lets a later AddMessager start a fresh list. A Broadcast
        // already walking this list still holds it and simply ends on its zero count.
        if (lst != null && lst.Count == 0)
        {
            eventTable.Remove(strEventType);
        }
    }

    public void RemoveListener(Enum eventType, Callback handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }
    /// <summary>
    /// A match needs the same delegate type, method and target as the registered handler.
    /// </summary>
    public void RemoveListener<T>(Enum eventType, Callback<T> handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }
    public void RemoveListener<T, U>(Enum eventType, Callback<T, U> handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }
    public void RemoveListener<T, U, V>(Enum eventType, Callback<T, U, V> handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }
    public void RemoveListener<T, U, X, Y>(Enum eventType, Callback<T, U, X, Y> handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }

    /// <summary>
    /// Because it accepts any Delegate, it can remove a handler of any arity, but it removes only
    /// the one matching entry for this event.
    /// </summary>
    public void RemoveListenerAll(Enum eventType, Delegate handler)
    {
        var strKey = getEnumKey(eventType);
        RemoveMessage(strKey, handler);
    }


    // No parameters
    public void Broadcast(Enum eventType)
    {
        var strKey = getEnumKey(eventType);
        OnBroadcasting(strKey);
        if (eventTable.TryGetValue(strKey, out var lst))
        {
            // Count is read again on each pass, so handlers added during the broadcast are also
            // called in it.
            for (int i = 0; i < lst.Count; i++)
            {
                var callback = lst[i] as Callback;
                if (callback != null)
                {
                    // Exceptions from a handler are not caught here, so they end the broadcast
                    // before later listeners run.
                    callback();
                    // A listener that removed itself or an earlier one shifted the list: stay on this index.
                    if (i < lst.Count && lst[i] != (Delegate)callback)
                        i--;
                }
                else
                {
                    CreateBroadcastSignatureException(strKey);
                }
            }
        }
    }
    // One parameter
    public void Broadcast<T>(Enum eventType, T arg1)
    {

        // T comes from arg1's static type unless given explicitly. Broadcast(evt, "x") infers
        // string and does not reach a Callback<object> listener, because Callback<T> is not
        // variant; Broadcast<object>(evt, "x") does reach it.
        var strKey = getEnumKey(eventType);
        OnBroadcasting(strKey);
        if (eventTable.TryGetValue(strKey, out var lst))
        {
            for (int i = 0; i < lst.Count; i++)
            {
                var callback = lst[i] as Callback<T>;
                if (callback != null)
                {
                    callback(arg1);
                    if (i < lst.Count && lst[i] != (Delegate)callback)
                        i--;
                }
                else
                {
                    CreateBroadcastSignatureException(strKey);
                }
            }
        }
    }
    // Two parameters
    public void Broadcast<T, U>(Enum eventType, T arg1, U arg2)
    {

        var strKey = getEnumKey(eventType);
        OnBroadcasting(strKey);
        if (eventTable.TryGetValue(strKey, out var lst))
        {
            for (int i = 0; i < lst.Count; i++)
            {
                var callback = lst[i] as Callback<T, U>;
                if (callback != null)
                {
                    callback(arg1, arg2);
                    if (i < lst.Count && lst[i] != (Delegate)callback)
                        i--;
                }
                else
                {
                    CreateBroadcastSignatureException(strKey);
                }
            }

        }
    }

    // Three parameters
    public void Broadcast<T, U, V>(Enum eventType, T arg1, U arg2, V arg3)
    {
        var strKey = getEnumKey(eventType);
        OnBroadcasting(strKey);
        if (eventTable.TryGetValue(strKey, out var lst))
        {
            for (int i = 0; i < lst.Count; i++)
            {
                var callback = lst[i] as Callback<T, U, V>;
                if (callback != null)
                {
                    callback(arg1, arg2, arg3);
                    if (i < lst.Count && lst[i] != (Delegate)callback)
                        i--;
                }
                else
                {
                    CreateBroadcastSignatureException(strKey);
                }
            }
        }
    }
    // Four parameters
    public void Broadcast<T, U, X, Y>(Enum eventType, T arg1, U arg2, X arg3, Y arg4)
    {
        // Type arguments are matched in order, so Callback<int, string> and Callback<string, int>
        // are different types and do not match each other.
        var strKey = getEnumKey(eventType);
        OnBroadcasting(strKey);
        if (eventTable.TryGetValue(strKey, out var lst))
        {
            for (int i = 0; i < lst.Count; i++)
            {
                var callback = lst[i] as Callback<T, U, X, Y>;
                if (callback != null)
                {
                    callback(arg1, arg2, arg3, arg4);
                    if (i < lst.Count && lst[i] != (Delegate)callback)
                        i--;
                }
                else
                {
                    CreateBroadcastSignatureException(strKey);
                }
            }
        }
    }

    #region ±ãÓÚµ÷ÊÔ´úÂë

    /// <summary>
    /// Runs with the resolved key in every Broadcast overload, before the lookup. Its body is
    /// empty.
    /// </summary>
    static void OnBroadcasting(string strEventType)
    {
    }

    /// <summary>
    /// Runs once per mismatched listener, so one broadcast can log several warnings. It throws
    /// nothing itself; it hands LSLog.LogWarning the text with the event name.
    /// </summary>
    public static void CreateBroadcastSignatureException(string strEventType)
    {
        LSLog.LogWarning(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", strEventType));
    }



    #endregion

}
