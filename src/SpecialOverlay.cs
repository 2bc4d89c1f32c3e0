using UnityEngine;

// The overlay a special brick wears; only the projectile of its own kind breaks it.
public class SpecialOverlay : MonoBehaviour
{
    public string m_type;           // The special kind, as in GameSettings.m_specialTypes[].name.
    public string m_normalHitSound; // What the brick plays when a normal shot is blocked.

    void Start()
    {
        if (m_type == "Ice")
        {
            GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.ICE);
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        Projectile projectile = col.gameObject.GetComponent<Projectile>();
        if (projectile != null && projectile.m_type == m_type)
        {
            GameSettings settings = GameObject.Find("GameScripts").GetComponent<GameSettings>();
            AudioController.PlaySoundEffectAtLocation(transform.position, settings.GetSpecialAmmoType(m_type).destroySound);
            Destroy(gameObject);
            transform.parent.GetComponent<Brick>().OnOverlayBreak();
        }
    }
}
