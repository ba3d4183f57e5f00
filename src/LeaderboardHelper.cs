/*
 * Builds a request, sets its completion callback, then sends it through the game controller's
 * fuzzNetter; the callback gets the response's array, or null on error or an unexpected response
 * type.
 */
using System;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.LeaderboardOverride;
using FuzzNetClient.Leaderboards.Standard;

/// <summary>
/// Asks the server for the player's friends' standings; a failed request answers null.
/// </summary>
public static class LeaderboardHelper
{
    public static void GetFriendsLeaderboard(bool includeMe, Action<LeaderboardEntry[]> callback)
    {
        var request = new GetFriendsLeaderboard { IncludeMe = includeMe };
        request.fuzznetRequestCompleteCallback = r =>
        {
            var response = r.fuzznetResponse as GetFriendsLeaderboardResponse;
            // Null also when the response is not a GetFriendsLeaderboardResponse; GiftBoxGive
            // treats null as an empty friend list.
            callback(r.fuzznetError == null && response != null ? response.Entries : null);
        };
        // The callback is set before sending, so it is in place however soon the request
        // completes.
        GameController.Instance.fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
    }

    public static void GetFriendsRunCounts(Action<FriendRunCounter[]> callback)
    {
        var request = new GetFriendRaceCounts();
        request.fuzznetRequestCompleteCallback = r =>
        {
            var response = r.fuzznetResponse as GetFriendRaceCountsResponse;
            // The same null rule applies.
            callback(r.fuzznetError == null && response != null ? response.FriendCounters : null);
        };
        GameController.Instance.fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
    }
}
