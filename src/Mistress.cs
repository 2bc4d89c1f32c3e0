/*
 * Watches a captive figure's collider height and speed each frame to drive its animator and
 * yelling, and decides when it is defeated. Defeat comes once the collider centre falls to half
 * its starting height. On defeat it grants a chest at its position and, if no other live figure
 * remains, tells the spawners gathered on enable to stop. It then destroys itself with a smoke
 * effect one second later.
 */
using UnityEngine;
using System.Collections;

public class Mistress : MonoBehaviour
{
    float m_startHeight;
    BoxCollider2D m_col;

    Animator m_anim;

    public KnightSpawner[] m_spawners;

    private float m_timeFlying;

    private bool m_isLive = true;



    void Awake() {
        m_anim = gameObject.GetComponent<Animator>();
        m_col = collider2D as BoxCollider2D;

        Brick brick = GetComponent<Brick>();
        if ( brick != null ) {
            brick.m_destructible = false;
            brick.m_useTexture = false;

            brick.m_hitSound = "Mistress_Hit";
        }
    }

    void Start() {
        // The world-space collider centre height is recorded once here. For example, a starting
        // height of 4 means defeat comes once the centre drops to 2 or lower.
        m_startHeight = m_col.transform.TransformPoint(m_col.center).y;
    }

    void OnEnable() {
        // Spawners are gathered on every enable, and the summoning animation plays only if at
        // least one exists.
        m_spawners = FindObjectsOfType<KnightSpawner>();

        if ( m_spawners != null && m_spawners.Length > 0 ) {
            m_anim.SetBool( "Summoning", true );
        }
    }


    // Update is called once per frame
    void Update() {
        if ( m_isLive ) {
            float col_y = m_col.transform.TransformPoint(m_col.center).y;
            if ( col_y <= m_startHeight/2 ) {
                OnDefeat();
            }
        }

        // The squared speed is compared here, so above 4 means faster than 2 units per second.
        // Speeds between 1 and 2 keep the flying timer as it is.
        float vel = rigidbody2D.velocity.sqrMagnitude;
        if ( vel > 4 ) {
            m_timeFlying += Time.deltaTime;
            if ( m_timeFlying > 1 ) {
                AudioController.AttachSoundToObject( gameObject, "Mistress_Yell", 0f );
                // Setting the timer to -5 means the next yell needs six more seconds of fast
                // flight.
                m_timeFlying = -5;
            }

            m_anim.SetBool( "Defeat", true );
        }
        else {
            if ( vel < 1 ) {
                m_timeFlying = 0;
            }
            m_anim.SetBool( "Defeat", false );
        }

        // This is a per-frame chance, so the blink rate depends on frame rate: about 0.75 per
        // second at 60 fps.
        if ( Random.value < 0.0125 ) {
            m_anim.SetTrigger( "Blink" );
        }

        if ( Random.value < 0.001 ) {
            m_anim.SetTrigger( "Victory" );
        }
    }

    public void OnDefeat( ) {
        m_isLive = false;
        GameObject.Find( "GameScripts" ).GetComponent<GameController>().GrantChestReward( transform.position );

        Mistress[] objects = FindObjectsOfType<Mistress>();
        if ( m_spawners != null && m_spawners.Length > 0 ) {
            bool have_another_mistress = false;
            foreach ( Mistress m in objects) {
                // This instance was already marked not live above, so only other figures count
                // here.
                if ( m.m_isLive ) {
                    have_another_mistress = true;
                    break;
                }
            }

            if ( !have_another_mistress ) {
                foreach ( KnightSpawner k in m_spawners) {
                    if ( k != null )
                        k.OnMistressDeath();
                }
            }
        }

        m_anim.SetBool("Defeat", true);

        StartCoroutine(OnDefeatEnd());
    }

    public void OnWin() {
        m_anim.SetTrigger("Victory");
    }

    IEnumerator OnDefeatEnd() {
        yield return new WaitForSeconds(1.0f);

        SmokeParticles.DeathEffect(transform.position, 1.5f, true);
        Destroy(gameObject);
    }
}
