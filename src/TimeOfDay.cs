/*
 * Advances a static day fraction from 0 towards 1 each frame, at one whole day per m_dayLength
 * seconds, and wraps it back at 1. It raises OnNightFall when the fraction crosses 0.5 and
 * OnDayBreak when it wraps. Awake copies the length into static state for the static properties,
 * and OnDestroy drops all event subscribers.
 */
using UnityEngine;

// The day/night clock: the first half of the day is day, the second half night.
public class TimeOfDay : MonoBehaviour
{
    public float m_dayLength = 600.0f;  // Seconds in a whole day.

    private static float s_dayLength = -1.0f;
    private static float s_dayTime = 0.0f;

    public static event System.Action OnDayBreak;
    public static event System.Action OnNightFall;

    public static float DayLength { get { return s_dayLength; } }
    public static float DayTime { get { return s_dayTime; } }
    /// <summary>
    /// Rises from 0 at dayTime 0 to 1 at 0.5, then falls back to 0 at 1; for example 0.25 gives 1 -
    /// |0.5 - 1| = 0.5.
    /// </summary>
    public static float halfDayTime { get { return 1.0f - Mathf.Abs(s_dayTime * 2.0f - 1.0f); } }
    public static bool IsDay { get { return s_dayTime < 0.5f; } }

    void Awake()
    {
        s_dayLength = m_dayLength;
        s_dayTime = 0.0f;
    }

    void Update()
    {
        bool wasDay = IsDay;
        // With a 600 s day, a 0.02 s frame adds about 0.0000333; the modulo wraps 1.00002 to
        // 0.00002, which is day again.
        s_dayTime = (s_dayTime + Time.deltaTime / s_dayLength) % 1.0f;

        // Compares against the state before this frame's step, so each event fires once per
        // crossing.
        if (IsDay && !wasDay && OnDayBreak != null)
        {
            OnDayBreak();
        }
        else if (!IsDay && wasDay && OnNightFall != null)
        {
            OnNightFall();
        }
    }

    void OnDestroy()
    {
        OnDayBreak = null;
        OnNightFall = null;
    }
}
