using System;
using UnityEngine;

/// <summary>
/// The device's anonymous identity with the server, made once and kept.
/// </summary>
public static class AnonymousIdentifierManager
{
    public static string AnonymousIdentifier
    {
        get
        {
            if (!PlayerPrefs.HasKey("AnonymousIdentifier")) PlayerPrefs.SetString("AnonymousIdentifier", Guid.NewGuid().ToString());
            return PlayerPrefs.GetString("AnonymousIdentifier");
        }
    }
}
