/// <summary>
/// A goal the player works towards, counted by objective.
/// </summary>
public class Mission
{
    public enum EObjectiveType
    {
        k_pokeFriends,
        k_collectFriendCoins,
        k_sendGifts
    }
}
