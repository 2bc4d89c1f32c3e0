/*
 * Lets at most one of two panels be opened through Toggle and holds a named pause while one is
 * open. Toggling while either panel shows closes both and unpauses; otherwise it opens the
 * requested panel and pauses. Start hides both panels, and OnDestroy unpauses under the same key.
 */
using UnityEngine;

// The options / upgrades widget at the top right; the game is paused while a panel shows.
public class TopRightWidgetController : MonoBehaviour
{
    private const string PAUSE_IDENT = "TopRightWidget";

    public GameObject m_optionsPanel;
    public GameObject m_upgradesPanel;

    public bool optionShowing { get { return m_optionsPanel.activeSelf; } }
    public bool upgradeShowing { get { return m_upgradesPanel.activeSelf; } }

    void Start()
    {
        m_optionsPanel.SetActive(false);
        m_upgradesPanel.SetActive(false);
    }

    void OnDestroy()
    {
        Pause.UnPauseGame(PAUSE_IDENT);
    }

    public void ToggleOptions()
    {
        Toggle(m_optionsPanel);
    }

    public void ToggleUpgrades()
    {
        Toggle(m_upgradesPanel);
    }

    private void Toggle(GameObject panel)
    {
        // Either button closes whatever is open, so pressing Upgrades while Options shows closes
        // Options and opens nothing.
        if (optionShowing || upgradeShowing)
        {
            m_optionsPanel.SetActive(false);
            m_upgradesPanel.SetActive(false);
            Pause.UnPauseGame(PAUSE_IDENT);
        }
        else
        {
            panel.SetActive(true);
            Pause.PauseGame(PAUSE_IDENT);
        }
    }
}
