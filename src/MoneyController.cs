using System;
using System.Globalization;
using UnityEngine;

public class MoneyController : MonoBehaviour
{
	// Values for setting the money label
	public UILabel[] m_moneyLabels;
	protected UILabel m_moneyLabel;					// The UILabel to print on.
	protected double m_currentMoneyDisplayed;			// The money displayed on label.
	
	// The profile with saved data.
	private GameSave m_save;
	
	// The money data that is saved.
	private GameSave.GameProfile m_data;
	private BonusManager m_bonus;

	// Use this for initialization
	void Start ()
	{
		m_bonus = gameObject.GetComponent<BonusManager>();
	}
	
	public void LoadData(GameSave save)
	{
		m_save = save;
		m_data = m_save.GetProfile();
		
		m_currentMoneyDisplayed = GetCurrentMoney();
		
		foreach (UILabel label in m_moneyLabels)
		{
			label.text = FormatNumber(m_currentMoneyDisplayed);
		}
	}
	
	// Update is called once per frame. 
	void Update ()
	{
		//If we are not paused or in some other state where are in a screen that has not been initialized, we
		//want to update the label.
		if (m_save != null && !GetCurrentMoney().Equals(m_currentMoneyDisplayed))
		{
			// Interpolate between displayed money and actual.
			m_currentMoneyDisplayed = m_currentMoneyDisplayed * 0.9 + GetCurrentMoney() * 0.1;
			
			foreach (UILabel label in m_moneyLabels)
			{
				label.text = FormatNumber(m_currentMoneyDisplayed);
			}
		}
	}

	public static string FormatNumber(double value) {
		string x;
		if (value < 1) {
			x = "0";
		} else if (value < 100000) {
			x = value.ToString("#,#", CultureInfo.InvariantCulture);
		} else if (value < 100000000) {
			x = value.ToString("#,##0,K", CultureInfo.InvariantCulture);
		} else if (value < 100000000000) {
			x = value.ToString("#,##0,,M", CultureInfo.InvariantCulture);
		} else if (value < 100000000000000) {
			x = value.ToString("#,##0,,,B", CultureInfo.InvariantCulture);
		} else {
			x = value.ToString("#,##0,,,,T", CultureInfo.InvariantCulture);
		}
		return x;
	}
	
	// Increases the money of the current game save
	public void EarnMoney(double delta, bool applyBonus = true)
	{
		if (applyBonus)
			delta *= m_bonus.GetIncomeFactor();

		if (m_data.m_currentMoney + delta >= m_data.m_currentMoney)
		{
	        m_data.m_currentMoney += delta;
			m_data.m_totalMoneyEarned += delta;
			WebAPI.UpdateHighScore("CoinsEarned", m_data.m_totalMoneyEarned);
		}
		else
			Debug.Log("Error: negative number or double overflow in GameSave.EarnMoney");
	}
	
	// Decreases the money of the current game save
	public bool SpendMoney(double delta)
	{
		bool bought = false;
		delta *= m_bonus.GetDiscountFactor();

		if (m_data.m_currentMoney >= delta)
		{
			AudioController.PlaySound("Purchase", 0);
			m_data.m_currentMoney -= delta;
			m_data.m_totalMoneySpent += delta;
			bought = true;
		}
		return bought;
	}
	
	// returns true if the given value can be bought with the current sum of money
	public bool CanBuy(double price)
	{
		return m_data.m_currentMoney >= price * m_bonus.GetDiscountFactor();
	}
	
	// Get the current amount of money.
	public double GetCurrentMoney()
	{
		return m_data.m_currentMoney;
	}
}
