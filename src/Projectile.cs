using UnityEngine;
using System.Collections;

// The base type for all projectiles.  A bunch of default functions all projectiles will need.
public class Projectile : MonoBehaviour
{
    public Sprite   m_hitSprite;    // Sprite that shows that the ice ball hit something.
    private Sprite  m_normalSprite; // Sprite that shows the normal ice ball.
    private SpriteRenderer  m_sprite;   // SpriteRenderer to switch between showing the normal ice ball and the hitSprite.
    private bool    m_showingHit;   // Used to make sure we don't replay the hit sprite animation if we are already showing the hit sprite.
    public float m_lifetime     = 10.0f;    // How long to live before removing the projectile from the game.
    public float m_postHitLifetime = 1.5f;  // How long to live after impacting a block before removing the projectile from the game.

    public string m_type                    = "normal"; // The type of the projectile. Either "normal" or "special".
    private float m_timeStopped         = 0.0f;	// how long the projectile has been stopped
    public bool m_ignoreDurability      = false;    // Should this projectile ignore durabilty when hitting bricks?
    public bool m_explodeOnImpact   = false;    // Should this projectile explode on impact (instead of hiding)
    public string m_explodeSound;    // What sound to play if it is exploding on impact (explodeOnImpact must also be true for this to be used)

    // Use this for initialization
    void Start()
    {
        m_sprite    = GetComponent<SpriteRenderer>();
        m_normalSprite = m_sprite.sprite;
    }
	void Update()
	{
		// if the projectile has slowed to a complete stop then deactivate it
		if(rigidbody2D.velocity.sqrMagnitude < 0.5f)
		{
			m_timeStopped += Time.deltaTime;
			// only stop checking if it is still stopped after a small delay
			if (m_timeStopped > 0.25f)
			{
				CancelInvoke();
				hide();
			}
		}
		// otherwise reset the timer (for bouncing balls and such)
		else
			m_timeStopped = 0.0f;
	}
    // When we tell this projectile to go away we play a particle effect to make it look nice too.
    void hide()
    {
        gameObject.SetActive(false);
        SmokeParticles.DeathEffect(transform.position, 0.5f, false);
    }

    // After enabling, start the hide procedure
    void OnEnable()
    {
        CancelInvoke();
        Invoke("hide", m_lifetime);
    }
    
    // Cancel any pending hide invocation before disabling
    void OnDisable()
    {
        CancelInvoke();
        if (m_showingHit)
        {
            m_showingHit = false;
            m_sprite.sprite = m_normalSprite;
        }
    }
	
	void OnCollisionEnter2D(Collision2D col) 
	{
        if (col.contacts.Length > 0)
        {
            // Figure out how hard we hit something.
            float impactForce = 
                    Mathf.Abs(Vector2.Dot(col.contacts[0].normal, col.relativeVelocity));

            // React only if this was a solid collision
            if (impactForce > 1.0f)
            {
                // If we have a hit sprite and we aren't showing it yet, show it and switch back after a short delay.
                if (!m_showingHit && m_hitSprite)
                {
                    m_showingHit = true;

                    if (m_sprite != null)
                    {
                        m_sprite.sprite = m_hitSprite;
                    }
                    StartCoroutine( OnHitEnd() );
                }

                CheckBrickImpact(col, impactForce);
			}
            else if( m_ignoreDurability )
            {
                CheckBrickImpact(col, impactForce);
            }
		}
	}

    void CheckBrickImpact(Collision2D col, float impactForce)
    {
        Brick brick = col.gameObject.GetComponent<Brick>();
        if (brick != null)
        {
            CancelInvoke();

            if (m_explodeOnImpact && brick.m_destructible && brick.m_durability > 0.0f)
            {
                ExplosionEffect.DeathEffect(col.contacts[0].point);
                AudioController.PlaySoundEffectAtLocation(transform.position, m_explodeSound);
                hide();
            }
            else
            {
                // Projectiles usually hide after impact, but give it a little more life for a visual effect.
                Invoke("hide", m_postHitLifetime);
            }

            // If we hit a brick we should let the brick know.
            brick.OnImpact(impactForce * gameObject.rigidbody2D.mass, m_ignoreDurability);
        }
    }

    // Delay before hiding the hit sprite and showing the real sprite.
    IEnumerator OnHitEnd()
    {
        yield return new WaitForSeconds(0.1f);
        m_showingHit = false;
        m_sprite.sprite = m_normalSprite;
    }
}
