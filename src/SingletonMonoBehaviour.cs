using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one; Instance is the one that woke last.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = this as T;
    }
}
