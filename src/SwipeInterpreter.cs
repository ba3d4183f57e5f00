/// <summary>
/// Turns the player's touches into swipes for the runner.
/// </summary>
public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
    /// <summary>
    /// The swipe input, reset when a run starts; no swipe is kept here.
    /// </summary>
    public class SwipeInputController
    {
        public void Reset()
        {
        }
    }

    public readonly SwipeInputController InputController = new SwipeInputController();
}
