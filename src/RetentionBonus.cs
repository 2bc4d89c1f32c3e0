/*
 * Rewards a player who returns within an hour window since the last play date held in the GameSave
 * given to LoadData, which must run first. ConditionallyShowReward resets the streak, skips, or
 * awards a weighted-random reward from the list for the streak day and shows it in the daily bonus
 * dialog. OnComplete, when set, is called directly in the first two cases and from the dialog's
 * callback when awarding, after the reward is redeemed and the save written.
 */
using UnityEngine;

public class RetentionBonus : MonoBehaviour 
{
	[System.Serializable]
	public enum RewardTypes
	{
		COINS = 0,
		ICE_AMMO = 1,
		BUBBLE_AMMO = 2,
		ARMOR_AMMO = 3,
		RAINBOW_AMMO = 4
	}
	
	[System.Serializable]
	public class Reward
	{
		public RewardTypes type;
		public float weight = 1;
		public int amount = 5;
		public string friendlyString = "(c)";
		public string uiSprite = "coin_large";
	}
	
	public float m_minTimeInHours = 20;
	
	public float m_maxTimeInHours = 48;
	
	public Reward[] m_day1Rewards;
	
	public Reward[] m_day2Rewards;
	
	public Reward[] m_day3Rewards;
	
	private GameSave m_save;
	
	public void LoadData(GameSave save)
	{
		m_save = save;
	}
	
	public void ConditionallyShowReward(System.Action OnComplete)
	{
		System.DateTime now = System.DateTime.Now;
		// lastPlayDate holds DateTime ticks; with the defaults 20 and 48, a 30 hour gap awards, 50
		// resets the streak, and 10 changes nothing, not even lastPlayDate.
		System.TimeSpan diff = now - new System.DateTime(m_save.lastPlayDate);
		
		if (diff.TotalHours > m_maxTimeInHours)
		{
			// You've been gone too long... you lose.
			m_save.lastPlayDate = now.Ticks;
			m_save.daysRetained = 0;
			
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
		else if (diff.TotalHours >= m_minTimeInHours)
		{	
			// Congrats... you're in the window... you're awarded
			m_save.lastPlayDate = now.Ticks;
			// These changes reach disk only through m_save.Save in the dialog callback.
			m_save.daysRetained ++;
			
			Reward reward = PickReward(m_save.daysRetained);
			int amount = reward.amount;
			if (reward.type == RewardTypes.COINS)
			{
				amount = ScaleCoinAmount(amount);
			}
			
			string message = "Thanks for returning! You've come back for " + m_save.daysRetained + " days in a row. Here's your reward!";
			
			GetComponent<GameUI>().m_dailyBonus.Show(message, amount, reward.uiSprite, delegate
			{
                RedeemAward(reward);
                m_save.Save();
                
                if (OnComplete != null)
                {
                    OnComplete();
                }
			});
		}
		else
		{
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}
	
	private Reward PickReward(int numDaysInRow)
	{
		Reward[] list;
		// Days 1 and 2 have their own lists; day 3 and every later streak day use m_day3Rewards.
		if (numDaysInRow == 1)
		{
			list = m_day1Rewards;
		}
		else if (numDaysInRow == 2)
		{
			list = m_day2Rewards;
		}
		else
		{
			list = m_day3Rewards;
		}
		
		float sum = 0;
		foreach (Reward reward in list)
		{
			sum += reward.weight;
		}

		// Weighted pick: with weights 1 and 3, sum 4, a draw of 2.5 leaves 1.5 after the first and
		// -1.5 after the second, so the second is chosen.
		float rand = Random.Range(0, sum);
		Reward output = null;
		foreach (Reward reward in list)
		{
			rand -= reward.weight;
			if (rand <= 0)
			{
				output = reward;
				break;
			}
		}
		
		if (output == null)
		{
			output = list[list.Length-1];
		}
		
		return output;
	}
	
	private string GetListOfRewards(int numDaysInRow)
	{
		string output = string.Empty;
		Reward[] list;
		if (numDaysInRow == 1)
		{
			list = m_day1Rewards;
		}
		else if (numDaysInRow == 2)
		{
			list = m_day2Rewards;
		}
		else
		{
			list = m_day3Rewards;
		}
		
		// Each entry is prepended, so rewards A, B, C build "C, B, or A".
		int idx = 0;
		foreach (Reward reward in list)
		{
			if (idx > 1)
			{
				output = ", " + output;
			}
			else if (idx == 1)
			{
				output = ", or " + output;
			}
			
			output = GetRewardString(reward) + output;
			idx ++;
		}
		return output;
	}

	private string GetRewardString(Reward reward)
	{
		int amount = reward.amount;
		if (reward.type == RewardTypes.COINS)
		{
			amount = ScaleCoinAmount(amount);
		}
		return reward.friendlyString + "x" + amount;
	}

    private void RedeemAward(Reward reward)
    {
		switch (reward.type)
		{
		case RewardTypes.COINS:
			GetComponent<MoneyController>().EarnMoney(ScaleCoinAmount(reward.amount), true);
			break;
		case RewardTypes.ICE_AMMO:
			GetComponent<SpecialAmmoController>().AddAmmo("Ice", reward.amount);
			break;
		case RewardTypes.ARMOR_AMMO:
			GetComponent<SpecialAmmoController>().AddAmmo("Armor", reward.amount);
			break;
		case RewardTypes.BUBBLE_AMMO:
			GetComponent<SpecialAmmoController>().AddAmmo("Bubble", reward.amount);
			break;
		case RewardTypes.RAINBOW_AMMO:
			GetComponent<SpecialAmmoController>().AddAmmo("Rainbow", reward.amount);
			break;
		}
    }

	private int ScaleCoinAmount(int amount)
	{
		// The cast applies to the rounded multiplier before multiplying: max level 10 gives 10^1.1
		// ≈ 12.59, plus 1 rounds to 14, so 5 coins become 70.
		return (int)System.Math.Round(Mathf.Pow(m_save.GetMaxLevelReached(), 1.1f) + 1) * amount;
	}
}
