/*
 * Keeps a set of NGUI tweens in step with the day cycle: on enable it sets their duration to half
 * a day, and each frame it drives their progress from TimeOfDay.halfDayTime.
 */
using UnityEngine;

public class ChildTargetList : MonoBehaviour {

    public UITweener[] m_tweens;

    public void OnEnable()
    {
        // While DayLength is still -1, the update is put off once by 0.02 seconds instead of using
        // that value.
        if (TimeOfDay.DayLength != -1)
        {
            UpdateTweens();
        }
        else
        {
            Invoke("UpdateTweens", 0.02f);
        }
    }
    
    private void UpdateTweens()
    {
        float duration = TimeOfDay.DayLength / 2.0f;

        foreach (UITweener tween in m_tweens)
        {
            if (tween != null)
            {
                tween.duration = duration;
                tween.tweenFactor = TimeOfDay.DayTime;
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
	    foreach (UITweener tween in m_tweens)
        {
            if (tween != null)
            {
                // This overwrites the tweenFactor set on enable, every frame.
                tween.tweenFactor = TimeOfDay.halfDayTime;
            }
        }
	}
}
