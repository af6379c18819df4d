/*
 * Scriptable asset holding one shared bool; Set stores the new state first, then raises Event with
 * it, so a subscriber reading value already sees the new state.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "BoolEvent", menuName = "Settings/BoolEvent")]
public class BoolEventSO : ScriptableObject
{
    public bool value;
    public event Action<bool> Event;

    public void Set(bool state)
    {
        value = state;
        if (Event != null)
            Event(state);
    }
}
