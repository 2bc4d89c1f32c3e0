/*
 * Runs an enemy projectile: an optional looping idle sound, gradual steering toward a set
 * velocity, and collision handling. Hitting the "Player" tag plays an explosion or smoke, ends the
 * game through GameController.Die and removes the bullet after a short delay. Hitting
 * "AttackRegion" plays the same effects without the death. Any other contact removes the bullet at
 * once when m_dieFromCannonball is set, or else plays a hit sound for firm impacts.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour {

    public bool m_explodeOnImpact;
    public string m_hitSound;
    public string m_explodeSound;
    public string m_idleSound;
    public bool m_dieFromCannonball = true;    
    /// <summary>
    /// Zero disables steering, and the physics then moves the bullet freely.
    /// </summary>
    public Vector2 m_desiredVelocity = Vector2.zero;


    private void Start()
    {
        if (m_idleSound != null && m_idleSound != string.Empty)
        {
            // Attaches the idle clip to this object, then sets it to loop and starts it.
            AudioController.AttachSoundToObject(gameObject, m_idleSound);
            gameObject.audio.loop = true;
            gameObject.audio.Play();
        }
    }


    void OnEnable()
    {
        // Restarts sound when a pooled bullet is re-enabled; on the first enable Start has not yet
        // attached a source.
        if (gameObject.audio)
        {
            gameObject.audio.Play();
        }
    }

    void FixedUpdate()
    {
        if (m_desiredVelocity != Vector2.zero)
        {
            // Closes 2% of the gap each physics step, so from rest toward (10, 0) the first step
            // gives (0.2, 0).
            rigidbody2D.velocity = Vector2.Lerp(rigidbody2D.velocity, m_desiredVelocity, .02f);
        }
    }


	
	void OnCollisionEnter2D(Collision2D col )
    {
		if (col.gameObject.tag == "Player")
		{
            if (m_explodeOnImpact)
            {
                ExplosionEffect.DeathEffect(col.contacts[0].point);
            }
            else
            {
                SmokeParticles.DeathEffect(transform.position, 1.5f);
            }
            StartCoroutine(OnExploded());
			Utils.SafeGetComponent<GameController>("GameScripts").Die("Death by Bullet!");
		}
        else if (col.gameObject.tag == "AttackRegion")
        {
            if (m_explodeOnImpact)
            {
                ExplosionEffect.DeathEffect(col.contacts[0].point);
            }
            else
            {
                SmokeParticles.DeathEffect(transform.position, 1.5f);
            }
            StartCoroutine(OnExploded());
        }
        else if (m_dieFromCannonball)
        {
            SmokeParticles.DeathEffect(transform.position, 0.5f);
            gameObject.SetActive(false);
        }
        else if (m_hitSound != null && m_hitSound != string.Empty
            && Mathf.Abs(Vector2.Dot(col.contacts[0].normal, col.relativeVelocity)) > 1)
        {
            AudioController.PlaySoundEffectAtLocation(transform.position,m_hitSound);
        }
    }
    private IEnumerator OnExploded()
    {
        if (m_explodeSound != null && m_explodeSound != string.Empty)
        {
            AudioController.PlaySoundEffectAtLocation(transform.position, m_explodeSound);
        }
        // The explode sound plays first, and the bullet is deactivated 0.05 seconds later.
        yield return new WaitForSeconds(0.05f);
        gameObject.SetActive(false);
        
    }
}
