/*
 * Tracks timed income and discount bonuses whose end times are stored in the save as play-time
 * values, so they persist between sessions. Awake builds a name-to-settings map from the inspector
 * array, and LoadData must supply the save before any bonus is counted, because UpdateBonuses
 * skips its work while the save is null. About once a second, Update rebuilds the combined factors
 * by multiplying every active bonus of each effect, prunes expired entries from the save, and
 * shows or hides a countdown label for one timed bonus. Other code reads the results through
 * GetIncomeFactor and GetDiscountFactor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BonusManager : MonoBehaviour {
    public static string INDIE_LOVE_BUNDLE = "Indie Love Bonus";
    public static string VUNGLE_BONUS = "Vungle Bonus";
    public static string CANNON_BONUS = "Cannon Bonus";

    [Serializable]
    public class IncomeBonus {
        public string name = "Misc. Bonus";
        public string effect = "IncomeBonus";
        public float bonusFactor;
        public float duration = -1;
    }
    private GameSave m_save;
    private UILabel m_bonusLabel;
    private float m_nextUpdateTime;
    /// <summary>
    /// Products of all active bonus factors for each effect; 1 means no bonus of that kind is
    /// active.
    /// </summary>
    private float m_totalIncomeFactor = 1f;
    private float m_totalDiscountFactor = 1f;
    
    public IncomeBonus[] IncomeBonusTypes;

    /// <summary>
    /// Expired keys are gathered here and removed after the loop, because removing from the
    /// dictionary while it is being enumerated would throw.
    /// </summary>
    private List<String> m_keysToRemove = new List<string>();
    private Dictionary<string, IncomeBonus> m_bonusTypes = new Dictionary<string, IncomeBonus>();
    
    private UnityDictionaryStringFloat BonusEndTimes
    {
        get {return m_save.GetBonusEndTimes(); }
    }

    public void AddBonus(string bonusType)
    {
        // End time is current play time plus duration, e.g. 120 + 300 = 420; adding the same bonus
        // again overwrites the entry and restarts the timer.
        BonusEndTimes[bonusType] = m_save.GetPlayTime() + m_bonusTypes[bonusType].duration;
        UpdateBonuses();
    }

    public bool hasBonus(string type)
    {
        UnityDictionaryStringFloat endTimes = BonusEndTimes;
        // Active if its end time has not passed, or if its duration is negative and it never
        // expires.
        return endTimes.ContainsKey(type) && (endTimes[type] >= m_save.GetPlayTime() || m_bonusTypes[type].duration < 0);
    }

    /// <summary>
    /// Returns -1 when the bonus is absent; it can also return a negative value for an expired
    /// entry that has not yet been pruned.
    /// </summary>
    public float GetTimeLeft(string type)
    {
        UnityDictionaryStringFloat endTimes = BonusEndTimes;
        float endTime = -1f;
        if (endTimes.TryGetValue(type, out endTime))
        {
            return endTime - m_save.GetPlayTime();
        }
        return -1f;
    }

    void Awake() {
        // A later array entry with the same name replaces an earlier one; the "BonusLabel" object
        // must exist in the scene.
        foreach (IncomeBonus bonus in IncomeBonusTypes)
        {
            m_bonusTypes[bonus.name] = bonus;
        }
        m_bonusLabel = GameObject.Find("BonusLabel").GetComponent<UILabel>();
    }


    void Update() {
        // m_nextUpdateTime throttles the recalculation to about once a second; AddBonus forces an
        // immediate one.
        if (Time.timeSinceLevelLoad > m_nextUpdateTime)
        {
            UpdateBonuses();
        }
    }
    private void UpdateBonuses()
    {
        if (m_save != null)
        {
            float playTime = m_save.GetPlayTime();
            m_nextUpdateTime = Time.timeSinceLevelLoad + 1;
            // Factors restart at 1 and are multiplied together, so income bonuses of 1.5 and 2
            // combine to 3.
            m_totalIncomeFactor = 1f;
            m_totalDiscountFactor = 1f;
            UnityDictionaryStringFloat endTimes = BonusEndTimes;
            foreach (KeyValuePair<string, float> bonus in endTimes)
            {
                if (!m_bonusTypes.ContainsKey(bonus.Key))
                {
                    // Keys with no settings are skipped and not pruned, so they stay in the save.
                    Debug.Log("warning: Bonus manager is can't find settings for " + bonus.Key);
                    continue;
                }
                IncomeBonus settings = m_bonusTypes[bonus.Key];
                if (bonus.Value >= playTime || settings.duration < 0)
                {
                    // Effects other than these two strings leave both factors unchanged.
                    switch (settings.effect) {
                        case "IncomeBonus":
                            m_totalIncomeFactor *= settings.bonusFactor;
                            break;
                        case "Discount":
                            m_totalDiscountFactor *= settings.bonusFactor;
                            break;
                    }
                }
                else
                {
                    m_keysToRemove.Add(bonus.Key);
                }
            }

            if (m_keysToRemove.Count > 0)
            {
                foreach (String key in m_keysToRemove)
                {
                    endTimes.Remove(key);
                }
                m_keysToRemove.Clear();
            }
			
			float vungleTime = GetTimeLeft(VUNGLE_BONUS);
			if (vungleTime > 0)
			{
				if (!m_bonusLabel.gameObject.activeSelf)
				{
					m_bonusLabel.gameObject.SetActive(true);
				}
				// Remaining seconds become mm:ss by adding them to DateTime.MinValue, e.g. 95
				// gives "01:35"; hours are not shown, so 3700 seconds shows as "01:40".
				m_bonusLabel.text = "50% Bonus!\n" + DateTime.MinValue.AddSeconds(vungleTime).ToString("mm:ss");
			}
			else if (m_bonusLabel.gameObject.activeSelf)
			{
				m_bonusLabel.gameObject.SetActive(false);
			}
        }
    }
    
    public void LoadData(GameSave save)
    {
        m_save = save;
    }

    public float GetIncomeFactor()
    {
        return m_totalIncomeFactor;
    }
    public float GetDiscountFactor()
    {
        return m_totalDiscountFactor;
    }
    public void SetCannonBonusFactor(float factor)
    {
        // Changes the shared settings object, so the next recalculation uses the new factor; it
        // throws if no bonus with this name is configured.
        m_bonusTypes[CANNON_BONUS].bonusFactor = factor;
    }
}
