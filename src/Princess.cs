/*
 * Drives the princess's Animator directly from script. Update reads TimeOfDay.DayTime each frame,
 * maps it to a wake, doze or sleep state, and sometimes plays a random victory yell while awake.
 * The SleepState setter writes the Sleep and Doze bools only when the state changes. A coroutine
 * started in Start switches a "Crazy" flag every 10 to 29 seconds. The public methods fire one-off
 * animation triggers for game events.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles princess animation by calling the appropriate animations directly.
/// </summary>
public class Princess : MonoBehaviour {

	public float m_wakeTime;
	public float m_dozeTime;
	public float m_sleepTime;
	
	private enum SleepStates
	{
		WAKE,
		DOZE,
		SLEEP
	} 
	private Animator m_animator;
	private bool m_crazy;

	private SleepStates m_sleep = SleepStates.WAKE;
	/// <summary>
	/// The animator is written only on a real change, so assigning the same state every frame does
	/// nothing; WAKE clears both bools, DOZE sets Doze, and SLEEP sets both.
	/// </summary>
	private SleepStates SleepState
	{
		get { return m_sleep; }
		set
		{
			if (value != m_sleep)
			{
				m_sleep = value;
				switch (m_sleep)
				{
					case SleepStates.WAKE:
						m_animator.SetBool("Sleep",false);
						m_animator.SetBool("Doze",false);
						break;
					case SleepStates.DOZE:
						m_animator.SetBool("Sleep",false);
						m_animator.SetBool("Doze",true);
						break;
					case SleepStates.SLEEP:
						m_animator.SetBool("Sleep",true);
						m_animator.SetBool("Doze",true);
						break;
				}	
			}
		}
	}

	// Use this for initialization
	void Start () {
		m_animator = GetComponent<Animator>();	
		StartCoroutine(CrazyTimer());		
	}
	
	private IEnumerator CrazyTimer()
	{
		while (gameObject != null)
		{
			// The int overload of Random.Range excludes its maximum, so the wait is 10 to 29 whole
			// seconds.
			yield return new WaitForSeconds(Random.Range(10,30));
			
			// Crazy turns on only from the idle state and otherwise turns off, so it never stays
			// on past one wait.
			if (!m_crazy && m_animator.GetCurrentAnimatorStateInfo(0).IsName("Princess_Idle"))
			{
				m_crazy = true;
			}
			else
			{
				m_crazy = false;
			}
			m_animator.SetBool("Crazy",m_crazy);
		}
	}

	void Update()
	{
		//check time 
		if (TimeOfDay.DayTime > m_wakeTime || TimeOfDay.DayTime < m_dozeTime)
		{
			// The ranges suit dozeTime < sleepTime < wakeTime; with 10, 12 and 20, a DayTime of 11
			// dozes, 15 sleeps, and 5 or 22 wakes.
			SleepState = SleepStates.WAKE;
		}
		else if (TimeOfDay.DayTime > m_sleepTime)
		{
			SleepState = SleepStates.SLEEP;
		}
		else
		{
			SleepState = SleepStates.DOZE;
		}
		
		// A 0.0001 chance per frame averages about one yell every 167 seconds at 60 fps; a zero
		// timeScale, as when paused, blocks it.
		if (SleepState == SleepStates.WAKE && Time.timeScale > 0 && Random.value < 0.0001)
		{
			m_animator.SetTrigger("Victory");
			AudioController.PlaySoundEffectAtLocation(transform.position,"Princess_Yell");
		}
	}
	
	public void Doze()
	{
		m_animator.SetBool("Dozing",true);
	}


	public void Sleep()
	{
		m_animator.SetTrigger("ToggleSleep");
		m_animator.SetBool("Dozing",false);
	}

	public void Wakeup()
	{
		m_animator.SetTrigger("ToggleSleep");
	}
	
	public void Defeated()
	{
		m_animator.SetTrigger("Defeat");
	}
	
	public void Victory()
	{
		m_animator.SetTrigger("Victory");
		AudioController.PlaySoundEffectAtLocation(transform.position,"Princess_Yell");
	}
	
	public void Idle()
	{
		// m_animator is set in Start, so calls that come earlier do nothing.
		if (m_animator)
		{
			// After a defeat the animator is reset; otherwise an awake princess yells, and a
			// sleeping one is left alone.
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Princess_Defeat"))
			{
				m_animator.SetTrigger("Reset");
			}
			else if (SleepState == SleepStates.WAKE)
			{
				AudioController.PlaySoundEffectAtLocation(transform.position,"Princess_Yell");
				m_animator.SetTrigger("Victory");
			}
		}
	}
}
