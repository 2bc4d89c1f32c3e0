// Stands in for the Amplitude analytics plug-in: keeps what it is given and, with logging on, logs each call.
using System.Collections.Generic;

public class Amplitude
{
    public static readonly Amplitude Instance = new Amplitude();

    public bool logging;
    public string apiKey;
    public string userId;
    public bool sessionRunning;
    public double revenue;
    public IDictionary<string, object> userProperties;
    public List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

    public void init(string key) { apiKey = key; Log("init " + key); }
    public void setUserId(string id) { userId = id; Log("setUserId " + id); }
    public void startSession() { sessionRunning = true; Log("startSession"); }
    public void endSession() { sessionRunning = false; Log("endSession"); }
    public void logEvent(string name) { logEvent(name, null); }
    public void logEvent(string name, IDictionary<string, object> properties)
    {
        // Each event is only kept in this list, with a copy of its properties, and nothing is
        // uploaded, unlike the Amplitude SDK, which sends events to its servers.
        events.Add(new KeyValuePair<string, IDictionary<string, object>>(name, properties == null ? null : new Dictionary<string, object>(properties)));
        Log("logEvent " + name + Format(properties));
    }
    public void logRevenue(double amount) { revenue += amount; Log("logRevenue " + amount); }
    public void setUserProperties(IDictionary<string, object> properties)
    {
        userProperties = new Dictionary<string, object>(properties);
        Log("setUserProperties" + Format(properties));
    }

    void Log(string call)
    {
        if (logging) UnityEngine.Debug.Log("Amplitude: " + call);
    }

    static string Format(IDictionary<string, object> properties)
    {
        List<string> pairs = new List<string>();
        if (properties != null)
            foreach (KeyValuePair<string, object> pair in properties)
                pairs.Add(pair.Key + "=" + pair.Value);
        return " {" + string.Join(", ", pairs) + "}";
    }
}
