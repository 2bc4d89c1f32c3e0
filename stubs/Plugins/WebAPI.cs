// Stands in for the web portal's high-score call: keeps and logs the best value per name.
using System.Collections.Generic;

public static class WebAPI
{
    static Dictionary<string, double> s_highScores = new Dictionary<string, double>();

    public static IReadOnlyDictionary<string, double> HighScores { get { return s_highScores; } }

    public static void UpdateHighScore(string name, double value)
    {
        double best;
        if (!s_highScores.TryGetValue(name, out best) || value > best)
        {
            s_highScores[name] = value;
            UnityEngine.Debug.Log("High score " + name + ": " + value);
        }
    }
}
