/*
 * Tracks how much of each special ammo type the player holds, keeps the per-type buttons and
 * labels and the main "current ammo" button and label in step with those counts, and fires the
 * selected type through GameController. Start gathers buttons, labels and costs for each special
 * type in GameSettings, while LoadData supplies the GameSave that holds the counts. Either may run
 * first, so each refreshes the UI only once the other's data exists. Every count change goes
 * through UpdateAmmo, and firing and buying save right away.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialAmmoController : MonoBehaviour
{
    private GameController          m_controller;
    private GameSave                m_save;
    private GameSettings            m_settings;
    private MoneyController         m_money;

    public UILabel                  m_curAmmoLabel;
    public UIButton                 m_curAmmoButton;

    private string                  m_currentAmmo = "Ice";
    private Dictionary<string, UIButton>    m_buttons = new Dictionary<string, UIButton>();
    private Dictionary<string, UILabel>     m_labels = new Dictionary<string, UILabel>();
    private Dictionary<string, int>         m_costs = new Dictionary<string, int>();

    /// <summary>
    /// Reads from m_save on each access, so any member that uses it before LoadData has set m_save
    /// would dereference null.
    /// </summary>
    private UnityDictionaryStringInt        m_ammo      { get { return m_save.GetAmmo(); } }					   

    private void Awake()
    {
        m_controller    = gameObject.GetComponent<GameController>();
        m_settings      = gameObject.GetComponent<GameSettings>();
        m_money         = gameObject.GetComponent<MoneyController>();
    }

    private void Start()
    {
        // loop through special types and get references to buttons, labels, and ammo costs
        foreach (GameSettings.SpecialSettings st in m_settings.m_specialTypes)
        {   
            // Objects are found by a naming pattern, e.g. type "Bubble" looks for
            // "BubbleAmmoButton". Missing ones are skipped, which is why UpdateAmmo checks
            // ContainsKey before touching buttons or labels.
            UIButton button = Utils.SafeGetComponent<UIButton>(st.name + "AmmoButton");
            if (button != null)
            {
                m_buttons[st.name] = button;
            }

            UILabel label = Utils.SafeGetComponent<UILabel>(st.name + "AmmoLabel");
            if (label != null)
            {
                m_labels[st.name] = label;
            }

            // Costs are stored for every configured type. CanBuyAmmo and BuyAmmo index this
            // directly, so a type not in GameSettings throws KeyNotFoundException there.
            m_costs[st.name] = st.costPer10;
            
            // if we have already loaded data, update the ammo count labels
            if (m_save != null)
                UpdateAmmo(st.name);
        }
    }
    
    // called by GameController after it loads GameSave
    public void LoadData(GameSave save)
    {
        m_save = save;
        foreach (GameSettings.SpecialSettings st in m_settings.m_specialTypes)
        {
            UpdateAmmo(st.name);
        }
    }

    // add specified ammo quantity to our ammo counters
    public void AddAmmo(string type, int quantity)
    {
        // A type with no entry yet gets one set to the quantity instead of being added to.
        if (m_ammo.ContainsKey(type))
            m_ammo[type] += quantity;
        else
            m_ammo[type] = quantity;

        UpdateAmmo(type);
    }

    // get ammo quantity for specified type
    public int GetAmmo(string type)
    {
        if (m_ammo.ContainsKey(type))
            return m_ammo[type];
        return 0;
    }

    // update the labels, buttons, and current ammo setup if needed
    private void UpdateAmmo(string type)
    {
        int quantity = GetAmmo(type);

        // update buttons
        if (m_buttons.ContainsKey(type))
        {
            // An empty type (zero or less) gets its button disabled so it cannot be chosen to
            // fire.
            if (quantity <= 0)
            {
                m_buttons[type].isEnabled = false;
            }
            else
            {
                m_buttons[type].isEnabled = true;
            }

            // The main button copies the enabled state only when this type is the selected one.
            if (type == m_currentAmmo)
                m_curAmmoButton.isEnabled = m_buttons[type].isEnabled;
        }

        // update labels
        if (m_labels.ContainsKey(type))
        {
            m_labels[type].text = quantity.ToString();
        }
        
        // update main ammo label if currently selected
        if (type == m_currentAmmo)
        {
            m_curAmmoLabel.text = quantity.ToString();
        }

    }


    // currently selected ammo
    private void UseAmmo(string type)
    {
        m_currentAmmo = type;

        // For a type without a button, the main button keeps the previous type's sprites, while
        // the label and selection still change.
        UIButton button = m_buttons.ContainsKey(type) ? m_buttons[type] : null;
        if (button)
        {
            m_curAmmoButton.normalSprite = button.normalSprite;
            m_curAmmoButton.hoverSprite = button.hoverSprite;
            m_curAmmoButton.pressedSprite = button.pressedSprite;
            m_curAmmoButton.disabledSprite = button.disabledSprite;
        }

        UpdateAmmo(type);
    }

    // fire currently selected ammo
    public void FireAmmo()
    {
        // don't allow firing during pause
        if (Time.timeScale <= 0)
            return;

        string type = m_currentAmmo;
        // Fires only with a positive count. The count is decremented after GameController fires,
        // then the label and button are refreshed and the save is written.
        if (m_ammo.ContainsKey(type) && m_ammo[type] > 0)
        {
            m_controller.FireSpecialAmmo(type);
            m_ammo[type]--;
            UpdateAmmo(type);
            m_save.Save();
        }
    }


    // can or cannot buy ammo
    public bool CanBuyAmmo(string type)
    {
        return m_money.CanBuy(m_costs[type]);
    }

    // buy another 10 ammo of a type and value in GameSettings
    public bool BuyAmmo(string type)
    {
        bool result = false;
        // When SpendMoney fails, nothing changes and false is returned. For example, with
        // costPer10 of 50, buying spends 50 and adds 10 ammo.
        if (m_money.SpendMoney(m_costs[type]))
        {
            // Fixed at 10 because the configured price is per 10 rounds.
            int boughtAmount = 10;
            AddAmmo(type, boughtAmount);
            m_save.Save();
            result = true;

            // analytics
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["ammoType"] = type;
            Track.Event("BoughtAmmo", data);
        }
        return result;
    }

    // buy ammo from an IAP (as opposed to the method above which buys with money from the game)
    public void AddIAPAmmo(string type, int amount)
    {
        // No in-game money is spent here, unlike BuyAmmo.
        AddAmmo(type, amount);
        m_save.Save();

        // analytics
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["ammoType"] = type;
        data["count"] = amount;
        Track.Event("BoughtIAPAmmo", data);
    }


    //  utility
    
    public void Update()
    {
        // The else-if chain handles at most one key per frame, checked in this order, so releasing
        // 1 and Space together only selects Ice.
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            UseIceAmmo();
        }
        else if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            UseBubbleAmmo();
        }
        else if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            UseArmorAmmo();
        }
        else if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            UseRainbowAmmo();
        }
        else if (Input.GetKeyUp(KeyCode.Space))
        {
            FireAmmo();
        }
    }

    public void UseIceAmmo()
    {
        UseAmmo("Ice");
    }

    public void UseBubbleAmmo()
    {
        UseAmmo("Bubble");
    }

    public void UseArmorAmmo()
    {
        UseAmmo("Armor");
    }

    public void UseRainbowAmmo()
    {
        UseAmmo("Rainbow");
    }

    /// <summary>
    /// No key in Update selects this type, so it is reachable only through outside calls.
    /// </summary>
    public void UseOneHitAmmo()
    {
        UseAmmo("OneHit");
    }

}
