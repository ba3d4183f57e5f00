/// <summary>
/// A screen of which UI holds one; Instance is the one that woke last.
/// </summary>
public class UISingletonScreen<T> : UIScreen where T : UIScreen
{
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = this as T;
    }
}
