/*
 * Shows the current cannon's four upgrade rows (rate, size, speed and income) and the four
 * cannon-selection buttons. SetCannon refreshes every row and the selection buttons, while each
 * upgrade click forwards to the cannon and refreshes only its own row. Start looks up the row
 * widgets by object name, overwriting any inspector values, and wires their clicks. Awake
 * subscribes to popup closing so the selection buttons are redrawn afterwards, and OnDestroy
 * removes that handler.
 */
using UnityEngine;

public class CannonUpgradeDialog : MonoBehaviour {
	private CannonController m_cannonController;
	
	public UIProgressBar m_rateSlider;
	public UIProgressBar m_speedSlider;
	public UIProgressBar m_sizeSlider;
	public UIProgressBar m_incomeSlider;
	
	public UILabel m_rateLabel;
	public UILabel m_speedLabel;
	public UILabel m_sizeLabel;
	public UILabel m_incomeLabel;
	
	public UIButton m_rateButton;
	public UIButton m_speedButton;
	public UIButton m_sizeButton;
	public UIButton m_incomeButton;
	
	public UIButton m_defaultButton;
	public UIButton m_multiButton;
	public UIButton m_gatlingButton;
	public UIButton m_megaButton;
	
	public UISprite m_defaultSprite;
	public UISprite m_multiSprite;
	public UISprite m_gatlingSprite;
	public UISprite m_megaSprite;
	
	public Color m_cannonButtonNotOwnedColor;
	public Color m_cannonButtonInUseColor;
	
	private BaseCannon m_cannon;
	
	private GameSave m_save;
	
	private void Awake() {
		GameObject go = GameObject.Find("GameScripts");
		
		m_cannonController = go.GetComponent<CannonController>();
		
		m_save = go.GetComponent<GameSave>();
		
		GenericPopup.OnPopupClosed += OnPopupClose;
	}
	private void OnDestroy() {
		GenericPopup.OnPopupClosed -= OnPopupClose;
	}
	private void Start() {
		m_rateSlider = GameObject.Find("RateSlider").GetComponent<UIProgressBar>();
		m_speedSlider = GameObject.Find("SpeedSlider").GetComponent<UIProgressBar>();
		m_sizeSlider = GameObject.Find("SizeSlider").GetComponent<UIProgressBar>();
		m_incomeSlider = GameObject.Find("IncomeSlider").GetComponent<UIProgressBar>();
		
		m_rateLabel = GameObject.Find("RateLabel").GetComponent<UILabel>();
		m_speedLabel = GameObject.Find("SpeedLabel").GetComponent<UILabel>();
		m_sizeLabel = GameObject.Find("SizeLabel").GetComponent<UILabel>();
		m_incomeLabel = GameObject.Find("IncomeLabel").GetComponent<UILabel>();
		
		m_rateButton = GameObject.Find("RateButton").GetComponent<UIButton>();
		m_speedButton = GameObject.Find("SpeedButton").GetComponent<UIButton>();
		m_sizeButton = GameObject.Find("SizeButton").GetComponent<UIButton>();
		m_incomeButton = GameObject.Find("IncomeButton").GetComponent<UIButton>();
		
		UIEventListener.Get(m_rateButton.gameObject).onClick += IncreaseRate;
		UIEventListener.Get(m_speedButton.gameObject).onClick += IncreaseSpeed;
		UIEventListener.Get(m_sizeButton.gameObject).onClick += IncreaseSize;
		UIEventListener.Get(m_incomeButton.gameObject).onClick += IncreaseIncome;
	}
	
	/// <summary>
	/// The name is the key passed to the cannon's GetSliderLevel and GetUpgradeCost. An unknown
	/// name matches no row and changes nothing. A cost of 250 shows "250 To Upgrade" and enables
	/// the button, while any negative cost shows "Maxed" and disables it.
	/// </summary>
	protected void UpdateProperty(string name) {
		UIProgressBar slider = null;
		UILabel label = null;
		UIButton button = null;
		switch(name) {
		case "rate":
			slider = m_rateSlider;
			label = m_rateLabel;
			button = m_rateButton;
			break;
		case "size":
			slider = m_sizeSlider;
			label = m_sizeLabel;
			button = m_sizeButton;
			break;
		case "speed":
			slider = m_speedSlider;
			label = m_speedLabel;
			button = m_speedButton;
			break;
		case "income":
			slider = m_incomeSlider;
			label = m_incomeLabel;
			button = m_incomeButton;
			break;
		}
		if(slider != null) {
			slider.value = m_cannon.GetSliderLevel(name);
		}
		if(label != null) {
			int cost = m_cannon.GetUpgradeCost(name);
			if(cost >= 0) {
				label.text = cost.ToString() + " To Upgrade";
				if(button != null) {
					button.isEnabled = true;
				}
			} else {
				label.text = "Maxed";
				if(button != null) {
					button.isEnabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// SwitchCannon in CannonController calls this after building a cannon.
	/// </summary>
	public void SetCannon(BaseCannon cannon) {
		m_cannon = cannon;
		UpdateProperty("rate");
		UpdateProperty("size");
		UpdateProperty("speed");
		UpdateProperty("income");
		
		UpdateVisibility();
	}
	
	protected void IncreaseSpeed(GameObject go) {
		// The flag is set on every click, whatever the upgrade call does.
		m_save.SetSeenFlag("UpgradedCannon", true);
		m_cannon.IncreaseSpeed(go);
		UpdateProperty("speed");
	}
	protected void IncreaseSize(GameObject go) {
		m_save.SetSeenFlag("UpgradedCannon", true);
		m_cannon.IncreaseSize(go);
		UpdateProperty("size");
	}
	protected void IncreaseRate(GameObject go) {
		m_save.SetSeenFlag("UpgradedCannon", true);
		m_cannon.IncreaseRate(go);
		UpdateProperty("rate");
	}
	protected void IncreaseIncome(GameObject go) {
		m_save.SetSeenFlag("UpgradedCannon", true);
		m_cannon.IncreaseIncome(go);
		UpdateProperty("income");
	}
	
	public void UpdateVisibility() {
		
		// Disabled looks are chosen by ownership before enabling, because the current cannon's
		// button ends up disabled. For example, with Multi in use and Default owned, Default is
		// clickable, Multi is disabled in blue, and an unowned Gatling is disabled in grey.
		UpdateButtonDisableState(m_defaultButton, m_defaultSprite, CannonController.DEFAULT_CANNON);
		UpdateButtonDisableState(m_multiButton, m_multiSprite, CannonController.MULTI_CANNON);
		UpdateButtonDisableState(m_gatlingButton, m_gatlingSprite, CannonController.GATLING_CANNON);
		UpdateButtonDisableState(m_megaButton, m_megaSprite, CannonController.BIG_CANNON);
		m_defaultButton.isEnabled = CanClickCannon(CannonController.DEFAULT_CANNON);
		m_multiButton.isEnabled = CanClickCannon(CannonController.MULTI_CANNON);
		m_gatlingButton.isEnabled = CanClickCannon(CannonController.GATLING_CANNON);
		m_megaButton.isEnabled = CanClickCannon(CannonController.BIG_CANNON);
	}
	
	private void UpdateButtonDisableState(UIButton button, UISprite sprite, string type) {
		if(OwnsCannon(type)) {
			button.disabledColor = m_cannonButtonInUseColor;
			button.disabledSprite = "blue_button08";
			sprite.color = Color.white;
		} else {
			button.disabledColor = m_cannonButtonNotOwnedColor;
			button.disabledSprite = "grey_button08";
			sprite.color = Color.gray;
		}
		// Applies the changed colours and sprite to the button.
		button.ForceColorUpdate();
	}
	
	private bool CanClickCannon(string type) {
		return m_cannon.m_name != type && OwnsCannon(type);
	}
	
	private bool OwnsCannon(string type) {
		// The current cannon always counts as owned, and unlocking everything makes every type
		// owned.
		return m_cannon.m_name == type || m_cannonController.HasCannon(type) || m_save.IsEverythingUnlocked();
	}
	
	/// <summary>
	/// Each click handler triggers a switch, which reaches SetCannon and so redraws the whole
	/// dialog.
	/// </summary>
	public void ClickCannonDefault() {
		m_cannonController.SwitchCannon(CannonController.DEFAULT_CANNON);
	}
	public void ClickCannonMulti() {
		m_cannonController.SwitchCannon(CannonController.MULTI_CANNON);
	}
	public void ClickCannonGatling() {
		m_cannonController.SwitchCannon(CannonController.GATLING_CANNON);
	}
	public void ClickCannonBig() {
		m_cannonController.SwitchCannon(CannonController.BIG_CANNON);
	}
	
	private void OnPopupClose(bool accepted) {
		UpdateVisibility();
	}
}
