// Stand-in for the Wwise sound engine: event IDs made from names, and the posting of an event on a game object,
// which prints it and keeps it in the list of what played.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly List<(string name, GameObject gameObject)> played = new List<(string, GameObject)>();

    internal static readonly Dictionary<uint, string> names = new Dictionary<uint, string>();

    public static uint GetIDFromString(string in_pszString)
    {
        uint id = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant()))
        {
            id = (id * 16777619) ^ b;
        }
        names[id] = in_pszString;
        return id;
    }

    public static void PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        Console.WriteLine($"[Wwise] {names[in_eventID]} on {in_gameObjectID.name}");
        played.Add((names[in_eventID], in_gameObjectID));
    }
}
