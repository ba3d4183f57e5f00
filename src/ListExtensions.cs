using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Puts the elements in a random order (Fisher-Yates, with Unity's random numbers).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}
