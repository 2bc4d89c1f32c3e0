// Stands in for the Amplitude analytics plug-in: keeps what it is given.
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

    public void init(string key) { apiKey = key; }
    public void setUserId(string id) { userId = id; }
    public void startSession() { sessionRunning = true; }
    public void endSession() { sessionRunning = false; }
    public void logEvent(string name) { logEvent(name, null); }
    public void logEvent(string name, IDictionary<string, object> properties)
    {
        events.Add(new KeyValuePair<string, IDictionary<string, object>>(name, properties == null ? null : new Dictionary<string, object>(properties)));
    }
    public void logRevenue(double amount) { revenue += amount; }
    public void setUserProperties(IDictionary<string, object> properties) { userProperties = new Dictionary<string, object>(properties); }
}
