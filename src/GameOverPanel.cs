/*
 * Drives the game-over panel. StartGameOver shows the coins lost and hides the continue widget.
 * ShowButtons stores the continue callback and, whatever showContinue is, immediately calls it
 * with false through OnNormalContinue. OnUseRestart spends one saved restart, adds rage and calls
 * the callback with true. OnBuyConfirmed adds ten restarts, saves and refreshes the restart label.
 */
using System;
using com.norvatixgames.sollavio;
using SolbeTia;
using UnityEngine;

public class GameOverPanel : MonoBehaviour {
	public UILabel m_coinLabel;
	public UIWidget m_continueBoth;

	/// <summary>
	/// The callback gets false for a normal continue and true when a restart was used.
	/// </summary>
	private Action<bool> m_onContinue;

	public UILabel      m_restartsLeftLabel;
	public UILabel      m_buyRestartsLabel;
	public UIButton     m_buyRestartsButton;
	public UILabel      m_restartStageLabel;
	public UILabel      m_restartLevelLabel;
	public UIButton     m_restartLevelButton;

	private GameSave m_save;
	
	public void StartGameOver(string coinsLost)
	{
		m_coinLabel.text = coinsLost;
		m_continueBoth.gameObject.SetActive(false);
	}

	public void ShowButtons(bool showContinue, Action<bool> OnContinue, string nextLevel = "", string oldLevel = "")
	{
		m_onContinue = OnContinue;
		if (showContinue)
		{
			OnNormalContinue();
		}
		else
		{
			OnNormalContinue();
		}
	}

	/// <summary>
	/// With 3 restarts the label reads "Restarts Left: [00FF00]3" and the button is enabled. With 0
	/// or fewer restarts the label shows a red 0 and the button is disabled.
	/// </summary>
	void CheckRestartNum(){
		m_save = Utils.SafeGetComponent<GameSave>("GameScripts");
		int restarts = m_save.GetProfile().m_restarts;
		if (restarts > 0) {
			m_restartsLeftLabel.text = "Restarts Left: [00FF00]" + restarts;
			m_restartLevelButton.isEnabled = true;
		}
		else {
			m_restartsLeftLabel.text = "Restarts Left: [FF0000]0";
			m_restartLevelButton.isEnabled = false;
		}

	}

	void OnIAPInit(){
	}

	public void OnBuyRestarts(){
		OnBuyConfirmed();
		m_save.Save ();
	}

	public void OnNormalContinue()
	{
		if (m_onContinue != null)
		{
			m_onContinue(false);
		}
	}

    public void OnBuyConfirmed()
    {
        FloatingText.ShowTextOverUI("+10 Restarts", Vector3.zero, this.transform, 40);
        // m_save is only assigned in CheckRestartNum and OnUseRestart, so one of them must have
        // run before this call.
        m_save.GetProfile().m_restarts += 10;
        m_save.Save();
		CheckRestartNum();
    }

	public void OnUseRestart()
	{
		m_save = Utils.SafeGetComponent<GameSave>("GameScripts");
		// With no restarts left nothing happens, and the callback is not called.
		if (m_save.GetProfile().m_restarts > 0) {
			m_save.GetProfile().m_restarts -= 1;
			RageController.AddRage(1000);
			if (m_onContinue != null) {
				m_onContinue(true);
			}
            FloatingText.ShowTextOverUI("-1 Restart", Vector3.zero, this.transform.parent, 40);
        }
	}
}
