/*
 * Provides one shared modal popup that is driven through static methods routed to s_instance. Show
 * and ShowOkCancel fill in the title and body and choose between the single OK button and the
 * OK/Cancel widget. ShowPopupInternal then fades the popup in and pauses the game. Close and
 * Accept pass false or true to the current OnPopupClosed subscribers and fade the popup out.
 * OnDisable lifts the pause. Start must run before any static call, because it sets s_instance and
 * the child references.
 */
using System;
using System.Collections;
using UnityEngine;

public class GenericPopup : MonoBehaviour
{
	/// <summary>
	/// The same identifier is used by PauseGame and UnPauseGame so the two calls pair up.
	/// </summary>
	private const string PAUSE_IDENT = "Generic_Popup";

    private static GenericPopup s_instance;
    /// <summary>
    /// Holds the last popup shown, which can be a subclass instance other than s_instance, so
    /// HandleEscape closes it as well.
    /// </summary>
    private static GenericPopup s_showingInheritor;

    public static event System.Action<bool> OnPopupClosed;

    private UILabel m_title;
    private UILabel m_body;
    private UILabel m_buttonLabel;

	private UIButton m_closeButton;

    private GameObject m_okCancelWidget;
    private GameObject m_okButton;

    protected bool m_isActive = false;

    public static void ShowPopup(string title, string body, string buttonText = "Ok", bool showCloseButton = true)
    {
        s_instance.Show(title, body, buttonText, showCloseButton);
	}

    public static void ShowOkCancelPopup(string title, string body, bool showCloseButton = true)
    {
        s_instance.ShowOkCancel(title, body, showCloseButton);
    }

    public static bool HasInstance()
    {
        return s_instance != null;
    }

    public static bool IsShowing() 
    {
        // Dereferences s_instance, so callers check HasInstance first, as the input controller
        // does.
        return s_instance.m_isActive;
    }

    public static void HandleEscape()
    {
        s_instance.Close();

        // When the showing popup is s_instance, Close already ran OnTweenOut up to its first yield
        // and cleared this field, so the same popup is not closed twice.
        if (s_showingInheritor != null)
        {
            s_showingInheritor.Close();
        }
    }

    protected virtual void Start()
    {
        // Only the first popup to start becomes the shared instance; later ones, including
        // subclasses, keep their own references only.
        if (s_instance == null)
        {
            s_instance = this;
        }

        Transform panel = transform.FindChild("Window");
        panel.gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0f);
        m_title         = Utils.SafeGetChildComponent<UILabel>(panel, "Title");
        m_body          = Utils.SafeGetChildComponent<UILabel>(panel, "TextBox");

        Transform okButtonTransform = panel.FindChild("OkButton");
        if (okButtonTransform != null)
        {
            m_okButton = okButtonTransform.gameObject;
            m_buttonLabel = Utils.SafeGetChildComponent<UILabel>(m_okButton.transform, "Label");
        }
		
		m_closeButton   = Utils.SafeGetChildComponent<UIButton>(panel, "CloseButton");

        if (panel != null)
        {
            Transform okCancelTransform = panel.FindChild("OkCancel");
            if (okCancelTransform != null)
            {
                m_okCancelWidget = okCancelTransform.gameObject;
            }
        }


        // Stays visible only if Show ran before Start.
        if (!m_isActive)
        {
            gameObject.SetActive(false);
        }
    }
	
    public virtual void Show(string title, string body, string buttonText, bool showCloseButton)
	{
        // Requires the "OkCancel" and "OkButton" children under "Window"; without them these
        // fields stay null.
        m_okCancelWidget.SetActive(false);
        m_okButton.SetActive(true); 
        
        m_buttonLabel.text = buttonText;
		m_closeButton.gameObject.SetActive(showCloseButton);
        m_title.text = title;
        m_body.text = body;
        ShowPopupInternal();
    }
	
    public void ShowOkCancel(string title, string body, bool showCloseButton)
    {
        m_closeButton.gameObject.SetActive(showCloseButton);
        m_okCancelWidget.SetActive(true);
        m_okButton.SetActive(false);
        m_title.text = title;
        m_body.text = body;
        ShowPopupInternal();
    }

    protected void ShowPopupInternal()
    {
        m_isActive = true;
        gameObject.SetActive(true);
        // Cancels a pending fade-out, so reopening during the 0.25 s close does not get
        // deactivated afterwards.
        StopAllCoroutines();
        gameObject.GetComponent<UIPanel>().alpha = 0f;
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.25f, 1f);
        // The fade ignores time scale so it still plays while the game is paused.
        tween.ignoreTimeScale = true;
        s_showingInheritor = this;
        Pause.PauseGame(PAUSE_IDENT);
    }

    public void Close()
    {
        // The event is copied and cleared before the handler runs, so a handler that subscribes
        // again for a new popup is not wiped out.
        System.Action<bool> onClosed = OnPopupClosed;
        OnPopupClosed = null;
        StartCoroutine(OnTweenOut());
        if (onClosed != null)
        {
            onClosed(false);
        }
    }

    public void Accept()
    {
        System.Action<bool> onClosed = OnPopupClosed;
        OnPopupClosed = null;
        StartCoroutine(OnTweenOut());
        if (onClosed != null)
        {
            onClosed(true);
        }
    }

    private IEnumerator OnTweenOut()
    {
        if (s_showingInheritor == this)
        {
            s_showingInheritor = null;
        }
        m_isActive = false;
        TweenAlpha  overlayTween = TweenAlpha.Begin(gameObject, 0.25f, 0f);
        overlayTween.ignoreTimeScale = true;


        // Waits in real seconds because the game may be paused while the fade-out runs.
        yield return StartCoroutine(Utils.WaitForRealSeconds(0.25f));

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unpausing here covers every way the object gets disabled, not just the fade-out.
    /// </summary>
    private void OnDisable()
    {
        m_isActive = false;
        Pause.UnPauseGame(PAUSE_IDENT);
    }
}
