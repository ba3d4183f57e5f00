using System.Collections.Generic;

/// <summary>
/// Turns the player's touches into swipes for the runner.
/// </summary>
public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
    /// <summary>
    /// The swipes waiting to be acted on.
    /// </summary>
    public class SwipeInputController
    {
        public readonly Queue<string> PendingSwipes = new Queue<string>();

        public void Reset()
        {
            PendingSwipes.Clear();
        }
    }

    public readonly SwipeInputController InputController = new SwipeInputController();
}
