/*
 * Runs the player's cannon on top of the UpgradeSpawner base, turning bought upgrade levels into
 * spawn settings, drawing an aim preview and handling a timed boost. IncreaseSpeed, IncreaseSize,
 * IncreaseRate and IncreaseIncome raise one level each through IncreaseProp. UpdateProperty maps
 * each upgrade key to the spawn fields, or to the shared BonusManager for income.
 * ToggleWavesOfWrath multiplies the spawn fields directly and sets a flag that makes
 * UpdateProperty leave rate, size and speed alone. Turning the boost off rebuilds every field from
 * the stored levels. Any change to launch velocity or barrel angle is followed by UpdateTrajectory
 * so the preview line stays in step.
 */
using UnityEngine;

public class BaseCannon : UpgradeSpawner
{
    /// <summary>
    /// One instance is shared by every cannon; the first Awake to run fetches it from the
    /// "GameScripts" object.
    /// </summary>
    static BonusManager s_bonusManager;

    public GameObject m_barrel;

 	/// <summary>
 	/// Barrel angle limits in radians; ChangeAngle interpolates between them with a 0..1 value.
 	/// </summary>
 	public float m_minAngle = -0.1963495f;
 	public float m_maxAngle = 1.569226f;
 	/// <summary>
 	/// Projectile scale range; the size branch of UpdateProperty interpolates it by upgrade level.
 	/// </summary>
 	public float m_minScale = 0.5f;
 	public float m_maxScale = 1f;

    /// <summary>
    /// These keys index m_settingsDictionary and select the cases in UpdateProperty.
    /// </summary>
    public const string PROP_RATE = "rate";
    public const string PROP_SIZE = "size";
    public const string PROP_SPEED = "speed";
    public const string PROP_INCOME = "income";
	
    /// <summary>
    /// While true, UpdateProperty leaves rate, size and speed as the boost set them, so an upgrade
    /// bought mid-boost is applied only when the boost ends.
    /// </summary>
    private bool m_wavesOfWrathActive = false;
    protected LineRenderer m_lineRenderer;

    protected override void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        if (s_bonusManager == null)
        {
            s_bonusManager = Utils.SafeGetComponent<BonusManager>("GameScripts");
        }
        base.Awake();
    }

    public override void LoadData(GameSave save)
    {
        base.LoadData(save);
        // Loaded levels can change launch speed, so the preview is redrawn to match.
        UpdateTrajectory();
    }

    protected override bool UpdateProperty(string name)
    {
        // The dictionary indexer throws for an unknown key, so the default branch only ever sees
        // names that have settings.
        UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[name];
        bool updated = true;
        int level = GetUpgradeLevel(name);
        switch (name)
        {
            case PROP_RATE:
                if (!m_wavesOfWrathActive)
                {
                    m_spawnFrequency = GetUpgradeValue(PROP_RATE);
                } break;
            case PROP_SIZE:
                if (!m_wavesOfWrathActive)
                {
                    m_spawnMass = GetUpgradeValue(PROP_SIZE);
                    // 1f forces float division; with the default 0.5..1 range, level 3 of maxLevel
                    // 6 gives t = 0.5 and a scale of 0.75.
                    float scale = Mathf.Lerp(m_minScale, m_maxScale, 1f * level / upgrade.maxLevel);
                    m_spawnScale.Set(scale, scale, scale);
                } break;
            case PROP_SPEED:
                if (!m_wavesOfWrathActive)
                {
                    m_spawnSpeed = GetUpgradeValue(PROP_SPEED);
                    UpdateVelocity();
                } break;
            case PROP_INCOME:
                // Applied even during the boost; it stores the new factor and then restarts the
                // cannon bonus timer in BonusManager.
                s_bonusManager.SetCannonBonusFactor(GetUpgradeValue(PROP_INCOME));
                s_bonusManager.AddBonus(BonusManager.CANNON_BONUS);
                break;
            default:
                updated = base.UpdateProperty(name);
                break;
        }
        return updated;
    }

    /// <summary>
    /// Fraction of the way to max level for UI sliders, e.g. level 2 of 4 gives 0.5.
    /// </summary>
    public float GetSliderLevel(string name)
    {
        UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[name];
        return 1f * GetUpgradeLevel(name) / upgrade.maxLevel;
    }
    /// <summary>
    /// Returns -1 once the upgrade is at maxLevel, as a "nothing to buy" marker.
    /// </summary>
    public int GetUpgradeCost(string name)
    {
        UpgradeSpawner.UpgradeSettings upgrade = m_settingsDictionary[name];
        int level = GetUpgradeLevel(name);
        if (level < upgrade.maxLevel)
        {
            return CalcCost(upgrade, level);
        }
        return -1;
    }

    public override void SpawnManual(GameObject prefab)
    {
        // One ball per spawn point, each from its own Instantiate call.
        foreach (Transform transform in m_spawnTransforms)
        {
            GameObject ball = (GameObject)Instantiate(prefab);
            Spawn(ball, transform, true);

            // Hack
            if (ball.transform.localScale.x < 0.5f)
            {
                ball.transform.localScale = Vector3.one * 0.5f;
            }
        }		
    }
	
	public void ChangeAngle(float value)
	{
		// Value 0 gives m_minAngle and 1 gives m_maxAngle; the radians become negated degrees for
		// the Z rotation, so 0.5 gives about 0.686 rad, a Z rotation of about -39.3 degrees.
		float angle = Mathf.Lerp(m_minAngle,m_maxAngle,value);
		m_barrel.transform.localRotation = Quaternion.Euler(0,0,-angle * 180/Mathf.PI);
        UpdateTrajectory();
	}

    protected void IncreaseProp(string name)
    {
        // The upgrade goes ahead only while the next level does not pass maxLevel, so calls at max
        // level do nothing.
        int level = GetUpgradeLevel(name) + 1;
        if (m_settingsDictionary[name].maxLevel >= level)
        {
            UpgradeProperty(name);
        }
    }

    public void IncreaseSpeed(GameObject go)
    {
    	// Speed is the one upgrade here that changes the launch arc, so only this path redraws the
    	// preview.
    	IncreaseProp(PROP_SPEED);
        UpdateTrajectory();
    }

    public void IncreaseSize(GameObject go)
    {
    	IncreaseProp(PROP_SIZE);
    }

    public void IncreaseRate(GameObject go)
    {
    	IncreaseProp(PROP_RATE);
    }
    public void IncreaseIncome(GameObject go)
    {
        IncreaseProp(PROP_INCOME);
    }
    
    public void UpdateTrajectory()
    {
		// The preview uses only the first spawn point; turning aim assist off hides the line
		// instead of clearing its points.
		if (GameUI.AIM_ASSIST)
		{
	        Transform arcTransform = m_spawnTransforms[0];
	        m_lineRenderer.enabled = true;
	        // calculate points
	        LineRenderer line = m_lineRenderer;
	        Vector3 point = arcTransform.position;
	        Vector3 vel = arcTransform.rotation * m_spawnVelocity;
	        Vector3 acc = Physics2D.gravity;
	        float dt = 1f;
	    	int n = 50;
	    	// dt is 1/|velocity|, so each step moves about one world unit along the path at
	    	// launch; at speed 10, dt is 0.1.
	    	dt /= vel.magnitude;
	        line.SetVertexCount (n);
	
	        for (int i = 0; i < n; i++)
	        {
	            line.SetPosition (i, point);
	            // Constant-acceleration step; position is advanced with the velocity from the
	            // start of the step before gravity updates that velocity.
	            point += vel * dt + .5f * acc * dt * dt;
	            vel += (Vector3)acc * dt;
	        }
		}
		else if (m_lineRenderer.enabled)
		{
			m_lineRenderer.enabled = false;
		}
    }
    public void ToggleWavesOfWrath(bool enabled = false)
    {
        m_wavesOfWrathActive = enabled;
        if (m_wavesOfWrathActive)
        {
            // Spawn frequency is capped at 0.1, mass x4 and speed x1.1, and scale x1.5 capped at
            // 1, so 0.5 becomes 0.75 and 0.8 becomes 1.
            m_spawnFrequency = Mathf.Min(0.1f, m_spawnFrequency);
            m_spawnMass = m_spawnMass * 4f;
            m_spawnSpeed = m_spawnSpeed * 1.1f;
            float x = Mathf.Min(m_spawnScale.x * 1.5f,1f);
            m_spawnScale.Set(x,x,x);
            // Resets the next spawn time to the current level time.
            m_nextSpawnTime = Time.timeSinceLevelLoad;
            UpdateVelocity();
            UpdateTrajectory();
        }
        else
        {
            // With the flag now false, each upgrade is recomputed from its level, which undoes the
            // multipliers; the income case also restarts the cannon bonus timer.
            foreach (UpgradeSpawner.UpgradeSettings setting in m_upgrades)
            {
                UpdateProperty(setting.name);
            }
        }
    }
}
