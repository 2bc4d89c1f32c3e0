/*
 * Drives a flying enemy with a looping sound and physics steering, and kills the player on
 * contact. Each physics step eases velocity toward m_desiredVelocity. It adds a strong
 * up-and-right push below m_accelHeight, plus a constant rightward push. It also applies an upward
 * force one unit above the centre, which tends to keep the bat upright.
 */
using UnityEngine;

public class CreepBat : MonoBehaviour
{
    private AudioSource m_effect;
    public bool m_dieFromCannonball = true;
    public Vector2 m_desiredVelocity = Vector2.zero;
    public float m_accelHeight = 8.5f;
    public bool m_isLive = true;

    private void Start () 
    {
        m_effect = AudioController.AttachSoundToObject(this.gameObject, "CreepBat");
        m_effect.loop = true;
        GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.CREEPBAT);

        gameObject.GetComponent<Brick>().m_notifyOnDeath = true;
	}

    void FixedUpdate()
    {
        if (m_desiredVelocity != Vector2.zero)
        {
            // Each step closes 3% of the gap to the desired velocity; a zero desired velocity
            // turns the easing off rather than stopping the bat.
            rigidbody2D.velocity = Vector2.Lerp(rigidbody2D.velocity, m_desiredVelocity, 0.03f);
        }

        if (transform.position.y < m_accelHeight)
        {
            // Forces are scaled by mass so the acceleration stays the same whatever the body's
            // mass.
            rigidbody2D.AddForce(new Vector2(4.5f, 15.0f) * rigidbody2D.mass);
        }
        rigidbody2D.AddForce(new Vector2(1.5f, 0) * rigidbody2D.mass);
        rigidbody2D.AddForceAtPosition(Vector2.up * 5.0f * rigidbody2D.mass, transform.TransformPoint(Vector2.up));
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (m_isLive)
        {
            if (col.gameObject.tag == "Player")
            {
                SmokeParticles.DeathEffect(transform.position, 3.0f, true);
                (Utils.SafeGetComponent<GameController>("GameScripts")).Die("Death by CreepBat!");
                // A kinematic body ignores the forces FixedUpdate keeps adding, so the bat stays
                // put after the kill.
                rigidbody2D.isKinematic = true;
            }
            else if (m_dieFromCannonball)
            {
                // Any other collision removes the bat when m_dieFromCannonball is set, whatever
                // the other object is.
                SmokeParticles.DeathEffect(transform.position, 0.5f, true);
                gameObject.SetActive(false);
            }
        }
    }
}
