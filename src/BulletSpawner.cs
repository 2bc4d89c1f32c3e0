/*
 * Runs an enemy turret built on the same UpgradeSpawner machinery as the player's cannon. Awake
 * loads the enemy's upgrade table from GameSettings by m_name and gives it fresh level data that
 * is never read from the save. Each frame it aims the barrel at the player's cannon and recomputes
 * launch velocity only when the angle changes. SetDifficulty sets the rate and speed levels and
 * the projectile mass. Awake also marks the turret's Brick to report its death, so destroying the
 * turret counts as a kill.
 */
using UnityEngine;

public class BulletSpawner : UpgradeSpawner
{
    /// <summary>
    /// Shared by all turrets and fetched together on the first Awake.
    /// </summary>
    protected static GameSettings s_settings;
    protected static GameController s_controller;

    public int m_difficulty = 1;

    private GameObject m_barrel;
    private Vector3 m_cannonPos;

    protected override void Awake()
    {
        if (s_settings == null)
        {
            s_settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
            s_controller = GameObject.Find("GameScripts").GetComponent<GameController>();
        }
        m_upgrades = s_settings.GetEnemy(m_name);	
        base.Awake();
        // The default angle points left, and Start replaces it with the real aim.
        m_spawnAngle = Mathf.PI;
        // Levels live in a new empty dictionary, so they come only from SetDifficulty and never
        // from the save.
        m_data = new GameSave.CannonSave();
        m_data.m_levels = new UnityDictionaryStringInt();        	
        m_barrel = transform.FindChild("Barrel").gameObject;
        m_cannonPos = s_controller.GetCannonPos();
        // Keeps the base spawner from mirroring the horizontal velocity, since the angle already
        // points at the target.
        m_flipXVelocity = false;
        GetComponent<Brick>().m_notifyOnDeath = true;
    }

    void Start()
    {
        Vector3 difference = m_cannonPos - transform.position;
        // Angle in radians from turret to cannon, converted to degrees for the barrel's Z
        // rotation.
        float angle = Mathf.Atan2(difference.y, difference.x);                
        m_barrel.transform.eulerAngles = new Vector3 (0, 0, angle * 180 / Mathf.PI);
        m_spawnAngle = angle;
        UpdateVelocity();

        GameUI.ConditionallyShowFTUE( GameUI.FTUE_TYPE.BULLET );
    }

    

    /// <summary>
    /// Empty on purpose so loading a save leaves the difficulty-based levels untouched.
    /// </summary>
    public override void LoadData(GameSave save)
    {
        //do nothing
    }

    protected override bool UpdateProperty(string name)
    {
        UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[name];
        bool updated = true;
        int level = GetUpgradeLevel(name);
        switch (upgrade.name)
        {
            case "rate":
                m_spawnFrequency = GetUpgradeValue(name);
                break;
            case "speed":
                m_spawnSpeed = GetUpgradeValue(name);
                UpdateVelocity();
                break;
            default:
                updated = base.UpdateProperty(name);
                break;
        }
        return updated;
    }
    void Update()
    {   
        Vector3 difference = m_cannonPos - transform.position;
        float angle = Mathf.Atan2(difference.y, difference.x);
        m_barrel.transform.eulerAngles = new Vector3 (0, 0, angle * 180 / Mathf.PI);
        // Exact float comparison; velocity is rebuilt only on frames where the aim actually moved.
        if (!object.Equals(m_spawnAngle, angle))
        {
            m_spawnAngle = angle;
            UpdateVelocity();
        }
    }

    public void SetDifficulty(int levelDifficulty)
    {
        m_difficulty = levelDifficulty;

        SetUpgradeLevel("rate", m_difficulty);
        SetUpgradeLevel("speed", m_difficulty);
        // Mass grows linearly with difficulty: 1 gives 0.5 and 3 gives 1.0.
        m_spawnMass = (m_difficulty + 1f) / 4f;
    }    
}
