/*
 * Holds designer-set tables of brick types, castle prefabs, enemies, cannons and special ammo, and
 * turns brick types into numbered levels. Awake gives each configured brick a run of castle
 * prefabs and a start level that continues from the previous brick. Past the configured bricks,
 * getBrickData generates "InfiniBrick" types on demand from a fixed-seed generator, always in
 * index order. Generated bricks therefore come out the same on every run with the same settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSettings : MonoBehaviour
{
    public enum CONTENT_TYPE
    {
        REGULAR,
        FREE_BONUS,
        IN_APP
    }

    [System.Serializable]
    public class BrickType
    {
        public string name;
        public Sprite sprite;
        public Sprite damageSprite; //damage version of sprite.
        public Sprite hitSprite;    //flash version
        public Sprite damageHitSprite;  //flash damage version.
        [HideInInspector]
        public GameObject[] castles;
        [HideInInspector]
        public int index;
        public string hitSound = "Block_Hit";
        [HideInInspector]
        public Color hue = Color.white;
        public int numCastles = 3;

        // castle unlock
        [HideInInspector]
        public int startLevel;

        public GameObject challengeLevel;
    }

    [System.Serializable]
    public class EnemySettings
    {
        public string name;
        public UpgradeSpawner.UpgradeSettings[] data;
    }

    [System.Serializable]
    public class CannonSettings
    {
        public string name;
        public GameObject prefab;
    }

    [System.Serializable]
    public class SpecialSettings
    {
        public string name;
        public GameObject specialOverlay;
        public GameObject specialProjectile;
        public int earliestDifficulty;
        public float probability;
        public int costPer10;
        public string destroySound;
        public string blockedSound;
    }

    public BrickType[] m_brickTypes;
    /// <summary>
    /// Running total of castles assigned so far. InitBrick uses it as startLevel and then adds its
    /// own castle count, so generated bricks continue the numbering.
    /// </summary>
    int m_level = 0;
    public GameObject[] m_castleTypes;
    public EnemySettings[] m_enemySettings;
    public CannonSettings[] m_cannonTypes;
    public SpecialSettings[] m_specialTypes;

    System.Random m_infiniRandom = new System.Random( 1114 );
    List<BrickType> m_infiniBricks = new List<BrickType>();
    /// <summary>
    /// Lowest castle prefab index a generated brick may start from.
    /// </summary>
    public int m_minInfiniCastle = 15;

    void Awake()
    {
        for ( int i = 0; i < m_brickTypes.Length; i++ )
        {
            // Brick i normally starts at castle prefab i, so neighbouring bricks share castles.
            // Near the end it is clamped: with 10 prefabs, brick 7 gives 7+3 >= 10, so it starts
            // at 6.
            int castleInd = i + 3 >= m_castleTypes.Length ? m_castleTypes.Length - 4 : i;
            InitBrick( m_brickTypes[i], i, castleInd );
        }
    }

    void InitBrick( BrickType brick, int index, int castleInd )
    {
        brick.index = index;
        brick.startLevel = m_level;
        // Count of regular castles, taken before the challenge slot is added.
        int customIndex = brick.numCastles;

        if ( brick.challengeLevel != null )
            brick.numCastles += 1;
        
        brick.castles = new GameObject[brick.numCastles];

        for ( int j = 0; j < customIndex; j++ )
            brick.castles[j] = m_castleTypes[castleInd + j];
        if ( brick.challengeLevel != null )
            brick.castles[brick.numCastles - 1] = brick.challengeLevel;
        
        m_level += brick.numCastles;
    }

    public BrickType getBrickData( int type )
    {
        if ( type >= m_brickTypes.Length )//infini bricks
        {
            // With 30 configured bricks, index 32 maps to generated brick 2, and entries 0 to 2
            // are created if missing.
            type = type - m_brickTypes.Length;
            if ( type >= m_infiniBricks.Count )
                GenerateInfiniBricks( type );
            return m_infiniBricks[type];
        }
        return m_brickTypes[type];
    }

    void GenerateInfiniBricks( int max )
    {
        // Bricks are created one by one up to max, so the random stream is consumed in the same
        // order every time.
        while ( m_infiniBricks.Count < max + 1 )
        {
            BrickType tempBrick = new BrickType();
            tempBrick.name = "InfiniBrick " + ( m_infiniBricks.Count + 1 );

            BrickType similarBrick = m_brickTypes[m_infiniRandom.Next( m_brickTypes.Length )];
            tempBrick.sprite = similarBrick.sprite;
            tempBrick.hitSprite = similarBrick.hitSprite;
            tempBrick.damageSprite = similarBrick.damageSprite;
            tempBrick.damageHitSprite = similarBrick.damageHitSprite;

            // Cycles through five bands as the count grows: 0,1,2,3,4 give bands 0,2,4,1,3.
            int easeIndex = m_infiniBricks.Count * 2 % 5;
            // Splits the start range above m_minInfiniCastle into five bands. For example, 40
            // prefabs, 3 castles and a minimum of 15 give (40-3-15)/5 = 4.4, rounded to 4.
            int easeRangeDelta = Mathf.RoundToInt( ( m_castleTypes.Length - tempBrick.numCastles - m_minInfiniCastle ) / 5f );
            int min = easeIndex * easeRangeDelta + m_minInfiniCastle;
            int max2 = Mathf.Min( min + easeRangeDelta, m_castleTypes.Length - tempBrick.numCastles );

            // Next excludes its upper bound. In the example, band 2 gives min 23 and max2 27, so
            // the start falls in 23 to 26.
            int startCastleIndex = m_infiniRandom.Next( min, max2 );
            InitBrick( tempBrick, m_infiniBricks.Count + m_brickTypes.Length, startCastleIndex );
            m_infiniBricks.Add( tempBrick );
        }
    }

    public BrickType GetMaxBrick()
    {
        // Returns the last configured brick, never a generated one.
        return m_brickTypes[m_brickTypes.Length - 1];
    }

    public int GetNumNormalBricks()
    {
        return m_brickTypes.Length;
    }

    public GameObject getCastle( int type )
    {
        if ( type >= m_castleTypes.Length )
        {
            return null;
        }

        return m_castleTypes[type];
    }

    public int GetNumCastleTypes()
    {
        return m_castleTypes.Length;
    }

    public CannonSettings GetCannon( string name )
    {
        CannonSettings retVal = null;

        foreach( var e in m_cannonTypes )
        {
            if ( e.name == name )
            {
                retVal = e;
                break;
            }
        }

        return retVal;
    }

    public UpgradeSpawner.UpgradeSettings[] GetEnemy( string name )
    {
        UpgradeSpawner.UpgradeSettings[] retVal = null;

        foreach ( var e in m_enemySettings )
        {
            if ( e.name == name )
            {
                retVal = e.data;
                break;
            }
        }

        return retVal;
    }
    
    /// <summary>
    /// One random value in [0,1) is reduced by each eligible probability until it falls below one.
    /// For example, with 0.2 and 0.3, a roll of 0.35 misses the first and leaves 0.15, which picks
    /// the second. The result is null if the roll exceeds the eligible total.
    /// </summary>
    public SpecialSettings GetRandomSpecialType( int difficulty )
    {
        SpecialSettings retVal = null;

        float rand = Random.value;
        foreach ( var e in m_specialTypes )
        {
            if ( difficulty >= e.earliestDifficulty )
            {
                if ( rand < e.probability )
                {
                    retVal = e;
                    break;
                }
                else
                {
                    rand -= e.probability;
                }
            }
        }

        return retVal;
    }

    public SpecialSettings GetSpecialAmmoType( string type )
    {
        SpecialSettings retVal = null;
        // There is no break, so with duplicate names the last match wins.
        foreach ( var e in m_specialTypes )
        {
            if ( e.name == type )
            {
                retVal = e;
            }
        }

        return retVal;
    }
}
