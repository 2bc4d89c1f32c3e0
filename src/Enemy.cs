/*
 * Drives a walking enemy that pushes toward positive x, stops to attack on touching a "Player"
 * trigger, and dies when a projectile hits it fast enough. OnEnable picks the day or night variant
 * (collider, visuals, animator, speed and sound suffix) and resets state, so re-enabling the
 * object after OnKilledCoroutine hides it starts the enemy fresh. A single AudioSource plays the
 * walk, attack and death sounds by swapping clips.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour {

	private float m_speed = 2;
	public float m_nightSpeed = 2;
	public float m_daySpeed = 2;

	public float m_nightAttackX = 6.6f;
	public float m_dayAttackX = 10;
	private Animator m_anim;

	private bool m_dying;
	private bool m_dead;
	private bool m_attacking;
	
	public GameObject m_deathEffect;
	
	private float m_attackX;
	public BoxCollider2D m_nightBox;
	public BoxCollider2D m_dayBox;
	
	public GameObject m_nightObject;
	public GameObject m_dayObject;
	private string m_soundSuffix;
	
	public string m_attackSoundPrefix = "Knight_Attack";
	public string m_deathSoundPrefix = "Knight_Death";
	public string m_walkingSoundPrefix = "Knight_Walk";

	private AudioSource m_walkingSound;
	void Start () {
		// On first activation OnEnable runs before Start, so the suffix is already chosen here and
		// the source does not yet exist there. On later activations OnEnable reconfigures this
		// source.
		m_walkingSound = AudioController.AttachSoundToObject(gameObject, m_walkingSoundPrefix + m_soundSuffix, 0);
		if(m_walkingSound != null) {
			m_walkingSound.loop = true;
		}
	}
	
	void OnEnable() {
		m_attacking = false;
		rigidbody2D.isKinematic = false;
		m_dead = false;
		if(TimeOfDay.IsDay) {
			m_nightBox.enabled = false;
			m_nightObject.SetActive(false);
			m_dayBox.enabled = true;
			m_dayObject.SetActive(true);
			m_attackX = m_dayAttackX;
			m_anim = m_dayObject.GetComponent<Animator>();
			m_speed = m_daySpeed;
			m_soundSuffix = "_Day";
		} else {
			m_nightBox.enabled = true;
			m_nightObject.SetActive(true);
			m_dayBox.enabled = false;
			m_dayObject.SetActive(false);
			m_attackX = m_nightAttackX;
		    m_speed = m_nightSpeed;
			m_anim = Utils.SafeGetChildComponent<Animator>(transform, "Animation");

			m_anim = m_nightObject.GetComponent<Animator>();
			m_soundSuffix = "_Night";
		}
		if(m_walkingSound != null) {
			AudioController.SetupSoundOnSource(m_walkingSound, m_walkingSoundPrefix + m_soundSuffix);
			m_walkingSound.Play();
			m_walkingSound.loop = true;
		}
	}
	
	void FixedUpdate() {
		if(!m_dead && !m_attacking) {
			if(rigidbody2D.velocity.x < m_speed) {
				// A force of mass × 10 gives the same acceleration of 10 units/s² for any mass. It
				// is applied on each physics step while the x speed is below m_speed.
				rigidbody2D.AddForce(new Vector2(rigidbody2D.mass * 10, 0));
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D col) {
		if(col.gameObject.tag == "Player") {
			m_attacking = true;
			m_anim.SetBool("Attack", true);
			rigidbody2D.velocity = Vector2.zero;
		}
	}
	
	void OnCollisionEnter2D(Collision2D col) {
		if(!m_dead && col.gameObject.tag == "Projectile") {
			// A squared relative speed above 64 means a speed above 8 units/s, compared without a
			// square root.
			if(col.relativeVelocity.sqrMagnitude > 64) {
				Die ();
			}
		} else if(!m_dead && col.gameObject.tag == "AttackRegion") {
			if(m_anim != null) {
				m_anim.SetBool("Attack", true);
			}
		}
	}
	
	protected void Die() {
		if(m_anim != null) {
			if(m_walkingSound != null) {
				m_walkingSound.Pause();
				AudioController.SetupSoundOnSource(m_walkingSound, m_deathSoundPrefix + m_soundSuffix);
				m_walkingSound.loop = false;
				m_walkingSound.Play();
			}
			m_anim.SetBool("Attack", false);
			m_attacking = false;
			m_anim.SetTrigger("Die");
			m_dead = true;
			// Becoming kinematic and losing both colliders stops further physics reactions, so the
			// kill is counted once.
			rigidbody2D.isKinematic = true;
			m_nightBox.enabled = false;
			m_dayBox.enabled = false;
			if(m_deathEffect != null) {
				Instantiate(m_deathEffect, transform.position, Quaternion.identity);
			}
			LevelEndController.OnEnemyKilled();
		}
	}

	public void OnAttack() {
		StartCoroutine(OnAttackCoroutine());
	}
	protected IEnumerator OnAttackCoroutine() {
		yield return new WaitForEndOfFrame();
		if(m_walkingSound != null) {
			AudioController.SetupSoundOnSource(m_walkingSound, m_attackSoundPrefix + m_soundSuffix);
			m_walkingSound.Play();
			m_walkingSound.loop = false;
		}
		m_attacking = false;
		
		// Runs after the frame ends and then ends the game with this message.
		GameObject.Find("GameScripts").GetComponent<GameController>().Die("You have been slain by a Knight!");
	}

	public void OnKilled() {
		// Only a dead enemy is cleared away, and deactivating it later lets OnEnable reset it.
		if(m_dead) {
		    StartCoroutine(OnKilledCoroutine());
		}
	}
	protected IEnumerator OnKilledCoroutine() {
		SmokeParticles.DeathEffect(transform.position - new Vector3(6,1,0), 1.5f, true);
		yield return new WaitForEndOfFrame();
		if(m_anim != null) {
			m_anim.SetBool("Attack", false);
			
		}

		gameObject.SetActive(false);
	}
}
