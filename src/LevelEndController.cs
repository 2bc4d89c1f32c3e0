/*
 * Runs a level's end challenge: a survival timer, a kill count, or both, whichever is positive. On
 * the first clear the castle is replaced by a reward and a new kill goal. Once the challenge flag
 * is saved, reaching a goal wins the level. Kills arrive through a static forwarder to the live
 * instance.
 */
using UnityEngine;
using System.Collections;

public class LevelEndController : MonoBehaviour
{
	private const string SEEN_FLAG_PREFIX = "challenge_";
	private static LevelEndController s_currentInstance;
	
	/// <summary>
	/// A non-positive value turns a goal off, so the defaults of -1 leave both goals off.
	/// </summary>
	public float m_survivalTime = -1;
	public int m_enemyKillsNeeded = -1;
	
	private int m_kills;
	private float m_awakeTime;
	private UILabel m_timerLabel;
	private GameController m_controller;
	
	public GameObject m_castle;
	public GameObject m_reward;
	private GameSave m_save;
	
	// Use this for initialization
	void Start ()
	{
		m_save = Utils.SafeGetComponent<GameSave>("GameScripts");
		s_currentInstance = this;
		m_controller = Utils.SafeGetComponent<GameController>("GameScripts");
		m_timerLabel = m_controller.m_timerLabel;
		
		if (m_timerLabel != null) {
			m_timerLabel.gameObject.SetActive(m_survivalTime>0);
		}
		
		if (m_survivalTime > 0) {
			m_awakeTime = Time.timeSinceLevelLoad;
			StartCoroutine(WinAfterTime());
		}

		m_reward.SetActive(false);
		// If the challenge was already cleared, the castle shows at once. Otherwise it stays
		// hidden until the 5-second intro banner ends and OnStartHidden runs.
		if (m_save.HasSeenFlag(SEEN_FLAG_PREFIX + gameObject.name)) {
			m_castle.SetActive(true);
		}
		else {
			m_castle.SetActive(false);
			
			GameUI gameUI = Utils.SafeGetComponent<GameUI>("GameScripts");
			gameUI.ShowChallengeStart(m_survivalTime, m_enemyKillsNeeded, 5, OnStartHidden);
		}
		
		AudioController.playMusic("Challenge");
	}
	
	public void OnStartHidden()
	{
		m_castle.SetActive(true);
	}

	public static void OnEnemyKilled() {
		if (s_currentInstance != null) {
			s_currentInstance.OnEnemyKill();
		}
	}

	public void OnEnemyKill() {
		m_kills++;
		if (m_enemyKillsNeeded > 0 && m_kills >= m_enemyKillsNeeded) {
			OnWinLevel();
		}
	}

	private IEnumerator WinAfterTime() {
		while (Time.timeSinceLevelLoad < (m_awakeTime + m_survivalTime)) {
			if (m_timerLabel) {
				if (!m_timerLabel.gameObject.activeSelf) {
					m_timerLabel.gameObject.SetActive(true);
				}
				
				// For example, a 60 s survival goal with 15.3 s elapsed leaves 44.7, shown as
				// 00:44 by formatting a DateTime offset.
				float timeLeft = m_survivalTime - (Time.timeSinceLevelLoad - m_awakeTime);
				m_timerLabel.text = (new System.DateTime().AddSeconds(timeLeft)).ToString("mm:ss");
			}
			yield return new WaitForSeconds(0.1f);
		}
		OnWinLevel();
	}

	void OnDestroy() {
		StopAllCoroutines();
		// Cleared so that OnEnemyKilled stops forwarding to a destroyed instance.
		s_currentInstance = null;
		if (m_timerLabel != null) {
			m_timerLabel.gameObject.SetActive(false);
		}
	}

	private void OnWinLevel() {
		// Stops the survival timer so it cannot call this a second time.
		StopAllCoroutines();
		if (m_save.HasSeenFlag(SEEN_FLAG_PREFIX + gameObject.name)) {
			m_controller.WinLevel(transform.position);
		}
		else {
			m_kills = 0;
			m_enemyKillsNeeded = -1;
			m_reward.SetActive(true);
			Destroy(m_castle);
			
			m_timerLabel.gameObject.SetActive(false);
			// Second phase: the new kill goal equals the reward's child count, so 3 children need
			// 3 more kills. With the flag now saved, that win calls WinLevel.
			m_enemyKillsNeeded = m_reward.transform.childCount;
			m_survivalTime = -1;
			m_save.SetSeenFlag(SEEN_FLAG_PREFIX + gameObject.name, true);

			Utils.SafeGetComponent<GameUI>("GameScripts").ShowChallengeWin(4f);
		}
	}
}
