using UnityEngine;
using System.Collections;

// Flashes a brick's child sprite when the brick is hit, then shows the normal or damaged sprite.
public class HitSpriteSwitch : MonoBehaviour
{
    private const float FLASH_DELAY = .1f;

    public Sprite m_hitSprite;
    public Sprite m_damagedHitSprite;
    public Sprite m_damagedSprite;

    private SpriteRenderer m_sprite;
    private Sprite m_normalSprite;

    void Awake()
    {
        m_sprite = GetComponent<SpriteRenderer>();
        m_normalSprite = m_sprite.sprite;
    }

    public void OnImpact(bool damaged)
    {
        m_sprite.sprite = (damaged && m_damagedHitSprite) ? m_damagedHitSprite : m_hitSprite;
        StartCoroutine(OnHit(damaged));
    }

    private IEnumerator OnHit(bool damaged)
    {
        yield return new WaitForSeconds(FLASH_DELAY);
        m_sprite.sprite = (damaged && m_damagedSprite) ? m_damagedSprite : m_normalSprite;
    }
}
