/*
 * Keeps game time frozen while any named pause request is open, and restores the chosen TimeScale
 * only when the last one is released.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pause : MonoBehaviour {

	
	public static float TimeScale
	{
    get 
    {
      return m_timeScale;
    }
		
    // While paused, the new scale is only stored and takes effect when the last pause ends.
    set 
    {
      m_timeScale = value;
      RestoreTime();
    }
	}

  static private List<string> m_pauseSources = new List<string>();
	
  static private float m_timeScale = 1.0f;
  
	/// <summary>
	/// Each identifier counts once. Example: pause "menu" and "dialog", then unpause "menu"; time
	/// stays at 0 until "dialog" is released.
	/// </summary>
	static public void PauseGame(string ident)
	{
		if(m_pauseSources.Contains(ident))
		{
			return;
		}
		
		m_pauseSources.Add(ident);
		Time.timeScale = 0.0f;
	}
	
	static public void RestoreTime()
	{
		if(m_pauseSources.Count > 0)
		{
			Time.timeScale = 0.0f;
		}
		else
		{		
			Time.timeScale = m_timeScale;
		}
	}
	
	static public void UnPauseGame(string ident)
	{
		if(m_pauseSources.Contains(ident))
		{
			m_pauseSources.Remove(ident);
			if(m_pauseSources.Count == 0)
			{
				Time.timeScale = m_timeScale;
			}
		}
	}
}
