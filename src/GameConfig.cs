using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.Config;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Settings the server sends for the whole game, such as how MessageManager paces its messages; null until sent.
/// </summary>
public class HTR2GlobalConfig
{
    public static readonly HTR2GlobalConfig Instance = new HTR2GlobalConfig();

    public Dictionary<string, object> MessageManagementData;

    /// <summary>
    /// Asks the server for the game's settings and keeps their message management data.
    /// </summary>
    public void Request(BasicFuzzNetter fuzzNetter)
    {
        var request = new GetGlobalConfig();
        request.fuzznetRequestCompleteCallback = answered =>
        {
            if (answered.fuzznetError == null) MessageManagementData = ((GetGlobalConfigResponse)answered.fuzznetResponse).MessageManagementData;
        };
        fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
    }
}

/// <summary>
/// The settings of this build, from Resources/BuildConfig.
/// </summary>
public static class BuildConfig
{
    private static Dictionary<string, object> s_Data;

    /// <summary>
    /// The named setting, or an empty string.
    /// </summary>
    public static string GetData(string key)
    {
        if (s_Data == null)
        {
            TextAsset file = Resources.Load("BuildConfig") as TextAsset;
            s_Data = (file == null ? null : Json.Deserialize(file.text) as Dictionary<string, object>) ?? new Dictionary<string, object>();
        }
        object value;
        return s_Data.TryGetValue(key, out value) ? value as string : string.Empty;
    }
}

public static class DebugUtil
{
    public static void LogError(string message, Object context)
    {
        Debug.LogError(message, context);
    }
}
