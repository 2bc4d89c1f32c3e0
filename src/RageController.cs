/*
 * Fills a rage meter through the static AddRage, which forwards to the instance registered in
 * Awake; reaching m_maxRage enables the button and the rotation tween. StartRaging turns the
 * cannon's waves of wrath on, spawns an animation under the main camera and runs WhileRaging,
 * which drains the meter to zero over m_rageTime and then switches it all off. Rage added
 * meanwhile is discarded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RageController : MonoBehaviour
{
	private static RageController s_instance;
	
	public UISlider m_slider;
	public UIButton m_button;
	public TweenRotation m_tween;
	
	private float m_rageAmount;
	private bool m_raging;
    private CannonController m_cannon;
	
	public float m_maxRage = 10;
	public float m_rageTime = 4;
	public string m_rageStartSound = "";
	public float m_endAnimTime = 0.5f;
	
	public GameObject m_rageAnimPrefab;
	private GameObject m_anim;

    public static void AddRage(float amount = 1)
    {
        s_instance.InternalAddRage(amount);
    }

    void Awake()
    {
        s_instance = this;
        m_button.isEnabled = false;
        UpdateSlider();
        m_cannon = GetComponent<CannonController>();
		m_tween.enabled = false;
    }

    private void InternalAddRage(float amount)
    {
        if (!m_raging)
        {
            m_rageAmount += amount;
            
            // Nothing clamps here, so the amount can pass m_maxRage; StartRaging trims it back to
            // the maximum.
            if (m_rageAmount >= m_maxRage)
			{
				m_tween.enabled = true;
                m_button.isEnabled = true;
			}
			
            UpdateSlider();
        }
    }

    public void StartRaging()
    {
        if (m_rageAmount >= m_maxRage)
        {
			AudioController.PlaySound(m_rageStartSound);
            m_rageAmount = m_maxRage;
            m_raging = true;
            m_cannon.ToggleWavesOfWrath(true);
			m_tween.enabled = false;
			m_tween.transform.localRotation = Quaternion.identity;
			
			StartAnim();
            StartCoroutine(WhileRaging());
        }
    }
    
    IEnumerator WhileRaging()
    {
        float timeElapsed = 0;
		
		bool animating = true;
        while (timeElapsed <= m_rageTime)
        {
            timeElapsed += Time.deltaTime;
			// Lerp clamps t to 0..1, so the last pass, where timeElapsed may exceed m_rageTime,
			// still lands on 0.
			m_rageAmount = Mathf.Lerp(m_maxRage, 0, timeElapsed / m_rageTime);
			UpdateSlider();
			
			// With m_rageTime 4 and m_endAnimTime 0.5 this fires on the first frame past 3.5 s,
			// and Destroy's 0.5 s delay removes the animation near the end of rage.
			if (animating && m_rageTime - timeElapsed < m_endAnimTime)
			{
				animating = false;
				EndAnim();
			}
            yield return new WaitForEndOfFrame();
        }
        
        m_cannon.ToggleWavesOfWrath(false);
        m_raging = false;
        m_rageAmount = 0;
        m_button.isEnabled = false;
    }
    
    private void UpdateSlider()
    {
        // The slider counts down: full rage gives 0, none gives 1, and 4 of m_maxRage 10 shows
        // 0.6.
        m_slider.value = 1 - m_rageAmount / m_maxRage;
    }
	
	private void StartAnim()
	{
		m_anim = (GameObject) Instantiate(m_rageAnimPrefab);
		m_anim.transform.parent = GameObject.Find("Main Camera").transform;
        m_anim.transform.localPosition = Vector3.zero;
	}
	
	private void EndAnim()
	{
		Destroy(m_anim, m_endAnimTime);
	}
}
