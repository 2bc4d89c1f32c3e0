// Stands in for the Google Play games plug-in's leaderboards: keeps the best score per board and logs them when a board is shown.
using System.Collections.Generic;

public class GooglePlayManager
{
    public static readonly GooglePlayManager instance = new GooglePlayManager();

    public Dictionary<string, long> scores = new Dictionary<string, long>();

    public void submitScore(string leaderboardId, long score)
    {
        long best;
        if (!scores.TryGetValue(leaderboardId, out best) || score > best)
            scores[leaderboardId] = score;
    }

    public void showLeaderBoardsUI() { }

    public void showLeaderBoard(string name)
    {
        List<string> held = new List<string>();
        foreach (KeyValuePair<string, long> pair in scores)
            held.Add(pair.Key + " " + pair.Value);
        UnityEngine.Debug.Log("Leaderboard: " + name + " (" + string.Join(", ", held) + ")");
    }
}
