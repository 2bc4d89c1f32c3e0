/*
 * Static helpers: component lookups by object name or child path that return null when the object
 * is missing, a coroutine wait measured in real time, and a minutes:seconds formatter.
 */
using UnityEngine;
using System.Collections;

public static class Utils
{
    public static T SafeGetComponent<T>(string objectName) where T : Component
    {
        GameObject go = GameObject.Find(objectName);
        return go != null ? go.GetComponent<T>() : null;
    }

    public static T SafeGetChildComponent<T>(Transform parent, string path) where T : Component
    {
        Transform child = parent.FindChild(path);
        return child != null ? child.GetComponent<T>() : null;
    }

    // Waits in real time, so it also runs while the game is paused.
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    public static string TimeMMSS(float seconds)
    {
        // Truncates toward zero and then splits, so 125.9 gives 125, which prints as "02:05".
        // Minutes are not capped, so 6000 gives "100:00".
        int total = (int)seconds;
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }
}
