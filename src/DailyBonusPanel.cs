/*
 * Fills in a daily-bonus panel and tweens it in, pausing the game under its own ident. Hide runs
 * the stored close callback, tweens the panel out and unpauses.
 */
using UnityEngine;

public class DailyBonusPanel : MonoBehaviour 
{
    public UILabel m_body;
    public UILabel m_amountLabel;
    public UISprite m_sprite;
    public UIPanel m_panel;
    private System.Action m_onClose;

    public void Show(string bodyText, int amount, string rewardSprite, System.Action onClose)
    {
        m_body.text = bodyText;
        m_amountLabel.text = " + " + amount;
        m_sprite.spriteName = rewardSprite;
        m_onClose = onClose;

        // This replaces any inspector reference with the UIPanel on this object.
        m_panel = GetComponent<UIPanel>();

        GameUI.TweenObjectIn(m_panel);
        Pause.PauseGame("DailyBonus");
    }

    public void Hide()
    {
        if (m_onClose != null) m_onClose();
        GameUI.TweenObjectOut(m_panel);
        
        Pause.UnPauseGame("DailyBonus");
    }
}
