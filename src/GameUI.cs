/*
 * Drives the in-game overlay screens: first-time help panels, a chapter title card, challenge
 * start and win banners, a contact-mail link and the aim-assist toggle. Start publishes the
 * component through a static reference so that static calls such as ConditionallyShowFTUE can
 * reach it. LoadData must supply the save before any help panel is shown, because seen flags are
 * read from and written to it. Screens that block play pause the game under their own key and
 * release that same key when hidden. Every fade ignores time scale so it still runs while paused,
 * and timed hides run as coroutines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GameUI : MonoBehaviour
{
	// Static access to settings. Faster initialisation in game.
	protected static GameSettings s_settings = null;
	/// <summary>
	/// Set by the latest Start; ConditionallyShowFTUE does nothing while it is null.
	/// </summary>
	private static GameUI s_instance = null;
	
	public GameObject m_loadingPanel;
	
	public GameObject m_ftuePanel;
	public GameObject m_ftuePanelBullet;
	public GameObject m_ftuePanelMissile;
	public GameObject m_ftuePanelKnight;
	public GameObject m_ftuePanelCreepBat;
	public GameObject m_ftuePanelIce;
	public GameObject m_ftuePanelIce15;
	public GameObject m_ftuePanelIce2;
	public GameObject m_ftuePanelIce3;
	public GameObject m_ftuePanelPrince;
	public GameObject m_ftuePanelMistress;
	public GameObject m_ftuePanelNavigation;
	public GameObject m_ftuePanelLevelNext;
	public GameObject m_ftuePanelLevelBack;

	public UIWidget m_challengeStart;
	public UIWidget m_challengeWon;
	public UIWidget m_chapterPanel;
	
	/// <summary>
	/// ICE15 takes 13, so ICE2 resumes at 6 and the rest run from 7 to 12, and no two names share a
	/// value. Seen flags are keyed by the name text, such as "Ftue_Seen_ICE15", not by the number.
	/// </summary>
	public enum FTUE_TYPE {
		DEFAULT, BULLET, MISSILE, KNIGHT, CREEPBAT, ICE, ICE15 = 13, ICE2 = 6, ICE3, MISTRESS, PRINCE, NAVIGATION, LEVEL_BACK, LEVEL_NEXT
	}

	public DailyBonusPanel m_dailyBonus;

	public delegate void ConfirmationDelegate(bool confirmed);
	private ConfirmationDelegate m_callback;

	private GameSave m_save;
	public GameObject m_cannonUpgradeArrow;
	public GameObject m_aimArrow;
	public GameObject m_iceArrow;

	public static bool AIM_ASSIST = true;
	private System.Action m_chapterCloseCallback;
	/// <summary>
	/// Kept so that HideChapterTitle can stop the three-second auto-hide when the title is closed
	/// early.
	/// </summary>
	private IEnumerator m_chapterTimer;
	private System.Action m_challengeStartCallback;
	public UIButton m_aimAssistButton;

	// Use this for initialization
	void Start ()
	{
		if (s_settings == null)
			s_settings = gameObject.GetComponent<GameSettings> ();

		s_instance = this;

		// Both banners start hidden, and the saved aim-assist choice is loaded only when this
		// check passes; it defaults to on when nothing has been stored.
		if (m_challengeStart != null) {
			m_challengeStart.gameObject.SetActive(false);
			m_challengeWon.gameObject.SetActive(false);

			// Init aim assist
			AIM_ASSIST = PlayerPrefs.GetInt("Aim_Assist", 1) != 0;
			UpdateAimAssistButton();
		}
	}
	
	public void LoadData(GameSave save)
	{
		m_save = save;
	}
	
	public void showLoading(string text, Texture loadingTexture = null)
	{
		if (m_loadingPanel) {
			m_loadingPanel.SetActive(true);
		}
	}
	
	public void showConfirmation(string text, ConfirmationDelegate callback)
	{	
	}
	
	public void onYesClicked()
	{
	}
	
	public void onNoClicked()
	{
	}

	/// <summary>
	/// Shows a help panel once per save: the flag is checked here and set by ShowFTUEPanel.
	/// LoadData must have run first, because m_save is read directly.
	/// </summary>
	public static void ConditionallyShowFTUE(FTUE_TYPE type = FTUE_TYPE.DEFAULT) {
		if (s_instance != null && !s_instance.m_save.HasSeenFlag("Ftue_Seen_" + type))
			s_instance.ShowFTUEPanel(type);
	}
	
	public void ShowHelpPage()
	{
		ShowFTUEPanel();
	}
	
	//	New FTUE stuff
	public void ShowFTUEPanel(FTUE_TYPE type = FTUE_TYPE.DEFAULT)
	{
		// This pause key must match the one in HideFTUEPanel, which releases it.
		Pause.PauseGame("FTUE_Panel");
		switch (type) {
		case FTUE_TYPE.DEFAULT: 	m_ftuePanel.SetActive(true); break;
		case FTUE_TYPE.BULLET: 		m_ftuePanelBullet.SetActive(true); break;
		case FTUE_TYPE.MISSILE: 	m_ftuePanelMissile.SetActive(true); break;
		case FTUE_TYPE.KNIGHT: 		m_ftuePanelKnight.SetActive(true); break;
		case FTUE_TYPE.CREEPBAT: 	m_ftuePanelCreepBat.SetActive(true); break;
		// The ice panel also grants 5 money through the MoneyController on this object, with no
		// income bonus applied.
		case FTUE_TYPE.ICE: 		m_ftuePanelIce.SetActive(true); gameObject.GetComponent<MoneyController>().EarnMoney(5, false); break;
		case FTUE_TYPE.ICE15: 		m_ftuePanelIce15.SetActive(true); break;
		case FTUE_TYPE.ICE2: 		m_ftuePanelIce2.SetActive(true); break;
		case FTUE_TYPE.ICE3: 		m_ftuePanelIce3.SetActive(true); break;
		case FTUE_TYPE.PRINCE: 		m_ftuePanelPrince.SetActive(true); break;
		case FTUE_TYPE.MISTRESS: 	m_ftuePanelMistress.SetActive(true); break;
		case FTUE_TYPE.NAVIGATION: 	m_ftuePanelNavigation.SetActive(true); break;
		case FTUE_TYPE.LEVEL_BACK: 	m_ftuePanelLevelBack.SetActive(true); break;
		case FTUE_TYPE.LEVEL_NEXT: 	m_ftuePanelLevelNext.SetActive(true); break;
		}
		// The flag is set even when the panel is opened from ShowHelpPage, so the default panel
		// will not pop up again through ConditionallyShowFTUE.
		m_save.SetSeenFlag("Ftue_Seen_" + type, true);
	}
	
	/// <summary>
	/// Closes every help panel at once, so whichever one is open gets covered, and releases the
	/// help pause key.
	/// </summary>
	public void HideFTUEPanel()
	{
		Pause.UnPauseGame("FTUE_Panel");
		m_ftuePanel.SetActive(false);
		m_ftuePanelBullet.SetActive(false);
		m_ftuePanelMissile.SetActive(false);
		m_ftuePanelKnight.SetActive(false);
		m_ftuePanelCreepBat.SetActive(false);
		m_ftuePanelIce.SetActive(false);
		m_ftuePanelIce2.SetActive(false);
		m_ftuePanelIce3.SetActive(false);
		m_ftuePanelPrince.SetActive(false);
		m_ftuePanelMistress.SetActive(false);
		m_ftuePanelNavigation.SetActive(false);
		m_ftuePanelLevelNext.SetActive(false);
		m_ftuePanelLevelBack.SetActive(false);
		m_ftuePanelIce15.SetActive(false);
	}

	public void ShowChapterTitle(string text, System.Action onClick, bool instant = false) {
		if (m_chapterPanel != null) {
			Pause.PauseGame("Chapter_Title");
			m_chapterPanel.gameObject.SetActive(true);
			m_chapterPanel.alpha = 1;
			// The non-instant path starts from transparent and fades to full over 0.25 s; the
			// instant path leaves alpha at 1.
			if (!instant) {
				m_chapterPanel.alpha = 0;
				TweenAlpha t = TweenAlpha.Begin(m_chapterPanel.gameObject, 0.25f, 1);
				t.from = 0;
				t.ignoreTimeScale = true;
				t.method = UITweener.Method.EaseInOut;
			}

			// Stored so that it runs once on hide, whether the player clicks or the timer fires.
			m_chapterCloseCallback = onClick;
			Utils.SafeGetChildComponent<UILabel>(m_chapterPanel.transform, "ChapterLabel").text = text;
			// The auto-hide fires after 3 seconds, counted by Utils.WaitForRealSeconds inside
			// CallAfterRealTime.
			m_chapterTimer = CallAfterRealTime(HideChapterTitle, 3.0f);
			StartCoroutine(m_chapterTimer);
		}
	}

	public void HideChapterTitle() {
		// Does nothing once the panel is inactive. Stopping the timer first means an early close
		// is not followed by a second hide when the 3 seconds run out.
		if (m_chapterPanel.gameObject.activeSelf) {
			StopCoroutine(m_chapterTimer);
			TweenAlpha t = TweenAlpha.Begin(m_chapterPanel.gameObject, 0.25f, 0);
			t.from = 1;
			t.ignoreTimeScale = true;
			t.method = UITweener.Method.EaseInOut;
			// This one-shot handler deactivates the panel only when the fade-out ends, and then
			// removes itself.
			EventDelegate.Add(t.onFinished, delegate() { m_chapterPanel.gameObject.SetActive(false); }, true);

			Pause.UnPauseGame("Chapter_Title");
			if (m_chapterCloseCallback != null) {
				m_chapterCloseCallback();
				// Cleared so that a later hide cannot run the same callback again.
				m_chapterCloseCallback = null;
			}
		}
	}

	/// <summary>
	/// Waits on Utils.WaitForRealSeconds as a nested coroutine, then invokes the callback.
	/// </summary>
	private IEnumerator CallAfterRealTime(System.Action callback, float delay) {
		yield return StartCoroutine(Utils.WaitForRealSeconds(delay));
		callback();
	}

	public void ShowContactEmail()
	{
		string email = "support@studio.example";
		string subject = MyEscapeURL("Princess Pow contact");
		string body = MyEscapeURL("Your message here");
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	
	string MyEscapeURL (string url)
	{
		// Replace to get compatible with mail
		return WWW.EscapeURL(url).Replace("+","%20");
	}
	
	public void ShowRatePopup()
	{
	}

	public void ShowChallengeStart(float surviveTime, int kills, float duration, System.Action callback) {
		Pause.PauseGame("Challenge_Start");
		TweenObjectIn(m_challengeStart);
		m_challengeStartCallback = callback;
		UILabel label = Utils.SafeGetChildComponent<UILabel>(m_challengeStart.transform, "Label");
		// Builds text from whichever goals are positive: time only, kills only, or both joined by
		// an "Or" line. For example, kills 20 alone gives "Destroy 20 enemies", and two
		// non-positive goals leave the label empty.
		string text = string.Empty;
		if (surviveTime > 0) {
			text = "Survive for " + Utils.TimeMMSS(surviveTime);
		}
		
		if (surviveTime>0 && kills>0) {
			text += "\nOr\n";
		}

		if (kills > 0) {
			text += "Destroy " + kills + " enemies";
		}
		
		label.text = text;
		// The banner stays up, with the game paused, for duration seconds. HideChallengeStart then
		// fades it out, unpauses and runs the stored callback once.
		StartCoroutine(HideChallengeStart(duration));
	}

	private IEnumerator HideChallengeStart(float duration) {
		yield return StartCoroutine(Utils.WaitForRealSeconds(duration));
		TweenObjectOut(m_challengeStart);
		Pause.UnPauseGame("Challenge_Start");
		if (m_challengeStartCallback != null) {
			m_challengeStartCallback();
			m_challengeStartCallback = null;
		}
	}



	/// <summary>
	/// Unlike the start banner, this one does not pause the game.
	/// </summary>
	public void ShowChallengeWin(float duration) {
		TweenObjectIn(m_challengeWon);
		StartCoroutine(HideChallengeWin(duration));
	}

	private IEnumerator HideChallengeWin(float duration) {
		yield return StartCoroutine(Utils.WaitForRealSeconds(duration));
		TweenObjectOut(m_challengeWon);
	}

	/// <summary>
	/// Activates the widget at zero alpha and tweens it to 1 over 0.25 s, ignoring time scale so it
	/// runs while paused. Returns the tween so callers can chain on it.
	/// </summary>
	public static UITweener TweenObjectIn(UIWidget obj) {
		obj.gameObject.SetActive(true);
		obj.alpha = 0;
		TweenAlpha t = TweenAlpha.Begin(obj.gameObject, 0.25f, 1);
		t.from = 0;
		t.ignoreTimeScale = true;
		t.method = UITweener.Method.EaseInOut;
		return t;
	}

	/// <summary>
	/// Leaves the object active until the tween finishes; a one-shot handler then deactivates it.
	/// </summary>
	public static UITweener TweenObjectOut(UIWidget obj) {
		TweenAlpha t = TweenAlpha.Begin(obj.gameObject, 0.25f, 0);
		t.from = 1;
		t.ignoreTimeScale = true;
		t.method = UITweener.Method.EaseInOut;
		EventDelegate.Add(t.onFinished, delegate() { obj.gameObject.SetActive(false); }, true);
		return t;        
	}

	/// <summary>
	/// Same fades for UIPanel, which has its own alpha separate from UIWidget.
	/// </summary>
	public static UITweener TweenObjectIn(UIPanel obj) {
		obj.gameObject.SetActive(true);
		obj.alpha = 0;
		TweenAlpha t = TweenAlpha.Begin(obj.gameObject, 0.25f, 1);
		t.from = 0;
		t.ignoreTimeScale = true;
		t.method = UITweener.Method.EaseInOut;
		return t;
	}

	public static UITweener TweenObjectOut(UIPanel obj) {
		TweenAlpha t = TweenAlpha.Begin(obj.gameObject, 0.25f, 0);
		t.from = 1;
		t.ignoreTimeScale = true;
		t.method = UITweener.Method.EaseInOut;
		EventDelegate.Add(t.onFinished, delegate() { obj.gameObject.SetActive(false); }, true);
		return t;        
	}

	/// <summary>
	/// Hiding first closes the current panel and releases its pause; the next panel then pauses
	/// again under the same key.
	/// </summary>
	public void ShowFTUEPanelMistress() {
		HideFTUEPanel();
		ShowFTUEPanel(FTUE_TYPE.MISTRESS);
	}

	public void ShowFTUEPanelAim() {
		HideFTUEPanel();
		// Opens no new panel; it only reveals the aim arrow on the GameUI found on the GameScripts
		// object.
		Utils.SafeGetComponent<GameUI>("GameScripts").m_aimArrow.SetActive(true);
	}

	public void ShowFTUEPanelNavigation() {
		HideFTUEPanel();
		ShowFTUEPanel(FTUE_TYPE.NAVIGATION);
	}

	public void ShowFTUEPanelLevelNext() {
		HideFTUEPanel();
		ShowFTUEPanel(FTUE_TYPE.LEVEL_NEXT);
	}

	public void ToggleAimAssist() {
		AIM_ASSIST = !AIM_ASSIST;
		// Stored as 1 or 0 under the key that Start reads back.
		PlayerPrefs.SetInt("Aim_Assist", AIM_ASSIST ? 1 : 0);
		UpdateAimAssistButton();
	}

	private void UpdateAimAssistButton() {
		// Grey marks assist as on and white marks it as off; ForceColorUpdate applies the new
		// default colour at once.
		if (AIM_ASSIST) {
			m_aimAssistButton.defaultColor = Color.grey;
			m_aimAssistButton.ForceColorUpdate();
		} else {
			m_aimAssistButton.defaultColor = Color.white;
			m_aimAssistButton.ForceColorUpdate();
		}
		// The cannon on this same object is told of every change, including the initial load in
		// Start.
		GetComponent<CannonController>().UpdateAimAssist();
	}
}
