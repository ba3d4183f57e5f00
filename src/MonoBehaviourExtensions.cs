using System.Collections;
using System.Reflection;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Calls the behaviour's method of that name, private ones too, with the arguments after delay seconds.
    /// </summary>
    public static void InvokeFF(this MonoBehaviour behaviour, string methodName, float delay, params object[] args)
    {
        behaviour.StartCoroutine(CallLater(behaviour, methodName, new WaitForSeconds(delay), 1, args));
    }

    /// <summary>
    /// The same, after the given number of frames.
    /// </summary>
    public static void InvokeFrameFF(this MonoBehaviour behaviour, string methodName, int frames, object[] args)
    {
        behaviour.StartCoroutine(CallLater(behaviour, methodName, null, frames, args));
    }

    private static IEnumerator CallLater(MonoBehaviour behaviour, string methodName, YieldInstruction wait, int times, object[] args)
    {
        for (int i = 0; i < times; i++) yield return wait;
        MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method.Invoke(behaviour, args);
    }
}
