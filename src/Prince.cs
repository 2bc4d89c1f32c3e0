using UnityEngine;

public class Prince : MonoBehaviour
{	
	private bool m_isLive = true;
	private float m_startHeight;
	
	private BoxCollider2D m_col;
	private Animator m_anim;
	
	private float m_lastVictory;
	private float m_tillNextVictoryCheck;
	private float m_timeFlying;
	void Awake() {
		m_anim = gameObject.GetComponent<Animator>();
		m_col = collider2D as BoxCollider2D;

		Brick brick = GetComponent<Brick>();
		if (brick != null) {
			brick.m_destructible = false;
			brick.m_useTexture = false;
			brick.m_hitSound = "Prince_Hit";
			brick.m_rageOnHit = 1;
		}
	}



	void Start ()
	{
		m_startHeight = m_col.transform.TransformPoint(m_col.center).y;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_isLive) {
			//If the players manages to move our prince downwards until half of the players height, the player wins.
			if (m_col.transform.TransformPoint(m_col.center).y <= m_startHeight / 2) {
				Die ();
			}
		}

		if (Time.timeScale > 0) {
			float velocitySqr = rigidbody2D.velocity.sqrMagnitude;
			if (velocitySqr > 4) {
				m_timeFlying += Time.deltaTime;
				if (m_timeFlying > 1) {
					AudioController.AttachSoundToObject(gameObject, "Prince_Scream", 0);
					RageController.AddRage(2);
					m_timeFlying = -5;
				}
				m_anim.SetBool("Defeated", true);

			} else if (velocitySqr > 1) {
				m_anim.SetBool("Defeated", !m_isLive);
				m_anim.SetTrigger("Scared");
			} else {
				m_timeFlying = 0;
				m_anim.SetBool("Defeated", !m_isLive);
			}
		}
	}

	void FixedUpdate() {
		if (Time.timeScale > 0) {
			if (rigidbody2D.velocity.sqrMagnitude < 1) {
				m_tillNextVictoryCheck += Time.fixedDeltaTime;
				//If we are still then this animation might play, it is a celebration animation.
				//We dont want to check each frame because then it would get called way too often
				if (m_tillNextVictoryCheck > 1) {
					m_tillNextVictoryCheck = 0;
					//we can celebrate at minimum every 10 seconds.
					if ((Random.value) < 0.0333 && Time.timeSinceLevelLoad > (m_lastVictory + 10)) {
						m_anim.SetTrigger("Victory");
						AudioController.AttachSoundToObject(gameObject, "Prince_Idle", 0);
						RageController.AddRage(2);
						m_lastVictory = Time.timeSinceLevelLoad;
					} else if ((Random.value) < 1 / 80d) {
						m_anim.SetTrigger("Blink");
					}
				}
			}
		}
	}

	public void Die() {
		m_isLive = false;
		//Notify the game controller that we won the round
		GameObject.Find("GameScripts").GetComponent<GameController>().WinLevel(transform.position);
		
		//Prince should be sad
		m_anim.SetBool ("Defeated", true);
	}

	public void OnWin() {
		m_anim.SetTrigger("Victory");
		AudioController.AttachSoundToObject(gameObject, "Prince_Idle", 0);
		RageController.AddRage(5);
		m_lastVictory = Time.timeSinceLevelLoad;
	}
}
