/*
 * Each frame, tints the sprite with the gradient colour sampled at TimeOfDay.halfDayTime, so its
 * colour follows the in-game time.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TimeBasedGradient : MonoBehaviour {
    public Gradient m_colorGradient;

    private SpriteRenderer m_sprite;

    void Awake()
    {
        m_sprite = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update() 
    {
        m_sprite.color = m_colorGradient.Evaluate(TimeOfDay.halfDayTime);
    }
}
