/*
 * Implements a breakable block whose strength and look come from GameSettings by difficulty.
 * SetDifficulty picks the brick type, derives mass and durability from difficulty and scale,
 * applies the type's sprites and sound, and may attach a special overlay. An overlay makes the
 * body kinematic and blocks ordinary damage until OnOverlayBreak is called. OnImpact subtracts
 * damage, flashes the hit sprite and restores it after FLASH_DELAY, and switches to the damaged
 * sprites below half durability. When durability runs out, Die waits DEATH_DELAY, raises OnBroken,
 * plays smoke, optionally reports the kill, and deactivates the object instead of destroying it.
 */
using UnityEngine;
using System.Collections;
using System;

public class Brick : MonoBehaviour {

	/// <summary>
	/// Shared by all bricks and fetched by whichever of Awake or SetDifficulty runs first.
	/// </summary>
	protected static GameSettings s_settings;

	
	public int m_difficultyModifier;
    public bool m_notifyOnDeath;
	public bool m_destructible = true;
	public float m_massFactor = 1f;
	public float m_durabilityFactor = 1f;
    public float m_rageOnHit;

    /// <summary>
    /// Null until SetDifficulty runs; OnEnable and OnImpact check for null before using it.
    /// </summary>
    protected GameSettings.BrickType m_type;
    protected SpriteRenderer m_sprite;
    protected Sprite m_currentSprite;

    public Sprite m_hitSprite;
    private HitSpriteSwitch[] m_hitChildren;

	public string m_hitSound;
	
	private const float DEATH_DELAY = .25f;
	private const float FLASH_DELAY = .1f;
	
	public float m_durability = 1f;
	/// <summary>
	/// Half of this value is the point where damaged sprites take over.
	/// </summary>
	protected float m_startingDurability = 1f;

	public bool m_useTexture = true;
	
	/// <summary>
	/// While true, ordinary impacts only play the block sound and cause no damage.
	/// </summary>
	private bool m_hasOverlay = false;
	private string m_overlayBlockSound;
	
    public event Action OnBroken;

	// Use this for initialization
	void Awake()
	{
		if (s_settings == null)
		{
			s_settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
		}
		
        m_sprite = gameObject.GetComponent<SpriteRenderer>();
        m_hitChildren = gameObject.GetComponentsInChildren<HitSpriteSwitch>();
        m_currentSprite = m_sprite.sprite;
	}

    void OnEnable()
    {
        // Dead bricks are deactivated rather than destroyed, so the type's sprite and hue are
        // applied again when the object is re-enabled.
        if (m_type != null && m_useTexture)
        {
            m_sprite.sprite = m_type.sprite;
            m_sprite.color = m_type.hue;
        }
    }
	
	public void SetDifficulty(int levelDifficulty)
	{
		if (s_settings == null)
		{
			s_settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
		}
		
		int difficulty = m_difficultyModifier + levelDifficulty;
		if (difficulty < 0)
		{
			difficulty = 0;
		}
        // Negative difficulty is clamped to 0, and a difficulty beyond the type table falls back
        // to the strongest brick.
        m_type = s_settings.getBrickData(difficulty);
        if (m_type == null)
        {
            m_type = s_settings.GetMaxBrick();
        }
		
        // With difficulty 3, a 1x1 scale and m_massFactor 1: 4^2.5 = 32, times 0.05 gives 1.6,
        // plus 1 gives 2.6, then halved gives a mass of 1.3.
        rigidbody2D.mass = (Mathf.Pow(difficulty + 1, 2.5f) * .05f + 1f) * transform.localScale.x * 
            transform.localScale.y * m_massFactor / 2;
		
		// The mass factor cancels out, so durability depends only on difficulty, scale and
		// m_durabilityFactor; the 1.3 mass above gives 1.3 × 20 = 26.
		m_startingDurability = m_durability = rigidbody2D.mass * m_durabilityFactor / m_massFactor * 2 * 10;

		if (m_useTexture)
		{
	        m_hitSound = m_type.hitSound;
	        m_hitSprite = m_type.hitSprite;
	        m_currentSprite = m_type.sprite;
            // Sets the type's sprite and hue again after a 0.05 second wait.
            StartCoroutine(updateSprite());

            // check for special; since we're overwriting the sprite here, just use the difficulty rather than what the spawner set
			CheckForSpecial(difficulty);
		}
	}

    private IEnumerator updateSprite()
    {
        yield return new WaitForSeconds(.05f);
        m_sprite.sprite = m_type.sprite;
        m_sprite.color = m_type.hue;
    }
	
	void OnDestroy()
	{
		// Bricks that died are already inactive, so this smoke plays only for a brick destroyed
		// while active.
		if (gameObject.activeSelf)
		{
			SmokeParticles.DeathEffect(transform.position, 1.5f);
		}
    }

	private void CheckForSpecial(int difficulty)
	{
		// An overlay already placed as a child takes precedence, and only the first one found is
		// used.
		for (int i = 0 ; i < transform.childCount ; i++)
		{
			SpecialOverlay special = transform.GetChild(i).GetComponent<SpecialOverlay>();
			if (special != null)
			{
				special.gameObject.SetActive(true);
				m_hasOverlay = true;
				rigidbody2D.isKinematic = true;
				m_overlayBlockSound = special.m_normalHitSound;
				break;
			}
		}
		
		if (!m_hasOverlay)
		{
			// If no child overlay exists, GameSettings may supply a random special for this
			// difficulty; a null result leaves the brick plain.
			GameSettings.SpecialSettings settings = s_settings.GetRandomSpecialType(difficulty);
			if (settings != null)
			{
				GameObject newSpecial = (GameObject)Instantiate(settings.specialOverlay);
				newSpecial.transform.parent = transform;
				// The overlay sits at the brick's centre with a small Z offset.
				newSpecial.transform.localPosition = new Vector3(0,0,-.01f);
				rigidbody2D.isKinematic = true;
				m_hasOverlay = true;
				m_overlayBlockSound = settings.blockedSound;
			}
		}
	}
	
	public void OnImpact(float damage, bool ignoreDurability = false)
	{
		// ignoreDurability passes through an overlay and kills the brick outright whatever the
		// damage.
		if (m_durability > 0 && (ignoreDurability || !m_hasOverlay))
		{
			if (m_hitSound != null)
			{
				AudioController.PlaySoundEffectAtLocation( transform.position, m_hitSound );
			}

            if (m_rageOnHit > 0)
            {
                // Adds a fixed 1 rage whenever m_rageOnHit is positive, whatever its size.
                RageController.AddRage(1f);
            }

			if (m_destructible)
			{
				m_durability -= damage;
				
				if (m_durability <= 0 || ignoreDurability)
				{
					// Setting durability to -1 makes later impacts fail the durability > 0 check,
					// so Die starts only once.
					m_durability = -1;
					StartCoroutine(Die());
				}
				
				if (m_type != null && m_useTexture)
				{
					// Once m_currentSprite is the damage sprite, this test fails, so the swap
					// happens only once.
					if (m_durability < m_startingDurability/2 && m_type.damageSprite != null && 
						m_currentSprite != m_type.damageSprite)
					{
						m_currentSprite = m_type.damageSprite;
						m_hitSprite = m_type.damageHitSprite;
					}
				}
				
				if (m_sprite != null)
				{
					// Shows the hit sprite now; OnHit puts m_currentSprite back after FLASH_DELAY.
					m_sprite.sprite = m_hitSprite;
				}
				
                if (m_hitChildren != null)
                {
                    foreach (HitSpriteSwitch hitChild in m_hitChildren)
                    {
                        if (hitChild != null)
                        {
                            // Child sprite switches are told whether the brick is below half
                            // durability.
                            hitChild.OnImpact(m_durability < m_startingDurability/2);
                        }
                    }
                }
				
				StartCoroutine(OnHit());
			}
		}
		else if (m_durability > 0 && m_hasOverlay)
		{
			// A live brick with an overlay only plays the overlay's block sound.
			AudioController.PlaySoundEffectAtLocation( transform.position, m_overlayBlockSound );
		}
	}
	
	private IEnumerator Die()
	{
		yield return new WaitForSeconds(DEATH_DELAY);


        if (OnBroken != null)
        {
            OnBroken();
        }
    	SmokeParticles.DeathEffect( transform.position, 1.5f);
        if (m_notifyOnDeath)
        {
            LevelEndController.OnEnemyKilled();
        }
		// Deactivating rather than destroying lets OnEnable restyle the brick if it is reused.
		gameObject.SetActive( false );
	}
	
	private IEnumerator OnHit()
	{
		yield return new WaitForSeconds(FLASH_DELAY);
		m_sprite.sprite = m_currentSprite;
	}

	public void OnOverlayBreak()
	{
		// Gives the brick back its physics and makes it damageable again.
		rigidbody2D.isKinematic = false;
		m_hasOverlay = false;
	}
}
