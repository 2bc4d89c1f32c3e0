/*
 * Extends Spawner with named upgrades whose levels persist in the GameSave cannon entry for
 * m_name. Awake indexes m_upgrades by name, and LoadData must run before any level is read, since
 * it supplies m_data, creating and saving the entry if absent. A level maps linearly onto
 * m_startingValue..m_endingValue and is cached in m_upgradeValues; UpgradeProperty charges coins,
 * raises the level, recomputes the value, lets the UpdateProperty override apply it, and saves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradeSpawner : Spawner
{
    [Serializable]
    public class UpgradeSettings
    {
        public string name;
        public string FriendlyName;
        public int maxLevel;
        public float m_startingValue;
        public float m_endingValue;
        public int m_levelAdjust;
    }

    public UpgradeSettings[] m_upgrades;

    protected Dictionary<string, UpgradeSettings> m_settingsDictionary = new Dictionary<string, UpgradeSettings>();
    protected UnityDictionaryStringFloat m_upgradeValues = new UnityDictionaryStringFloat();
    
    protected GameSave.CannonSave m_data;
    protected GameSave m_save;
    
    protected MoneyController m_money;

    protected override void Awake()
    {
        foreach (UpgradeSettings setting in m_upgrades)
        {
            // A duplicate name replaces the earlier entry.
            m_settingsDictionary[setting.name] = setting;
        }
        base.Awake();
        m_money = Utils.SafeGetComponent<MoneyController>("GameScripts");
    }
    
    public virtual void LoadData(GameSave save)
    {
        m_save = save;
        m_data = m_save.GetCannonSave(m_name);
        if (m_data == null)
        {
            m_data = new GameSave.CannonSave();
            m_data.m_name = m_name;
            m_save.AddCannonSave(m_data);
            m_save.Save();
        }
        foreach (UpgradeSettings set in m_upgrades)
        {
            UpdateProperty(set.name);
        }
    }
    
    protected int GetUpgradeLevel(string name)
    {
        // Reading an unknown name stores level 0 into the save data.
        if (!m_data.m_levels.ContainsKey(name))
        {
            m_data.m_levels[name] = 0;
        }
        return m_data.m_levels[name];
    }

    protected void SetUpgradeLevel(string name, int value)
    {
        if (m_data == null) Debug.Log("m_data is null");
        if (m_data.m_levels == null) Debug.Log("m_data.m_levels is null");
        m_data.m_levels[name] = value;
        UpgradeSettings set = m_settingsDictionary[name];
        
        if (value > set.maxLevel)
        {
            Debug.Log("WARNING: level too high in UpgradeSpawner.SetUpgradeLevel");
            value = set.maxLevel;
        }
        
        // Within 0..maxLevel the cache is refreshed and the subclass may apply the new value.
        if (value >= 0 && value <= set.maxLevel)
        {
            CalcUpgradeValue(name);
            UpdateProperty(name);
        }
        else
        {
            Debug.Log("WARNING: invalid level in UpgradeSpawner.SetUpgradeLevel");
        }
    }

    protected float GetUpgradeValue(string name)
    {
        // Computed on first request; SetUpgradeLevel refreshes it afterwards.
        if (!m_upgradeValues.ContainsKey(name)) CalcUpgradeValue(name);
        return m_upgradeValues[name];
    }

    private void CalcUpgradeValue(string name)
    {
        UpgradeSettings data = m_settingsDictionary[name];

        // 1.0f forces float division: start 1, end 3, maxLevel 4 and level 1 give t 0.25 and value
        // 1.5.
        m_upgradeValues[name] = Mathf.Lerp(data.m_startingValue, data.m_endingValue, 1.0f * GetUpgradeLevel(name) / data.maxLevel);
    }

    // This allows us to do specific logic.  For example, set shot speed to 0 if we set shot to some value
    protected virtual bool UpdateProperty(string name)
    { 
        return false; 
    }

    protected int CalcCost(UpgradeSettings data, int level)
    {
        // Cost grows with the adjusted level: level 0 with m_levelAdjust 2 gives 2^1.8 ≈ 3.48,
        // times 4 plus 3 ≈ 16.9, rounded to 17; with no adjust, level 0 costs 3.
        int lvl = level + data.m_levelAdjust;
        return Mathf.RoundToInt(Mathf.Pow(lvl, 1.8f) * 4 + 3);
    }

    public bool CanUpgrade(string name)
    {
        UpgradeSettings data = m_settingsDictionary[name];
        return data.maxLevel > GetUpgradeLevel(name);
    }

    public void UpgradeProperty(string name)
    {
        UpgradeSettings data = m_settingsDictionary[name];
        int level = GetUpgradeLevel(name);
        // The price comes from the current level, before the increment.
        double cost = CalcCost(data, level);
        // CanBuy gates SpendMoney, and the level must still be below maxLevel.
        if (level < data.maxLevel && m_money.CanBuy(cost))
        {
            m_money.SpendMoney(cost);
            AudioController.PlaySound("Chest_Break");
            level ++;
            SetUpgradeLevel(name, level);
            m_save.Save();
        }
    }
}
