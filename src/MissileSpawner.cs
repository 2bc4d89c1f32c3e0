using UnityEngine;

public class MissileSpawner : UpgradeSpawner
{
	// Static access to settings. Faster initialisation in game.
	protected static GameSettings s_settings = null;
	
	public float m_missileMassMultiplier = 2.0f;
	public int m_difficulty = 1;

	// Called by Unity on program start.
	protected override void Awake()
	{
		if (s_settings == null)
            s_settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
		m_upgrades = s_settings.GetEnemy (m_name);
		m_spawnAngle = Mathf.PI;
		
		m_data = new GameSave.CannonSave();
		m_data.m_levels = new UnityDictionaryStringInt();
		
		GetComponent<Brick>().m_notifyOnDeath = true;
		base.Awake ();
	}
	
	// Use this for initialization.
	void Start ()
	{
		GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.MISSILE);
	}
	
	public override void LoadData(GameSave save)
	{
		
	}
	
	protected override void Spawn(GameObject ball, Transform spawnTransform, bool manualShot)
	{
		//Set the mass of the missile from the settings
		m_spawnMass = rigidbody2D.mass * m_missileMassMultiplier;
		base.Spawn(ball, spawnTransform, manualShot);
		
		//Get missile on the Spawner and set its direction to where the player launched it.
		//Note: This is a part where the missile isnt pulled towards the player.
		ball.GetComponent<Bullet>().m_desiredVelocity = ball.rigidbody2D.velocity;
	}
	
	protected override bool UpdateProperty(string name)
	{
		UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[ name ];
		bool updated = true;
		
		int level = GetUpgradeLevel( name );
		
		switch (upgrade.name) {
		case "rate":
			m_spawnFrequency = GetUpgradeValue(name);
			break;
		case "speed":
			m_spawnSpeed = GetUpgradeValue(name);
			UpdateVelocity();
			break;
		case "mass":
			m_spawnMass = GetUpgradeValue(name);
			break;
		default:
			updated = base.UpdateProperty(name);
			break;
		}
		
		return updated;
	}

	#region Difficulty
	public void SetDifficulty(int levelDifficulty) {
		m_difficulty = levelDifficulty;
		SetUpgradeLevel("rate", m_difficulty);
		SetUpgradeLevel("speed", m_difficulty);
		SetUpgradeLevel("mass", m_difficulty);
		
		//Set the mass of this enemy the same way it is done in spawn.
		m_spawnMass = rigidbody2D.mass * m_missileMassMultiplier;
	}
	#endregion
}
