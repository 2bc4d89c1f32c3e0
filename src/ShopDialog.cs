/*
 * Drives the in-game shop: four tabs, coin purchases of cannons and ammo, and buttons for
 * purchases this platform does not take. Init runs once, on the first OnEnable or
 * UpdateVisibility, fetching controllers from the GameScripts object, looking up child widgets and
 * subscribing to GenericPopup.OnPopupClosed, which OnDestroy undoes. UpdateVisibility recomputes
 * each button's state and label from the controllers, the save and PlayerPrefs, and the cannon and
 * ammo click handlers call it afterwards so the UI matches. Show and Hide pause and resume the
 * game under the key "ShopDialog".
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopDialog : MonoBehaviour 
{
	/// <summary>
	/// Coin price charged by SwitchOrBuyCannon and the label text of unowned cannon buttons.
	/// </summary>
	private const double CANNON_PRICE = 3000;
	
	private SpecialAmmoController m_ammoController;
    private CannonController m_cannon;
    private BonusManager m_bonus;
	private GameSave m_save;
	private MoneyController m_money;
	
	public UIButton m_ammoButton1;
	public UIButton m_ammoButton2;
	public UIButton m_ammoButton3;
	public UIButton m_ammoButton4;
	public UIButton m_ammoButton5;
	public UIButton m_ammoButton6;
	
	public UILabel m_ammoLabel5;
	public UILabel m_ammoLabel6;
	
	public UIButton m_funderUnlockButton;
	public UIButton m_funderDiscountButton;
	
	private UILabel m_funderUnlockLabel;
	private UILabel m_funderDiscountLabel;
	
	private UITexture m_funderUnlockSprite1;
	private UITexture m_funderUnlockSprite2;
	
	private UILabel m_cannonLabel1;
	private UILabel m_cannonLabel2;
	private UILabel m_cannonLabel3;
	
	public UIButton m_cannonButton1;
	public UIButton m_cannonButton2;
	public UIButton m_cannonButton3;
	
	private UISprite m_cannonMoney1;
	private UISprite m_cannonMoney2;
	private UISprite m_cannonMoney3;
	
	public UIWidget m_specialsTab;
	public UIWidget m_cannonsTab;
	public UIWidget m_ammoTab;
	public UIWidget m_rageTab;
	
	public UIButton m_specialsTabButton;
	public UIButton m_cannonsTabButton;
	public UIButton m_ammoTabButton;
	public UIButton m_rageTabButton;
	
	public GameObject m_discountSprite;

	/// <summary>
	/// Set at the start of Init, before anything inside it can re-enter, so setup runs once.
	/// </summary>
	private bool m_init = false;
	
	/// <summary>
	/// Coins granted by ClickCoinPack.
	/// </summary>
	public const double COIN_PACK_AMOUNT = 100000;
	
	private void Awake()
    {
	}

	void Start()
    {
	}
	
	private void OnDestroy()
    {
		// OnPopupClosed is reached through the class, so its subscriber list can outlive this
		// object; removing the handler stops calls into a destroyed dialog.
		GenericPopup.OnPopupClosed -= OnPopupClosed;
	}
	
	private void OnEnable()
    {
		// Init runs here on the first enable; later enables do nothing because the guard is
		// already set.
		Init();
	}
	
	private void Init()
	{
		if (!m_init)
        {
			// Must precede SetActive(true): activating raises OnEnable, which calls Init again,
			// and UpdateVisibility at the end calls Init too; the set flag makes both return at
			// once.
			m_init = true;
			gameObject.SetActive(true);
			
			// GameObject.Find only returns active objects, so GameScripts must be active when the
			// shop is first set up.
			GameObject gameScripts = GameObject.Find("GameScripts");			
			m_ammoController = gameScripts.GetComponent<SpecialAmmoController>();
			m_bonus = gameScripts.GetComponent<BonusManager>();
			m_cannon = gameScripts.GetComponent<CannonController>();
			m_save = gameScripts.GetComponent<GameSave>();
			m_money = gameScripts.GetComponent<MoneyController>();
			
			// All four tabs are switched on here; CannonsTab at the end hides the others again,
			// leaving the cannons tab as the default.
			m_specialsTab.gameObject.SetActive(true);
			m_cannonsTab.gameObject.SetActive(true);
			m_ammoTab.gameObject.SetActive(true);
			m_rageTab.gameObject.SetActive(true);

			m_cannonMoney1 = Utils.SafeGetChildComponent<UISprite>(m_cannonButton1.transform, "Container/MoneyIcon");
			m_cannonMoney2 = Utils.SafeGetChildComponent<UISprite>(m_cannonButton2.transform, "Container/MoneyIcon");
			m_cannonMoney3 = Utils.SafeGetChildComponent<UISprite>(m_cannonButton3.transform, "Container/MoneyIcon");
			
			m_cannonLabel1 = Utils.SafeGetChildComponent<UILabel>(m_cannonButton1.transform, "Container/CostLabel");
			// The Gatling button's cost label sits under a different child name from the other
			// two.
			m_cannonLabel2 = Utils.SafeGetChildComponent<UILabel>(m_cannonButton2.transform, "Container/GatlingCostLabel");
			m_cannonLabel3 = Utils.SafeGetChildComponent<UILabel>(m_cannonButton3.transform, "Container/CostLabel");
			
			m_funderUnlockLabel = Utils.SafeGetComponent<UILabel>("FundersUnlockLabel");
			m_funderDiscountLabel = Utils.SafeGetComponent<UILabel>("FundersDiscountLabel");
			
			m_funderUnlockSprite1 = Utils.SafeGetChildComponent<UITexture>(m_funderUnlockButton.transform, "Container/FundersUnlockSprite1");
			m_funderUnlockSprite2 = Utils.SafeGetChildComponent<UITexture>(m_funderUnlockButton.transform, "Container/FundersUnlockSprite2");
			// Starts in the unowned look; UpdateNonConsumableIAP receives this sprite as the owned
			// one and Sprite1 as the unowned one.
			m_funderUnlockSprite2.gameObject.SetActive(false);
					
			// Subscribed once thanks to the guard, matching the single removal in OnDestroy.
			GenericPopup.OnPopupClosed += OnPopupClosed;
			
			CannonsTab();
			UpdateVisibility();
		}
	}

	public void SpecialsTab()
	{
		HideAllTabs();
		m_specialsTab.gameObject.SetActive(true);
		m_specialsTabButton.isEnabled = false;
	}
	
	public void CannonsTab()
	{
		HideAllTabs();
		m_cannonsTab.gameObject.SetActive(true);
		m_cannonsTabButton.isEnabled = false;
	}
	
	public void AmmoTab()
	{
		HideAllTabs();
		m_ammoTab.gameObject.SetActive(true);
		m_ammoTabButton.isEnabled = false;
	}
	
	public void RageTab()
	{
		HideAllTabs();
		m_rageTab.gameObject.SetActive(true);
		m_rageTabButton.isEnabled = false;
	}
	
	/// <summary>
	/// Each tab method calls this, then shows its tab and disables that tab's button, so the
	/// current tab's button cannot be pressed again.
	/// </summary>
	private void HideAllTabs()
	{
		m_specialsTab.gameObject.SetActive(false);
		m_cannonsTab.gameObject.SetActive(false);
		m_ammoTab.gameObject.SetActive(false);
		m_rageTab.gameObject.SetActive(false);
		
		m_specialsTabButton.isEnabled = true;
		m_cannonsTabButton.isEnabled = true;
		m_ammoTabButton.isEnabled = true;
		m_rageTabButton.isEnabled = true;
	}
	
	private void OnPopupClosed(bool accepted)
    {
		UpdateVisibility();
	}
	
	public void Toggle()
    {
		if (gameObject.activeSelf)
        {
			Hide();
		}
        else
        {
			Show();
		}
	}
	
	/// <summary>
	/// Show runs UpdateVisibility and so Init first, which sets m_save before it is read below.
	/// </summary>
	public void ShowWithIceFTUE()
    {
		Show();
		m_save.gameObject.GetComponent<GameUI>().HideFTUEPanel();
		SpecialsTab();
		GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.ICE15);
	}
	
	public void SwitchTabFTUE()
    {
		// Unlike ShowWithIceFTUE, this and BuyIceFTUE read m_save without calling Init, so the
		// shop must already have been set up.
		m_save.gameObject.GetComponent<GameUI>().HideFTUEPanel();
		AmmoTab();
		GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.ICE2);
	}

	public void BuyIceFTUE()
    {
		m_save.gameObject.GetComponent<GameUI>().HideFTUEPanel();
		ClickAmmo1();
		GameUI.ConditionallyShowFTUE(GameUI.FTUE_TYPE.ICE3);
	}
		
	public void Show()
    {
		// Widgets are refreshed before the dialog becomes visible; on the first call, Init reached
		// through UpdateVisibility already activates the object.
		UpdateVisibility();
		gameObject.SetActive(true);
        Pause.PauseGame("ShopDialog");
    }

	public void Hide()
    {
		// Reads m_save, so Init must have run before Hide is called.
		m_save.gameObject.GetComponent<GameUI>().HideFTUEPanel();
		gameObject.SetActive(false);
        Pause.UnPauseGame("ShopDialog");
    }
	
	public void UpdateVisibility()
	{
		Init();
		// Update Ammo buttons
		m_ammoButton1.isEnabled = m_ammoController.CanBuyAmmo("Ice");
		m_ammoButton2.isEnabled = m_ammoController.CanBuyAmmo("Bubble");
		m_ammoButton3.isEnabled = m_ammoController.CanBuyAmmo("Armor");
		m_ammoButton4.isEnabled = m_ammoController.CanBuyAmmo("Rainbow");
		
		// Update Cannon buttons
		UpdateCannonButton("Gatling", m_cannonLabel2, m_cannonButton2, m_cannonMoney2);
		// Order matters: the cannon pass runs first, and while the Gatling button is still enabled
		// (not owned, not everything unlocked) the IAP pass overwrites it; without the PlayerPrefs
		// flag it ends disabled showing "Not Available".
		if (m_cannonButton2.isEnabled)
        {
			UpdateNonConsumableIAP("gatling_gun", m_cannonButton2, m_cannonLabel2, null, null, "Unlocked");
		}
		
		// Update IAPs
		UpdateConsumableIAP("one_hit_10", m_ammoButton5, m_ammoLabel5);
		UpdateConsumableIAP("one_hit_100", m_ammoButton6, m_ammoLabel6);
		
		UpdateConsumableIAP("coin_pack", m_funderDiscountButton, m_funderDiscountLabel);
		UpdateNonConsumableIAP("indie_love_bundle", m_funderUnlockButton, m_funderUnlockLabel, m_funderUnlockSprite2, m_funderUnlockSprite1);
		
		UpdateCannonButton("Multi", m_cannonLabel1, m_cannonButton1, m_cannonMoney1);
		UpdateCannonButton("Big", m_cannonLabel3, m_cannonButton3, m_cannonMoney3);
		
		// The discount marker is visible only while the INDIE_LOVE_BUNDLE bonus is held.
		m_discountSprite.SetActive(m_bonus.hasBonus(BonusManager.INDIE_LOVE_BUNDLE));
	}
	
	/// <summary>
	/// Three states, checked in order: everything unlocked shows ownedString and disables; an
	/// IAP_owned_ PlayerPrefs flag of 1 enables the button as "Activate?"; otherwise the unowned
	/// sprite shows and the consumable path sets the button. Either sprite may be null.
	/// </summary>
	private void UpdateNonConsumableIAP(string sku, UIButton button, UILabel price, UITexture ownedSprite = null, UITexture unownedSprite = null, string ownedString = "Active")
	{
		int attemptedPurchase = PlayerPrefs.GetInt("IAP_owned_"+sku, 0);
		if (m_save.IsEverythingUnlocked())
        {
			// Disable button
			price.text = ownedString;
			button.isEnabled = false;
            if (unownedSprite != null)
            {
			    unownedSprite.gameObject.SetActive(false);
            }
            if (ownedSprite != null)
            {
			    ownedSprite.gameObject.SetActive(true);
            }
		}
        else if (attemptedPurchase == 1)
        {
			// Re-enable
			button.isEnabled = true;
			price.text = "Activate?";
            if (unownedSprite != null)
            {
			    unownedSprite.gameObject.SetActive(false);
            }
            if (ownedSprite != null)
            {
			    ownedSprite.gameObject.SetActive(true);
            }
		}
        else
        {
			button.isEnabled = false;
            if (unownedSprite != null)
            {
			    unownedSprite.gameObject.SetActive(true);
            }
            if (ownedSprite != null)
            {
			    ownedSprite.gameObject.SetActive(false);
            }
			UpdateConsumableIAP(sku, button, price);
		}
	}

	private void UpdateConsumableIAP(string sku, UIButton button, UILabel price)
	{
		// The sku is not read; each call disables the button and shows "Not Available".
		button.isEnabled =  false;
		price.text = "Not Available";
	}

	private void UpdateCannonButton(string type, UILabel label, UIButton button, UISprite moneyIcon)
	{
		// Owned or globally unlocked cannons show "Unlocked" and cannot be clicked; otherwise the
		// button shows "3000" from CANNON_PRICE and is clickable.
		if (m_cannon.HasCannon(type) || m_save.IsEverythingUnlocked())
        {
			// Disable button
			label.text = "Unlocked";
			button.isEnabled = false;
            if (moneyIcon != null)
            {
                moneyIcon.gameObject.SetActive(false);
            }
		}
        else
        {
			// Enable button
			label.text = CANNON_PRICE.ToString();
			button.isEnabled = true;
            if (moneyIcon != null)
            {
                moneyIcon.gameObject.SetActive(true);
            }
		}
	}
	
	private void OnIAPInit()
	{
		UpdateVisibility();
	}
	
	public void ClickFunderUnlock()
	{		
        GameController gameController = Utils.SafeGetComponent<GameController>("GameScripts");
		// This handler does not call UpdateVisibility itself; OnPopupClosed, subscribed in Init,
		// is the handler that does.
		gameController.UnlockEverything();
		GenericPopup.ShowPopup("Thank You!", "You've helped to fund the game's development " +
            "by unlocking everything in the game.  You can skip to any level, all canons have " +
            "been unlocked for you, and you will get a 75% discount off on (c)" + 
            " purchases.\n\n If you reset the game, this purchase will be unlocked but disabled.  " +
            "To reactivate it, just click on the button in the store page.  You will not be charged " +
            "a second time.", "Ok", true);
		m_save.Save();
	}
	
	public void ClickCoinPack()
	{
		m_money.EarnMoney(COIN_PACK_AMOUNT, false);
		GenericPopup.ShowPopup("Thank You!", "You've helped to fund the " + 
			"game's development by purchasing 600,000 (c).\n\n If you " + 
			"reset the game, you will lose these (c)'s!", "Ok", true);
	}
	
	public void ClickCannonMulti()
	{
        // The refresh afterwards makes the cannon buttons reflect any purchase just made.
        SwitchOrBuyCannon("Multi");
		UpdateVisibility();
	}
	
	public void ClickCannonGatling()
	{
		SwitchOrBuyCannon("Gatling");
		UpdateVisibility();
	}
	
	public void ClickCannonBig()
	{
        SwitchOrBuyCannon("Big");
		UpdateVisibility();
	}
	
	public void ClickAmmo1()
	{
		// BuyAmmo reports success; the sound and fixed "+10" text appear only then, while the
		// refresh below always runs so CanBuyAmmo re-enables or disables the buttons.
		if (m_ammoController.BuyAmmo("Ice"))
        {
			AudioController.PlaySoundEffectAtLocation(Vector3.zero, "Chest_Break");
            FloatingText.ShowTextOverUI("+10", Vector3.zero, m_ammoButton1.transform);
		}
		UpdateVisibility();
	}
	
	public void ClickAmmo2()
	{
		if (m_ammoController.BuyAmmo("Bubble"))
        {
			AudioController.PlaySoundEffectAtLocation(Vector3.zero, "Chest_Break");
            FloatingText.ShowTextOverUI("+10", Vector3.zero, m_ammoButton2.transform);
		}
		UpdateVisibility();
	}
	
	public void ClickAmmo3()
	{
		if (m_ammoController.BuyAmmo("Armor"))
        {
			AudioController.PlaySoundEffectAtLocation(Vector3.zero, "Chest_Break");
            FloatingText.ShowTextOverUI("+10", Vector3.zero, m_ammoButton3.transform);
		}
		UpdateVisibility();
	}
	
	public void ClickAmmo4()
	{
		if (m_ammoController.BuyAmmo("Rainbow"))
        {
			AudioController.PlaySoundEffectAtLocation(Vector3.zero, "Chest_Break");
            FloatingText.ShowTextOverUI("+10", Vector3.zero, m_ammoButton4.transform);
		}
		UpdateVisibility();
	}

	public void ClickAmmo5()
	{
		GenericPopup.ShowPopup("Woops!", "In App Purchases aren't supported on this platform yet.", "Ok", true);
	}

    public void ClickAmmo5Confirmed()
    {
		// For now, just give users the awards, as we don't have a way to charge them.
		m_ammoController.AddIAPAmmo("OneHit", 10);
		FloatingText.ShowTextOverUI("+10", Vector3.zero, m_ammoButton4.transform);
		UpdateVisibility();
    }

	public void ClickAmmo6()
	{
		GenericPopup.ShowPopup("Woops!", "In App Purchases aren't supported on this platform yet.", "Ok", true);
	}

    public void ClickAmmo6Confirmed()
    {
		// For now, just give users the awards, as we don't have a way to charge them.
		m_ammoController.AddIAPAmmo("OneHit", 100);
		FloatingText.ShowTextOverUI("+100", Vector3.zero, m_ammoButton4.transform);
		UpdateVisibility();
    }
    
    private void SwitchOrBuyCannon(string type)
    {
        // Owned or unlocked cannons are switched to at no cost.
        if (m_cannon.HasCannon(type) || m_save.IsEverythingUnlocked())
        {
            m_cannon.SwitchCannon(type);
        }
        else if (type == "Gatling")
        {
			// Gatling is never bought with coins; showing this popup is all that happens.
			GenericPopup.ShowPopup("Woops!", "In App Purchases aren't supported on this platform yet.", "Ok", true);
        }
        else if (m_money.SpendMoney(CANNON_PRICE))
        {
            // Reached only when SpendMoney returns true; otherwise nothing happens. The event
            // carries the type, for example cannonType "Multi".
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            eventValues["cannonType"] = type;
            Track.Event("BoughtCannon", eventValues);
            m_cannon.SwitchCannon(type);
        }	
    }

    public void ConfirmGatlingBuy()
    {
        // Records the purchase and switches to Gatling without spending coins or checking
        // HasCannon.
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues["cannonType"] = "Gatling";
        Track.Event("BoughtCannon", eventValues);
        m_cannon.SwitchCannon("Gatling");
    }
}
