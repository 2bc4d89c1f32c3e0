/*
 * Tints a cloud's top sprite and the sprite on its child named "bottom" separately, skipping
 * either one that is missing.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {
    public SpriteRenderer m_topSprite;
    public SpriteRenderer m_bottomSprite;

    private void Start()
    {
        // These overwrite any references set in the inspector.
        m_topSprite = GetComponent<SpriteRenderer>();
        m_bottomSprite = Utils.SafeGetChildComponent<SpriteRenderer>(transform,"bottom");
    }

    public void SetColor(Color top, Color bottom)
    {
        if (m_topSprite != null)
        {
            m_topSprite.color = top;
        }

        if (m_bottomSprite != null)
        {
            m_bottomSprite.color = bottom;
        }
    }
}
