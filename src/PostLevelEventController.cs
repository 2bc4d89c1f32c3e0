/*
 * Handles one-time events after a level is beaten, keyed by flags in the save. LoadData must be
 * called first, because it stores the save and fetches the sibling components that OnBeatLevel
 * uses. OnBeatLevel shows an end-of-content popup, a cannon upgrade hint and a tutorial prompt
 * depending on brick type and castle. Two popup callbacks record the player's answers as save
 * flags.
 */
using UnityEngine;

/// <summary>
/// Controls logic that happens after a level is beaten.
/// </summary>
public class PostLevelEventController:MonoBehaviour
{
    private GameSave m_save = null;
    private GameSettings m_settings = null;
    private VungleController m_vungle = null;
    private BonusManager m_bonus = null;
	private GameUI m_ui = null;
    
    private bool m_disableVungle = false;
    public float m_minimumTimeBetweenPrompts = 600;
	
    public void LoadData(GameSave save)
    {
        m_save = save;		
        m_vungle = GetComponent<VungleController>();
        m_bonus = GetComponent<BonusManager>();		
        m_settings = GetComponent<GameSettings>();		
        // Every component is looked up on this same object, so they must sit alongside this one.
        m_ui = GetComponent<GameUI>();
    }
	
	public void OnBeatLevel(int brickType, int castle)
    {
		float playTime = m_save.GetPlayTime();
        float lastPrompt = m_save.GetProfile().m_lastPromptTime;
		
        //if they've reached the end of the current levels, show 'more coming soon!' popup
        if (!m_save.HasSeenFlag("MoreComing_" + brickType) &&
        	 brickType == m_settings.GetNumNormalBricks() - 1 &&
        	 castle == m_settings.getBrickData(brickType).numCastles - 1)
        {
        	// Reached only on the last castle of the last normal brick type; with 5 normal types
        	// that is brickType 4 and castle numCastles - 1. The flag is stored per brick type, so
        	// the popup shows once for each.
        	GenericPopup.ShowPopup("More Coming Soon!", "You've reached the end of what we've made so far - but you can keep playing!" +
        	                       "\n\nSee how far you can get into the Infinibrick levels while we work on more content.", "Ok");
        	m_save.SetSeenFlag("MoreComing_"+brickType, true);
        }
        
        if (brickType >= 1 && !m_save.HasSeenFlag("UpgradedCannon"))
        {
        	// Shown from brick type 1 on until the "UpgradedCannon" flag is set.
        	m_ui.m_cannonUpgradeArrow.SetActive(true);
        }
        
        if(brickType == 1 && castle == 1)
            GameUI.ConditionallyShowFTUE( GameUI.FTUE_TYPE.LEVEL_BACK );
    }

    private void OnRatePopupClosed(RatePopup.RateResult result)
    {
        if (result == RatePopup.RateResult.NO_THANKS)
        {
            // Declining and rating set the same flag; any other result leaves it unset.
            m_save.SetSeenFlag("FinishedReviewPrompt",true);
        }
        else if (result == RatePopup.RateResult.RATED)
        {
            m_save.SetSeenFlag("FinishedReviewPrompt",true);
        }
    }

    private void OnVunglePopupClosed(bool result)
    {
        if (result)
        {
            // Only an accepted prompt sets the flag and shows an ad; a refusal records nothing.
            m_save.SetSeenFlag("SeenVunglePrompt",true);
            GetComponent<GameController>().ShowAd();
        }
    }
}
