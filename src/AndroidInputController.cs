/*
 * Turns the Android Back key (Escape) and Menu key into game actions each frame. Back closes a
 * showing popup, asks for quit confirmation when a popup exists but is hidden, or quits at once
 * when no popup exists. Menu toggles the settings widget.
 */
using UnityEngine;

public class AndroidInputController : MonoBehaviour {

    private TopRightWidgetController m_settingsWidget;

	void Start () 
    {
        // Update calls into this widget on every Menu press, so the "TopRightWidget" object must
        // exist when Start runs.
        m_settingsWidget = Utils.SafeGetComponent<TopRightWidgetController>("TopRightWidget");
	}
	
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GenericPopup.HasInstance())
            {
                if (GenericPopup.IsShowing())
                {
                    GenericPopup.HandleEscape();
                }
                else
                {
                    // GenericPopup clears its OnPopupClosed event on Close and Accept, so this
                    // handler fires once, quitting only when the popup is accepted.
                    GenericPopup.OnPopupClosed += delegate(bool obj)
                    {
                        if (obj)
                        {
                            Application.Quit();
                        }
                    };

                    GenericPopup.ShowOkCancelPopup("Quit?", "Are you sure?");
                }
            }
            else
            {
                Application.Quit();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {
            // While time is frozen the key can only close an open options or upgrade panel, never
            // open one.
            if (Time.timeScale == 0)
            {
                if (m_settingsWidget.optionShowing || m_settingsWidget.upgradeShowing)
                {
                    m_settingsWidget.ToggleOptions();
                }
            }
            else
            {
                m_settingsWidget.ToggleOptions();
            }   
        }
	}
}
