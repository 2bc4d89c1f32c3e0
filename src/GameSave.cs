/*
 * Holds the player's GameProfile and persists it through the SaveBlob base; other components
 * change profile fields through the accessors here and then call Save. Load wraps the base load,
 * keeps m_data as a typed reference to the same object as m_profile, and fills in collections the
 * loaded profile has as null. Play time is the stored total plus the time since load, and Save
 * writes it back before the base save runs.
 */
using UnityEngine;

public class GameSave : SaveBlob
{
    /// <summary>
    /// Typed view of m_profile; Load and ClearSave reassign both, so they refer to one object.
    /// </summary>
    public GameProfile m_data;
    /// <summary>
    /// Play-time baseline: the stored total at load and the level time when loading happened.
    /// </summary>
    float m_playTimeAtLoad;
    float m_realTimeAtLoad;
    
    [System.Serializable]
    public class CannonSave
    {
        public string m_name="Default";
        public UnityDictionaryStringInt m_levels = new UnityDictionaryStringInt();

        public override string ToString()
        {
            string retVal = "Cannon save.\n  m_name = " + m_name + "\n  m_levels = {\n";

            foreach(var i in m_levels )
            {
                retVal += "    " + i.Key + " : " + i.Value + "\n";
            }

            return retVal + "  }";
        }
    }

    [System.Serializable]
    public class GameProfile : SaveBlob.Profile
    {
        // INUSE
        public string m_currentCannon = "Default";
        /// <summary>
        /// Brick name mapped to castles beaten; GameController reads it through GetProgression and
        /// writes it through SetProgression.
        /// </summary>
        public UnityDictionaryStringInt m_progression = new UnityDictionaryStringInt();
        public UnityDictionaryStringInt m_ammo = new UnityDictionaryStringInt();
        public UnityDictionaryStringFloat m_bonusEndTimes = new UnityDictionaryStringFloat();
        
        public int m_restarts = 2;
        // END INUSE

        public int m_highestLevel;
        public double m_totalMoneyEarned;
        public double m_totalMoneySpent;
        public double m_currentMoney;
        public bool m_everythingUnlocked;
        public bool m_permanentDiscount;

        // play time
        public float m_playTime;
        public bool m_hasSeenIntro;

        public int m_currentDifficulty;
        public int m_currentCastle;
        public int m_maxLevelReached;

        // save each thing separate
        public CannonSave[] m_cannons;

        // Ads stuffs
        public float m_lastPromptTime;
        public long m_lastPlayDate;
        public int m_daysRetained;
    }
    
    public void ClearSave()
    {
        // Replaces the profile with defaults, restarts the play-time count from the current
        // moment, and saves at once so the cleared state is on disk.
        m_profile = m_data = MakeProfileInstance() as GameProfile;
        m_playTimeAtLoad = 0;
        m_realTimeAtLoad = Time.timeSinceLevelLoad;
        Save();
    }

    public override bool Load( string profileName, bool createIfNew )
    {
        bool retVal = base.Load( profileName, createIfNew );

        m_data = m_profile as GameProfile;
        m_playTimeAtLoad = m_data.m_playTime;
        m_realTimeAtLoad = Time.timeSinceLevelLoad;

        if ( m_data.m_bonusEndTimes == null )
            m_data.m_bonusEndTimes = new UnityDictionaryStringFloat();

        if ( m_data.m_ammo == null )
            m_data.m_ammo = new UnityDictionaryStringInt();

        // Guarantees at least one cannon entry, named "Default".
        if ( m_data.m_cannons == null )
            AddCannonSave( new CannonSave() );

        return retVal;
    }

    public override void Save()
    {
        // Written before base.Save so the stored total includes this session.
        m_data.m_playTime = GetPlayTime();
        base.Save();
    }
    
    public GameProfile GetProfile()
    {
        return m_data;
    }

    override protected Profile MakeProfileInstance()
    {
        return new GameProfile();
    }

    public string CannonName
    {
        get
        {
            return m_data.m_currentCannon;
        }
        set
        {
            m_data.m_currentCannon = value;
        }
    }
    /// <summary>
    /// Linear search by name that returns the first match, or null when there is no match or no
    /// array.
    /// </summary>
    public CannonSave GetCannonSave( string cannonName )
    {
        CannonSave retVal = null;

        if ( m_data.m_cannons != null )
        {
            foreach ( var c in m_data.m_cannons )
            {
                if ( c.m_name == cannonName )
                {
                    retVal = c;
                    break;
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// The array grows by copying into a new array one slot longer; the first call creates a
    /// one-element array.
    /// </summary>
    public void AddCannonSave( CannonSave data )
    {
        CannonSave[] oldCannonList = ( m_profile as GameProfile ).m_cannons;
        if ( oldCannonList == null )
        {
            ( m_profile as GameProfile ).m_cannons = new CannonSave[1];
            ( m_profile as GameProfile ).m_cannons[0] = data;
            return;
        }

        // otherwise append to the existing save data
        CannonSave[] newCannonList = new CannonSave[ oldCannonList.Length+1 ];
        for ( int i = 0; i < oldCannonList.Length; i++ )
        {
            newCannonList[i] = oldCannonList[i];
        }
        newCannonList[ newCannonList.Length-1 ] = data;

        ( m_profile as GameProfile ).m_cannons = newCannonList;
    }

    public UnityDictionaryStringInt GetProgression()
    {
        return m_data.m_progression;
    }

    public int GetMaxLevelReached()
    {
        return m_data.m_maxLevelReached;
    }

    public void SetProgression( int brickNum, string brickType, int castlesBeaten )
    {
        // The count is set even when it is lower, which Die relies on to reset a brick to 0.
        m_data.m_progression[brickType] = castlesBeaten;

        // The max level only increases, and the tracking event fires only when it rises.
        if ( brickNum > m_data.m_maxLevelReached )
        {
            m_data.m_maxLevelReached = brickNum;

            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict[ "bricktype" ] = brickType;
            dict[ "castle" ] = castlesBeaten;
            Track.Event( "IncreaseMaxLevel", dict );
        }
    }

    public UnityDictionaryStringInt GetAmmo()
    {
        return m_data.m_ammo;
    }
    public UnityDictionaryStringFloat GetBonusEndTimes()
    {
        return m_data.m_bonusEndTimes;
    }

    public float GetPlayTime()
    {
        // For example, 100 s stored, loaded at 5 s and now at 65 s gives 160 s.
        return m_playTimeAtLoad + (Time.timeSinceLevelLoad - m_realTimeAtLoad);
    }

    public long lastPlayDate
    {
        get
        {
            return m_data.m_lastPlayDate;
        }
        set
        {
            m_data.m_lastPlayDate = value;
        }
    }

    public int daysRetained
    {
        get
        {
            return m_data.m_daysRetained;
        }
        set
        {
            m_data.m_daysRetained = value;
        }
    }

    public bool IsEverythingUnlocked()
    {
        return m_data.m_everythingUnlocked;
    }
}
