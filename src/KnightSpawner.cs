/*
 * Spawns knight enemies from a spawner whose fire rate and launch speed come from the enemy
 * upgrade table and are set by level difficulty, not by saved progress. Each launched knight is
 * released into free physics, laid flat and given the same difficulty. OnMistressDeath shrinks the
 * spawner away with smoke.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class KnightSpawner : UpgradeSpawner
{
	// Static access to settings. Faster initialisation in game.
	protected static GameSettings s_settings = null;
	
	public int m_difficulty = 1;

	// Called by Unity on program start.
	protected override void Awake()
	{
		if (s_settings == null)
            s_settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
		// Upgrade settings are looked up by this spawner's name and assigned before base.Awake is
		// called.
		m_upgrades = s_settings.GetEnemy (m_name);
		base.Awake ();
		
		m_spawnAngle = Mathf.PI;
		
		// Uses a fresh, empty level table instead of a saved one; LoadData is empty, so no save
		// ever replaces it.
		m_data = new GameSave.CannonSave();
		m_data.m_levels = new UnityDictionaryStringInt();
	}

	// Use this for initialization
	void Start () {
		GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.KNIGHT);
	}
	
	public override void LoadData(GameSave save)
	{

	}
	
	protected override bool UpdateProperty(string name)
	{
		UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[ name ];
		bool updated = true;
		
		int level = GetUpgradeLevel( name );
		
		// Switches on the upgrade's own name rather than the lookup key; any other name falls
		// through to the base class.
		switch (upgrade.name) {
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
	
	protected override void Spawn(GameObject ball, Transform spawnTransform, bool manualShot)
	{
		base.Spawn(ball, spawnTransform, manualShot);
		
		//The Knight is attached to the canon. We therefore push him a bit forward.
		ball.transform.Translate(0,0,-0.1f);
		
		Rigidbody2D body = ball.rigidbody2D;
		body.isKinematic = false;
		ball.collider2D.enabled = true;
		
		//After he has been launched we want him to be flat.
		ball.transform.rotation = Quaternion.identity;
		
		Brick brick = ball.GetComponent<Brick>();
		if (brick != null) {
			brick.SetDifficulty(m_difficulty);
		}
	}
	
	void Update ()
	{
	}

	/// <summary>
	/// Difficulty doubles as the upgrade level: difficulty 3 puts both rate and speed at level 3.
	/// </summary>
	public void SetDifficulty(int levelDifficulty) {
		m_difficulty = levelDifficulty;
		SetUpgradeLevel("rate", m_difficulty);
		SetUpgradeLevel("speed", m_difficulty);
	}

	public void OnMistressDeath() {
		StartCoroutine(ShrinkToDeath());
	}

	private IEnumerator ShrinkToDeath() {
		SmokeParticles.DeathEffect(transform.position, 1.5f, true);
		// Each frame closes 10% of the remaining scale, so starting from 1 it takes 66 frames to
		// pass 0.001. The speed therefore follows frame rate, not time.
		while (transform.localScale.x > 0.001f) {
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, .1f);
			yield return null;
		}
		SmokeParticles.DeathEffect(transform.position, 1.5f, true);
		gameObject.SetActive(false);     
	}
}
